/// <summary>
/// Checks whether the full-version app is installed at start and each time the app resumes from
/// pause, and broadcasts the result on fvtAction when that event has listeners.
/// </summary>
public class FVTSwitchAppController : GlobalSingletonBehaviourStd<FVTSwitchAppController> {
    private void CheckFullVersion() {
        bool installed = MgCommonUtils.IsAppInstalled(AppSettings.Instance.appInfo.FullVersionAppId);
        if(Messenger.eventTable.ContainsKey(AppState.EventTypes.fvtAction)) {
            Messenger.Broadcast<bool>(AppState.EventTypes.fvtAction, installed);
        }
    }

    private void Start() {
        CheckFullVersion();
    }

    private void OnApplicationPause(bool pauseStatus) {
        if(!pauseStatus) {
            CheckFullVersion();
        }
    }
}
