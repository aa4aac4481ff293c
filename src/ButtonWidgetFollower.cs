/*
 * Activates lockerObj when the ButtonWidget on this object is touched. It hides the locker again
 * when the parental gate reports success or rejection. While _inProcess is set, further touches do
 * nothing until a gate event clears it. Listeners are added in Awake and removed on destroy only
 * if their event is still in the table.
 */
using UnityEngine;

public class ButtonWidgetFollower : MonoBehaviour{
	
	public GameObject lockerObj;
	
	private ButtonWidget _widget;

	private bool _stop;
	private bool _inProcess;

	private void OnParentalGateFinish(){
		if(_inProcess){
			_inProcess = false;
			lockerObj.SetActive(false);
		}
	}

	void Awake(){
		Messenger.AddListener(AppState.EventTypes.pgSuccess, OnParentalGateFinish);
		Messenger.AddListener(AppState.EventTypes.pgReject, OnParentalGateFinish);
	}
	
	void Start(){
		_widget = GetComponent<ButtonWidget>();
		// If either the widget or the locker is missing, _stop is set and Update returns at once.
		if(_widget == null || lockerObj == null){
			_stop = true;
			return;
		}
		_stop = false;
		_inProcess = false;
	}
	
	void Update(){
		if(_stop){
			return;
		}
		if(!_inProcess && _widget.isWidgetTouch){
			_inProcess = true;
			lockerObj.SetActive(true);
		}
	}

	void OnDestroy(){
		if(Messenger.eventTable.ContainsKey(AppState.EventTypes.pgSuccess)){
			Messenger.RemoveListener(AppState.EventTypes.pgSuccess, OnParentalGateFinish);
		}
		if(Messenger.eventTable.ContainsKey(AppState.EventTypes.pgReject)){
			Messenger.RemoveListener(AppState.EventTypes.pgReject, OnParentalGateFinish);
		}
	}

}
