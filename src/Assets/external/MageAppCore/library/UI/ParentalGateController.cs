/*
 * Base behaviour for a parental gate view: it ends the gate with success or rejection, notifies
 * subscribers, and destroys its own GameObject. The outcome goes first to the C# events, then to a
 * Messenger broadcast when that key has an entry. _isDestroying guards the reject path against
 * running twice. The ParentalGateView bit in AppState.UIViewMode is cleared on both exit paths.
 */
using UnityEngine;
using System;

public class BaseParentalGateController : MonoBehaviour
{
	public event Action<MonoBehaviour> parentalGateSuccessEvent;
	public event Action<MonoBehaviour> parentalGateRejectEvent;
	protected CloseUIView _closeUIView;
	protected bool _isDestroying = false;
	
	public bool IsDestroying { 
		get {
			return _isDestroying;
		}
	}
	
	/// <summary>
	/// Clears the view-mode bit before notifying, so handlers already see the gate as closed. A
	/// failed gate also plays the click sound.
	/// </summary>
	public void DoAction(bool passParentalGate)
	{
		AppState.Instance.UIViewMode &= ~MageAppUIViewMode.ParentalGateView;
		if (passParentalGate) {
			OnParentalGateSuccess(this);
		} else {
			MgAudioHelper.Click();
			OnParentalGateReject(this);
		}
		_isDestroying = true;
		Destroy(this.gameObject);
	}
	
	public void RejectParentalGate()
	{
		if (this._isDestroying)
			return;
		
		AppState.Instance.UIViewMode &= ~MageAppUIViewMode.ParentalGateView;
		OnParentalGateReject(this);
		
		_isDestroying = true;
		MgAudioHelper.Click();
		Destroy(this.gameObject);
	}
	
	protected void OnParentalGateSuccess(MonoBehaviour sender)
	{
		if (null != parentalGateSuccessEvent) {
			parentalGateSuccessEvent(sender);
		}
		// Broadcast only when the Messenger table already holds the pgSuccess key; the C# event
		// above fires first either way.
		if (Messenger.eventTable.ContainsKey(AppState.EventTypes.pgSuccess)) {
			Messenger.Broadcast(AppState.EventTypes.pgSuccess);
		}
	}

	protected void OnParentalGateReject(MonoBehaviour sender)
	{
		if (null != parentalGateRejectEvent) {
			parentalGateRejectEvent(this);
		}
		if (Messenger.eventTable.ContainsKey(AppState.EventTypes.pgReject)) {
			Messenger.Broadcast(AppState.EventTypes.pgReject);
		}
	}

	private void Update()
	{
		// Escape counts as rejection. ResetInputAxes zeroes input for the rest of this frame, so
		// other scripts reading the same key don't also act on it.
		if (Input.GetKeyUp(KeyCode.Escape)) {
			Input.ResetInputAxes();
			this.RejectParentalGate();
		}
	}
}
