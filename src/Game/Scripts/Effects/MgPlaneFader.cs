/*
 * Covers the view with a plane at depth planeZ in front of a camera and ramps its material alpha
 * linearly in fixed steps from startAlpha to endAlpha, then back again after a pause for FadeBoth.
 * StartPlaneFader spawns the prefab and can attach a callback. A coroutine started in Start fires
 * that callback after one ramp's time. FixedUpdate advances the ramp and chains the second half,
 * and LateUpdate destroys the object once the final ramp ends.
 */
using UnityEngine;
using System.Collections;

public class MgPlaneFader : MonoBehaviour {
	/* 고정된 카메라를 기준으로 하여 지정한 Z치 위치에 Plane으로 화면을 가리는 변형 페이더
	 * - 지정된 프레임동안 지정된 알파치까지 선형으로 계산하여 변화시킴 --> 속도개념
	 */

	public Camera workCamera;
	
	public PlaneFaderEffect fadeEffect=PlaneFaderEffect.FadeBoth;
	public float	planeZ = 0.1f;
	public float startAlpha = 0;
	public float endAlpha = 0.85f;
	public int frameCount = 60;
	public int frameDelay = 20;
	public float speed = 1;
	public bool autoDestroy = true;
	public bool isBackAction = true;

	public static GameObject instance=null;

    /// <summary>
    /// If the prefab fails to load, nothing spawns and the callback is dropped.
    /// </summary>
    public static void StartPlaneFader(System.Action<MonoBehaviour> faderBackAction = null)
    {
        var prefab = Resources.Load("UI/Effects/planeFader") as GameObject;
        
        if (prefab)
        {
            instance = Instantiate(prefab) as GameObject;

            if (faderBackAction != null)
            {
                instance.GetComponent<MgPlaneFader>().faderBackAction += faderBackAction;
            }
        }
    }

	bool _isApply=false;

	bool _halfEffect = true;
	bool _noEffect = true;
	float _endAlpha = 1;
	float _duration, _delta, _startAlpha, _alpha;

	int _delay;

	Renderer _renderer;
	bool _hasColor = false;
	public System.Action<MonoBehaviour> faderBackAction = null;
	
	IEnumerator DoBackgroundAction() {
		if (isBackAction == false) {
			yield break;
		}
		
		// This is the nominal ramp length, halved for one-way effects and floored at 0.1 s, so
		// frameCount 60 at speed 1 waits 1 s.
		float wait = frameCount / (speed * 60);
		if (fadeEffect != PlaneFaderEffect.FadeBoth) {
			wait *= 0.5f;
		}
		if (wait < 0.1f) {
			wait = 0.1f;
		}

		yield return new WaitForSeconds(wait);
		
		if (faderBackAction != null) {
			faderBackAction(this);
		}
	}

	void _SetTransparent(float alpha) {
		if (_hasColor) {
			Color c = _renderer.material.color;
			c.a = alpha;
			_renderer.material.color = c;
		}
	}

	/// <summary>
	/// Arms a ramp only when none is running. A one-way ramp, or the second half of FadeBoth, is
	/// marked final so LateUpdate can destroy the object; that second half first waits frameDelay
	/// fixed steps.
	/// </summary>
	void DoApplyEffect() {
		if (_noEffect == false) {
			return;
		}

		if (fadeEffect != PlaneFaderEffect.FadeBoth) {
			_isApply = true;
		}
		else {
			if (_halfEffect == false) {
				_delay = frameDelay;
				_isApply = true;
			}
		}

		_noEffect = false;
		_duration = frameCount / (speed * 60);
		_endAlpha = endAlpha;
		_startAlpha = startAlpha;
		_alpha = _startAlpha;
		// With frameCount 60, speed 1 and a 0.02 s fixed step, _duration is 1 s and _delta is
		// 0.02, so going from 0 to 0.85 takes about 43 steps.
		_delta = Time.fixedDeltaTime * speed / _duration;

		if (_startAlpha > _endAlpha) {
			_delta = -_delta;
		}
	}

	void Awake() {
		if (workCamera == null) {
			workCamera = Camera.main;
		}

        MgCommonUtils.SetObjectPlane(this.gameObject, true, workCamera, planeZ);
		
		_renderer = GetComponent<Renderer>();	// materials를 쓰면 안됨(인스턴스화됨)
		if (_renderer != null && _renderer.material != null) {
			_hasColor = _renderer.material.HasProperty("_Color");
		}
	}

	void Start() {
		StartCoroutine(DoBackgroundAction());
		DoApplyEffect();
	}

	void FixedUpdate() {
		if (_noEffect) {
			return;
		}

		if (_delay > 0) {
			--_delay;
			return;
		}

		_SetTransparent(_alpha);

		// The ramp is done once alpha reaches or passes the target in its direction; the exact end
		// value is then applied.
		if (_delta < 0 ? _endAlpha-_alpha >= 0 : _endAlpha-_alpha <= 0) {
			_SetTransparent(_endAlpha);
			_noEffect = true;

			// Swapping the public fields makes the second half fade back, and they stay swapped
			// afterwards.
			if (fadeEffect == PlaneFaderEffect.FadeBoth && _halfEffect) {
				float tempAlpha = startAlpha;
				startAlpha = endAlpha;
				endAlpha = tempAlpha;
				_halfEffect = false;
				DoApplyEffect();
			}
			else {
                MgCommonUtils.SetObjectPlane(this.gameObject, false, workCamera, 0.5f);
            }
		} else {
			_alpha += _delta;
		}
	}

	void LateUpdate() {
		if (autoDestroy && _noEffect && _isApply) {
			Destroy(gameObject);
            instance = null;
		}
	}
}
