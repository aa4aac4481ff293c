/*
 * Lock over a product, destroyed at Start when the product is the free pack or is already bought,
 * and destroyed when iapUnlockProductComplete names it. A touch asks to buy through iapAction when
 * purchases are enabled, and otherwise opens the full-version view under parentInAppUIView through
 * gfvCreateUIView.
 */
using UnityEngine;

public class IAPUILockButton : ButtonWidget
{
	public string productId;
	public GameObject parentInAppUIView;

	private void OnUnlockProduct(string unlockedProductId)
	{
		if (unlockedProductId == productId)
		{
			Destroy(gameObject);
		}
	}

	private void Start()
	{
		// e.g. a prefix of "p." and a free pack named "a" give "p.a".
		string freeProductId = AppSettings.Instance.thisApp.productPrefixInApp + PacksManager.NamesDictionary[PacksManager.FreePack].name;
		if (productId == freeProductId || IAPProxyService.IsPurchased(productId))
		{
			Destroy(gameObject);
		}
	}

	protected override void DoAwake()
	{
		Messenger.AddListener<string>(AppState.EventTypes.iapUnlockProductComplete, OnUnlockProduct);
	}

	protected override void DoTouch()
	{
		if (AppSettings.Instance.IAP.enabled)
		{
			Messenger.Broadcast<string>(AppState.EventTypes.iapAction, productId);
		}
		else
		{
			Messenger.Broadcast<GameObject>(AppState.EventTypes.gfvCreateUIView, parentInAppUIView);
		}
	}

	protected override void DoDestroy()
	{
		if (Messenger.eventTable.ContainsKey(AppState.EventTypes.iapUnlockProductComplete))
		{
			Messenger.RemoveListener<string>(AppState.EventTypes.iapUnlockProductComplete, OnUnlockProduct);
		}
	}
}
