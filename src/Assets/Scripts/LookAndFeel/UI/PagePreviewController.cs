/*
 * Drives one numbered page-preview thumbnail. Its number comes from the GameObject's name and
 * picks both its layout slot and the preview texture loaded for each pack. It acts only on
 * Messenger notifications subscribed in DoAwake: camera stabilization fixes its main-screen
 * position and scale, EverythingIsReadyToPlay computes its shrunken reader-screen slot,
 * ActivateNewPack slides it out and back with the new pack's texture, ShowNextScreen moves it
 * between those two layouts, and puzzle preparation parks it off screen. In the Lite app a lock
 * child is rebuilt for each pack and reparented around each slide. Tapping it opens the reader on
 * its page and locks every preview through LockMessage.
 */
using System.Collections;
using FullInspector;
using Holoville.HOTween;
using UnityEngine;
using UnityEngine.Analytics;
using System;
using System.Collections.Generic;

public class PagePreviewController : ButtonWidget {
    private AppSettings.ThisAppSettings _thisAppSettings;
    /// <summary>
    /// Cleared while the preview sits in its reader-screen slot, and DoBreakTouch refuses taps
    /// while it is false.
    /// </summary>
    private bool _isActive = true;
    private AppSettings.AppInformation _appInfo;
    private PacksManager.NamesEnum _activePackName;
    private Transform _cachedTransform;
    /// <summary>
    /// Main-screen resting position. It starts as the Awake position, is replaced on camera
    /// stabilization and by the end-of-frame layout pass, and every pack slide returns here.
    /// </summary>
    private Vector3 _startTarget = Vector3.zero;
    /// <summary>
    /// _lockTr is the per-preview child named lock, looked up only in the Lite app. _mainLockTr is
    /// the first child of the scene's IAPLockContainer, and the lock is parked under it once a
    /// slide finishes.
    /// </summary>
    private Transform _lockTr, _mainLockTr;
    private GameObject _getFullContainer;
    /// <summary>
    /// Parsed from the GameObject name, and the layout formulas treat it as one-based. It is also
    /// the last segment of the preview texture path.
    /// </summary>
    private int _thisPreviewIndex;
    private Renderer _renderer;
    private Texture _newPage;
    /// <summary>
    /// Set by LockMessage broadcasts, and DoBreakTouch refuses taps while it is true.
    /// </summary>
    private bool _onMouseUpLock = false;
    /// <summary>
    /// Stays false until OnEverythingIsReadyToPlay has computed the reader slot, and pack changes
    /// arriving earlier are postponed by one frame.
    /// </summary>
    private bool _isConfigured = false;
    /// <summary>
    /// Reader-screen slot position. It and _targetScale keep their initial values until
    /// OnEverythingIsReadyToPlay fills them in.
    /// </summary>
    private Vector3 _bottomTarget = new Vector3(0f, 0f, 0f);
    /// <summary>
    /// Main-screen scale, restored after every slide and on return from the reader.
    /// </summary>
    private Vector3 _mainScrScale;
    private Vector3 _mainScrPos;
    private Vector3 _targetScale = new Vector3(0f, 0f, 0f);
    /// <summary>
    /// Lock prefab, loaded when configuration runs in the Lite app or lazily by NextPack, and then
    /// reused.
    /// </summary>
    private UnityEngine.Object _lockPrefab;
    /// <summary>
    /// Async load of the next pack's preview texture, started in ChangePackAction and consumed in
    /// NextPack.
    /// </summary>
    private ResourceRequest _asyncLoader;

    /// <summary>
    /// For Reader, the preview becomes untappable at once and shrinks into its bottom slot over
    /// half of changingSceneTime. For Main, it waits 40% of that time and flies back over the
    /// remaining 60%, so it lands when the scene change ends. Other screen types do nothing.
    /// </summary>
    private void FallToTheBottom(EnumLibrary.ScreenType scrType) {
        if (scrType == EnumLibrary.ScreenType.Reader) {
            _isActive = false;
            HOTween.To(
                _cachedTransform,
                _thisAppSettings.changingSceneTime * 0.5f,
                new TweenParms().Prop("position", _bottomTarget).Prop("localScale", _targetScale).OnComplete(() => {
                    RefreshWidgetScale();
                }));
        } else if (scrType == EnumLibrary.ScreenType.Main) {
            _isActive = true;
            HOTween.To(
                _cachedTransform,
                _thisAppSettings.changingSceneTime * 0.6f,
                new TweenParms().Prop("position", _startTarget).Prop("localScale", _mainScrScale).Delay(_thisAppSettings.changingSceneTime * 0.4f).OnComplete(() => {
                    RefreshWidgetScale();
                }));
        }
    }

    /// <summary>
    /// Second half of a pack change. It jumps the preview to the off-screen entry point, rebuilds
    /// the Lite lock, swaps in the new pack's texture and tweens back to _startTarget at
    /// main-screen scale over the given time.
    /// </summary>
    private void NextPack(PacksManager.NamesEnum packName, Vector3 startPosition, float time) {
        _cachedTransform.position = startPosition;
        if (_appInfo.ActiveAppType == MageAppType.Lite && _lockTr != null) {
            //set lock
            if (_lockTr.childCount > 0) {
                // Every lock built for the previous pack is removed before the new one is
                // instantiated.
                List<GameObject> children = new List<GameObject>();
                foreach (Transform child in _lockTr) {
                    children.Add(child.gameObject);
                }
                children.ForEach(delegate(GameObject child) { Destroy(child); });
            }
            // The parking container is looked up once and cached. If the scene has no
            // IAPLockContainer or it has no children, the lock is not reparented at the end of the
            // tween.
            if (_mainLockTr == null) {
                GameObject mainLockTrContainer = GameObject.Find("IAPLockContainer");
                if (mainLockTrContainer != null && mainLockTrContainer.transform.childCount > 0) {
                    _mainLockTr = mainLockTrContainer.transform.GetChild(0);
                }
            }
            // A lock is built only while the scene has the object named by mainLockName, and that
            // object becomes the lock's button.
            GameObject getMoreObj = GameObject.Find(_thisAppSettings.mainLockName);
            if (getMoreObj != null) {
                if (_lockPrefab == null) _lockPrefab = Resources.Load(_thisAppSettings.uriLockPrefab);
                if (_lockPrefab != null) {
                    GameObject goNew = (GameObject) Instantiate(_lockPrefab);
                    if (goNew != null) {
                        goNew.transform.parent = _lockTr;
                        goNew.transform.localPosition = Vector3.zero;
                        goNew.transform.localScale = Vector3.one;
                        var linkedLock = goNew.GetComponent<IAPUILinkedLock>();
                        if (linkedLock != null) {
                            // The purchase id is the in-app prefix plus the pack name, so the lock
                            // refers to the pack this preview now shows.
                            linkedLock.productId = _thisAppSettings.productPrefixInApp + PacksManager.NamesDictionary[packName].name;
                            linkedLock.lockButton = getMoreObj;
                        }
                        goNew.SetActive(true);
                    } else {
                        if (Debug.isDebugBuild) Debug.LogWarning("Can not instantiate lock object! At " + Time.time);
                    }
                }
            }
        }
        //get new texture
        if (_asyncLoader == null || !_asyncLoader.isDone) {
            // Without a finished async load, the texture is loaded synchronously from uriContent +
            // pack name + uriPagePreviews + the object's name. A finished load with a null asset
            // leaves the current texture in place.
            _newPage = Resources.Load(_thisAppSettings.uriContent + PacksManager.NamesDictionary[packName].name + _thisAppSettings.uriPagePreviews + gameObject.name) as Texture;
            if (_newPage == null && Debug.isDebugBuild) Debug.LogWarning("Can not find texture by path: " + _thisAppSettings.uriContent + PacksManager.NamesDictionary[packName].name + _thisAppSettings.uriPagePreviews + gameObject.name);
        } else {
            if (_asyncLoader.asset != null) {
                _newPage = _asyncLoader.asset as Texture;
                _asyncLoader = null;
            }
        }
        if (_newPage != null) {
            _renderer.material.mainTexture = _newPage;
            // Cleared so that a later change whose async load yields no asset does not reapply
            // this texture.
            _newPage = null;
        }
        //get new position
        HOTween.To(
            _cachedTransform.transform,
            time,
            new TweenParms().Prop("position", _startTarget).Prop("localScale", _mainScrScale).OnComplete(() => {
                // GameController's counter goes up only when camera settings are not fixed. Then
                // the lock moves back under the shared container.
                if (!AppState.fixedCameraSettings) GameController.previewsCounter++;
                if (_appInfo.ActiveAppType == MageAppType.Lite && _lockTr != null && _mainLockTr != null) _lockTr.parent = _mainLockTr; //FALL
            }));
    }

    /// <summary>
    /// First half of a pack change. It chooses a slide direction, starts loading the new texture
    /// asynchronously, and slides the preview out to zero scale before NextPack brings it back from
    /// the opposite side.
    /// </summary>
    private void ChangePackAction(PacksManager.NamesEnum chosenPackName, TouchManager.TouchType touchType) {
        // The lock follows the slide by being parented to the preview, and NextPack parks it again
        // afterwards.
        if (_appInfo.ActiveAppType == MageAppType.Lite && _lockTr != null) _lockTr.parent = _cachedTransform; //UP
        int direction = 0;
        // On the first change no pack is known yet, so the chosen pack counts as active and both
        // indices are equal.
        if (_activePackName == PacksManager.NamesEnum.None) _activePackName = chosenPackName;
        int activePackIndex = PacksManager.NamesDictionary[_activePackName].index;
        int chosenPackIndex = PacksManager.NamesDictionary[chosenPackName].index;
        bool isActivePackPromo = activePackIndex >= PacksManager.promoPackStartIndex;
        bool nextPackIsPromo = chosenPackIndex >= PacksManager.promoPackStartIndex;
        // Direction 1 exits right and re-enters from the left, and direction 2 does the reverse.
        // Previews numbered above 5 move opposite to those at 5 or below, and a swipe between the
        // first and last pack flips both. Example: from pack 2 to pack 3, preview 3 gets 2 and
        // preview 7 gets 1. Swiping from the last pack to pack 1 gives preview 3 direction 2,
        // where a tap would give it 1.
        if (((activePackIndex == 1 && chosenPackIndex == PacksManager.PacksNumber) || (chosenPackIndex == 1 && activePackIndex == PacksManager.PacksNumber)) && touchType == TouchManager.TouchType.Swipe) {
            if (activePackIndex < chosenPackIndex)
                direction = (_thisPreviewIndex > 5) ? 2 : 1;
            else
                direction = (_thisPreviewIndex <= 5) ? 2 : 1;
        } else {
            if (activePackIndex < chosenPackIndex)
                direction = (_thisPreviewIndex <= 5) ? 2 : 1;
            else
                direction = (_thisPreviewIndex > 5) ? 2 : 1;
        }
        _activePackName = chosenPackName;
        // No texture load is started when the target is a promo pack, because the preview does not
        // come back for it.
        if (!nextPackIsPromo) _asyncLoader = Resources.LoadAsync(_thisAppSettings.uriContent + PacksManager.NamesDictionary[chosenPackName].name + _thisAppSettings.uriPagePreviews + gameObject.name);
        float fullSequenceLength = _thisAppSettings.changingPackTime;
        Vector3 leftTarget = _startTarget, halfPathNewPosition = _startTarget;
        // aspect × orthographicSize × 2 is the camera view's width in world units. The exit and
        // entry points therefore lie one full view width to either side of _startTarget.
        switch (direction) {
            case 1:
                leftTarget.x = Camera.main.aspect * Camera.main.orthographicSize * 2f + _startTarget.x;
                halfPathNewPosition.x = _startTarget.x - Camera.main.aspect * Camera.main.orthographicSize * 2f;
                break;
            case 2:
                leftTarget.x = _startTarget.x - Camera.main.aspect * Camera.main.orthographicSize * 2f;
                halfPathNewPosition.x = Camera.main.aspect * Camera.main.orthographicSize * 2f + _startTarget.x;
                break;
        }
        // Leaving a promo pack, there is no slide out, because the change into it left the preview
        // off screen at zero scale. The code only waits the first half before NextPack. Entering a
        // promo pack, the preview slides out and stays hidden.
        if (!isActivePackPromo) {
            HOTween.To(
                _cachedTransform,
                fullSequenceLength * 0.5f,
                new TweenParms().Prop("position", leftTarget).Prop("localScale", new Vector3(0f, 0f, 1f)).OnComplete(
                    () => {
                        if (!nextPackIsPromo) NextPack(chosenPackName, halfPathNewPosition, fullSequenceLength * 0.5f);
                    }));
        } else {
            if (!nextPackIsPromo)
                StartCoroutine(CoroutineHandler.WaitForAPeriodOfTime(fullSequenceLength * 0.5f, () => { NextPack(chosenPackName, halfPathNewPosition, fullSequenceLength * 0.5f); }));
        }
    }

    /// <summary>
    /// A pack change that arrives before configuration is postponed by one frame.
    /// </summary>
    private void OnActivateNewPack(PacksManager.NamesEnum packName, TouchManager.TouchType touchType) {
        if (!_isConfigured) {
            StartCoroutine(CoroutineHandler.WaitForANumberOfFrames(1, () => {
                ChangePackAction(packName, touchType);
            }));
            return;
        }
        ChangePackAction(packName, touchType);
    }

    private void OnShowNextScreen(EnumLibrary.ScreenType screenType) {
        if (screenType == EnumLibrary.ScreenType.Reader) {
            // Entering the reader, the fall waits loadingIllustrationFrames frames. Any other
            // screen type goes straight to FallToTheBottom.
            StartCoroutine(CoroutineHandler.WaitForANumberOfFrames(_thisAppSettings.loadingIllustrationFrames, () => { FallToTheBottom(screenType); }));
        } else {
            FallToTheBottom(screenType);
        }
    }

    private void OnLockMessage(bool isLocking) {
        _onMouseUpLock = isLocking;
    }

    /// <summary>
    /// Runs after the frame has rendered, so the ForPreview marker and bottom bar are in place.
    /// Usable height runs from the marker to the screen bottom, or on 4:3 to the top of the bottom
    /// bar. Upper-row previews are centred a quarter of it below the marker, the rest three
    /// quarters below. Scale makes the preview half that height, plus 0.05 in x: height 400 and
    /// renderer height 250 give (0.85, 0.8, 1). An x above 1 resets the whole scale to one.
    /// </summary>
    IEnumerator WaitForTheEndOfFrame() {
        yield return new WaitForEndOfFrame();
        var topMarker = GameObject.Find("ForPreview");
        var height = topMarker.transform.position.y - CamerasManager.main.ScreenRectInUnits.yMin;
        if (CamerasManager.DeviceAspect == DeviceAspectRatio.FourToThree) {
            var bar = GameObject.Find("bottom_bar");
            height -= bar.transform.position.y + bar.GetComponent<Renderer>().bounds.size.y * 0.5f - CamerasManager.main.ScreenRectInUnits.yMin;
        }
        int lineIndex = (_thisPreviewIndex <= (_thisAppSettings.pagesInPack / 2)) ? 1 : 0;
        if (lineIndex == 1) _startTarget.y = topMarker.transform.position.y - height * 0.25f;
        else _startTarget.y = topMarker.transform.position.y - (3f * height / 4f);
        _cachedTransform.position = _startTarget;
        float multiplier = (height * 0.5f) / _renderer.bounds.size.y;
        _mainScrScale = new Vector3(multiplier + 0.05f, multiplier, 1f);
        if (_mainScrScale.x > 1f) _mainScrScale = Vector3.one;
        _cachedTransform.localScale = _mainScrScale;
        RefreshWidgetScale();
        // Counts this preview as placed, as OnCameraIsStabilizied does directly when this pass is
        // skipped.
        GameController.previewsCounter++;
    }

    /// <summary>
    /// Resets the main-screen scale to one and takes the current position as the resting spot. Only
    /// non-4:3 devices, or those with AppState.unnormalDevice set, get the end-of-frame layout
    /// pass.
    /// </summary>
    private void OnCameraIsStabilizied() {
        _mainScrScale = Vector3.one;
        _startTarget = _cachedTransform.position;
        // The coroutine is started by name, so this string must change if WaitForTheEndOfFrame is
        // renamed.
        if (CamerasManager.DeviceAspect != DeviceAspectRatio.FourToThree || AppState.unnormalDevice) StartCoroutine("WaitForTheEndOfFrame");
        else GameController.previewsCounter++;
    }

    /// <summary>
    /// Computes the reader-screen slot once per instance, records it for MarkerManager and then
    /// unsubscribes. If the device type is neither big nor small, the slot stays at the current
    /// position and the target scale stays zero.
    /// </summary>
    private void OnEverythingIsReadyToPlay() {
        if (!_isConfigured) {
            _startTarget = _cachedTransform.position;
            _bottomTarget = _cachedTransform.position;
            int lineIndex = -1, colInd = -1;
            Vector2 markerSize = new Vector2(0f, 0f);
            if (CamerasManager.DeviceType == DeviceInterfaceType.BigDevice) {
                // Big devices put all previews in one row. Each cell is the screen width /
                // pagesInPack minus 2, and the leftover width is split into two equal margins.
                // Example: width 1000 and 10 pages give cells 98 wide, margins of 10, and preview
                // 1 centred at -500 + 10 + 49 = -441.
                float elementWidth = CamerasManager.main.ScreenRectInUnits.width / _thisAppSettings.pagesInPack - 2f;
                float widthRest = (CamerasManager.main.ScreenRectInUnits.width - (elementWidth * _thisAppSettings.pagesInPack)) / 2f;
                _bottomTarget.x = -CamerasManager.main.ScreenRectInUnits.width / 2f + widthRest + elementWidth / 2f + (_thisPreviewIndex - 1) * elementWidth;
                float freeHeight = CamerasManager.main.ScreenRectInUnits.height - AppState.pageSize.y;
                // The row sits half of the height not taken by AppState.pageSize above yMin, less
                // 14 units.
                _bottomTarget.y = CamerasManager.main.ScreenRectInUnits.yMin + freeHeight / 2f - 14f;
                _targetScale.x = _targetScale.y = 0.53f;
                lineIndex = 1; colInd = _thisPreviewIndex;
                markerSize.x = 3f;
            } else if (CamerasManager.DeviceType == DeviceInterfaceType.SmallDevice) {
                // Small devices use two columns near the right edge with pagesInPack/2 rows.
                // aspectMultiplier is the device aspect's maximum over the camera aspect, capped
                // at 1, so it shrinks spacing and scale only when the camera is wider than that
                // maximum.
                float aspectMultiplier = CamerasManager.AspectsMaxValues[CamerasManager.DeviceAspect] / Camera.main.aspect;
                if (aspectMultiplier > 1f) aspectMultiplier = 1f;
                int columnsCount = _thisAppSettings.pagesInPack / 2;
                // Rows share the height minus 50, which leaves freeHeight at 25 units above and
                // below.
                float cellHeight = (CamerasManager.main.ScreenRectInUnits.height - 50f) / columnsCount;
                float bottomBarHalfHeight = AppState.bottomBarHeight / 2f;
                float freeHeight = (CamerasManager.main.ScreenRectInUnits.height - (cellHeight * columnsCount)) / 2f;
                colInd = (_thisPreviewIndex <= columnsCount) ? 1 : 0;
                // Row numbers count from 1 within each column. The modulo uses 5, which equals
                // columnsCount when pagesInPack is 10: preview 7 lands in row 2 and preview 5 in
                // row 5.
                lineIndex = _thisPreviewIndex % columnsCount == 0 ? columnsCount : _thisPreviewIndex % 5;
                // colInd is 1 for the first half of the previews and 0 for the rest. The first
                // half therefore sits bottomBarHalfHeight − 25 × aspectMultiplier to the left of
                // the second.
                _bottomTarget.x = CamerasManager.main.ScreenRectInUnits.xMax - bottomBarHalfHeight * (colInd + 0.5f) + 25 * colInd * aspectMultiplier;
                _bottomTarget.y = CamerasManager.main.ScreenRectInUnits.yMin + freeHeight + cellHeight / 2f + (lineIndex - 1) * cellHeight - 15f;
                _targetScale.x = _targetScale.y = 0.80f * 0.7f * aspectMultiplier;
                // Remaps the stored column so the first half reports 1 and the rest report 2.
                colInd = colInd == 0 ? 2 : 1;
                markerSize.x = 5f;
                markerSize.y = 10f;
            }
            // PreviewsInfo is static and keyed by preview number, so the first instance with a
            // number records it and later ones leave it unchanged. The stored position adds the
            // marker offset to the slot.
            if (!MarkerManager.PreviewsInfo.ContainsKey(_thisPreviewIndex)) {
                MarkerManager.PreviewsInfo.Add(_thisPreviewIndex, new MarkerManager.PreviewInfo());
                MarkerManager.PreviewsInfo[_thisPreviewIndex].bottomPosition = new Vector3(_bottomTarget.x + markerSize.x, _bottomTarget.y + markerSize.y, _bottomTarget.z);
                MarkerManager.PreviewsInfo[_thisPreviewIndex].line = lineIndex;
                MarkerManager.PreviewsInfo[_thisPreviewIndex].column = colInd;
            }
            if (_appInfo.ActiveAppType == MageAppType.Lite) {
                _lockPrefab = Resources.Load(_thisAppSettings.uriLockPrefab);
            }
            _isConfigured = true;
        }
        // Unsubscribes after the first call, whether or not configuration had already run.
        Messenger.RemoveListener(EnumLibrary.Notifications[EnumLibrary.NotificationType.EverythingIsReadyToPlay], OnEverythingIsReadyToPlay);
    }

    protected override void DoAwake() {
        _thisAppSettings = AppSettings.Instance.thisApp; //don't move upper!
        _appInfo = AppSettings.Instance.appInfo;
        _cachedTransform = transform;
        _startTarget = _cachedTransform.position;
        if (AppSettings.Instance.appInfo.ActiveAppType == MageAppType.Lite) _lockTr = _cachedTransform.Find("lock");
        _renderer = gameObject.GetComponent<Renderer>();
        // Int32.Parse throws if the object's name is not an integer, so preview objects must be
        // named by their number.
        _thisPreviewIndex = Int32.Parse(gameObject.name);
        _isConfigured = false;
        // None marks that no pack change has happened yet, and ChangePackAction then substitutes
        // the chosen pack.
        _activePackName = PacksManager.NamesEnum.None;
        Messenger.AddListener(
            CamerasManager.MessagesDictionary[CameraMessages.CameraIsStabilizied],
            OnCameraIsStabilizied);
        Messenger.AddListener<PacksManager.NamesEnum, TouchManager.TouchType>(
            EnumLibrary.Notifications[EnumLibrary.NotificationType.ActivateNewPack],
            OnActivateNewPack);
        Messenger.AddListener<EnumLibrary.ScreenType>(
            EnumLibrary.Notifications[EnumLibrary.NotificationType.ShowNextScreen],
            OnShowNextScreen);
        Messenger.AddListener<bool>(
            EnumLibrary.Notifications[EnumLibrary.NotificationType.LockMessage],
            OnLockMessage);
        Messenger.AddListener<bool>(EnumLibrary.Notifications[EnumLibrary.NotificationType.PrepareForPuzzleGaming], OnPrepareForPuzzleGaming);
        Messenger.AddListener(
            EnumLibrary.Notifications[EnumLibrary.NotificationType.EverythingIsReadyToPlay],
            OnEverythingIsReadyToPlay);
    }

    /// <summary>
    /// Taps are refused while a LockMessage lock is on or while the preview is in its reader slot.
    /// </summary>
    protected override bool DoBreakTouch() {
        return _onMouseUpLock || !_isActive;
    }

    /// <summary>
    /// Logs an analytics event named after the runtime class with the active pack's name, opens the
    /// reader and asks for this preview's page. It then broadcasts LockMessage true, which every
    /// subscribed preview receives, including this one, so taps stay refused until a LockMessage
    /// false arrives.
    /// </summary>
    protected override void DoTouch() {
        string eventName = GetType().Name;
        Dictionary<string, object> eventInfo = new Dictionary<string, object>();
        eventInfo.Add("packName", PacksManager.NamesDictionary[_activePackName].name);
        Analytics.CustomEvent(eventName, eventInfo);
        Messenger.Broadcast(EnumLibrary.Notifications[EnumLibrary.NotificationType.ShowNextScreen], EnumLibrary.ScreenType.Reader);
        Messenger.Broadcast(EnumLibrary.Notifications[EnumLibrary.NotificationType.ChangePage], _thisPreviewIndex);
        // The stamp-and-lock event is sent only if the event table already has its key.
        if (Messenger.eventTable.ContainsKey(LA_UIEventProxyState.stampAndLockEvent)) {
            Messenger.Broadcast(LA_UIEventProxyState.stampAndLockEvent, true);
        }
        Messenger.Broadcast(EnumLibrary.Notifications[EnumLibrary.NotificationType.LockMessage], true);
    }

    /// <summary>
    /// Each listener is removed only while its event is still in the table.
    /// </summary>
    protected override void DoDestroy() {
        if (Messenger.eventTable.ContainsKey(CamerasManager.MessagesDictionary[CameraMessages.CameraIsStabilizied])) Messenger.RemoveListener(CamerasManager.MessagesDictionary[CameraMessages.CameraIsStabilizied], OnCameraIsStabilizied);
        if(Messenger.eventTable.ContainsKey(EnumLibrary.Notifications[EnumLibrary.NotificationType.LockMessage])) Messenger.RemoveListener<bool>(EnumLibrary.Notifications[EnumLibrary.NotificationType.LockMessage], OnLockMessage);
        if (Messenger.eventTable.ContainsKey(EnumLibrary.Notifications[EnumLibrary.NotificationType.ShowNextScreen])) Messenger.RemoveListener<EnumLibrary.ScreenType>(EnumLibrary.Notifications[EnumLibrary.NotificationType.ShowNextScreen], OnShowNextScreen);
        if (Messenger.eventTable.ContainsKey(EnumLibrary.Notifications[EnumLibrary.NotificationType.PrepareForPuzzleGaming])) Messenger.RemoveListener<bool>(EnumLibrary.Notifications[EnumLibrary.NotificationType.PrepareForPuzzleGaming], OnPrepareForPuzzleGaming);
        if (Messenger.eventTable.ContainsKey(EnumLibrary.Notifications[EnumLibrary.NotificationType.ActivateNewPack])) Messenger.RemoveListener<PacksManager.NamesEnum, TouchManager.TouchType>(EnumLibrary.Notifications[EnumLibrary.NotificationType.ActivateNewPack], OnActivateNewPack);
        if (Messenger.eventTable.ContainsKey(EnumLibrary.Notifications[EnumLibrary.NotificationType.EverythingIsReadyToPlay])) Messenger.RemoveListener(EnumLibrary.Notifications[EnumLibrary.NotificationType.EverythingIsReadyToPlay], OnEverythingIsReadyToPlay);
    }

    /// <summary>
    /// Position saved when puzzle mode starts and tweened back to when it ends.
    /// </summary>
    private Vector3 _fixedPosition;

    /// <summary>
    /// On start, big devices drop the preview 250 units below the puzzle camera's view. Others push
    /// it past the puzzle camera's right edge, keeping its offset from xMax − bottomBarHeight. Both
    /// wait 40% of preparingForPuzzlingTime and move over the remaining 60%, while the return takes
    /// 60% with no delay.
    /// </summary>
    private void OnPrepareForPuzzleGaming(bool isStarting) {
        if (isStarting) {
            _fixedPosition = _cachedTransform.position;
            if (CamerasManager.DeviceType == DeviceInterfaceType.BigDevice) {
                HOTween.To(
                    _cachedTransform,
                    _thisAppSettings.preparingForPuzzlingTime * 0.6f,
                    new TweenParms().Prop("position", new Vector3(_cachedTransform.position.x, PuzzleStarter.puzzleCam.ScreenRect.yMin - 250f, _cachedTransform.position.z)).Delay(_thisAppSettings.preparingForPuzzlingTime * 0.4f));
            } else {
                float elementsSeparator = _fixedPosition.x - (CamerasManager.main.ScreenRectInUnits.xMax - AppState.bottomBarHeight);
                HOTween.To(
                    _cachedTransform,
                    _thisAppSettings.preparingForPuzzlingTime * 0.6f,
                    new TweenParms().Prop("position", new Vector3(PuzzleStarter.puzzleCam.ScreenRect.xMax + AppState.bottomBarHeight * 0.5f + elementsSeparator, _cachedTransform.position.y, _cachedTransform.position.z)).Delay(_thisAppSettings.preparingForPuzzlingTime * 0.4f));
            }
        } else {
            HOTween.To(
                _cachedTransform,
                _thisAppSettings.preparingForPuzzlingTime * 0.6f,
                new TweenParms().Prop("position", _fixedPosition));
        }
    }
}
//------------------------------------------------------
