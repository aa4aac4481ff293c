/*
 * Drives a drop-down language picker. While closed, only the object of the current language is
 * visible. A tap lays the language objects out in a column with the current one first, then slides
 * the form's bottom down and reveals each language as the bottom passes it. A second tap picks the
 * language under the touch, fades out the rest and the form, and animates the chosen object back
 * to the top while storing its name as the app's current language. The tap handler starts the
 * animations, Update advances them through _timer and the _isOpening and _isClosing flags, and two
 * box colliders take turns receiving taps.
 */
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;

public class LangSelection : MonoBehaviour {
    /// <summary>
    /// World-space distance that the form's bottom stops below the position of the last listed
    /// language.
    /// </summary>
    public float bottomPanelShift = 10.0f;
    public Renderer formTopRend;                 // renderer that has the form's top
    public Renderer formCenterRend;              // renderer that has the form's center
    public Transform formBottomTr;               // transform of the form's bottom
    public Transform langsPTr;                   // parent obj of languages renderers
    /// <summary>
    /// Enum values whose names must match the names of langsPTr's children; Start disables the
    /// component unless the array length equals that child count. The array order is the listing
    /// order of the languages after the current one.
    /// </summary>
    public MageAppUILang[] langOrder = new MageAppUILang[11];
    public float shiftBtwLangs = 18.0f;          // shift between languages main points
    public float openingTime = 0.5f;            // time of opening, seconds
    public float closingFirstPhaseTime = 0.4f;  // time of closing first phase, seconds
    public float closingSecondPhaseTime = 0.4f; // time of closing second phase, seconds
    public GameObject lockerObj;

    private int _langsNumber;
    private List<string> _langStrOrder;
    private List<Transform> _langsTrs;           // the current lang first, then the rest
    private Material _mainLangMat;               // material of a chosen lang-obj
    private int _selectionIndex;                 // index of selection that is showing now
    private int _chosenIndex;                    // index of a chosen lang-obj
    private float _worldToScrMultiplier;         // to shift langs objects in a pixel distanse
    /// <summary>
    /// Box colliders switched by ActivateColliders; after the swap in Start, index 0 is the tap
    /// area of the closed picker and index 1 is the tap area of the open list.
    /// </summary>
    private BoxCollider[] _collider;
    private Material _formTopMat;
    private Material _formBottomMat;
    private Material _formCenterMat;
    /// <summary>
    /// Start and end world positions of formBottomTr's slide during opening; only the end
    /// position's y is changed, in SortAndPrepareLangs.
    /// </summary>
    private Vector3 _formTopStartPos;
    private Vector3 _formTopEndPos;
    private float _formPxlWidth;
    /// <summary>
    /// Per-language tap areas in screen pixels (origin bottom-left, as pointer positions use),
    /// indexed like _langsTrs; _guiRects holds the same areas with y measured down from the top of
    /// the screen.
    /// </summary>
    private Rect[] _inputRects;
    private Rect[] _guiRects;

    private bool _selectionIsOpened;
    private bool _isOpening;
    private bool _isClosing;
    /// <summary>
    /// True from a tap on another language until the choice is written to AppState, either by the
    /// close animation or by OnDestroy.
    /// </summary>
    private bool _unsavedChanges;
    /// <summary>
    /// Counts seconds since opening began while _isOpening is set; while closing, it instead runs
    /// from 0 to 1 as a fraction of closingSecondPhaseTime.
    /// </summary>
    private float _timer;

    /// <summary>
    /// With two colliders, ActivateColliders(0, true) enables the closed-state collider and
    /// disables the other, (1, true) does the reverse, and (-1, false) switches both off so that no
    /// tap is taken during an animation.
    /// </summary>
    private void ActivateColliders(int index, bool enable) {
        // index == -1 for all, index >= 0 for a specific one; the other one is != index
        if (index < 0 || index >= _collider.Length) {
            foreach (var col in _collider) {
                col.enabled = enable;
            }
        } else {
            _collider[index].enabled = enable;
            _collider[_collider.Length - index - 1].enabled = !enable;
        }
    }

    /// <summary>
    /// Sets alpha 0 on every renderer under langsPTr, optionally skipping the one named after the
    /// current language. A material without a _Color property first gets the alpha shader, so that
    /// the alpha write takes effect.
    /// </summary>
    private void HideLangs(bool excludeActive) {
        var langs = langsPTr.GetComponentsInChildren<Renderer>();

        foreach(var lang in langs) {
            if (!lang.material.HasProperty("_Color")) {
                lang.material.shader = ShadersKeeper.AlphaShader;
            }

            if (excludeActive && lang.name == GlobalSingletonBehaviourStd<AppState>.Instance.CurrentLangStr) {
                continue;
            }

            var color = lang.material.color;
            color.a = 0.0f;
            lang.material.color = color;
        }
    }

    /// <summary>
    /// Sets the alpha of all three form materials. A time of 0.01 s or less applies it at once
    /// (callers pass -1); otherwise each colour is tweened to the target alpha over that time.
    /// </summary>
    private void HideForm(float alpha, float time) {
        var color = _formTopMat.color;

        if (time <= 0.01f) {
            color.a = alpha;
            _formTopMat.color = color;

            color = _formBottomMat.color;
            color.a = alpha;
            _formBottomMat.color = color;

            color = _formCenterMat.color;
            color.a = alpha;
            _formCenterMat.color = color;
        } else {
            color.a = alpha;
            HOTween.To(_formTopMat, time, new TweenParms().Prop("color", color));

            color = _formBottomMat.color;
            color.a = alpha;
            HOTween.To(_formBottomMat, time, new TweenParms().Prop("color", color));

            color = _formCenterMat.color;
            color.a = alpha;
            HOTween.To(_formCenterMat, time, new TweenParms().Prop("color", color));
        }
    }

    /// <summary>
    /// Puts the picker into its closed state: the form is invisible, its bottom is back at local
    /// (2, 0, 0), the current language object sits at langsPTr's position, all other languages are
    /// transparent, and only collider 0 takes taps. Needs the form materials that Start caches.
    /// </summary>
    private void PrepareObjects() {
        if (!_formTopMat.HasProperty("_Color")) {
            _formTopMat.shader = ShadersKeeper.AlphaShader;
        }

        if (!_formBottomMat.HasProperty("_Color")) {
            _formBottomMat.shader = ShadersKeeper.AlphaShader;
        }

        if (!_formCenterMat.HasProperty("_Color")) {
            _formCenterMat.shader = ShadersKeeper.AlphaShader;
        }

        HideForm(0.0f, -1.0f);
        formBottomTr.localPosition = new Vector3(2.0f, 0.0f, 0.0f);

        // Language objects are found by child name, so a child must be named exactly like the
        // current language string, or the component disables itself.
        var chosenTr = langsPTr.Find(GlobalSingletonBehaviourStd<AppState>.Instance.CurrentLangStr);
        
        if (chosenTr == null) {
            if (Debug.isDebugBuild) {
                Debug.Log("This object is unsuitable for lang list sorting! At " + Time.time);
            }

            enabled = false;
            return;
        }

        chosenTr.position = langsPTr.position;
        HideLangs(true);
        ActivateColliders(0, true);
    }

    /// <summary>
    /// Builds the open list: the current language comes first, then the others in langOrder order,
    /// each placed below the previous one and given a tap rect of matching height.
    /// </summary>
    private void SortAndPrepareLangs() {
        var sortedOrder = new List<string>(_langStrOrder);

        if (!sortedOrder.Contains(GlobalSingletonBehaviourStd<AppState>.Instance.CurrentLangStr)) {
            if (Debug.isDebugBuild) {
                Debug.Log("This object is unsuitable for lang list sorting! At " + Time.time);
            }

            enabled = false;
            return;
        }

        // Moves the current language to the front; for example, order [A, B, C] with current
        // language B becomes [B, A, C].
        sortedOrder.RemoveAt(sortedOrder.IndexOf(GlobalSingletonBehaviourStd<AppState>.Instance.CurrentLangStr));
        sortedOrder.Insert(0, GlobalSingletonBehaviourStd<AppState>.Instance.CurrentLangStr);
        _langsTrs.Clear();
        // way tracks, in world y, the next free edge going down the column; wayScr tracks the same
        // edge in screen pixels, with x moved 10 px left so that the tap rect starts a little left
        // of the column.
        var way = langsPTr.position;
        var wayScr = Camera.main.WorldToScreenPoint(way);
        wayScr.x -= 10.0f;
        var currLang = langsPTr.Find(GlobalSingletonBehaviourStd<AppState>.Instance.CurrentLangStr);

        // Each language is centred half its height below way, then way drops by the other half
        // plus shiftBtwLangs. With heights of 20 and shiftBtwLangs 18, the first language stays at
        // y 0 and way goes to -28; the second is centred at -38 and way goes to -76.
        for (int i = 0; i < _langsNumber; i++) {
            // Index 0 is the current language, which PrepareObjects already placed at langsPTr's
            // position, so it is not moved.
            if (i != 0) {
                currLang = langsPTr.Find(sortedOrder[i]);
                way.y -= currLang.GetComponent<Renderer>().bounds.size.y * 0.5f;
                currLang.position = way;
            }

            way.y -= currLang.GetComponent<Renderer>().bounds.size.y * 0.5f + shiftBtwLangs;
            _langsTrs.Add(currLang);
            // The tap rect spans the language's height plus the gap, in pixels, centred on the
            // language. At 2 px per unit and height 20 it is 76 px tall, and consecutive rects
            // abut.
            wayScr.y -= (currLang.GetComponent<Renderer>().bounds.size.y + shiftBtwLangs) * _worldToScrMultiplier * 0.5f;
            _inputRects[i] = new Rect(wayScr.x, wayScr.y, _formPxlWidth, (currLang.GetComponent<Renderer>().bounds.size.y + shiftBtwLangs) * _worldToScrMultiplier);
            wayScr.y -= (currLang.GetComponent<Renderer>().bounds.size.y + shiftBtwLangs) * _worldToScrMultiplier * 0.5f;
            // Converts to GUI coordinates, whose y runs down from the top edge of the screen.
            _guiRects[i] = new Rect(_inputRects[i].xMin, Screen.height - _inputRects[i].yMax, _inputRects[i].width, _inputRects[i].height);

            // Languages other than the current one start transparent and scaled to zero in x and
            // y; Update fades and scales them in as the form reaches them.
            if (i != 0) {
                if (!currLang.GetComponent<Renderer>().material.HasProperty("_Color")) {
                    currLang.GetComponent<Renderer>().material.shader = ShadersKeeper.AlphaShader;
                }

                var color = currLang.GetComponent<Renderer>().material.color;
                color.a = 0.0f;
                currLang.GetComponent<Renderer>().material.color = color;
                currLang.localScale = new Vector3(0.0f, 0.0f, currLang.localScale.z);
            }
        }

        _formTopEndPos.y = _langsTrs[_langsNumber - 1].position.y - bottomPanelShift;
    }

    /// <summary>
    /// Returns the index of the first tap rect that contains the pointer, or -1 when the touch is
    /// outside all of them.
    /// </summary>
    private int GetLangIndexByTouch() {
        var touchPos = InputMT.mousePosition;
        var result = -1;

        for (int i = 0; i < _langsNumber; i++) {
            if (_inputRects[i].Contains(new Vector2(touchPos.x, touchPos.y))) {
                result = i;
                break;
            }
        }

        return result;
    }

    /// <summary>
    /// Shows the form at full alpha at once and starts the timed reveal that Update runs from the
    /// first language onward.
    /// </summary>
    private void OpenSelection() {
        HideForm(1.0f, -1f);
        _selectionIndex = 0;
        _timer = 0.0f;
        _isOpening = true;
    }

    /// <summary>
    /// Fades out every language except the chosen one, and fades the form, over 80% of
    /// closingFirstPhaseTime, then animates the chosen object. If the chosen language is already
    /// current, the _V pulse in Update starts at once; otherwise the object first shrinks, grows
    /// and flies back to the top.
    /// </summary>
    private void CloseSelection() {
        var langs = langsPTr.GetComponentsInChildren<Renderer>();

        foreach (var lang in langs) {
            if (lang.name == _langsTrs[_chosenIndex].name) {
                continue;
            }

            if (!lang.material.HasProperty("_Color")) {
                lang.material.shader = ShadersKeeper.AlphaShader;
            }
            
            var color = lang.material.color;
            color.a = 0.0f;
            HOTween.To(lang.material, closingFirstPhaseTime * 0.8f, new TweenParms().Prop("color", color));
        }

        HideForm(0.0f, closingFirstPhaseTime * 0.8f);
        var langTweenSeq = new Sequence();

        // Index 0 is the current language, so nothing moves and no new language is stored.
        if (_chosenIndex == 0) {
            _mainLangMat.shader = ShadersKeeper.HSVShader;
            _mainLangMat.SetFloat("_V", 0.0f);
            _timer = 0.0f;
            _isClosing = true;
        } else {
            // Two scale steps take 40% and 60% of closingFirstPhaseTime, for example 0.16 s and
            // 0.24 s for 0.4. After them, the callback switches the material to the HSV shader and
            // hands the _V pulse to Update.
            langTweenSeq.Append(HOTween.To(_langsTrs[_chosenIndex], closingFirstPhaseTime * 0.4f, new TweenParms().Prop("localScale", new Vector3(0.95f, 0.95f, _langsTrs[_chosenIndex].localScale.z))));
            langTweenSeq.Append(HOTween.To(_langsTrs[_chosenIndex], closingFirstPhaseTime * 0.6f, new TweenParms().Prop("localScale", new Vector3(1.1f, 1.1f, _langsTrs[_chosenIndex].localScale.z))));

            langTweenSeq.AppendCallback(() => {
                _mainLangMat.shader = ShadersKeeper.HSVShader;
                _mainLangMat.SetFloat("_V", 0.0f);
                _timer = 0.0f;
                _isClosing = true;
            });

            // A parallel sequence moves the object: after the same 40% delay it swings to a point
            // 5 units right of and 5 units below langsPTr with an ease-in-back, stores the chosen
            // name, then returns to langsPTr's position over half of closingSecondPhaseTime.
            var langTweenSeq2 = new Sequence();
            langTweenSeq2.AppendInterval(closingFirstPhaseTime * 0.4f);
            langTweenSeq2.Append(HOTween.To(_langsTrs[_chosenIndex], closingFirstPhaseTime * 0.6f, new TweenParms().Prop("position", new Vector3(langsPTr.transform.position.x + 5, langsPTr.transform.position.y - 5, langsPTr.transform.position.z)).Ease(EaseType.EaseInBack)));

            langTweenSeq2.AppendCallback(() => {
                // The name is stored at the end of the first phase, a full closingSecondPhaseTime
                // before the pulse in Update ends, so HideLangs(true) there keeps this object
                // visible rather than the old one.
                GlobalSingletonBehaviourStd<AppState>.Instance.CurrentLangStr = _langsTrs[_chosenIndex].name;
                _unsavedChanges = false;
            });

            langTweenSeq2.Append(HOTween.To(_langsTrs[_chosenIndex], closingSecondPhaseTime * 0.5f, new TweenParms().Prop("position", langsPTr.transform.position)));
            langTweenSeq2.Play();
        }

        // Both cases end with a scale bounce to 0.9 and then 1.0, each step taking half of
        // closingSecondPhaseTime; for a new language this bounce follows the 1.1 step.
        langTweenSeq.Append(HOTween.To(_langsTrs[_chosenIndex], closingSecondPhaseTime * 0.5f, new TweenParms().Prop("localScale", new Vector3(0.9f, 0.9f, _langsTrs[_chosenIndex].localScale.z))));
        langTweenSeq.Append(HOTween.To(_langsTrs[_chosenIndex], closingSecondPhaseTime * 0.5f, new TweenParms().Prop("localScale", new Vector3(1.0f, 1.0f, _langsTrs[_chosenIndex].localScale.z))));
        langTweenSeq.Play();
    }

    /// <summary>
    /// Validates the setup and caches the colliders, the language names, the pixel scale and the
    /// form materials. Any failed check logs a message in debug builds and disables the component.
    /// </summary>
    private void Start() {
        if (formTopRend == null || formBottomTr == null || langsPTr == null || langOrder.Length != langsPTr.childCount) {
            if (Debug.isDebugBuild) {
                Debug.Log("This object is unsuitable for lang list sorting! At " + Time.time);
            }

            enabled = false;
            return;
        }

        _collider = GetComponents<BoxCollider>();

        if (_collider == null || _collider.Length < 2) {
            if (Debug.isDebugBuild) {
                Debug.Log("This object is unsuitable for lang list sorting! At " + Time.time);
            }

            enabled = false;
            return;
        }

        // Swaps the pair when the first collider is off-centre in x, so that a centred second
        // collider becomes index 0, the closed-state tap area.
        if (!Mathf.Approximately(_collider[0].center.x, 0.0f)) {
            var intermediate = _collider[1];
            _collider[1] = _collider[0];
            _collider[0] = intermediate;
        }

        _collider[0].enabled = false;
        _collider[1].enabled = false;
        _langsNumber = langOrder.Length;
        _langsTrs = new List<Transform>();
        _langStrOrder = new List<string>();

        for (int i = 0; i < _langsNumber; i++) {
            // Child objects are later looked up by these enum names.
            _langStrOrder.Add(System.Enum.GetName(typeof(MageAppUILang), langOrder[i]));
        }

        _inputRects = new Rect[_langsNumber];
        _guiRects = new Rect[_langsNumber];
        // Pixels per world unit for an orthographic camera; for example, a screen 1080 px high
        // with orthographicSize 5 gives 108.
        _worldToScrMultiplier = Screen.height / (Camera.main.orthographicSize * 2.0f);
        // Captured before PrepareObjects moves formBottomTr, so opening slides from the bottom's
        // scene position.
        _formTopStartPos = formBottomTr.position;
        _formTopEndPos = _formTopStartPos;
        _formPxlWidth = formTopRend.bounds.size.x * _worldToScrMultiplier;
        _formTopMat = formTopRend.material;
        _formCenterMat = formCenterRend.material;
        _formBottomMat = formBottomTr.GetComponent<Renderer>().material;

        if (_formTopMat == null || _formCenterMat == null || _formBottomMat == null) {
            if (Debug.isDebugBuild) {
                Debug.Log("This object is unsuitable for lang list sorting! At " + Time.time);
            }

            enabled = false;
            return;
        }

        _selectionIsOpened = false;
        PrepareObjects();
    }

    /// <summary>
    /// Handles taps on this object. All colliders go off and the locker object is shown until the
    /// animation finishes. When the list is closed, the handler builds and opens it; when open, it
    /// picks the tapped language and treats a miss as the current one (index 0).
    /// </summary>
    private void OnMouseUpAsButtonMT() {
        ActivateColliders(-1, false);
        MgAudioHelper.Click(1.0f);

        if (lockerObj != null) {
            lockerObj.SetActive(true);
        }

        if (_selectionIsOpened) {
            _chosenIndex = GetLangIndexByTouch();

            if (_chosenIndex == -1) {
                _chosenIndex = 0;
            }
            
            if (_chosenIndex != 0) {
                _unsavedChanges = true;
            }

            // Cached for the _V pulse that Update drives once closing reaches its second phase.
            _mainLangMat = _langsTrs[_chosenIndex].GetComponent<Renderer>().material;
            CloseSelection();
        } else {
            SortAndPrepareLangs();
            OpenSelection();
        }
    }

    private void Update() {
        // Opening lerps the form's bottom from start to end over openingTime, and Lerp clamps at
        // the end; for example, the bottom is halfway at 0.25 s when openingTime is 0.5.
        if (_isOpening) {
            _timer += Time.deltaTime;
            var formCurrPos = Vector3.Lerp(_formTopStartPos, _formTopEndPos, _timer / openingTime);
            formBottomTr.position = formCurrPos;
            var i = _selectionIndex;

            // Reveals, in list order, every language that the bottom has reached or passed this
            // frame; each one fades to full alpha in 0.2 s and scales to 1.05, then back to 1.
            for (; i < _langsNumber; i++) {
                if ((_selectionIndex < _langsNumber) && (formCurrPos.y <= _langsTrs[_selectionIndex].position.y)) {
                    var color = _langsTrs[_selectionIndex].GetComponent<Renderer>().material.color;
                    color.a = 1.0f;
                    HOTween.To(_langsTrs[_selectionIndex].GetComponent<Renderer>().material, 0.2f, new TweenParms().Prop("color", color));

                    var langTweenSeq = new Sequence();
                    langTweenSeq.Append(HOTween.To(_langsTrs[_selectionIndex], 0.2f, new TweenParms().Prop("localScale", new Vector3(1.05f, 1.05f, _langsTrs[_selectionIndex].localScale.z))));
                    langTweenSeq.Append(HOTween.To(_langsTrs[_selectionIndex], 0.1f, new TweenParms().Prop("localScale", new Vector3(1.0f, 1.0f, _langsTrs[_selectionIndex].localScale.z))));
                    langTweenSeq.Play();
                    _selectionIndex++;
                }
            }

            // When opening is done, the open-state collider takes taps and the locker is hidden.
            if (_timer >= openingTime) {
                _isOpening = false;
                _selectionIsOpened = true;
                ActivateColliders(1, true);

                if (lockerObj != null) {
                    lockerObj.SetActive(false);
                }
            }
        }

        if (_isClosing) {
            // Here _timer is a 0 to 1 fraction; PingPong(_timer * 2, 1) takes _V from 0 up to 1 at
            // the midpoint and back to 0 at the end.
            _timer += Time.deltaTime / closingSecondPhaseTime;

            // When closing is done, the chosen object returns to unit scale and the closed state
            // from PrepareObjects is restored, except for the repositioning.
            if (_timer >= 1.0f) {
                _isClosing = false;
                _selectionIsOpened = false;
                _langsTrs[_chosenIndex].localScale = Vector3.one;
                HideLangs(true);
                HideForm(0.0f, -1f);
                ActivateColliders(0, true);

                if (lockerObj != null) {
                    lockerObj.SetActive(false);
                }
            } else {
                _mainLangMat.SetFloat("_V", Mathf.PingPong(_timer * 2.0f, 1.0f));
            }
        }
    }

    /// <summary>
    /// Kills every running HOTween tween, not only this object's, then stores a chosen language
    /// whose close animation did not reach its storing callback.
    /// </summary>
    private void OnDestroy() {
        HOTween.Kill();

        if (_unsavedChanges && (_chosenIndex >= 0) && (_chosenIndex < _langsNumber)) {
            GlobalSingletonBehaviourStd<AppState>.Instance.CurrentLangStr = _langsTrs[_chosenIndex].name;
        }
    }
}
