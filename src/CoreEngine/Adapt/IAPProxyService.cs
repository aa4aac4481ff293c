/// <summary>
/// Connects the message bus to Billing. An iapAction broadcast carrying a product id, listened for
/// from DoAwake, starts a purchase. The result is rebroadcast as iapActionComplete with the paid
/// flag, and also as iapUnlockProductComplete when paid. Each broadcast is skipped when its event
/// has no table entry. IsPurchased asks Billing directly.
/// </summary>
public class IAPProxyService : GlobalSingletonBehaviourStd<IAPProxyService> {
    public static bool IsPurchased(string productId) {
        return Billing.IsBought(productId);
    }

    private void OnAction(string productId) {
        Billing.Purchase(productId, OnPurchase);
    }

    private void OnPurchase(string productId, bool paid) {
        if(Messenger.eventTable.ContainsKey(AppState.EventTypes.iapActionComplete)) {
            Messenger.Broadcast<string, bool>(AppState.EventTypes.iapActionComplete, productId, paid);
        }
        if(paid && Messenger.eventTable.ContainsKey(AppState.EventTypes.iapUnlockProductComplete)) {
            Messenger.Broadcast<string>(AppState.EventTypes.iapUnlockProductComplete, productId);
        }
    }

    protected override void DoAwake() {
        base.DoAwake();
        Messenger.AddListener<string>(AppState.EventTypes.iapAction, OnAction);
    }

    protected override void DoDestroy() {
        if(Messenger.eventTable.ContainsKey(AppState.EventTypes.iapAction)) {
            Messenger.RemoveListener<string>(AppState.EventTypes.iapAction, OnAction);
        }
        base.DoDestroy();
    }
}
