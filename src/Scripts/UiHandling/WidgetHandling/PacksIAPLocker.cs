/*
 * For any app type other than Full, places an in-app-purchase lock button over the pack that has
 * just become active. On every ActivateNewPack it destroys its current children, instantiates the
 * lock prefab from Resources under itself, and gives it a product id built from the pack name. It
 * also points the button at the GetFull container and sizes the button's BoxCollider to the area
 * from the screen bottom to the top bar. The collider geometry is computed once, on the first
 * message. In a Full app the component removes itself in Awake before registering.
 */
using UnityEngine;
using System.Collections.Generic;

public class PacksIAPLocker : MonoBehaviour
{
	#region Public variables
	public GameObject getFullContainer;
	#endregion



	#region Private variables
	Transform _transform;
	Vector3 _boxColliderSize;
	Vector2 _boxColliderCenter;
	AppSettings.ThisAppSettings _thisAppSettings;
	AppSettings.AppInformation _appInfo;
	/// <summary>
	/// The collider geometry is deferred to the first message, and this flag keeps it from being
	/// recomputed on later messages.
	/// </summary>
	bool _configured;
	#endregion


	#region Private methods
	private void OnActivateNewPack(PacksManager.NamesEnum packName, TouchManager.TouchType touchType)
	{
		if(_configured == false)
		{
			//Borders в которых нам нужно находиться
			_boxColliderSize = new Vector3(CamerasManager.main.ScreenRectInUnits.width,
											AppState.topMainScreenBarPosition - CamerasManager.main.ScreenRectInUnits.yMin,
											1f);
			// The center is relative to this transform. With the top bar at 4 and screen yMin at
			// -5, the height is 9 and the center y is 4 - 4.5 - position.y.
			_boxColliderCenter = new Vector2(CamerasManager.main.cachedTransform.position.x - _transform.position.x,
											AppState.topMainScreenBarPosition - _boxColliderSize.y*0.5f - _transform.position.y);
			_configured = true;
		}

		//Чистим
		if(_transform.childCount > 0)
		{
			// Children are gathered first, then destroyed; Destroy takes effect at the end of the
			// frame.
			var children = new List<GameObject>();
			foreach(Transform child in _transform)
			{ children.Add(child.gameObject); }

			children.ForEach(child => Destroy(child));
		}

		//Callback для покупки замочка
		Object buttonPrefab = Resources.Load(_thisAppSettings.uriMainLockPrefab);
		if(buttonPrefab != null)
		{   
			GameObject IAPButton = (GameObject) Instantiate(buttonPrefab);
			IAPButton.name = _thisAppSettings.mainLockName;
			IAPButton.transform.parent = _transform;
			IAPButton.transform.localPosition = Vector3.zero;
			IAPButton.transform.localScale = Vector3.one;
			IAPUILockButton iAPUILockButton = IAPButton.GetComponent<IAPUILockButton>();
			if(iAPUILockButton != null)
			{
				// The product id is the configured prefix followed by the pack's name from
				// NamesDictionary.
				iAPUILockButton.productId = _thisAppSettings.productPrefixInApp + PacksManager.NamesDictionary[packName].name;
				if(getFullContainer == null)
				{
					// Falls back to a scene lookup by name, and the result is kept in the field
					// for later calls.
					getFullContainer = GameObject.Find("GetFull_container");
				}            

				if(getFullContainer != null)
				{
					iAPUILockButton.parentInAppUIView = getFullContainer;
				}
			}

			BoxCollider iAPBoxCollider = IAPButton.GetComponent<BoxCollider>();
			if(iAPBoxCollider != null)
			{
				// The Vector2 center converts to a Vector3 with z set to 0.
				iAPBoxCollider.center = _boxColliderCenter;
				iAPBoxCollider.size = _boxColliderSize;
			}
			IAPButton.SetActive(true);
		}

	}
	#endregion


	#region Backend
	void Awake()
	{
		_appInfo = AppSettings.Instance.appInfo;
		if(_appInfo.ActiveAppType == MageAppType.Full)
		{
			// Destroy(this) removes only this component, and the return skips listener
			// registration.
			Destroy(this);
			return;
		}

		_configured = false;
		_transform = transform;
		_thisAppSettings = AppSettings.Instance.thisApp;

		Messenger.AddListener<PacksManager.NamesEnum, TouchManager.TouchType>(EnumLibrary.Notifications[EnumLibrary.NotificationType.ActivateNewPack], OnActivateNewPack);
	}

	void OnDestroy()
	{
		if(Messenger.eventTable.ContainsKey(EnumLibrary.Notifications[EnumLibrary.NotificationType.ActivateNewPack]))
		{
			Messenger.RemoveListener<PacksManager.NamesEnum, TouchManager.TouchType>(EnumLibrary.Notifications[EnumLibrary.NotificationType.ActivateNewPack], OnActivateNewPack);
		}
	}
	#endregion
}
