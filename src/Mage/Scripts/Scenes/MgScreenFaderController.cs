/*
 * Fades the whole screen by tinting a full-screen GUITexture between a transparent and an opaque
 * color over a set time. Callers use the static Run methods or the mg_uiRunFading message. The
 * controller singleton holds the parameters, creates the fader object from a prefab on first use
 * and hands the parameters to it. While a fade runs, the FadingView flag on AppState can be
 * raised, and it is cleared when the fade ends.
 */
using UnityEngine;
using Mage.Effects;

public class MgScreenFader : MonoBehaviour {
	public FadingParams _fading;
	GUITexture _guiTexture;

	bool _suspend, _isDone, _start;
	float _startTime, _endTime, _duration;
	Color _colorFadeStart, _colorFadeEnd;
	AppState _appState;

	public void Fading(FadingParams fadingParam) {
		_fading = fadingParam.ShallowCopy();

		Color color = _fading.color;
		color.a = 0;

		// Out modes go from transparent to the params' color and all other modes go the reverse
		// way; the texture shows the start color right away.
		if (_fading.mode == MageAppFadingMode.Out || _fading.mode == MageAppFadingMode.OutContinued) {
			_colorFadeStart = color;
			_colorFadeEnd = _fading.color;
			_guiTexture.color = color;
		} else {
			_colorFadeStart = _fading.color;
			_colorFadeEnd = color;
			_guiTexture.color = _fading.color;
		}

		if (_guiTexture.enabled == false) {
			_guiTexture.enabled = true;
		}

		if (_fading.isAutoSetUIViewMode) {
			_appState.UIViewMode |= MageAppUIViewMode.FadingView;
		}

		_suspend = false;
		_start = true;
	}
	
	void Awake() {
		_guiTexture = gameObject.GetComponent<GUITexture>();
		_guiTexture.pixelInset = new Rect(0, 0, Screen.width, Screen.height);
		_guiTexture.color = Color.clear;
		_guiTexture.enabled = false;
		_suspend = true;
		_isDone = false;

		_appState = GlobalSingletonBehaviourStd<AppState>.Instance;
	}

	void Update() {
		if (_suspend) {
			return;
		}

		// Timing starts on the first Update after Fading, not at the call itself.
		if (_start) {
			_start = false;
			_startTime = Time.time;
			_endTime = _startTime + _fading.duration;
			_duration = _endTime - _startTime;
		}

		float t = Time.time;

		if (t > _endTime) {
			_guiTexture.color = _colorFadeEnd;
			_suspend = true;
			if (_fading.isAutoSetUIViewMode) {
				_appState.UIViewMode &= (~MageAppUIViewMode.FadingView);
			}
			// Only In and Out hide the texture afterwards; other modes, such as OutContinued,
			// leave it showing the end color.
			if (_fading.mode == MageAppFadingMode.In || _fading.mode == MageAppFadingMode.Out) {
				_isDone = true;
			}
		} else {
			_guiTexture.color = Color.Lerp(_colorFadeStart, _colorFadeEnd, (t - _startTime) / _duration);
		}

		if (_isDone) {
			_guiTexture.enabled = false;
			_isDone = false;
		}
	}
}

public class MgScreenFaderController : GlobalSingletonBehaviourStd<MgScreenFaderController> {
	public FadingParams fadingParams;
	
	GameObject _hFader;

	public static void Stop() {
		GlobalSingletonBehaviourStd<AppState>.Instance.UIViewMode &= (~MageAppUIViewMode.FadingView);
		GlobalSingletonBehaviourStd<MgScreenFaderController>.Release(false);
	}

	public static void Run(FadingParams aFadingParams) {
		// The flag is raised before the singleton lookup and lowered again if no instance exists,
		// so a failed run leaves it clear.
		if (aFadingParams.isAutoSetUIViewMode) {
			GlobalSingletonBehaviourStd<AppState>.Instance.UIViewMode |= MageAppUIViewMode.FadingView;
		}

		MgScreenFaderController SELF = GlobalSingletonBehaviourStd<MgScreenFaderController>.Instance;

		if (SELF != null) {
			SELF.fadingParams = aFadingParams.ShallowCopy();
			SELF.OnFading(SELF.fadingParams.mode);
		} else {
			if (aFadingParams.isAutoSetUIViewMode) {
				GlobalSingletonBehaviourStd<AppState>.Instance.UIViewMode &= (~MageAppUIViewMode.FadingView);
			}
		}
	}

	public static void Run(MageAppFadingMode mode, float duration=-1) {
		if (AppSettings.Instance.Effect.fading.isAutoSetUIViewMode) {
			GlobalSingletonBehaviourStd<AppState>.Instance.UIViewMode |= MageAppUIViewMode.FadingView;
		}

		MgScreenFaderController SELF = GlobalSingletonBehaviourStd<MgScreenFaderController>.Instance;
		if (SELF != null) {
			// Only the auto-flag and the duration are refreshed here, while color and the other
			// fields keep their last values; a duration of zero or less uses the configured
			// default.
			SELF.fadingParams.isAutoSetUIViewMode = AppSettings.Instance.Effect.fading.isAutoSetUIViewMode;
			if (duration > 0) {
				SELF.fadingParams.duration = duration;
			} else {
				SELF.fadingParams.duration = AppSettings.Instance.Effect.fading.duration;
			}
			SELF.OnFading(mode);
		} else {
			if (AppSettings.Instance.Effect.fading.isAutoSetUIViewMode) {
				GlobalSingletonBehaviourStd<AppState>.Instance.UIViewMode &= (~MageAppUIViewMode.FadingView);
			}
		}
	}

	void OnFading(MageAppFadingMode fadingMode) {
		// The fader object is created once from the prefab and then reused; a failed load or a
		// missing component turns the call into a no-op.
		if (_hFader == null) {
			GameObject goFader = Resources.Load<GameObject>("UI/MgScreenFader");
			if (goFader != null) {
				_hFader = Instantiate(goFader) as GameObject;
			}
			if (_hFader == null) {
				return;
			}
			_hFader.name = "_fvtAuto_"+goFader.name;
		}

		MgScreenFader fader = _hFader.GetComponent<MgScreenFader>();
		if (fader == null) {
			return;
		}

		fadingParams.mode = fadingMode;

		fader.Fading(fadingParams);
	}
	
	protected override void DoAwake() {
		base.DoAwake();

		// Starts from a copy of the configured fading settings, which the mode-based Run overload
		// then adjusts.
		fadingParams = AppSettings.Instance.Effect.fading.ShallowCopy();

		Messenger.AddListener<MageAppFadingMode>("mg_uiRunFading", OnFading);
	}

	protected override void DoDestroy() {
		if (Messenger.eventTable.ContainsKey("mg_uiRunFading")) {
			Messenger.RemoveListener<MageAppFadingMode>("mg_uiRunFading", OnFading);
		}
	}
}
