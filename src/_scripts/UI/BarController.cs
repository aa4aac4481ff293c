/*
 * Places and animates one UI bar whose behaviour depends on barType (Bottom, TopMain or TopReader)
 * and on the device class. On the first camera stabilization it computes the shown and hidden
 * positions and publishes bar edges and sizes into AppState for other code. ShowNextScreen
 * notifications then tween the bar with HOTween between those positions, and the Reader screen
 * triggers a one-time layout guarded by _fixed. PrepareForPuzzleGaming slides the Bottom and
 * TopReader bars off-screen or back. When the TopMain bar returns on the Main screen, it counts
 * down and requests an asset unload, whose callback lifts the lock.
 */
using Holoville.HOTween;
using UnityEngine;

public class BarController : MonoBehaviour
{
    /// <summary>
    /// Cached app settings that supply every timing used here: changingSceneTime,
    /// preparingForPuzzlingTime and loadingIllustrationFrames.
    /// </summary>
    private AppSettings.ThisAppSettings _wocSettings;
    private Transform _cachedTransform;
    /// <summary>
    /// Show and hide targets. OnCameraIsStabilizied sets them for the small-device Bottom bar and
    /// the TopMain bar; MoveBar sets them on the first Reader transition for the big-device Bottom
    /// bar.
    /// </summary>
    private Vector3 _visiblePosition;
    private Vector3 _invisiblePosition;
    public EnumLibrary.BarType barType;
    /// <summary>
    /// Set after the one-time Reader layout in MoveBar, so child lookup and measuring run only on
    /// the first Reader transition.
    /// </summary>
    private bool _fixed;
    private TopBarElements _topBarElements;
    private float _barHeight;
    /// <summary>
    /// Number of returns to Main between asset unloads: 1 unloads on every TopMain return, 3 would
    /// unload on every third.
    /// </summary>
    private int unloadsFrequency = 1;
    private int _unloadsCounter;
    /// <summary>
    /// TopReader position captured when puzzling starts and restored when it ends.
    /// </summary>
    private Vector3 _fixedPosition; 

    /// <summary>
    /// Start and end position and scale of one TopReader child. Both constructors seed start and
    /// end with the current values, and MoveBar then overwrites the ones it needs.
    /// </summary>
    private struct BarElement
    {
        public GameObject obj;
        public Transform cachedTransform;
        public Vector3 xStartScale;
        public Vector3 xStartCoord;
        public Vector3 xEndScale;
        public Vector3 xEndCoord;

        public BarElement(GameObject go)
        {
            obj = go;
            cachedTransform = go.transform;
            xStartScale = go.transform.localScale;
            xStartCoord = go.transform.position;
            xEndScale = go.transform.localScale;
            xEndCoord = go.transform.position;
        }

        public BarElement(Transform baseTransform)
        {
            obj = baseTransform.gameObject;
            cachedTransform = baseTransform;
            xStartScale = baseTransform.localScale;
            xStartCoord = baseTransform.position;
            xEndScale = baseTransform.localScale;
            xEndCoord = baseTransform.position;
        }
    }

    /// <summary>
    /// The stretched middle strip and the right-hand side piece of the TopReader bar.
    /// </summary>
    private struct TopBarElements
    {
        public BarElement middle;
        public BarElement side;
    }

    private void OnCameraIsStabilizied()
    {
        var tempX = 0f;

        if (barType == EnumLibrary.BarType.Bottom)
        {
            // On small devices the bottom bar becomes a vertical strip on the right edge: it is
            // turned 90 degrees and its y scale is set to 1.28.
            if (CamerasManager.DeviceType == DeviceInterfaceType.SmallDevice)
            {
                gameObject.SetActive(false);
                _cachedTransform.Rotate(new Vector3(0f, 0f, 90f));
                _cachedTransform.localScale = new Vector3(_cachedTransform.localScale.x, 1.28f, _cachedTransform.localScale.z);

                tempX = TextureLoader.TextureWidthInUnits(gameObject);

                // Example with xMax 512 and a texture width of 100: the visible center is at 462,
                // flush with the right edge, and the hidden center is at 562, just off-screen.
                _visiblePosition = new Vector3(CamerasManager.main.ScreenRectInUnits.xMax - tempX / 2f, CamerasManager.main.VerticalShift, _cachedTransform.position.z);
                _invisiblePosition = new Vector3(CamerasManager.main.ScreenRectInUnits.xMax + tempX / 2f, CamerasManager.main.VerticalShift, _cachedTransform.position.z);
                _cachedTransform.position = _invisiblePosition;

                gameObject.SetActive(true);

                // Once rotated, the texture width is the bar's extent across the screen, so it is
                // published as bottomBarHeight; StartPuzzling and the TopReader layout both read
                // it.
                AppState.bottomBarHeight = tempX;
                AppState.bottomMainScreenBarPosition = CamerasManager.main.ScreenRectInUnits.yMin;
            }
            else if (CamerasManager.DeviceType == DeviceInterfaceType.BigDevice)
            {
                tempX = TextureLoader.TextureHeightInUnits(gameObject) / 2f;

                // Example with y -300, a half-height of 40 and yMin -384: the bottom edge at -340
                // is above -384, so the center snaps to -344 and the bar sits on the screen
                // bottom.
                if (AppState.unnormalDevice)
                {
                    if (_cachedTransform.position.y - tempX > CamerasManager.main.ScreenRectInUnits.yMin) _cachedTransform.position = new Vector3(_cachedTransform.position.x, CamerasManager.main.ScreenRectInUnits.yMin + tempX, _cachedTransform.position.z);
                }

                // The published value is the bar's top edge.
                AppState.bottomMainScreenBarPosition = _cachedTransform.position.y + tempX;
            }
        }
        else if (barType == EnumLibrary.BarType.TopMain)
        {
            tempX = TextureLoader.TextureHeightInUnits(gameObject);
            _visiblePosition = _cachedTransform.position;
            // The hidden center is a full height above yMax, so even the lower half clears the
            // screen. The published value is the visible bar's bottom edge.
            _invisiblePosition = new Vector3(_cachedTransform.position.x, CamerasManager.main.ScreenRectInUnits.yMax + tempX, _cachedTransform.position.z);
            AppState.topMainScreenBarPosition = _visiblePosition.y - tempX / 2f;
        }

        // Unsubscribing keeps this layout to a single run. Rotate is relative, so a second call
        // would add another 90 degrees.
        Messenger.RemoveListener(CamerasManager.MessagesDictionary[CameraMessages.CameraIsStabilizied], OnCameraIsStabilizied);
    }

    private void OnShowNextScreen(EnumLibrary.ScreenType screenType)
    {
        // Only Reader transitions wait loadingIllustrationFrames frames; every other screen moves
        // the bar at once.
        if (screenType == EnumLibrary.ScreenType.Reader)
        {
            // чтобы анимация бара не конфликтовала с загрузкой изображений (частые фризы)
            StartCoroutine(CoroutineHandler.WaitForANumberOfFrames(_wocSettings.loadingIllustrationFrames, () =>
            {
                MoveBar(screenType);
            }));
        }
        else
        {
            MoveBar(screenType);
        }
    }

    private void Awake()
    {
        _wocSettings = AppSettings.Instance.thisApp;
        _cachedTransform = transform;
        Messenger.AddListener(CamerasManager.MessagesDictionary[CameraMessages.CameraIsStabilizied], OnCameraIsStabilizied);
        Messenger.AddListener<EnumLibrary.ScreenType>(EnumLibrary.Notifications[EnumLibrary.NotificationType.ShowNextScreen], OnShowNextScreen);
        Messenger.AddListener<bool>(EnumLibrary.Notifications[EnumLibrary.NotificationType.PrepareForPuzzleGaming], StartPuzzling);
        // The counter starts full, so with unloadsFrequency 1 the first return to Main already
        // unloads.
        _unloadsCounter = unloadsFrequency;
    }

    private void StartPuzzling(bool isStarting)
    {
        // Leaving for puzzles: a delay of 0.4 plus a move of 0.6 of preparingForPuzzlingTime ends
        // exactly at that time. With 1 s, the bar waits 0.4 s, then moves for 0.6 s, to 250 units
        // beyond the puzzle camera's edge.
        if (isStarting)
        {
            switch (barType)
            {
                case EnumLibrary.BarType.Bottom:
                    if (CamerasManager.DeviceType == DeviceInterfaceType.BigDevice)
                    {
                        HOTween.To(_cachedTransform, _wocSettings.preparingForPuzzlingTime * 0.6f, new TweenParms().Prop("position", new Vector3(_cachedTransform.position.x, PuzzleStarter.puzzleCam.ScreenRect.yMin - 250f, _cachedTransform.position.z)).Delay(_wocSettings.preparingForPuzzlingTime*0.4f));
                    }
                    else
                    {
                        // On small devices the rotated bottom bar leaves to the right, past the
                        // puzzle camera's xMax by bottomBarHeight.
                        HOTween.To(_cachedTransform, _wocSettings.preparingForPuzzlingTime * 0.6f, new TweenParms().Prop("position", new Vector3(PuzzleStarter.puzzleCam.ScreenRect.xMax + AppState.bottomBarHeight, _cachedTransform.position.y, _cachedTransform.position.z)).Delay(_wocSettings.preparingForPuzzlingTime*0.4f));
                    }
                    break;
                case EnumLibrary.BarType.TopReader:
                    // Captured before the tween so the end of puzzling can return here.
                    _fixedPosition = _cachedTransform.position;

                    if (CamerasManager.DeviceType == DeviceInterfaceType.BigDevice)
                    {
                        HOTween.To(_cachedTransform, _wocSettings.preparingForPuzzlingTime * 0.6f, new TweenParms().Prop("position", new Vector3(_cachedTransform.position.x, PuzzleStarter.puzzleCam.ScreenRect.yMax + 250f, _cachedTransform.position.z)).Delay(_wocSettings.preparingForPuzzlingTime * 0.4f));
                    }
                    else
                    {
                        // On small devices the top bar finishes sooner: a 0.2 delay plus a 0.4
                        // move end at 60% of the preparation time.
                        HOTween.To(_cachedTransform, _wocSettings.preparingForPuzzlingTime * 0.4f, new TweenParms().Prop("position", new Vector3(_cachedTransform.position.x, PuzzleStarter.puzzleCam.ScreenRect.yMax + 250f, _cachedTransform.position.z)).Delay(_wocSettings.preparingForPuzzlingTime * 0.2f));
                    }
                    break;
            }
        }
        else
        {
            // Returning has no delay. TopMain is not moved by puzzling in either direction.
            switch (barType)
            {
                case EnumLibrary.BarType.Bottom:
                    HOTween.To(_cachedTransform, _wocSettings.preparingForPuzzlingTime * 0.6f, new TweenParms().Prop("position", _visiblePosition));
                    break;
                case EnumLibrary.BarType.TopReader:
                    HOTween.To(_cachedTransform, _wocSettings.preparingForPuzzlingTime * 0.6f, new TweenParms().Prop("position", _fixedPosition));
                    break;
            }
        }
    }

    private void MoveBar(EnumLibrary.ScreenType screenType)
    {
        if (screenType == EnumLibrary.ScreenType.Reader)
        {
            if (barType == EnumLibrary.BarType.TopMain)
            {
                HOTween.To(_cachedTransform, _wocSettings.changingSceneTime * 0.5f, new TweenParms().Prop("position", _invisiblePosition));
            }
            else if (barType == EnumLibrary.BarType.Bottom)
            {
                // First Reader transition on a big device: the current spot becomes the hidden
                // position, and the visible one is placed just below the page.
                if (!_fixed && (CamerasManager.DeviceType == DeviceInterfaceType.BigDevice))
                {
                    var height = TextureLoader.TextureHeightInUnits(gameObject);
                    // Example with yMax 384, a page height of 600 and a bar height of 80: the
                    // visible center is at 384 - 600 - 40 = -256.
                    _visiblePosition = new Vector3(_cachedTransform.position.x, CamerasManager.main.ScreenRectInUnits.yMax - AppState.pageSize.y - height / 2f, _cachedTransform.position.z);
                    _invisiblePosition = _cachedTransform.position;
                    _fixed = true;
                }
                HOTween.To(_cachedTransform, _wocSettings.changingSceneTime * 0.5f, new TweenParms().Prop("position", _visiblePosition));
            }
            else if (barType == EnumLibrary.BarType.TopReader)
            {
                if (CamerasManager.DeviceType == DeviceInterfaceType.SmallDevice)
                {
                    if (!_fixed)
                    {
                        // Both children are found by name. A missing one is logged as an error,
                        // and the lines after it still run.
                        Transform middle = _cachedTransform.Find("topframe_middle");
                        Transform side = _cachedTransform.Find("topframe_right");

                        if (middle == null || side == null)
                        {
                            LogMessage.Generate(LogMessageType.Error, "No 'topframe_middle' or 'topframe_right' gameobject was found!", GetType().Name, gameObject.name);
                        }

                        _topBarElements.middle = new BarElement(middle);
                        _topBarElements.side = new BarElement(side);

                        // The middle strip is centered at x 0 and stretched to the screen width
                        // minus both side pieces plus 56. Dividing by the measured width per unit
                        // of start scale turns that width into a scale.
                        _topBarElements.middle.cachedTransform.position = new Vector3(0f, _topBarElements.middle.cachedTransform.position.y, _topBarElements.middle.cachedTransform.position.z);
                        var middleTextureWidth = TextureLoader.TextureSizeInUnits(_topBarElements.middle.obj).x;
                        var sideTextureWidth = TextureLoader.TextureSizeInUnits(_topBarElements.side.obj).x;
                        // Kept because xStartScale is overwritten below, while the end scale must
                        // still be computed against the original scale the width was measured at.
                        var middleStartScaleX = middle.localScale.x;
                        _topBarElements.middle.cachedTransform.localScale = new Vector3((CamerasManager.main.ScreenRectInUnits.width - 2f * sideTextureWidth + 56f) / (middleTextureWidth / _topBarElements.middle.xStartScale.x), _topBarElements.middle.cachedTransform.localScale.y, _topBarElements.middle.cachedTransform.localScale.z);

                        // The stretched layout becomes the start state that the Main transition
                        // returns to.
                        _topBarElements.middle.xStartCoord = _topBarElements.middle.cachedTransform.position;
                        _topBarElements.middle.xStartScale = _topBarElements.middle.cachedTransform.localScale;

                        // In the reader the rotated bottom bar sits on the right edge, so the
                        // usable width is the screen width minus bottomBarHeight.
                        var middleRealWidth = CamerasManager.main.ScreenRectInUnits.width - AppState.bottomBarHeight;
                        // Example with a screen from -512 to 512, a side width of 100 and
                        // bottomBarHeight 100: the side center goes to 512 - 100 - 50 + 12 = 374.
                        // The middle width becomes 924 - 200 + 40 = 764, centered at -512 + 462 -
                        // 8 = -58.
                        _topBarElements.side.xEndCoord = new Vector3(CamerasManager.main.ScreenRectInUnits.xMax - AppState.bottomBarHeight - sideTextureWidth / 2f + 12f, _topBarElements.side.cachedTransform.position.y, _topBarElements.side.cachedTransform.position.z);
                        var middleRealWidthInTextures = middleRealWidth - 2f * sideTextureWidth + 40f;
                        _topBarElements.middle.xEndCoord = new Vector3(CamerasManager.main.ScreenRectInUnits.xMin + middleRealWidth / 2f - 8f, _topBarElements.middle.cachedTransform.position.y, _topBarElements.middle.cachedTransform.position.z);
                        _topBarElements.middle.xEndScale = new Vector3(middleRealWidthInTextures / (middleTextureWidth / middleStartScaleX), _topBarElements.middle.cachedTransform.localScale.y, _topBarElements.middle.cachedTransform.localScale.z);

                        middle = null;
                        side = null;
                        _fixed = true;
                    }
                    // Side and middle tween together over half of changingSceneTime; the middle's
                    // position and width change in a single tween.
                    HOTween.To(_topBarElements.side.cachedTransform, _wocSettings.changingSceneTime * 0.5f, new TweenParms().Prop("position", _topBarElements.side.xEndCoord));
                    HOTween.To(_topBarElements.middle.cachedTransform, _wocSettings.changingSceneTime * 0.5f, new TweenParms().Prop("position", _topBarElements.middle.xEndCoord).Prop("localScale", _topBarElements.middle.xEndScale));
                }
                else
                {
                    // On big devices the middle strip is only stretched once; nothing is tweened
                    // and the bar stays where it is.
                    if (!_fixed)
                    {
                        Transform middle = _cachedTransform.Find("topframe_middle");
                        Transform side = _cachedTransform.Find("topframe_right");

                        if (middle == null || side == null)
                        {
                            LogMessage.Generate(LogMessageType.Error, "No 'topframe_middle' or 'topframe_right' gameobject was found!", GetType().Name, gameObject.name);
                        }

                        _topBarElements.middle = new BarElement(middle);
                        _topBarElements.side = new BarElement(side);

                        _topBarElements.middle.cachedTransform.position = new Vector3(0f, _topBarElements.middle.cachedTransform.position.y, _topBarElements.middle.cachedTransform.position.z);
                        var middleTextureWidth = TextureLoader.TextureSizeInUnits(_topBarElements.middle.obj).x;
                        var sideTextureWidth = TextureLoader.TextureSizeInUnits(_topBarElements.side.obj).x;
                        _topBarElements.middle.cachedTransform.localScale = new Vector3((CamerasManager.main.ScreenRectInUnits.width - 2f * sideTextureWidth + 56f) / (middleTextureWidth / _topBarElements.middle.xStartScale.x), _topBarElements.middle.cachedTransform.localScale.y, _topBarElements.middle.cachedTransform.localScale.z);
                        
                        _fixed = true;
                    }
                }
            }
        }
        else if (screenType == EnumLibrary.ScreenType.Main)
        {
            if (barType == EnumLibrary.BarType.Bottom)
            {
                // Returning to Main uses a 0.4 delay and a 0.6 move, so the bars finish at
                // changingSceneTime.
                HOTween.To(_cachedTransform, _wocSettings.changingSceneTime * 0.6f, new TweenParms().Prop("position", _invisiblePosition).Delay(_wocSettings.changingSceneTime * 0.4f));
            }
            else if (barType == EnumLibrary.BarType.TopMain)
            {
                HOTween.To(_cachedTransform, _wocSettings.changingSceneTime * 0.6f, new TweenParms().Prop("position", _visiblePosition).Delay(_wocSettings.changingSceneTime * 0.4f).OnComplete(() =>
                {
                    // The countdown runs only after the TopMain tween completes, so the unload
                    // starts once the bar is back in place.
                    _unloadsCounter--;
                    if (_unloadsCounter == 0)
                    {
                        // After the unload, the callback clears noStamp, releases stamp-and-lock
                        // if that event is registered, and broadcasts LockMessage false to unlock.
                        Messenger.Broadcast<System.Action>(EnumLibrary.Notifications[EnumLibrary.NotificationType.UnloadUnusedAssets], () => 
                        {
                            LA_UIEventProxyState.noStamp = false;
                            if (Messenger.eventTable.ContainsKey(LA_UIEventProxyState.stampAndLockEvent))
                            {
                                Messenger.Broadcast<bool>(LA_UIEventProxyState.stampAndLockEvent, false);
                            }
                            Messenger.Broadcast(EnumLibrary.Notifications[EnumLibrary.NotificationType.LockMessage], false); 
                        });
                        _unloadsCounter = unloadsFrequency;
                    }
                }));
            }
            else if (barType == EnumLibrary.BarType.TopReader)
            {
                // Only the small-device TopReader bar moves back. It relies on _topBarElements
                // having been filled by an earlier Reader transition.
                if (CamerasManager.DeviceType == DeviceInterfaceType.SmallDevice)
                {
                    HOTween.To(_topBarElements.side.cachedTransform, _wocSettings.changingSceneTime * 0.6f, new TweenParms().Prop("position", _topBarElements.side.xStartCoord).Delay(_wocSettings.changingSceneTime * 0.4f));
                    HOTween.To(_topBarElements.middle.cachedTransform, _wocSettings.changingSceneTime * 0.6f, new TweenParms().Prop("position", _topBarElements.middle.xStartCoord).Prop("localScale", _topBarElements.middle.xStartScale).Delay(_wocSettings.changingSceneTime * 0.4f));
                }
            }
        }
    }

    private void OnDestroy()
    {
        // Each listener is removed only when its message still has an entry in eventTable; the
        // camera listener usually removed itself already.
        if (Messenger.eventTable.ContainsKey(CamerasManager.MessagesDictionary[CameraMessages.CameraIsStabilizied])) Messenger.RemoveListener(CamerasManager.MessagesDictionary[CameraMessages.CameraIsStabilizied], OnCameraIsStabilizied);
        if (Messenger.eventTable.ContainsKey(EnumLibrary.Notifications[EnumLibrary.NotificationType.ShowNextScreen])) Messenger.RemoveListener<EnumLibrary.ScreenType>(EnumLibrary.Notifications[EnumLibrary.NotificationType.ShowNextScreen], OnShowNextScreen);
        if (Messenger.eventTable.ContainsKey(EnumLibrary.Notifications[EnumLibrary.NotificationType.PrepareForPuzzleGaming])) Messenger.RemoveListener<bool>(EnumLibrary.Notifications[EnumLibrary.NotificationType.PrepareForPuzzleGaming], StartPuzzling);
    }
}
