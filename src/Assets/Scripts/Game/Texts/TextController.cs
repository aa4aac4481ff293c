/*
 * Shows one page's text in a framed block that slides down from above the screen and back up
 * again. A page-change message loads an XML text asset for the active pack and page; its position
 * mark puts the block against the left or the right side bar. HOTween moves the whole block, and
 * child positions are set in world space before each drop-in. Text stays hidden for every UI
 * language except ru. Awake reads settings and subscribes to messages, Start measures the child
 * textures and edges, and OnDestroy unsubscribes.
 */
using UnityEngine;
using System;
using System.Xml;
using System.Collections;
using Holoville.HOTween;

/// <summary>
/// The block's root must have a TextMesh in its children and child transforms named "frame" and
/// "background". If any is missing, Start logs an error and stops before the edges are set.
/// </summary>
public class TextController : MonoBehaviour {

    // 135 - width of side bars
    private const float SIDE_BAR_WIDTH = 135f;

    /*
     * Game settings
     */
    AppSettings.ThisAppSettings _wocSettings;

    // Left and right text edges
    float _leftEdge;
    /// <summary>
    /// Set in Start only for BigDevice and SmallDevice, otherwise it stays 0. On the first
    /// placement on a BigDevice it is replaced by the x of "topframe_right" minus 50.
    /// </summary>
    float _rightEdge;

    // Top text edge
    float _topEdge;

    // Offset is an inner distance between a text and a background of text block
    private Offset TEXT_OFFSET;

    /// <summary>
    /// True once a page has been requested for the current screen, even while text is hidden.
    /// ChangeText uses it to choose a page swap (hide, then drop in again) over a scene entry.
    /// OnShowNextScreen clears it when the block leaves for the puzzle.
    /// </summary>
    bool _isActive;

    // Currently loaded text pack
    PacksManager.NamesEnum _activePackName;

    // Active page which is being loaded
    int _activePageIndex;

    // A game object which holds text
    TextMesh _textComponent;

    // A game object which holds behind-text frame
    Transform _frameTransform;

    // Text background size
    Vector2 _bckgSize;

    // Frame size
    Vector2 _frameSize;

    /// <summary>
    /// True when the current UI language is not ru; LoadText then records the page without loading
    /// it.
    /// </summary>
    bool _noText;

    // Curent lang of UI
    private MageAppUILang _currentLang;

    // MEASURES
    private float _loadingTime;

    // Tween animation 
    private EaseType _easeType = EaseType.EaseOutQuint;
    /// <summary>
    /// Duration in seconds of both tweens run on a language change, hiding and reshowing.
    /// </summary>
    private float _noTextTime = .4f;
    /// <summary>
    /// Only the first scene entry waits in a coroutine and reads the "topframe_right" edge; later
    /// entries pass the wait to the tween as a delay.
    /// </summary>
    private bool _firstRun = true;
    /// <summary>
    /// Saved when puzzling starts and restored when it ends. If the end message comes first, this
    /// is still Vector3.zero.
    /// </summary>
    private Vector3 _fixedPosition;

	/****************************************************************************/
	/*                                                                          */
	/*  methods                                                                 */
	/*                                                                          */
	/****************************************************************************/
    
    IEnumerator AsyncTextLoad(int chosenPageIndex)
    {
        // Path is content root + pack name + texts folder + page index, so page 3 ends in "3".
        string path = _wocSettings.uriContent + PacksManager.NamesDictionary[_activePackName].name + _wocSettings.uriTexts + chosenPageIndex;
        float startTime = Time.time;
        // Time spent waiting here, counted in frames, is part of _loadingTime and shortens the
        // entry delay in ChangeText.
        ResourceRequest asyncLoader = Resources.LoadAsync(path);
        
        // Wait until data is loaded
        while (!asyncLoader.isDone)            
        {
            yield return null;
        }

        TextAsset textAsset = null;
        // If the async request yields no asset, a synchronous Resources.Load is tried once more
        // before giving up.
        if (asyncLoader.asset == null)
        {
            textAsset = Resources.Load(path) as TextAsset;
            if (textAsset == null)
            {
                if (Debug.isDebugBuild)
                    Debug.LogWarning("Can not find file by path: " + path);
                // Ends the coroutine without calling ChangeText, so the block keeps its previous
                // text and position.
                yield break;
            }
        }
        else
        {
            textAsset = asyncLoader.asset as TextAsset;
        }
        
        XmlDocument xmlDoc = new XmlDocument();
        // A null resolver keeps LoadXml from fetching any external DTD or entity referenced by the
        // asset.
        xmlDoc.XmlResolver = null;
        xmlDoc.LoadXml(textAsset.text);

        XmlNode mage = xmlDoc.SelectSingleNode("Mage");
        // Root element "Mage" must contain "positionMark" and "text"; a missing node or
        // non-numeric mark throws here and ends the coroutine.
        int positionMark = Convert.ToInt32(mage["positionMark"].InnerText);
        string text = mage["text"].InnerText;
        // Includes parse time as well as the wait for the asset.
        _loadingTime = Time.time - startTime;
        ChangeText(positionMark, text);
    }

    /// <summary>
    /// Only stores the pack name for later path building; the touch type is ignored and nothing
    /// reloads.
    /// </summary>
    void OnActivateNewPack(PacksManager.NamesEnum chosenPackName, TouchManager.TouchType touchType)
    {
        _activePackName = chosenPackName;
    }

    void OnShowNextScreen(EnumLibrary.ScreenType scrType)
    {
        if (scrType == EnumLibrary.ScreenType.Puzzle)
        {
            // Waits 0.1 of the scene time, then rises for 0.6 of it, so it is off-screen after 0.7
            // of the scene change.
            HOTween.To(gameObject.transform, _wocSettings.changingSceneTime * .6f,
                        new TweenParms()
                        .Prop("position", new Vector3(gameObject.transform.position.x, CamerasManager.main.ScreenRectInUnits.yMax + _bckgSize.y,
                                                        gameObject.transform.position.z))
                        .Delay(_wocSettings.changingSceneTime * .1f)
                        );
            // The next ChangeText will run the scene-entry path instead of the page swap.
            _isActive = false;
        }
    }

    void OnLangUI(MageAppUILang newLang)
    {
        // A repeated language changes nothing, not even _noText.
        if (newLang == this._currentLang)
        {
            return;
        }

        // True means text must be hidden; only ru shows it.
        bool newTextState = newLang != MageAppUILang.ru;

        if (this._isActive)
        {
            // Hides a block that is on screen; moving between two non-ru languages skips this
            // because _noText is already true.
            if (newTextState && !_noText)
            {
                HOTween.To(gameObject.transform, this._noTextTime, 
                    new TweenParms().
                    Prop("position", new Vector3(
                        gameObject.transform.position.x,
                        CamerasManager.main.ScreenRectInUnits.yMax + this._bckgSize.y,
                        gameObject.transform.position.z)));
            }

            // Switching to ru while text was hidden loads the stored page synchronously. _noText
            // is updated only after this.
            if (!newTextState && this._noText)
            {
                // Need to show text
                this.LoadAndShowText();
            }
        }

        // When _isActive is false only these flags change, and the next LoadText decides whether
        // to load.
        this._noText = newTextState;
        this._currentLang = newLang;
    }

	/****************************************************************************/
	/*  unity methods                                                           */
	/****************************************************************************/

    void Awake()
    {
        _wocSettings = AppSettings.Instance.thisApp;

        // Runs before the listener is added so _noText matches the language at startup. If the
        // current language equals the field's default value, the call returns at once and _noText
        // keeps its initial false.
        this.OnLangUI(GlobalSingletonBehaviourStd<AppState>.Instance.CurrentLang);
        Messenger.AddListener<MageAppUILang>(AppState.EventTypes.langUI, this.OnLangUI);

        Messenger.AddListener<PacksManager.NamesEnum, TouchManager.TouchType>(EnumLibrary.Notifications[EnumLibrary.NotificationType.ActivateNewPack], OnActivateNewPack);
        // Notifications
        Messenger.AddListener<int>(EnumLibrary.Notifications[EnumLibrary.NotificationType.ChangePage], LoadText);
        Messenger.AddListener<EnumLibrary.ScreenType>(EnumLibrary.Notifications[EnumLibrary.NotificationType.ShowNextScreen], OnShowNextScreen);
        Messenger.AddListener<bool>(EnumLibrary.Notifications[EnumLibrary.NotificationType.PrepareForPuzzleGaming], StartPuzzling);
    }

    void Start()
    {
        _textComponent = gameObject.GetComponentInChildren<TextMesh>();
        if (_textComponent == null)
        {
            LogMessage.Generate(LogMessageType.Error, "No text mesh has been found on " + gameObject.name + "!", GetType().Name, gameObject.name); return;
        }


        _frameTransform = gameObject.transform.Find("frame");
        if (_frameTransform == null)
        {
            LogMessage.Generate(LogMessageType.Error, "No 'frame' gameobject has been found!", GetType().Name, gameObject.name); return;
        }
        Transform backgTransform = gameObject.transform.Find("background");
        if (backgTransform == null)
        {
            LogMessage.Generate(LogMessageType.Error, "No 'background' gameobject has been found!", GetType().Name, gameObject.name); return;
        }
        TEXT_OFFSET = new Offset();
        // Background height is the distance the block is parked above the screen top: y = yMax +
        // _bckgSize.y.
        _bckgSize = TextureLoader.TextureSizeInUnits(backgTransform.gameObject);

        // Hide text until it is loading
        gameObject.transform.position = new Vector3(gameObject.transform.position.x, CamerasManager.main.ScreenRectInUnits.yMax + _bckgSize.y, gameObject.transform.position.z);

        _frameSize = TextureLoader.TextureSizeInUnits(_frameTransform.gameObject);

        // Left text edge is 135 units in from the screen's left edge. With xMin 0 it is 135.
        _leftEdge = CamerasManager.main.ScreenRectInUnits.xMin + SIDE_BAR_WIDTH;
        if (CamerasManager.DeviceType == DeviceInterfaceType.BigDevice)
        {
            _rightEdge = CamerasManager.main.ScreenRectInUnits.xMin + AppState.pageSize.x - SIDE_BAR_WIDTH;
        }
        else if (CamerasManager.DeviceType == DeviceInterfaceType.SmallDevice)
        {
            // On a SmallDevice the right edge leaves room for the bottom bar height as well as the
            // side bar.
            _rightEdge = CamerasManager.main.ScreenRectInUnits.xMax - AppState.bottomBarHeight - SIDE_BAR_WIDTH;
        }
        _topEdge = CamerasManager.main.ScreenRectInUnits.yMax;
    }

    // Request text block loading
    void LoadText(int chosenPageIndex)
    {
        _activePageIndex = chosenPageIndex;

        // With text hidden, the page index is kept and the block is marked active so a later
        // switch to ru can show it.
        if (this._noText)
        {
            _isActive = true;
            return;
        }

        StartCoroutine(AsyncTextLoad(chosenPageIndex));
    }

    void LoadAndShowText()
    {
        // Same path rule as AsyncTextLoad, but loaded synchronously because it answers a language
        // change.
        string path = _wocSettings.uriContent + PacksManager.NamesDictionary[_activePackName].name + _wocSettings.uriTexts + _activePageIndex.ToString();

        TextAsset textAsset = Resources.Load(path, typeof(TextAsset)) as TextAsset;
        if (textAsset == null)
        {
            LogMessage.Generate(LogMessageType.Error, "No text asset has been found at " + _wocSettings.uriContent + PacksManager.NamesDictionary[_activePackName].name + _wocSettings.uriTexts + _activePageIndex.ToString() + "!", GetType().Name, gameObject.name); return;
        }

        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.XmlResolver = null;
        xmlDoc.LoadXml(textAsset.text);

        XmlNode mage = xmlDoc.SelectSingleNode("Mage");
        int positionMark = Convert.ToInt32(mage["positionMark"].InnerText);
        string text = mage["text"].InnerText;

        // No delay and _noTextTime as duration, matching the hide tween in OnLangUI.
        TextBlockPlacement(positionMark, text, this._noTextTime, 0.0f);
        this._isActive = true;
    }

    void ChangeText(int positionMark, string text)
    {
        if (_isActive)
        {
            // Page swap: rise for half of changingPageTime, then TextBlockPlacement drops the new
            // text in over the other half, so the whole swap takes changingPageTime.
            HOTween.To(gameObject.transform, _wocSettings.changingPageTime * .5f,
            new TweenParms().Prop("position", new Vector3(gameObject.transform.position.x, CamerasManager.main.ScreenRectInUnits.yMax + _bckgSize.y,
                                                        gameObject.transform.position.z))
                        .OnComplete(delegate()
                        {
                            TextBlockPlacement(positionMark, text, _wocSettings.changingPageTime * .5f, 0);
                        })
            );
        }
        else if (!_isActive)
        {
            // Scene entry: 0.4 of the scene time minus the load time, never below 0. With
            // changingSceneTime 1 and loading 0.1 the delay is 0.3, then a 0.6 drop ends at 0.9.
            float totalLoadingTimeDelay = _wocSettings.changingSceneTime * .4f - _loadingTime;
            if (totalLoadingTimeDelay < 0)
                totalLoadingTimeDelay = 0;

            if (_firstRun)
            {
                _firstRun = false;
                StartCoroutine(CoroutineHandler.WaitForAPeriodOfTime(totalLoadingTimeDelay, delegate()
                {
                    if (CamerasManager.DeviceType == DeviceInterfaceType.BigDevice)
                    {
                        GameObject topFrameRight = GameObject.Find("topframe_right");
                        if (topFrameRight != null)
                        {
                            // Read only once, after the wait, when the top frame can be found; 50
                            // units of padding are left before it.
                            _rightEdge = topFrameRight.transform.position.x - 50f/*padding*/;
                        }
                    }
                    TextBlockPlacement(positionMark, text, _wocSettings.changingSceneTime * .6f, 0);
                }));
            }
            else
            {
                // The wait becomes the tween's own delay instead of a coroutine.
                TextBlockPlacement(positionMark, text, _wocSettings.changingSceneTime * .6f, totalLoadingTimeDelay);
            }
            
            // Set at once, before any animation ends, so a page change during the entry takes the
            // swap path.
            _isActive = true;
        }
    }

    /// <summary>
    /// Lays out text, root and frame while the root is parked above the screen, then tweens only
    /// the root's y down. The root is moved first, because children placed afterwards in world
    /// space would shift if it moved later.
    /// </summary>
    void TextBlockPlacement(int positionMark, string text, float time, float delay)
    {
        _textComponent.text = text;
        // Renderer bounds are read right after the text is assigned, so the size belongs to the
        // new text.
        Vector2 textSize = new Vector2(_textComponent.GetComponent<Renderer>().bounds.size.x, _textComponent.GetComponent<Renderer>().bounds.size.y);

        // Mark 0 anchors the block to _leftEdge; any other value anchors it to _rightEdge.
        if (positionMark == 0)
        {
            // x is the inner right end of the block: edge + both offsets + text width. With
            // _leftEdge 135 and width 300 it is 515.
            Vector2 leftPosition = new Vector2(_leftEdge + TEXT_OFFSET.left + TEXT_OFFSET.right + textSize.x, CamerasManager.main.ScreenRectInUnits.yMax + _bckgSize.y);

            gameObject.transform.position = new Vector3(leftPosition.x - _bckgSize.x / 2f,
                                                        leftPosition.y + _bckgSize.y / 2f,
                                                        gameObject.transform.position.z);
            // Text starts at _leftEdge + TEXT_OFFSET.right: 515 - 40 - 300 = 175.
            _textComponent.transform.position = new Vector3(leftPosition.x - TEXT_OFFSET.left - textSize.x,
                                                            leftPosition.y + TEXT_OFFSET.bottom,
                                                            _textComponent.transform.position.z);

            // Frame is mirrored on x for the left side and moved 10 units back toward the block.
            _frameTransform.localScale = new Vector3(-1, 1, 1);
            _frameTransform.position = new Vector3(leftPosition.x - _frameSize.x / 2f + 10f,
                                                   leftPosition.y + _frameSize.y / 2f - 8f,
                                                   _frameTransform.position.z);
        }
        else
        {
            // x is the inner left end: _rightEdge minus both offsets and the text width.
            Vector2 rightPosition = new Vector2(_rightEdge - TEXT_OFFSET.left - TEXT_OFFSET.right - textSize.x, CamerasManager.main.ScreenRectInUnits.yMax + _bckgSize.y);

            gameObject.transform.position = new Vector3(rightPosition.x + _bckgSize.x / 2f,
                                                        rightPosition.y + _bckgSize.y / 2f,
                                                        gameObject.transform.position.z);
            // Text ends at _rightEdge - 40: it starts at rightPosition.x + 40 = _rightEdge - 40 -
            // width.
            _textComponent.transform.position = new Vector3(rightPosition.x + TEXT_OFFSET.left,
                                                            rightPosition.y + TEXT_OFFSET.bottom,
                                                            _textComponent.transform.position.z);

            _frameTransform.localScale = new Vector3(1, 1, 1);
            _frameTransform.position = new Vector3(rightPosition.x + _frameSize.x / 2f - 10f,
                                                   rightPosition.y + _frameSize.y / 2f - 8f,
                                                   _frameTransform.position.z);
        }

        // Final root y = _topEdge - 10 - 45 - text height + half the background height. With top
        // 768, text 100 and background 400 it is 813.
        HOTween.To(gameObject.transform, time,
            new TweenParms().Prop("position", new Vector3(gameObject.transform.position.x,
                                                        _topEdge - TEXT_OFFSET.bottom - TEXT_OFFSET.top - textSize.y + _bckgSize.y / 2f,
                                                        gameObject.transform.position.z))
                            .Delay(delay)
                            .Ease(_easeType)
            );
    }

    void StartPuzzling(bool isStarting)
    {
        if (isStarting)
        {
            // Saved before the rise so the return tween goes back to the pre-puzzle spot.
            _fixedPosition = gameObject.transform.position;
            HOTween.To(gameObject.transform, _wocSettings.preparingForPuzzlingTime * .5f,
                    new TweenParms().Prop("position", new Vector3(gameObject.transform.position.x, PuzzleStarter.puzzleCam.ScreenRect.yMax + _bckgSize.y,
                                                        gameObject.transform.position.z))
            );
        }
        else
        {
            // Waits half the preparation time, then descends in the other half.
            HOTween.To(transform, _wocSettings.preparingForPuzzlingTime * .5f,
                new TweenParms().Prop("position", _fixedPosition)
                                .Delay(_wocSettings.preparingForPuzzlingTime * .5f)
            );
        }
    }



    void OnDestroy()
    {
        // Each removal is attempted only while its event key is still in eventTable.
        if (Messenger.eventTable.ContainsKey(EnumLibrary.Notifications[EnumLibrary.NotificationType.ChangePage]))
            Messenger.RemoveListener<int>(EnumLibrary.Notifications[EnumLibrary.NotificationType.ChangePage], LoadText);

        if (Messenger.eventTable.ContainsKey(EnumLibrary.Notifications[EnumLibrary.NotificationType.ShowNextScreen]))
            Messenger.RemoveListener<EnumLibrary.ScreenType>(EnumLibrary.Notifications[EnumLibrary.NotificationType.ShowNextScreen], OnShowNextScreen);

        if (Messenger.eventTable.ContainsKey(EnumLibrary.Notifications[EnumLibrary.NotificationType.PrepareForPuzzleGaming]))
            Messenger.RemoveListener<bool>(EnumLibrary.Notifications[EnumLibrary.NotificationType.PrepareForPuzzleGaming], StartPuzzling);

        if (Messenger.eventTable.ContainsKey(EnumLibrary.Notifications[EnumLibrary.NotificationType.ActivateNewPack]))
            Messenger.RemoveListener<PacksManager.NamesEnum, TouchManager.TouchType>(EnumLibrary.Notifications[EnumLibrary.NotificationType.ActivateNewPack],
                                                                                     OnActivateNewPack);

        if (Messenger.eventTable.ContainsKey(AppState.EventTypes.langUI))
        {
            Messenger.RemoveListener<MageAppUILang>(AppState.EventTypes.langUI, OnLangUI);
        }
    }

    /// <summary>
    /// Inner padding in world units between text and its background: 40 left and right, 45 top, 10
    /// bottom.
    /// </summary>
    private class Offset
    {
        public float right, left, top, bottom;
        public Offset()
        {
            right = 40f;
            left = 40f;
            top = 45f;
            bottom = 10f;
        }
    }
}
