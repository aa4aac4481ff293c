using UnityEngine;

public class IAPUILinkedLock : ButtonWidget
{
	public string productId;
	public GameObject lockButton;
}
