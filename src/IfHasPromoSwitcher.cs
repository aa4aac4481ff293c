/*
 * Activates trueObj when the CPStateController reports an empty app list for the current language,
 * and activates falseObj otherwise. It applies this once in Awake and again on every langUI
 * message, ignoring the language passed in. Either object may be left null.
 */
using UnityEngine;

[DisallowMultipleComponent]
public class IfHasPromoSwitcher : MonoBehaviour{
	
	public GameObject trueObj;
	public GameObject falseObj;

	void OnChangeLangUI(MageAppUILang newLang){
		if(trueObj != null){
			trueObj.SetActive(GlobalSingletonBehaviourStd<CPStateController>.Instance.IsEmptyAppListForCurrentLang);
		}
		if(falseObj != null){
			falseObj.SetActive(!GlobalSingletonBehaviourStd<CPStateController>.Instance.IsEmptyAppListForCurrentLang);
		}
	}

	void Awake(){
		OnChangeLangUI(GlobalSingletonBehaviourStd<AppState>.Instance.CurrentLang);
		Messenger.AddListener<MageAppUILang>(AppState.EventTypes.langUI, OnChangeLangUI);
	}

	void OnDestroy(){
		if(Messenger.eventTable.ContainsKey(AppState.EventTypes.langUI)){
			Messenger.RemoveListener<MageAppUILang>(AppState.EventTypes.langUI, OnChangeLangUI);
		}
	}
}
