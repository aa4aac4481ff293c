/*
 * Toggles background music with a sliding switch. DoAwake finds the music controller and the child
 * named slider, derives the on and off slider positions, and places the slider according to the
 * saved BckgMusic preference (default on). Each accepted touch flips the state, fades the music
 * and tweens the slider; further touches are refused until that tween completes.
 */
using UnityEngine;
using Holoville.HOTween;

public class MusicSlider : ButtonWidget {
    public float sliderTime = 0.5f;

    private Vector3 _onPosSlider;
    private Vector3 _offPosSlider;
    private BckgMusicController _musicController;
    private AppState _appState;
    private Transform _sliderTr;
    private bool _isOn;

    private void OnCompleteMovement() {
        widgetSettings.canExecute = true;
    }

    protected override void DoAwake() {
        var musicObj = GameObject.Find("Music");

        if (musicObj == null) {
            enabled = false;
            return;
        }

        _appState = GlobalSingletonBehaviourStd<AppState>.Instance;
        _musicController = musicObj.GetComponent<BckgMusicController>();

        if (_musicController == null) {
            enabled = false;
            return;
        }

        _sliderTr = transform.Find("slider");
        
        if (_sliderTr == null) {
            enabled = false;
            return;
        }

        _onPosSlider = _sliderTr.localPosition;
        _offPosSlider = _onPosSlider;
        // The off position lies left of the on position by the slider's width plus 18 units.
        _offPosSlider.x -= _sliderTr.GetComponent<Renderer>().bounds.size.x + 18;
        _isOn = PlayerPrefsAddon.GetBool("BckgMusic", true);

        if (_isOn) {
            _sliderTr.localPosition = _onPosSlider;
        } else {
            _sliderTr.localPosition = _offPosSlider;
        }
    }

    protected override bool DoBreakTouch() {
        return _appState.lockWidgets;
    }

    protected override void DoTouch() {
        if (!widgetSettings.canExecute || _appState.lockWidgets) {
            return;
        }

        // Blocks further touches until OnCompleteMovement runs at the end of the slide.
        widgetSettings.canExecute = false;
        _isOn = !_isOn;

        if (_isOn) {
            // The music fade takes 0.1 s less than the slide, for example 0.4 s when sliderTime is
            // 0.5.
            _musicController.FadeIn(sliderTime - 0.1f);
            HOTween.To(_sliderTr, sliderTime, new TweenParms().Prop("localPosition", _onPosSlider).OnComplete(OnCompleteMovement));
        } else {
            _musicController.FadeOut(sliderTime - 0.1f);
            HOTween.To(_sliderTr, sliderTime, new TweenParms().Prop("localPosition", _offPosSlider).OnComplete(OnCompleteMovement));
        }
    }
}
