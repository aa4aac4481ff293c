/*
 * Opens parental gate views from Resources prefabs and keeps the latest instance so CloseUIView
 * can reject it. Each CreateUIView variant follows the same steps: refuse if AppState reports a
 * gate already showing, and load the language- and orientation-specific prefab with a
 * language-free fallback. It then instantiates and places the view, attaches the caller's
 * callbacks to its BaseParentalGateController, and broadcasts pgShowUIView with whether a view was
 * made. The overloads differ in placement and in whether a reject callback is attached.
 */
using UnityEngine;
using System;

public class ParentalGateService : IParentalGateService {

	const string UriParentalPrefab = "UI/ParentalGateUIView";

	GameObject _uiView;

	/// <summary>
	/// Language-independent fallback path: the base name, plus _P when the screen is portrait or
	/// square.
	/// </summary>
	string safeUri {
		get {
			string vPath = UriParentalPrefab;
			return Screen.width > Screen.height ? vPath : vPath + "_P";
		}
	}

	string uri { 
		get {
			// Languages other than en and ru use the _uni prefab. For example, de on a 768x1024
			// screen gives UI/ParentalGateUIView_uni_P, with fallback UI/ParentalGateUIView_P.
			MageAppUILang vLang = AppState.Instance.CurrentLang;
			string vPath = UriParentalPrefab;
			if (vLang != MageAppUILang.en && vLang != MageAppUILang.ru)
				vPath += "_uni";
			
			return Screen.width > Screen.height ? vPath : vPath + "_P";
		}
	}

	public bool CreateUIView(Action<MonoBehaviour> parentalGateSuccess) 
	{
		// Returns false without loading or broadcasting anything while a gate is shown.
		if (AppState.Instance.IsShowParentalGate)
			return false;

		Camera vCamera = Camera.main;

		// _uiView first holds the loaded prefab and is then overwritten by its instance. When both
		// loads fail, it stays null and false is returned.
		_uiView = Resources.Load(uri) as GameObject;

		if (null == _uiView)
			_uiView = Resources.Load(this.safeUri) as GameObject;

		if (null != _uiView) {
			this._uiView = GameObject.Instantiate(_uiView) as GameObject;
			// Placed one unit along world forward from the main camera, and scaled by
			// MgCommonUtils.ScaleUnitToPoint for that camera times the prefab's own scale.
			this._uiView.transform.position = vCamera.transform.position + Vector3.forward;
			this._uiView.transform.localScale = MgCommonUtils.ScaleUnitToPoint(vCamera) * this._uiView.transform.localScale;
			// The prefab root must carry a BaseParentalGateController for the callback to be
			// attached.
			this._uiView.GetComponent<BaseParentalGateController>().parentalGateSuccessEvent += parentalGateSuccess;
		}

		var vIsCreate = null != _uiView;
		// Broadcast only when the Messenger table has a pgShowUIView entry; it reports true or
		// false.
		if (Messenger.eventTable.ContainsKey(AppState.EventTypes.pgShowUIView)) {
			Messenger.Broadcast<bool>(AppState.EventTypes.pgShowUIView, vIsCreate);
		}
		return vIsCreate;
	}

	public bool CreateUIView(Action<MonoBehaviour> parentalGateSuccess, Vector3 positionUIView)
	{
		if (AppState.Instance.IsShowParentalGate)
			return false;
		
		_uiView = Resources.Load(uri) as GameObject;
		
		if (null == _uiView)
			_uiView = Resources.Load(this.safeUri) as GameObject;
		
		if (null != _uiView) {
			this._uiView = GameObject.Instantiate(_uiView) as GameObject;
			// The caller's position is used as given, and the prefab's own scale is kept.
			this._uiView.transform.position = positionUIView;
			this._uiView.GetComponent<BaseParentalGateController>().parentalGateSuccessEvent += parentalGateSuccess;
		}
		
		var vIsCreate = null != _uiView;
		if (Messenger.eventTable.ContainsKey(AppState.EventTypes.pgShowUIView)) {
			Messenger.Broadcast<bool>(AppState.EventTypes.pgShowUIView, vIsCreate);
		}
		return vIsCreate;
	}

	public bool CreateUIView(Action<MonoBehaviour> parentalGateSuccess, Vector3 positionUIView, Vector3 localScaleUIView)
	{
		if (AppState.Instance.IsShowParentalGate)
			return false;
		
		_uiView = Resources.Load(uri) as GameObject;
		
		if (null == _uiView)
			_uiView = Resources.Load(this.safeUri) as GameObject;
		
		if (null != _uiView) {
			this._uiView = GameObject.Instantiate(_uiView) as GameObject;
			this._uiView.transform.position = positionUIView;
			// The given scale replaces the prefab's scale rather than multiplying it.
			this._uiView.transform.localScale = localScaleUIView;
			this._uiView.GetComponent<BaseParentalGateController>().parentalGateSuccessEvent += parentalGateSuccess;
		}
		
		var vIsCreate = null != _uiView;
		if (Messenger.eventTable.ContainsKey(AppState.EventTypes.pgShowUIView)) {
			Messenger.Broadcast<bool>(AppState.EventTypes.pgShowUIView, vIsCreate);
		}
		return vIsCreate;
	}

	public bool CreateUIView(Action<MonoBehaviour> parentalGateSuccess, Action<MonoBehaviour> parentalGateReject)
	{
		if (AppState.Instance.IsShowParentalGate)
			return false;
		
		var vCamera = Camera.main;
		_uiView = Resources.Load(uri) as GameObject;
		
		if (null == _uiView)
			_uiView = Resources.Load(this.safeUri) as GameObject;
		
		if (null != _uiView) {
			this._uiView = GameObject.Instantiate(_uiView) as GameObject;
			this._uiView.transform.position = vCamera.transform.position + Vector3.forward;
			this._uiView.transform.localScale = MgCommonUtils.ScaleUnitToPoint(vCamera) * this._uiView.transform.localScale;
			this._uiView.GetComponent<BaseParentalGateController>().parentalGateSuccessEvent += parentalGateSuccess;
			// The reject callback is optional; the success callback is always subscribed.
			if (null != parentalGateReject) {
				this._uiView.GetComponent<BaseParentalGateController>().parentalGateRejectEvent += parentalGateReject;
			}
		}
		
		var vIsCreate = null != _uiView;
		if (Messenger.eventTable.ContainsKey(AppState.EventTypes.pgShowUIView)) {
			Messenger.Broadcast<bool>(AppState.EventTypes.pgShowUIView, vIsCreate);
		}
		return vIsCreate;
	}

	public bool CreateUIView(Action<MonoBehaviour> parentalGateSuccess, Action<MonoBehaviour> parentalGateReject, Vector3 positionUIView, Vector3 localScaleUIView)
	{
		if (AppState.Instance.IsShowParentalGate)
			return false;
		
		_uiView = Resources.Load(uri) as GameObject;
		
		if (null == _uiView)
			_uiView = Resources.Load(this.safeUri) as GameObject;
		
		if (null != _uiView) {
			this._uiView = GameObject.Instantiate(_uiView) as GameObject;
			this._uiView.transform.position = positionUIView;
			this._uiView.transform.localScale = localScaleUIView;
			this._uiView.GetComponent<BaseParentalGateController>().parentalGateSuccessEvent += parentalGateSuccess;
			if (null != parentalGateReject) {
				this._uiView.GetComponent<BaseParentalGateController>().parentalGateRejectEvent += parentalGateReject;
			}
		}
		
		var vIsCreate = null != _uiView;
		if (Messenger.eventTable.ContainsKey(AppState.EventTypes.pgShowUIView)) {
			Messenger.Broadcast<bool>(AppState.EventTypes.pgShowUIView, vIsCreate);
		}
		return vIsCreate;
	}
	
	public bool CreateUIView2(Action<MonoBehaviour> parentalGateSuccess, GameObject parentUIView = null, Action<MonoBehaviour> parentalGateReject = null)
	{
		if (AppState.Instance.IsShowParentalGate)
			return false;
		
		// Without a parent, this is the same as the success-and-reject overload with camera
		// placement.
		if (null == parentUIView) {
			return CreateUIView(parentalGateSuccess, parentalGateReject);
		}
		
		_uiView = Resources.Load(uri) as GameObject;
		
		if (null == _uiView)
			_uiView = Resources.Load(this.safeUri) as GameObject;
		
		if (null != _uiView) {
			this._uiView = GameObject.Instantiate(_uiView) as GameObject;
			// As a child, the view sits one unit along the parent's local back axis at unit local
			// scale, so it follows the parent's transform.
			this._uiView.transform.parent = parentUIView.transform;
			this._uiView.transform.localPosition = Vector3.back;
			this._uiView.transform.localScale = Vector3.one;
			this._uiView.GetComponent<BaseParentalGateController>().parentalGateSuccessEvent += parentalGateSuccess;
			if (null != parentalGateReject) {
				this._uiView.GetComponent<BaseParentalGateController>().parentalGateRejectEvent += parentalGateReject;
			}
		}
		
		var vIsCreate = null != _uiView;
		if (Messenger.eventTable.ContainsKey(AppState.EventTypes.pgShowUIView)) {
			Messenger.Broadcast<bool>(AppState.EventTypes.pgShowUIView, vIsCreate);
		}
		return vIsCreate;
	}
	
	public bool CloseUIView()
	{
		// Unity's null check also treats a destroyed instance as null, so after the gate closes
		// itself this returns false.
		if (null == _uiView)
			return false;
		
		var vBaseParentalGateController = _uiView.GetComponent<BaseParentalGateController>();
		if (null == vBaseParentalGateController)
			return false;
		
		// RejectParentalGate ignores a gate already marked as destroying; otherwise it fires
		// rejection to the view's subscribers and destroys it.
		vBaseParentalGateController.RejectParentalGate();
		
		return true;
	}
}
