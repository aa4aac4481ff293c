using UnityEngine;
using System;
using Holoville.HOTween;
using Holoville.HOTween.Core;


[RequireComponent(typeof(BoxCollider))]
public class SettingsController : MonoBehaviour {


	// public variables
	public EnumLibrary.SettingsEnum buttonType;
	public GameObject lockerObj;
	public GameObject additLockerObj;


	// private variables
	AppSettings.ThisAppSettings _wocSettings;

	Transform _buttonTransform;


	Material _activeMat;
	Color _activeMinColor;
	Color _activeMaxColor;
	float _volume;


	// TouchKit
	TKPanRecognizer _panRecognizer;
	bool _isRecognizing;
	bool _movementLock;

	// values for moving
	ScreenRect _buttonMovementRect;
	
	ScreenRect _buttonRect;
	ScreenRect _collRect;
	Vector2 _buttonSize;

	// is active locker showed
	bool _activeLocker;

	// is touch effect active
	bool _touchEffect;

	// touch effect flicker
	AlphaFlicker _alphaFlickerComp;

	// is touch registered effect
	bool _touchRegistered;


	/// <summary>
	/// Runs every frame so the screen rects follow camera changes. The button snaps to _volume only
	/// when no drag or tween is driving it; e.g. _volume 0.25, xMin 100, width 400 gives screen x
	/// 200.
	/// </summary>
	private void RefreshRects() {

		Vector3 minPoint = transform.TransformPoint(new Vector3(_collRect.xMin, _collRect.yMin, 0.0f));

		_buttonMovementRect = new ScreenRect(Camera.main.WorldToScreenPoint(new Vector3(minPoint.x, 0.0f, 0.0f)).x,
				                                    Camera.main.WorldToScreenPoint(new Vector3(0.0f, minPoint.y, 0.0f)).y,
				                                    _collRect.width,
				                                    _collRect.height);

		if (_isRecognizing == false && _movementLock == false) {
			_buttonTransform.position = new Vector3(Camera.main.ScreenToWorldPoint(new Vector3(_volume * _buttonMovementRect.width + _buttonMovementRect.xMin, 
						                                                                        0.0f, 0.0f)).x,
			                                       _buttonTransform.position.y,
			                                       _buttonTransform.position.z);
		} // end of if _isRecognizing == false

		// The hit rect is 1.5 times the texture size (e.g. 40x20 becomes 60x30), so a touch
		// slightly off the button still starts a drag.
		_buttonRect = new ScreenRect(Camera.main.WorldToScreenPoint(_buttonTransform.transform.position),
		                             _buttonSize.x * 1.5f,
		                             _buttonSize.y * 1.5f);

		// Widened by half a button width on each side, so a finger holding the button at either
		// end stays inside the frame.
		_panRecognizer.boundaryFrame = new TKRect(
						_buttonMovementRect.xMin - _buttonSize.x / 2.0f, _buttonMovementRect.yMin,
						_buttonMovementRect.width + _buttonSize.x, _buttonMovementRect.height);
	}

	private void OnPanGestureCompleteEvent(TKPanRecognizer param){
		
		// While a tap tween runs, the tween's OnComplete resets the flags and locker, not this
		// handler.
		if (_movementLock == true) {
			return;
		} // end of if _movementLock == true


		// Reset the button's scale
		_buttonTransform.localScale = new Vector3(1.0f, 1.0f, _buttonTransform.localScale.z);
		

		// play audio effect
		MgAudioHelper.Click(1.0f);
		_buttonRect.Refresh(Camera.main.WorldToScreenPoint(_buttonTransform.transform.position));
		// The value is saved only when a drag ends, not on every move.
		PlayerPrefs.SetFloat(EnumLibrary.Settings[this.buttonType], _volume);
		
		if (this.lockerObj != null) {
			this.lockerObj.SetActive(false);
		} // end of if lockerObj isn't null
		this._isRecognizing = false;
		
		
	} // end of OnPanGestureCompleteEvent method

	private void Start(){

		_wocSettings = AppSettings.Instance.thisApp;

		// get access to the active view object
		Renderer touchEffectRend = null;

		foreach(Transform child in this.transform) {

			switch(child.name) {

			case "button": 
				_buttonTransform = child;
				break;
			case "active":
				Renderer rend = child.GetComponent<Renderer>();
			
				if (rend != null) {
					_activeMat = rend.material;
				} // end of if rend isn't null

				ShadersKeeper.SetAlphaShader(_activeMat);

				break;
			case "touchEffect":
				touchEffectRend = child.GetComponent<Renderer>();
				break;
			} // end of keywords switch 
		} // end of main foreach

		// check and disable scripts if everything wrong
		if (_buttonTransform == null) {
			// Disabling stops Update, which would otherwise call RefreshRects with unset fields.
			if (Debug.isDebugBuild) {
				LogMessage.Generate(LogMessageType.Error, "No 'Button' gameobject has been found!", this.GetType().Name, this.gameObject.name);
			} // end of if this is a debug version
			
			this.enabled = false;
			
			return;
		} // end of buttonTransform == null

		// check the active material
		if (_activeMat == null) {
			if (Debug.isDebugBuild) {
				LogMessage.Generate(LogMessageType.Error, "No 'active' gameobject has been found!", this.GetType().Name, this.gameObject.name);
			} // end of if is debug version
			this.enabled = false;
			return;
		} // end of _activeMat null

		
		// are there AlphaFlicker component attached?
		this._alphaFlickerComp = this.GetComponent<AlphaFlicker>();
		if (this._alphaFlickerComp == null) {
			this._alphaFlickerComp = this.gameObject.AddComponent<AlphaFlicker>();
		} // end of if alphaFlicker is null
		this._alphaFlickerComp.rend = touchEffectRend;
		this._alphaFlickerComp.SetAlpha(0.0f);


		// get access to the background collider object
		Collider[] colliders = this.gameObject.GetComponents<Collider>();
		// At least two Collider components are required. The second one describes the track in
		// local space and is disabled after being measured.
		_collRect = new ScreenRect(this.transform.InverseTransformPoint(new Vector3(colliders[1].bounds.min.x, 0, 0)).x,
		                          this.transform.InverseTransformPoint(new Vector3(0, colliders[1].bounds.min.y, 0)).y,
		                          colliders[1].bounds.size.x * CamerasManager.main.WorldToScreenMultiplier,
		                          colliders[1].bounds.size.y * CamerasManager.main.WorldToScreenMultiplier);
	
		_buttonSize = TextureLoader.TextureSizeInPixels(_buttonTransform.gameObject);


		// restore the active view value from isolated storage
		_volume = PlayerPrefs.GetFloat(EnumLibrary.Settings[this.buttonType], AppState.SettingsDefaultValues[this.buttonType]);

		_activeMaxColor = _activeMat.color;
		_activeMinColor = _activeMaxColor;
		_activeMinColor.a = 0.0f;

		// Only a value close to zero hides the active layer; any other value shows it fully.
		_activeMat.color = Mathf.Approximately(_volume, 0.0f) ? _activeMinColor : _activeMaxColor;

		// disable the background touch object
		colliders[1].enabled = false;
		colliders = null;
		
		// create a pan gesture recognizer
		_panRecognizer = new TKPanRecognizer(0.1f);
		// Single-finger pans only.
		_panRecognizer.maximumNumberOfTouches = _panRecognizer.minimumNumberOfTouches = 1;
		
		_isRecognizing = false;
		
		_movementLock = false;

		float touchShift = 0.0f;
		_panRecognizer.gestureRecognizedEvent += delegate(TKPanRecognizer r) {

			if(_movementLock == true) {
				return;
			} // end of if _movementLock == true


			if(_isRecognizing == false) {
				
				// A drag can start only when no locker is active and the touch lands on the
				// button.
				if ((lockerObj != null && lockerObj.activeInHierarchy) ||
						(additLockerObj != null && additLockerObj.activeInHierarchy)) {
					_panRecognizer.state = TKGestureRecognizerState.FailedOrEnded;
				} else {

					Vector2 mousePosition = new Vector2(InputMT.mousePosition.x, InputMT.mousePosition.y);

					if (_buttonRect.Contains(mousePosition) == true) {
						// The offset keeps the button from jumping under the finger; e.g. finger
						// at 210 and center at 200 gives 10.
						touchShift = mousePosition.x - _buttonRect.center.x;
						_isRecognizing = true;
						
						if(lockerObj != null) {
							lockerObj.SetActive(true);
						} // end of if lockerObj isn't null
					} else {
						_panRecognizer.state = TKGestureRecognizerState.FailedOrEnded;
					} // end of if _buttonRect.Contains(InputMT.mousePosition) == true
				}			
			} // end of if _isRecognizing == false
			else {

				// Change the button's scale
				_buttonTransform.localScale = new Vector3(1.05f, 1.05f, _buttonTransform.localScale.z);

				Vector2 mousePosition = new Vector2(InputMT.mousePosition.x, InputMT.mousePosition.y);

				// Leaving the widened frame ends the drag and saves, the same as a normal release.
				if (_panRecognizer.boundaryFrame.Value.contains(mousePosition) == false) {
					_panRecognizer.state = TKGestureRecognizerState.FailedOrEnded;
					this.OnPanGestureCompleteEvent(_panRecognizer);
					return;
				} // end of if TouchAreaFrame.contains false

				

				float objX = mousePosition.x - touchShift;

				// Clamps the button to the track ends.
				if (_buttonMovementRect.Contains(new Vector2(objX, mousePosition.y)) == false) {
					if (objX < _buttonMovementRect.xMin) {
						objX = _buttonMovementRect.xMin;
					} else if (objX > _buttonMovementRect.xMax) {
						objX = _buttonMovementRect.xMax;
					} // end of if objX ...
				} // end of if _buttonMovementRect.Contains(InputMT.mousePosition) == false


				_buttonTransform.position = new Vector3(Camera.main.ScreenToWorldPoint(new Vector3(objX,
				                                                                       0.0f,
				                                                                       0.0f)).x,
				                                        _buttonTransform.transform.position.y,
				                                        _buttonTransform.transform.position.z);

				// Maps track position to 0..1; e.g. objX 300, xMin 100, width 400 gives 0.5.
				_volume = (objX - _buttonMovementRect.xMin) / _buttonMovementRect.width;

				_activeMat.color = Mathf.Approximately(_volume, 0.0f) ? _activeMinColor : _activeMaxColor;

				// Drags report Immediately; taps report InASpecificTime to match the tween.
				Messenger.Broadcast<EnumLibrary.SettingsEnum, float, EnumLibrary.ChangingSettingMode>
					(EnumLibrary.Notifications[EnumLibrary.NotificationType.ChangeSetting],
					 this.buttonType,
					 _volume,
					EnumLibrary.ChangingSettingMode.Immediately);
					

			} // end of if _isRecognizing == true
		}; // end of panGestureRecognizedEvent delegate block 
		

		_panRecognizer.gestureCompleteEvent += OnPanGestureCompleteEvent;
		
		// Must follow the recognizer's creation, since it writes boundaryFrame.
		RefreshRects();
		
		// enable recognizers
		TouchKit.addGestureRecognizer(_panRecognizer);
	} // end of Start method

	private void Update(){

		RefreshRects();
	}
	
	
	/// <summary>
	/// A zero value flickers with different loop parameters than a nonzero one.
	/// </summary>
	void OnMouseDownMT()
	{
		// if this object is in a movement state, skip any touch actions
		if (this._movementLock || this._isRecognizing) {
			return;
		} // end of if _movementLock == true

		this._touchRegistered = true;

		if(Mathf.Approximately(this._volume, 0.0f)) {
			this._alphaFlickerComp.RunLoop(1.1f, 0.3f, 0.6f);
		} else {
			this._alphaFlickerComp.RunLoop(1.0f, 0.0f, 1.0f);
		} // end of if _volume close to 0

	} // end of OnMouseDownMT method

	void OnMouseExitMT()
	{
		
		if (this._touchRegistered) 
		{
			this._alphaFlickerComp.Stop(0.0f, true, 0.4f);
			this._touchRegistered = false;
		} // end of if _touchRegistered

		
		
	} // end of OnMouseExitMT()
	
	void OnMouseUpAsButtonMT()
	{

		// if this object in a movement state (changing its state for example)
		// skip any touch action
		if(this._movementLock || this._isRecognizing)
		{
			this._touchRegistered = false;
			this._alphaFlickerComp.Stop(0.0f, true, 0.4f);
			return;
		} // end of _movementLock == true

		this._touchRegistered = false;
		this._alphaFlickerComp.Stop(0.0f, true, 0.4f);

		// audio click
		MgAudioHelper.Click(1.0f);

		// lock the button's movements
		this._movementLock = true;
		// Setting _isRecognizing as well blocks new drags and stops RefreshRects snapping the
		// button while the tween moves it. Both flags clear in OnComplete.
		this._isRecognizing = true;

		// A tap toggles: below 0.5 goes to 1, otherwise to 0. A dragged 0.3 becomes 1.
		this._volume = this._volume < 0.5f ? 1.0f : 0.0f;

		PlayerPrefs.SetFloat(EnumLibrary.Settings[this.buttonType], this._volume);

		Messenger.Broadcast<EnumLibrary.SettingsEnum, float, EnumLibrary.ChangingSettingMode>
			(EnumLibrary.Notifications[EnumLibrary.NotificationType.ChangeSetting],
			 this.buttonType,
			 this._volume,
			EnumLibrary.ChangingSettingMode.InASpecificTime);

		if (lockerObj != null) {
			lockerObj.SetActive(true);
		} // end of if lockrObj



		// The colour keeps its RGB and fades its alpha to the new value, 0 or 1.
		HOTween.To(this._activeMat,
		           _wocSettings.changingSettingTime,
		           new TweenParms()
		           .Prop("color", new Color(_activeMaxColor.r,
		                                    _activeMaxColor.g,
		                                    _activeMaxColor.b,
		                                    this._volume)));
		
		// The target x is computed once, from the track as it is at tap time.
		HOTween.To(this._buttonTransform,
		           _wocSettings.changingSettingTime,
		           new TweenParms()
		           .Prop("position", new Vector3(Camera.main.ScreenToWorldPoint(new Vector3(this._volume * _buttonMovementRect.width + 
		                                        _buttonMovementRect.xMin,
		                                        0.0f, 0.0f)).x,
									    	_buttonTransform.position.y,
										    _buttonTransform.position.z))
		           .OnComplete(delegate(){
			
				_buttonRect.Refresh(Camera.main.WorldToScreenPoint(_buttonTransform.transform.position));
			
				this._movementLock = false;
				this._isRecognizing = false;

				if(lockerObj != null) {
					lockerObj.SetActive(false);
				} // end of if lockerObj isn't null
					
		})); // end of tweening setting

		
	} // end of OnMouseUpAsButtonMT method

	void OnDestroy(){

		// Both tweens start together, so the button tween stands in for checking the material
		// tween too.
		if (HOTween.IsTweening(_buttonTransform)) {
			HOTween.Kill(_buttonTransform);
			HOTween.Kill(_activeMat);
		} // end of if HOTween is still tweening
		
		_buttonTransform = null;
		_activeMat = null;
		
		if (_panRecognizer != null) {
			TouchKit.removeGestureRecognizer(_panRecognizer);
			_panRecognizer = null;		
		} // end of if _panRecognizer != null
		
	} // end of OnDestroy method
} // end of SettingsController class
