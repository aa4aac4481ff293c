/// <summary>
/// A home button that watches messenger events and leads back to the main screen by way of an ad:
/// touching it broadcasts "ShowAd" with false, and a later "endAd" with false broadcasts a
/// stamp-and-lock event, if registered, then a switch to the Main screen. It can execute only while
/// the Reader screen is shown and not during puzzles. An exit message touches it unless a puzzle is
/// running. A first break-touch call broadcasts a lock that this object also hears, so later calls
/// return true until an unlock arrives. Every listener added in DoAwake is removed in DoDestroy.
/// </summary>
public class HomeBtnController : ButtonWidget {
    private bool _onMouseUpLock = false;
    private bool _inPuzzles = false;
    private bool isPuzzle = false;

    void OnLockMessage(bool isLocking) {
        _onMouseUpLock = isLocking;
    }
	
    void OnShowNextScreen(EnumLibrary.ScreenType screenType) {
        // Any screen but Reader disables the button; for example, moving to Main turns it off.
        widgetSettings.canExecute = screenType == EnumLibrary.ScreenType.Reader;
    }

    void StartPuzzling(bool isStarting) {
        _inPuzzles = isStarting;
        // While puzzling, execution is off and OnExitTriggeredMsg skips Touch.
        widgetSettings.canExecute = !isStarting;
    }

    void OnExitTriggeredMsg() {
        if (!_inPuzzles) {
            Touch();
        }
    }

    protected override void DoAwake() {
        Messenger.AddListener<bool>(EnumLibrary.Notifications[EnumLibrary.NotificationType.LockMessage], OnLockMessage);
        Messenger.AddListener<EnumLibrary.ScreenType>(EnumLibrary.Notifications[EnumLibrary.NotificationType.ShowNextScreen], OnShowNextScreen);
        Messenger.AddListener<bool>(EnumLibrary.Notifications[EnumLibrary.NotificationType.PrepareForPuzzleGaming], StartPuzzling);
        Messenger.AddListener(UIViewRecognizerHelper.exitTriggeredMsg, OnExitTriggeredMsg);
        Messenger.AddListener<bool>("endAd",backToMenu);
    }

    protected override bool DoBreakTouch() {
        // Broadcasting true reaches OnLockMessage here too, setting the lock, so a second call
        // returns true.
        if (!_onMouseUpLock) {
            Messenger.Broadcast < bool >(EnumLibrary.Notifications[EnumLibrary.NotificationType.LockMessage], true);
            return false;
        }
        return true;
    }
    
    void backToMenu(bool isPuzzle) {
        if (!isPuzzle) {
            // The stamp-and-lock broadcast is sent only when the event table has an entry for it.
            if (Messenger.eventTable.ContainsKey(LA_UIEventProxyState.stampAndLockEvent)) {
                Messenger.Broadcast<bool>(LA_UIEventProxyState.stampAndLockEvent, true);
            }
            Messenger.Broadcast<EnumLibrary.ScreenType>(EnumLibrary.Notifications [EnumLibrary.NotificationType.ShowNextScreen], EnumLibrary.ScreenType.Main);
        }
    }

    protected override void DoTouch() {
        Messenger.Broadcast<bool>("ShowAd", false);
    }

    protected override void DoDestroy() {
        // Each removal runs only if its key is still in the event table.
        if (Messenger.eventTable.ContainsKey(EnumLibrary.Notifications[EnumLibrary.NotificationType.LockMessage]))
        {
            Messenger.RemoveListener<bool>(EnumLibrary.Notifications[EnumLibrary.NotificationType.LockMessage], OnLockMessage);
        }
        if (Messenger.eventTable.ContainsKey(EnumLibrary.Notifications[EnumLibrary.NotificationType.ShowNextScreen]))
        {
            Messenger.RemoveListener<EnumLibrary.ScreenType>(EnumLibrary.Notifications[EnumLibrary.NotificationType.ShowNextScreen], OnShowNextScreen);
        }
        if (Messenger.eventTable.ContainsKey(EnumLibrary.Notifications[EnumLibrary.NotificationType.PrepareForPuzzleGaming]))
        {
            Messenger.RemoveListener<bool>(EnumLibrary.Notifications[EnumLibrary.NotificationType.PrepareForPuzzleGaming], StartPuzzling);
        }
        if (Messenger.eventTable.ContainsKey(UIViewRecognizerHelper.exitTriggeredMsg))
        {
            Messenger.RemoveListener(UIViewRecognizerHelper.exitTriggeredMsg, OnExitTriggeredMsg);
        }
        if(Messenger.eventTable.ContainsKey("endAd")){
            Messenger.RemoveListener<bool>("endAd",backToMenu);
        }
    }
}
