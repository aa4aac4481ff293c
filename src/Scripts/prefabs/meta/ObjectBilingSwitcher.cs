/*
 * Activates only the children named after specificLang when the UI language equals specificLang,
 * and otherwise those named after genericLang. The check is repeated on each langUI message, and
 * Awake passes the current language through the same handler before subscribing.
 */
using UnityEngine;

[DisallowMultipleComponent]
public class ObjectBilingSwitcher : MonoBehaviour {
    public MageAppUILang specificLang;
    public MageAppUILang genericLang;

    private MageAppUILang _currentLang;
    private string _specificLang;
    private string _genericLang;

    private void OnChangeLangUI(MageAppUILang newLang) {
        // A repeated notice of the same language changes nothing.
        if (_currentLang == newLang) {
            return;
        }

        _currentLang = newLang;
        var chosenLang = (_currentLang == specificLang) ? _specificLang : _genericLang;

        foreach (Transform tr in transform) {
            tr.gameObject.SetActive(tr.name == chosenLang);
        }
    }

    private void Awake() {
        _specificLang = System.Enum.GetName(specificLang.GetType(), specificLang);
        _genericLang = System.Enum.GetName(genericLang.GetType(), genericLang);
        OnChangeLangUI(GlobalSingletonBehaviourStd<AppState>.Instance.CurrentLang);
        Messenger.AddListener<MageAppUILang>(AppState.EventTypes.langUI, OnChangeLangUI);
    }

    private void OnDestroy() {
        // Removes the listener only while the event is still registered in the messenger's table.
        if (Messenger.eventTable.ContainsKey(AppState.EventTypes.langUI)) {
            Messenger.RemoveListener<MageAppUILang>(AppState.EventTypes.langUI, OnChangeLangUI);
        }
    }
}
