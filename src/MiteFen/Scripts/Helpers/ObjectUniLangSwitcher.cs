/*
 * Shows only the child that matches the current UI language and follows later language-change
 * messages. A language listed in specificLang selects the child named after it; any other language
 * selects the child named "uni".
 */
using UnityEngine;

public class ObjectUniLangSwitcher : MonoBehaviour
{
  public MageAppUILang[] specificLang;

  private MageAppUILang _currentLang;

  private void OnChangeLangUI(MageAppUILang newLang)
  {
    if (_currentLang == newLang) return;
    _currentLang = newLang;

    var langName = "uni";
    foreach (var lang in specificLang)
    {
      if (lang == newLang)
      {
        langName = MageAppUILang.GetName(typeof (MageAppUILang), lang);
        break;
      }
    }

    // Children with any other name are deactivated, so if no name matches, all of them are hidden.
    foreach (Transform child in transform)
    {
      child.gameObject.SetActive(child.name == langName);
    }
  }

  private void Awake()
  {
    OnChangeLangUI(GlobalSingletonBehaviourStd<AppState>.Instance.CurrentLang);
    Messenger.AddListener<MageAppUILang>(AppState.EventTypes.langUI, OnChangeLangUI);
  }

  private void OnDestroy()
  {
    if (Messenger.eventTable.ContainsKey(AppState.EventTypes.langUI))
    {
      Messenger.RemoveListener<MageAppUILang>(AppState.EventTypes.langUI, OnChangeLangUI);
    }
  }
}
