/*
 * Drives a puzzle-start button from Messenger notifications: it is enabled only when the next
 * screen is Reader, is disabled once puzzle preparation begins, and records a shared lock flag. A
 * touch with no lock broadcasts the lock and preloads puzzle resources. The touch action
 * broadcasts the puzzle start, which this same object also hears.
 */
using UnityEngine;

public class PuzzleBtnController : ButtonWidget {

	
	/// <summary>
	/// Set by any LockMessage broadcast, including the one this button sends from DoBreakTouch.
	/// </summary>
	bool _onMouseUpLock = false;

	public PuzzleBtnController() {
		
	}


	void OnLockMessage(bool isLocking) {
		this._onMouseUpLock = isLocking;
	}

	void OnShowNextScreen(EnumLibrary.ScreenType screenType) {
		// Any screen other than Reader turns execution off.
		this.widgetSettings.canExecute = screenType == EnumLibrary.ScreenType.Reader;
	}


	void StartPuzzling(bool isStarting) {
		this.widgetSettings.canExecute = !isStarting;
	}


	protected override void DoAwake() {
		
		Messenger.AddListener<bool>(EnumLibrary.Notifications[EnumLibrary.NotificationType.LockMessage], OnLockMessage);
		Messenger.AddListener<EnumLibrary.ScreenType>(EnumLibrary.Notifications[EnumLibrary.NotificationType.ShowNextScreen], OnShowNextScreen);
		Messenger.AddListener<bool>(EnumLibrary.Notifications[EnumLibrary.NotificationType.PrepareForPuzzleGaming], StartPuzzling);

	}




	protected override bool DoBreakTouch() {
		if (this._onMouseUpLock == false) {
			// This also reaches this object's own OnLockMessage, so later calls return true.
			Messenger.Broadcast<bool>(EnumLibrary.Notifications[EnumLibrary.NotificationType.LockMessage], true);
			PuzzleStarter.PreloadResources();
			return false;
		} // end of _onMouseUpLock == false
		
		return true;
	}

	protected override void DoTouch() {
		// The StartPuzzling listener hears this too and sets canExecute to false.
		Messenger.Broadcast<bool>(EnumLibrary.Notifications[EnumLibrary.NotificationType.PrepareForPuzzleGaming], true);
	}
	
	protected override void DoDestroy() {
		
		// Each listener is removed only while its key remains in Messenger.eventTable.
		if (Messenger.eventTable.ContainsKey(EnumLibrary.Notifications[EnumLibrary.NotificationType.LockMessage])) {
			Messenger.RemoveListener<bool>(EnumLibrary.Notifications[EnumLibrary.NotificationType.LockMessage], OnLockMessage);
		} // end of remove message info

		if (Messenger.eventTable.ContainsKey(EnumLibrary.Notifications[EnumLibrary.NotificationType.ShowNextScreen])) {
			Messenger.RemoveListener<EnumLibrary.ScreenType>(EnumLibrary.Notifications[EnumLibrary.NotificationType.ShowNextScreen], OnShowNextScreen);
		} // end of remove listener

		if (Messenger.eventTable.ContainsKey(EnumLibrary.Notifications[EnumLibrary.NotificationType.PrepareForPuzzleGaming])) {
			Messenger.RemoveListener<bool>(EnumLibrary.Notifications[EnumLibrary.NotificationType.PrepareForPuzzleGaming], StartPuzzling);
		} // end of remove puzzle gaming event
	}

} // end of PuzzleBtnController class
