/*
 * Turns horizontal swipes across the band between the bottom and top main-screen bars into cyclic
 * pack changes. Start builds a TouchKit swipe recognizer limited to that band. On each swipe it
 * checks several lock flags, waits two frames and checks them again, then steps the pack index
 * with wraparound and broadcasts ActivateNewPack followed by LockMessage(true). Listeners keep the
 * lock flag current, enable the recognizer only on the main screen and keep the index in step with
 * taps. OnDestroy unregisters the recognizer and every listener.
 */
using UnityEngine;

public class PacksSwipeController : MonoBehaviour
{
	#region Public variables
	/// <summary>
	/// True only when this class itself switched AppState.lockWidgets on; PackController's
	/// showing-tween completion clears both, so a lock taken by other code stays in place.
	/// </summary>
	public static bool setWidgetLock = false;
	#endregion



	#region Private variables
	TKSwipeRecognizer _swipeRecognizer;
	/// <summary>
	/// One-based pack index kept within 1..PacksManager.PacksNumber.
	/// </summary>
	int _activePackIndex;
	bool _onMouseUpLock;
	/// <summary>
	/// Set during the two-frame wait so a second swipe in that window is dropped instead of queuing
	/// another step.
	/// </summary>
	bool _waitingForLockMessage;
	#endregion



	#region Private methods
	private void OnLockMessage(bool isLocking)
	{
		_onMouseUpLock = isLocking;
	}

	private void OnShowNextScreen(EnumLibrary.ScreenType scrType)
	{
		_swipeRecognizer.enabled = (scrType == EnumLibrary.ScreenType.Main) ? true : false;
	}

	private void OnActivateNewPack(PacksManager.NamesEnum packName, TouchManager.TouchType touchType)
	{
		// Fires for every activation, taps included, so the next swipe steps from whichever pack
		// is now active.
		_activePackIndex = PacksManager.NamesDictionary[packName].index;
	}
	#endregion



	#region Backend
	void Awake()
	{
		Messenger.AddListener<bool>(EnumLibrary.Notifications[EnumLibrary.NotificationType.LockMessage], OnLockMessage);
	}

	void Start()
	{
		// Index 1 is the first pack in the one-based range.
		_activePackIndex = 1;

		_swipeRecognizer = new TKSwipeRecognizer( TKSwipeDirection.Horizontal );

		_swipeRecognizer.gestureRecognizedEvent +=
		(TKSwipeRecognizer r) =>
		{
			if(	_onMouseUpLock == true || _waitingForLockMessage == true ||
				LA_UIEventProxyState.isLocked == true || LA_UIEventProxyState.ButtonWidgetLock == true)
			{
				return;
			}
			_waitingForLockMessage = true;

			// The two-frame delay lets lock messages or widget locks raised in those frames cancel
			// the swipe; the recheck below leaves out _waitingForLockMessage because it was
			// cleared just before.
			StartCoroutine(CoroutineHandler.WaitForANumberOfFrames(2,
															() =>
															{
																_waitingForLockMessage = false;
																if(	_onMouseUpLock == true ||
																	LA_UIEventProxyState.isLocked == true || LA_UIEventProxyState.ButtonWidgetLock == true)
																{
																	return;
																}

																// The widget lock is taken only if it is free, and
																// setWidgetLock records that this class owns it.
																if(GlobalSingletonBehaviourStd<AppState>.Instance.lockWidgets == false)
																{
																	GlobalSingletonBehaviourStd<AppState>.Instance.lockWidgets = true;
																	setWidgetLock = true;
																}

																switch(_swipeRecognizer.completedSwipeDirection)
																{
																	// A left swipe advances; with PacksNumber 4, index 4
																	// becomes 5 and wraps to 1.
																	case TKSwipeDirection.Left:
																		++_activePackIndex;
																		if(_activePackIndex > PacksManager.PacksNumber)
																		{
																			_activePackIndex = 1;
																		}
																		break;
																	// A right swipe goes back; index 1 becomes 0 and
																	// wraps to PacksNumber.
																	case TKSwipeDirection.Right:
																		--_activePackIndex;
																		if(_activePackIndex < 1)
																		{
																			_activePackIndex = PacksManager.PacksNumber;
																		}
																		break;
																}
																MgAudioHelper.Click (1);
																// This class's own OnActivateNewPack also receives
																// this broadcast and sets the index to the same
																// value.
																Messenger.Broadcast<PacksManager.NamesEnum, TouchManager.TouchType>(EnumLibrary.Notifications[EnumLibrary.NotificationType.ActivateNewPack], PacksManager.GetElementByIndex(_activePackIndex), TouchManager.TouchType.Swipe);
																// Locks this controller and the pack widgets until a
																// showing tween completes and broadcasts false.
																Messenger.Broadcast(EnumLibrary.Notifications[EnumLibrary.NotificationType.LockMessage], true); 
															}));
		};

		// The frame spans the full screen width from x 0, starts at the bottom bar's screen y, and
		// its height is the world distance between the bars scaled to pixels.
		_swipeRecognizer.boundaryFrame = new TKRect( 0, Camera.main.WorldToScreenPoint( new Vector3( 0, AppState.bottomMainScreenBarPosition, 0 ) ).y, Screen.width, (AppState.topMainScreenBarPosition-AppState.bottomMainScreenBarPosition)*CamerasManager.main.WorldToScreenMultiplier);

		TouchKit.addGestureRecognizer( _swipeRecognizer );

		Messenger.AddListener<EnumLibrary.ScreenType>(EnumLibrary.Notifications[EnumLibrary.NotificationType.ShowNextScreen], OnShowNextScreen);
		Messenger.AddListener<PacksManager.NamesEnum, TouchManager.TouchType>(EnumLibrary.Notifications[EnumLibrary.NotificationType.ActivateNewPack], OnActivateNewPack);
	}

	void OnDestroy()
	{
		if(_swipeRecognizer != null)
		{
			TouchKit.removeGestureRecognizer(_swipeRecognizer as TKAbstractGestureRecognizer);
			_swipeRecognizer = null;
		}

		// Each removal is guarded by an eventTable key check, so a notification with no table
		// entry is skipped.
		if(Messenger.eventTable.ContainsKey(EnumLibrary.Notifications[EnumLibrary.NotificationType.LockMessage]))
		{
			Messenger.RemoveListener<bool>(EnumLibrary.Notifications[EnumLibrary.NotificationType.LockMessage], OnLockMessage);
		}

		if(Messenger.eventTable.ContainsKey(EnumLibrary.Notifications[EnumLibrary.NotificationType.ShowNextScreen]))
		{
			Messenger.RemoveListener<EnumLibrary.ScreenType>(EnumLibrary.Notifications[EnumLibrary.NotificationType.ShowNextScreen], OnShowNextScreen);
		}

		if(Messenger.eventTable.ContainsKey(EnumLibrary.Notifications[EnumLibrary.NotificationType.ActivateNewPack]))
		{
			Messenger.RemoveListener<PacksManager.NamesEnum, TouchManager.TouchType>(EnumLibrary.Notifications[EnumLibrary.NotificationType.ActivateNewPack], OnActivateNewPack);
		}

	}
	#endregion
}
