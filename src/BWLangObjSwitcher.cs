/*
 * Shows the child named after the UI language, switching with a two-phase effect. On the first
 * call it hides every renderer child and shows the matching one at once. Later calls start a
 * coroutine that waits delay seconds. Update then fades the old renderer's alpha to zero over
 * firstPhaseTime and hides it, and pulses the new renderer's HSV _V value over secondPhaseTime
 * before restoring the alpha shader at full opacity. Both phases share _timer, _color and
 * _currentMat.
 */
using UnityEngine;
using System.Collections;

public class BWLangObjSwitcher : BaseLangSwitcher{

	public float delay = 0f;
	public float firstPhaseTime = 0.25f;
	public float secondPhaseTime = 0.4f;
	public float maxVvalue = 0.5f;

	private bool _firstRun = true;
	private bool _firstPhase;
	private bool _secondPhase;
	private Color _color;
	private float _v;
	private float _timer;
	private Renderer _activeLangR;
	private Renderer _newLangR;
	private Material _currentMat;

	private IEnumerator StartEffect(){
		_firstPhase = false;
		_secondPhase = false;
		yield return new WaitForSeconds(delay);
		StartFirstPhase();
	}

	private void StartFirstPhase(){
		_currentMat = _activeLangR.material;
		// A material without _Color gets the alpha shader, so the fade in Update has an alpha
		// channel to drive.
		if(!_currentMat.HasProperty("_Color")){
			_currentMat.shader = ShadersKeeper.AlphaShader;
		}
		_color = _currentMat.color;
		_timer = 0f;
		_firstPhase = true;
	}

	private void FinishFirstPhase(){
		_firstPhase = false;
		_activeLangR.gameObject.SetActive(false);
	}

	private void StartSecondPhase(){
		_currentMat = _newLangR.material;
		_currentMat.shader = ShadersKeeper.HSVShader;
		_v = 0f;
		_currentMat.SetFloat("_V", _v);
		_newLangR.gameObject.SetActive(true);
		_timer = 0f;
		_secondPhase = true;
	}

	private void FinishSecondPhase(){
		_secondPhase = false;
		_v = 0f;
		_currentMat.SetFloat("_V", _v);
		_currentMat.shader = ShadersKeeper.AlphaShader;
		_color.a = 1f;
		_currentMat.color = _color;
	}

	private void FinishEffect(){
		_activeLangR = _newLangR;
		_newLangR = null;
		_currentMat = null;
	}

	protected override void OnChangeLangUI(MageAppUILang newLang){
		if(_firstRun){
			Renderer[] childen = GetComponentsInChildren<Renderer>(true);
			if(childen == null || childen.Length == 0){
				if(Debug.isDebugBuild){
					Debug.LogWarning("This object is unsuitable for lang switching! At "+Time.time);
				}
				enabled = false;
				return;
			}
			foreach(Renderer r in childen){
				r.gameObject.SetActive(false);
			}
			_firstRun = false;
		}
		
		// The child must be named exactly as the enum member, e.g. "ru" for MageAppUILang.ru.
		Transform tr = transform.Find(System.Enum.GetName(newLang.GetType(), newLang));
		if(tr == null){
			if(Debug.isDebugBuild){
				Debug.LogWarning("This object is unsuitable for lang switching! At "+Time.time);
			}
			enabled = false;
			return;
		}
		
		Renderer newLangR = tr.GetComponent<Renderer>();
		// A request for the language already shown does nothing.
		if(newLangR == _activeLangR){
			return;
		}
		
		if(_activeLangR == null){
			newLangR.material.shader = ShadersKeeper.AlphaShader;
			newLangR.gameObject.SetActive(true);
			_activeLangR = newLangR;
		}else{
			_newLangR = newLangR;
			StartCoroutine("StartEffect");
		}
	}

	private void Update(){
		if(_firstPhase){
			_timer += Time.deltaTime;
			// StartSecondPhase sets _secondPhase, so the second branch below also runs in this
			// same frame.
			if(_timer >= firstPhaseTime){
				FinishFirstPhase();
				StartSecondPhase();
			}else{
				// With firstPhaseTime 0.25, at 0.1 s alpha is 1 - 0.4 = 0.6.
				_color.a = 1f - _timer/firstPhaseTime;
				_currentMat.color = _color;
			}
		}
		if(_secondPhase){
			_timer += Time.deltaTime;
			if(_timer >= secondPhaseTime){
				FinishSecondPhase();
				FinishEffect();
			}else{
				// The timer is measured in half-phases. With secondPhaseTime 0.4, _v climbs from 0
				// to 1 by 0.2 s and falls back to 0 at 0.4 s. It is then scaled by maxVvalue, so
				// it peaks at 0.5 by default.
				_v = Mathf.PingPong((_timer/(secondPhaseTime*0.5f)), 1f);
				_currentMat.SetFloat("_V", _v*maxVvalue);
			}
		}
	}
}
