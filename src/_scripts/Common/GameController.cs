/*
 * Sets up the game session and starts the first pack of previews once enough of them have been
 * counted. Awake subscribes handlers to Messenger notifications and resets the static preview
 * counter. After the camera stabilizes, Update polls that counter against pagesInPack in two
 * phases. The first phase activates the free pack, locks input and shows the containers. The
 * second phase asks for floating objects to be placed. The other handlers keep a shared locker
 * object, the view recognizer, screen dimming and a puzzle-mode flag in step with broadcast
 * notifications, and send two Unity Analytics events.
 */
using System.Collections.Generic;
using UnityEngine;
using EngineObjects;
using UnityEngine.Analytics;

public class GameController : MonoBehaviour
{
    /// <summary>
    /// Shown while a LockMessage of true is in effect and hidden when it is false; left alone if
    /// unassigned.
    /// </summary>
    public GameObject lockerObj;
    /// <summary>
    /// Hidden in Awake and shown only when Update finishes the first preview phase.
    /// </summary>
    public GameObject containersObj;
    /// <summary>
    /// With _waitForPreviews, a two-step state for Update: camera stabilization sets this false,
    /// the first full count sets it true, and the second full count ends the wait.
    /// </summary>
    private bool _previewsAnim;
    private bool _waitForPreviews;
    /// <summary>
    /// Static, so it is shared by every instance and written from outside this class; Update
    /// compares it with pagesInPack and resets it to 0 after the first phase.
    /// </summary>
    public static int previewsCounter;

    private bool _arePuzzles;
    /// <summary>
    /// Limits the firstPuzzleRun analytics event to one send per instance.
    /// </summary>
    private bool _firstPuzzlesRun = true;

    /// <summary>
    /// Arms the preview wait in Update; previewsCounter is not reset here, so previews counted
    /// before stabilization still count toward the first phase.
    /// </summary>
    private void OnCameraIsStabilizied()
    {
        _previewsAnim = false;
        _waitForPreviews = true;
    }

    /// <summary>
    /// Runs once per instance because its last statement unsubscribes it. The LockMessage false
    /// broadcast also reaches OnLockMessage, which hides the locker and turns the recognizer back
    /// on.
    /// </summary>
    private void OnEverythingIsReadyToPlay()
    {
        UIViewRecognizerHelper.enableRecognizer = true;
        Analytics.CustomEvent(GetType().Name, new Dictionary<string, object>
            {
                { "gameEvent", "gameStarts" }
            }); 
        Messenger.Broadcast<bool>(EnumLibrary.Notifications[EnumLibrary.NotificationType.LockMessage], false);
        
        // The stamp-and-lock release is broadcast only when eventTable has an entry for that
        // event.
        if (Messenger.eventTable.ContainsKey(LA_UIEventProxyState.stampAndLockEvent))
        {
            Messenger.Broadcast<bool>(LA_UIEventProxyState.stampAndLockEvent, false);
        }
        Messenger.RemoveListener(EnumLibrary.Notifications[EnumLibrary.NotificationType.EverythingIsReadyToPlay], OnEverythingIsReadyToPlay);
    }

    private void OnLockMessage(bool isLocking)
    {
        if (lockerObj != null)
        {
            lockerObj.SetActive(isLocking);
        }
        // The recognizer is the inverse of the lock: off while locked, on when unlocked.
        UIViewRecognizerHelper.enableRecognizer = !isLocking;
    }

    private void OnUnloadUnusedAssets(System.Action thingToDoAfter)
    {
        // Hands the sender's callback to CoroutineHandler.UnusedAssetsUnloader, which runs as a
        // coroutine owned by this component.
        StartCoroutine(CoroutineHandler.UnusedAssetsUnloader(2, thingToDoAfter));
    }

    private void OnShowNextScreen(EnumLibrary.ScreenType screenType)
    {
        // The exit view is enabled only on the Main screen; every screen change restarts the
        // dimming timeout.
        UIViewRecognizerHelper.enableExitView = screenType == EnumLibrary.ScreenType.Main;
        ScreenDimmer.EnableDimmingAfter(AppSettings.Instance.thisApp.sleepTimeout);
    }

    private void OnPrepareForPuzzleGaming(bool value)
    {
        // Remembered so OnExitTriggeredMsg knows whether an exit gesture should act as the back
        // button.
        _arePuzzles = value;
        ScreenDimmer.EnableDimmingAfter(AppSettings.Instance.thisApp.sleepTimeout);
        if (value && _firstPuzzlesRun)
        {
            Analytics.CustomEvent(GetType().Name, new Dictionary<string, object>
            {
                { "gameEvent", "firstPuzzleRun" }
            });
            _firstPuzzlesRun = false;
        }
    }

    private void OnExitTriggeredMsg()
    {
        // Outside puzzle mode the exit trigger does nothing here. Inside it, a ButtonClicked is
        // broadcast as if the object named btnBack had been pressed, with an empty Rect and an
        // empty string. Nothing is sent if no such object exists.
        if (_arePuzzles)
        {
            var obj = GameObject.Find("btnBack");
            if (obj != null)
            {
                Messenger.Broadcast<ButtonObjParams>("ButtonClicked", new ButtonObjParams(obj, ButtonAreaType.RectBtn, ButtonGroupType.Special, ButtonType.TactButton, new Rect(), string.Empty));
            }
        }
    }

    private void Awake()
    {
        // Cleared preview info and a zeroed counter make each scene count previews from scratch.
        MarkerManager.ClearPreviewsInfo();

        if (containersObj != null)
        {
            containersObj.SetActive(false);
        }

        // The camera listener is removed by Update after the first phase and
        // EverythingIsReadyToPlay removes itself, so OnDestroy unsubscribes only the other five.
        Messenger.AddListener(CamerasManager.MessagesDictionary[CameraMessages.CameraIsStabilizied], OnCameraIsStabilizied);
        Messenger.AddListener(EnumLibrary.Notifications[EnumLibrary.NotificationType.EverythingIsReadyToPlay], OnEverythingIsReadyToPlay);
        Messenger.AddListener<bool>(EnumLibrary.Notifications[EnumLibrary.NotificationType.LockMessage], OnLockMessage);
        Messenger.AddListener<EnumLibrary.ScreenType>(EnumLibrary.Notifications[EnumLibrary.NotificationType.ShowNextScreen], OnShowNextScreen);
        Messenger.AddListener<bool>(EnumLibrary.Notifications[EnumLibrary.NotificationType.PrepareForPuzzleGaming], OnPrepareForPuzzleGaming);
        Messenger.AddListener<System.Action>(EnumLibrary.Notifications[EnumLibrary.NotificationType.UnloadUnusedAssets], OnUnloadUnusedAssets);
        Messenger.AddListener(UIViewRecognizerHelper.exitTriggeredMsg, OnExitTriggeredMsg);

        _waitForPreviews = false;
        previewsCounter = 0;
    }

    private void Update()
    {
        // Example with pagesInPack 4: when the counter reaches 4, the first branch runs and resets
        // the counter to 0. The else branch runs only after the counter climbs to 4 again.
        if (_waitForPreviews && previewsCounter >= AppSettings.Instance.thisApp.pagesInPack)
        {
            if (!_previewsAnim)
            {
                _previewsAnim = true;
                previewsCounter = 0;

                Messenger.Broadcast<PacksManager.NamesEnum, TouchManager.TouchType>(EnumLibrary.Notifications[EnumLibrary.NotificationType.ActivateNewPack], PacksManager.FreePack, TouchManager.TouchType.Tap);
                // Locks input right after the pack is activated; the lock is lifted later by a
                // LockMessage false, for example from OnEverythingIsReadyToPlay.
                Messenger.Broadcast<bool>(EnumLibrary.Notifications[EnumLibrary.NotificationType.LockMessage], true);
                if(containersObj != null)
                {
                    containersObj.SetActive(true);
                }

                if (Messenger.eventTable.ContainsKey(CamerasManager.MessagesDictionary[CameraMessages.CameraIsStabilizied]))
                {
                    Messenger.RemoveListener(CamerasManager.MessagesDictionary[CameraMessages.CameraIsStabilizied], OnCameraIsStabilizied);
                }
            }
            else
            {
                // Second phase: clearing _waitForPreviews stops all further polling, even if the
                // counter rises again.
                Messenger.Broadcast(CamerasManager.MessagesDictionary[CameraMessages.PlaceFloatingObjects]);
                _waitForPreviews = false;
            }
        }
    }

    private void OnDestroy()
    {
        // Each removal is tried only when the message still has an entry in eventTable.
        if (Messenger.eventTable.ContainsKey(EnumLibrary.Notifications[EnumLibrary.NotificationType.LockMessage])) Messenger.RemoveListener<bool>(EnumLibrary.Notifications[EnumLibrary.NotificationType.LockMessage], OnLockMessage);
        if (Messenger.eventTable.ContainsKey(EnumLibrary.Notifications[EnumLibrary.NotificationType.UnloadUnusedAssets])) Messenger.RemoveListener<System.Action>(EnumLibrary.Notifications[EnumLibrary.NotificationType.UnloadUnusedAssets], OnUnloadUnusedAssets);
        if (Messenger.eventTable.ContainsKey(EnumLibrary.Notifications[EnumLibrary.NotificationType.ShowNextScreen])) Messenger.RemoveListener<EnumLibrary.ScreenType>(EnumLibrary.Notifications[EnumLibrary.NotificationType.ShowNextScreen], OnShowNextScreen);
        if (Messenger.eventTable.ContainsKey(EnumLibrary.Notifications[EnumLibrary.NotificationType.PrepareForPuzzleGaming])) Messenger.RemoveListener<bool>(EnumLibrary.Notifications[EnumLibrary.NotificationType.PrepareForPuzzleGaming], OnPrepareForPuzzleGaming);
        if (Messenger.eventTable.ContainsKey(UIViewRecognizerHelper.exitTriggeredMsg)) Messenger.RemoveListener(UIViewRecognizerHelper.exitTriggeredMsg, OnExitTriggeredMsg);
    }
}
