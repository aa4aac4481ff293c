/*
 * Touch-driven parental gate: a two-finger downward swipe passes it, while any recognized tap,
 * including one on the close button, rejects it. Awake sizes the swipe threshold, marks the gate
 * view active, resolves the camera and close bounds, and defers TouchKit setup by one frame. That
 * setup disables other gesture recognizers, forces multi-touch on, and registers pan and tap
 * recognizers. OnDestroy removes them, restores multi-touch and re-enables recognizers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[DisallowMultipleComponent()]
public class ParentalGateController : BaseParentalGateController
{
	public Camera workCamera;
	public BoxCollider closeBtnBound;

	#region Unity API
	private bool _isMoving = false;
	private float _startPosY = 0f;
	private int _magnitudeMoving;

	TKPanRecognizer _recognizer;
	TKTapRecognizer _recognizerTap;

	bool __multiTouchState;

	public ParentalGateController()
	{
	}

	private void Awake()
	{
		// The swipe threshold in pixels is a thirtieth of the screen height, clamped to 16..32.
		// For example, 480 px gives 16, 768 gives 25, and 1080 gives 36, clipped to 32.
		_magnitudeMoving = Screen.height / 30;
		if (_magnitudeMoving < 16)
			_magnitudeMoving = 16;
		else if (_magnitudeMoving > 32)
			_magnitudeMoving = 32;
		
		AppState.Instance.UIViewMode |= MageAppUIViewMode.ParentalGateView;
		
		if (workCamera == null) {
			this.workCamera = Camera.main;
		}
		
		if (closeBtnBound == null) {
			this.closeBtnBound = GetComponent<BoxCollider>();
		}

		StartCoroutine (AsyncInit ());
	}

	IEnumerator AsyncInit ()
	{
		yield return null;

		// The previous multi-touch setting is saved here and restored in OnDestroy, since the
		// two-finger pan needs multi-touch on.
		__multiTouchState = Input.multiTouchEnabled;
		Input.multiTouchEnabled = true;
		_recognizer = new TKPanRecognizer (0.5f);
		_recognizer.minimumNumberOfTouches = 2;
		// The first recognition of a pan latches the start Y; later recognitions are ignored until
		// the gesture completes.
		_recognizer.gestureRecognizedEvent += (TKPanRecognizer r) => { 
			if (_isMoving) {
				return;
			}
			_isMoving = true;
			_startPosY = Input.mousePosition.y;
		};
		_recognizer.gestureCompleteEvent += (TKPanRecognizer r) => {
			if (_isDestroying) {
				return;
			}
			if (_isMoving) {
				_isMoving = false;
				// Screen Y grows upward, so start minus end above the threshold means the fingers
				// moved down. For example, threshold 25, start 600 and end 560 give 40, which
				// passes. A shorter or upward swipe just resets.
				if (_startPosY - Input.mousePosition.y > _magnitudeMoving) {
					DoAction(true);
					return;
				}
			} 
			_startPosY = 0;
		};

		_recognizerTap = new TKTapRecognizer (0.7f, 6f);
		_recognizerTap.boundaryFrame = new TKRect (0, 0, Screen.width, Screen.height);
		_recognizerTap.gestureRecognizedEvent += (TKTapRecognizer r) => { 
			if (_isDestroying) {
				return;
			}
			var touchPos = r.touchLocation ();
			// Taps are tested against the close collider with a ray from workCamera. Off the
			// button, a tap made with other than exactly one touch is failed, so two-finger pans
			// don't count as taps.
			if (closeBtnBound.bounds.IntersectRay (workCamera.ScreenPointToRay (new Vector3 (touchPos.x, touchPos.y, 0)))) {
				if (r.state == TKGestureRecognizerState.Recognized) {
					DoAction (false);
					return;
				}
			} else if (Input.touchCount != 1) {
				r.state = TKGestureRecognizerState.FailedOrEnded;
				return;
			}
			if (r.state == TKGestureRecognizerState.Recognized) {
				DoAction (false);
			} 
		};
		TouchKit.enabledGestureRecognizers (false);
		TouchKit.addGestureRecognizer (_recognizer);
		TouchKit.addGestureRecognizer (_recognizerTap);
		_recognizer.enabled = true;
		_recognizerTap.enabled = true;
	}

	void OnDestroy ()
	{
		// Also cleared here, so the flag drops however the object is destroyed, not only through
		// DoAction.
		AppState.Instance.UIViewMode &= ~MageAppUIViewMode.ParentalGateView;
		if (_recognizerTap != null) {
			TouchKit.removeGestureRecognizer (_recognizerTap);
			_recognizerTap = null;
		}
		if (_recognizer != null) {
			TouchKit.removeGestureRecognizer (_recognizer);
			_recognizer = null;
		}
		Input.multiTouchEnabled = __multiTouchState;
		TouchKit.enabledGestureRecognizers (true);
	}
	#endregion
}
