/*
 * Close button for the cross-promotion view. A touch logs a "close" analytics event named by the
 * controller's cpUIViewTypeName and broadcasts cpCloseUIView, but only when a listener is
 * registered for that event. Pressing Escape triggers the same touch unless the parental gate is
 * showing.
 */
using UnityEngine;
using UnityEngine.Analytics;
using FullInspector;

[DisallowMultipleComponent]
public class CPUIViewClose : ButtonWidget
{
    [InspectorCategory("Action")]
    [InspectorHeader("Закрытие Cross-Promo UIView:")]
    [InspectorMargin(16)]
    public bool callUnloadAssets;

    [InspectorCategory("Action")]
    public bool ignoreLockWidget;

    protected override bool DoBreakTouch()
    {
        // The touch is blocked when the widget cannot execute, or when widgets are locked and this
        // button does not ignore the lock.
        return !widgetSettings.canExecute || (AppState.Instance.lockWidgets && !ignoreLockWidget);
    }

    protected override void DoTouch()
    {
        if (Messenger.eventTable.ContainsKey(AppState.EventTypes.cpCloseUIView)) {
            var actionName = CPStateController.Instance.cpUIViewTypeName;
            var analyticsData = new System.Collections.Generic.Dictionary<string, object>();
            analyticsData.Add("action", "close");
            analyticsData.Add("bundleId", "none");
            Analytics.CustomEvent(actionName, analyticsData);
            Messenger.Broadcast(AppState.EventTypes.cpCloseUIView);

            // A button that bypasses the lock disables itself after firing, so a second press
            // cannot broadcast the close again.
            if (ignoreLockWidget) {
                widgetSettings.canExecute = false;
            }
        }
    }

    protected override void DoDestroy()
    {
        if (callUnloadAssets) {
            // Optional: frees assets left unreferenced once the view is gone.
            Resources.UnloadUnusedAssets();
        }
    }

    void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape) && !AppState.Instance.IsShowParentalGate) {
            // Clears input so the same Escape release is not also handled elsewhere this frame.
            Input.ResetInputAxes();
            Touch();
        }
    }
}
