/*
 * Shows and closes a single full-version view. A gfvCreateUIView broadcast, listened for from
 * DoAwake, loads the prefab for the current language, falling back to the default language. It
 * instantiates the prefab under the given parent, sets its view-mode bit and broadcasts
 * gfvShowUIView. RealaseUIView destroys the view, clears that bit and broadcasts
 * gfvAfterCloseUIView.
 */
using UnityEngine;

public class GFVController : GlobalSingletonBehaviourStd<GFVController> {
    private GameObject _uiView;

    private void OnCreateUIView(GameObject parentUIView) {
        AppState appState = AppState.Instance;
        // Nothing is made while this view exists or while any UI view is shown, so there is at
        // most one such view.
        if(_uiView != null || appState.IsShowUIView) {
            return;
        }
        AppSettings settings = AppSettings.Instance;
        GameObject prefab = Resources.Load<GameObject>(settings.IAP.GetFullVersionUriPrefabs.SafeGetByDefKey(appState.CurrentLang, settings.UI.DefaultLang));
        if(prefab == null) {
            return;
        }
        _uiView = Instantiate(prefab) as GameObject;
        _uiView.name = prefab.name;
        if(parentUIView != null) {
            // Setting the parent keeps the world placement, so the prefab's local position and
            // scale are reapplied relative to the new parent.
            _uiView.transform.parent = parentUIView.transform;
            _uiView.transform.localPosition = prefab.transform.localPosition;
            _uiView.transform.localScale = prefab.transform.localScale;
        }
        appState.UIViewMode |= settings.IAP.GetFullVersionViewMode;
        if(Messenger.eventTable.ContainsKey(AppState.EventTypes.gfvShowUIView)) {
            Messenger.Broadcast(AppState.EventTypes.gfvShowUIView);
        }
    }

    public void RealaseUIView() {
        if(_uiView == null) {
            return;
        }
        Destroy(_uiView);
        _uiView = null;
        AppState.Instance.UIViewMode &= ~AppSettings.Instance.IAP.GetFullVersionViewMode;
        if(Messenger.eventTable.ContainsKey(AppState.EventTypes.gfvAfterCloseUIView)) {
            Messenger.Broadcast(AppState.EventTypes.gfvAfterCloseUIView);
        }
    }

    protected override void DoAwake() {
        base.DoAwake();
        Messenger.AddListener<GameObject>(AppState.EventTypes.gfvCreateUIView, OnCreateUIView);
    }

    protected override void DoDestroy() {
        if(Messenger.eventTable.ContainsKey(AppState.EventTypes.gfvCreateUIView)) {
            Messenger.RemoveListener<GameObject>(AppState.EventTypes.gfvCreateUIView, OnCreateUIView);
        }
        base.DoDestroy();
    }
}
