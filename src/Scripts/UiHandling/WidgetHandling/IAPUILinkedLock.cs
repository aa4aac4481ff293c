/*
 * Lock overlay that passes touches on to its linked lock button. It removes itself once its
 * product is unlocked, listening for iapUnlockProductComplete from Awake until it is destroyed.
 */
using UnityEngine;

public class IAPUILinkedLock : ButtonWidget
{
	public string productId;
	public GameObject lockButton;

	private void OnUnlockProduct(string unlockedProductId)
	{
		if (unlockedProductId == productId)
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
		if (lockButton != null)
		{
			// The linked object must have an IAPUILockButton.
			lockButton.GetComponent<IAPUILockButton>().Touch();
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
