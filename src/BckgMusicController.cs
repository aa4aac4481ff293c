/*
 * Plays the attached AudioSource as background music and fades it between silence and the volume
 * it had at start. Start records that volume and mutes at once if the saved "BckgMusic" preference
 * is off. FadeIn and FadeOut save the new preference and reset the fade, which Update interpolates
 * from whatever volume is current.
 */
using UnityEngine;

public class BckgMusicController : MonoBehaviour{

	private AudioSource _source;

	private float _duration;
	private float _timer;
	private float _startValue;
	private float _endValue;

	private float _maxVolume;

	private bool _isFadingIn;
	private bool _isFadingOut;

	public void FadeIn(float duration = 0.5f){
		PlayerPrefsAddon.SetBool("BckgMusic", true);
		_duration = duration;
		_startValue = _source.volume;
		_endValue = _maxVolume;
		_timer = 0f;
		_isFadingIn = true;
		_isFadingOut = false;
	}

	public void FadeOut(float duration = 0.5f){
		PlayerPrefsAddon.SetBool("BckgMusic", false);
		_duration = duration;
		_startValue = _source.volume;
		_endValue = 0f;
		_timer = 0f;
		_isFadingOut = true;
		_isFadingIn = false;
	}

	void Start(){
		_source = GetComponent<AudioSource>();
		if(_source == null){
			enabled = false;
			return;
		}

		_maxVolume = _source.volume;
		bool preferences = PlayerPrefsAddon.GetBool("BckgMusic", true);
		if(!preferences){
			_source.volume = 0f;
		}
		_source.Play();
	}

	void Update(){
		if(_isFadingIn || _isFadingOut){
			_timer += Time.deltaTime;
			// Fading out from 0.8 over 0.5 s gives 0.4 at 0.25 s. Lerp clamps the fraction, so
			// overshooting the duration still lands on the target.
			_source.volume = Mathf.Clamp01(Mathf.Lerp(_startValue, _endValue, _timer/_duration));
			if(_timer >= _duration){
				if(_isFadingIn){
					_source.volume = _maxVolume;
					_isFadingIn = false;
				}
				if(_isFadingOut){
					_source.volume = 0f;
					_isFadingOut = false;
				}
			}
		}
	}
}
