/*
 * Fades the alpha of every renderer under a target object when a named animation event is
 * broadcast through Messenger, and can counter-fade a second object. OnTransparent starts a linear
 * ramp that Update advances each frame. With autoZ, the target is moved toward the camera while
 * fading and returned to its original depth when it ends fully transparent.
 */
using UnityEngine;

[AddComponentMenu("Mage/Effects/Transparent")]
public class MgTransparentEffect : MonoBehaviour {
	public bool autoZ;
	public float speed = 1;
	public bool isApply = true;

	public GameObject targetEffect;
	public GameObject targetInvertedEffect;

	bool _noEffect = true;
	float _endAlpha = 1;
	string _eventType = "AE_TransparentEffect";
	float _duration, _delta, _startAlpha, _alpha;

	float _origZ;

	void _SetTransparent(float alpha, GameObject target) {
		var renderer = target.GetComponent<Renderer>();
		var renderers = target.GetComponentsInChildren<Renderer>();

		if (renderer != null && renderer.material != null && renderer.material.HasProperty("_Color")) {
			Color c = renderer.material.color;
			c.a = alpha;
			renderer.material.color = c;
		}

		if (renderers != null) {
			for (int i=0; i<renderers.Length; ++i) {
				var r = renderers[i];
				if (r.material != null && r.material.HasProperty("_Color")) {
					var c = r.material.color;
					c.a = alpha;
					r.material.color = c;
				}
			}
		}
	}
	
	void SetTransparent(float alpha) {
		if (targetEffect == null) {
			return;
		}

		_SetTransparent(alpha, targetEffect);
		if (targetInvertedEffect) {
			// The inverted target gets 1 - alpha, so it becomes visible as the main target fades
			// out.
			_SetTransparent(1-alpha, targetInvertedEffect);
		}
	}

	/// <summary>
	/// Ignored while a ramp is running. The ramp starts at the complement of the target, so
	/// alphaEnd 0 fades from 1 down to 0, and a frameCount of 0 or less jumps straight to the end
	/// value.
	/// </summary>
	public void OnTransparent(float alphaEnd, int frameCount) {
		if (_noEffect == false || isApply == false) {
			return;
		}

		if (frameCount <= 0) {
			SetTransparent(alphaEnd);
			if (autoZ) {
				if (Mathf.Approximately(alphaEnd, 0)) {
					// 원위치로
					var pos = targetEffect.transform.position;
					pos.z = _origZ;
					targetEffect.transform.position = pos;
				}
			
			}
			return;
		}

		if (autoZ) {
			var pos = targetEffect.transform.position;
			pos.z = Camera.main.transform.position.z + 0.5f;	// 카메라 앞으로..
			targetEffect.transform.position = pos;
		}

		_noEffect = false;
		_duration = frameCount / (speed * 60);
		_endAlpha = alphaEnd;
		_startAlpha = 1f - _endAlpha;
		_alpha = _startAlpha;
		_delta = Time.fixedDeltaTime * speed / _duration;

		if (_startAlpha > _endAlpha) {
			_delta = -_delta;
		}
	}

	public void OnTransparent(AnimationEvent ae) {
		// The event's string picks the receiver by GameObject name, its float is the target alpha,
		// and its int is the frame count.
		if (name != ae.stringParameter) {
			return;
		}
		OnTransparent(ae.floatParameter, ae.intParameter);
	}

	void Awake() {
		_noEffect = true;
		if (targetEffect == null) {
			targetEffect = gameObject;
		}

		_origZ = targetEffect.transform.position.z;	// 원래 위치

		Messenger.AddListener<AnimationEvent>(_eventType, OnTransparent);
	}

	void Update() {
		if (_noEffect) {
			return;
		}

		// Finishing snaps to the exact target alpha; the depth is restored only after a fade to
		// zero.
		if (_delta < 0 ? _endAlpha-_alpha >= 0 : _endAlpha-_alpha <= 0) {
			SetTransparent(_endAlpha);
			_noEffect = true;

			if (autoZ) {
				if (Mathf.Approximately(_endAlpha, 0)) {
					// 원위치로
					var pos = targetEffect.transform.position;
					pos.z = _origZ;
					targetEffect.transform.position = pos;
				}
			}
		} else {
			SetTransparent(_alpha);
		}
		
		_alpha += _delta;
	}

	void OnDestroy() {
		if (Messenger.eventTable.ContainsKey(_eventType)) {
			Messenger.RemoveListener<AnimationEvent>(_eventType, OnTransparent);
		}
	}
}
