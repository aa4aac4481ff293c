/*
 * Opens and closes a panel on each touch. Each block with all three transforms slides its parentTr
 * between the unvisTr and visTr positions, and each effect with a material fades between
 * transparent and its original colour. Every tween calls OnCompleteMoving, which counts
 * completions and flips _isOpened once all have finished, so the state changes only after the
 * whole animation. Both lockers are shown while animating, and selectLockerObj also stays on while
 * the panel is closed.
 */
using UnityEngine;
using Holoville.HOTween;

public class SettingsLangOpener : ButtonWidget {
    [System.Serializable]
    public class BlockData {
        public Transform parentTr;
        public Transform visTr;
        public EaseType visEase;
        public Transform unvisTr;
        public EaseType unvisEase;

        public BlockData() { }
    }

    [System.Serializable]
    public class EffectData {
        public Renderer rend;
        public float openingDelay;
        public float openingTime;
        public float closingDelay;
        public float closingTime;

        public EffectData() { }
    }

    /// <summary>
    /// Runtime colour range of one effect; mat stays null when the renderer is missing or has no
    /// material, and such an effect is skipped everywhere.
    /// </summary>
    private class EffectSpecData {
        public Material mat;
        public Color minColor;
        public Color maxColor;

        public EffectSpecData(EffectData data) {
            if (data.rend == null) {
                return;
            }

            mat = data.rend.material;

            if (mat == null) {
                return;
            }

            if (!mat.HasProperty("_Color")) {
                mat.shader = ShadersKeeper.AlphaShader;
            }

            // The original colour is the opening target and a fully transparent copy is the
            // closing target, which is applied immediately.
            maxColor = mat.color;
            minColor = maxColor;
            minColor.a = 0.0f;
            Minimize();
        }

        public void Minimize() {
            if (mat != null) {
                mat.color = minColor;
            }
        }
    }

    public BlockData[] blocks;
    public float openingTime;
    public float closingTime;
    public EffectData[] effects;
    public GameObject selectLockerObj;
    public GameObject viewLockerObj;

    private bool _isOpened;
    /// <summary>
    /// _elementsCounter counts completed tweens of the current run; _elementsNumber is how many
    /// tweens one run starts, which is blocks with all three transforms plus effects with a
    /// material.
    /// </summary>
    private int _elementsCounter;
    private int _elementsNumber;
    private EffectSpecData[] _effects;

    private void OnCompleteMoving() {
        _elementsCounter++;

        // When the last tween is done, the state flips, the view locker is dropped, and the select
        // locker is dropped only when the panel is now open.
        if (_elementsCounter >= _elementsNumber) {
            _isOpened = !_isOpened;

            if (viewLockerObj != null) {
                viewLockerObj.SetActive(false);
            }

            if (_isOpened && (selectLockerObj != null)) {
                selectLockerObj.SetActive(false);
            }
        }
    }

    private void OnEnable() {
        if ((blocks == null) || (blocks.Length == 0)) {
            enabled = false;
            return;
        }

        // Resets to the closed state with every block at its hidden position.
        _isOpened = false;
        _elementsNumber = 0;

        foreach (var element in blocks) {
            if ((element.parentTr != null) && (element.unvisTr != null) && (element.visTr != null)) {
                element.parentTr.position = element.unvisTr.position;
                _elementsNumber++;
            }
        }

        // Built only on the first enable, so maxColor is the material colour at that time.
        if (_effects == null) {
            _effects = new EffectSpecData[effects.Length];

            for (int i = 0; i < effects.Length; i++) {
                _effects[i] = new EffectSpecData(effects[i]);
            }
        }

        for (int i = 0; i < _effects.Length; i++) {
            if (_effects[i].mat != null) {
                _effects[i].Minimize();
                _elementsNumber++;
            }
        }

        if (viewLockerObj != null) {
            viewLockerObj.SetActive(false);
        }

        if (selectLockerObj != null) {
            selectLockerObj.SetActive(true);
        }
    }

    protected override void DoTouch() {
        if (viewLockerObj != null) {
            viewLockerObj.SetActive(true);
        }

        if (selectLockerObj != null) {
            selectLockerObj.SetActive(true);
        }

        _elementsCounter = 0;

        foreach (var element in blocks) {
            if ((element.parentTr != null) && (element.unvisTr != null) && (element.visTr != null)) {
                // The direction comes from the state before this touch; _isOpened flips only after
                // all tweens report back.
                if (_isOpened) {
                    HOTween.To(element.parentTr, closingTime, new TweenParms().Prop("position", element.unvisTr.position).Ease(element.unvisEase).OnComplete(OnCompleteMoving));
                } else {
                    HOTween.To(element.parentTr, openingTime, new TweenParms().Prop("position", element.visTr.position).Ease(element.visEase).OnComplete(OnCompleteMoving));
                }
            }
        }

        for (int i = 0; i < effects.Length; i++) {
            if (_effects[i].mat != null) {
                if (_isOpened) {
                    // Effects use their own delays and durations for each direction, while blocks
                    // share openingTime and closingTime.
                    HOTween.To(_effects[i].mat, effects[i].closingTime, new TweenParms().Prop("color", _effects[i].minColor).Delay(effects[i].closingDelay).OnComplete(OnCompleteMoving));
                } else {
                    HOTween.To(_effects[i].mat, effects[i].openingTime, new TweenParms().Prop("color", _effects[i].maxColor).Delay(effects[i].openingDelay).OnComplete(OnCompleteMoving));
                }
            }
        }
    }

    private void OnDisable() {
        foreach (var element in blocks) {
            if ((element.parentTr != null) && (element.unvisTr != null) && (element.visTr != null)) {
                // Kills the tweens of this component's targets, so no OnCompleteMoving arrives for
                // them while disabled.
                HOTween.Kill(element.parentTr);
            }
        }

        for (int i = 0; i < effects.Length; i++) {
            if (_effects[i].mat != null) {
                HOTween.Kill(_effects[i].mat);
            }
        }
    }

    protected override void DoDestroy() {
        // Dropping the cache makes a later OnEnable rebuild it.
        _effects = null;
    }
}
