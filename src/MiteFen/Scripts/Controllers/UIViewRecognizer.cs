using UnityEngine;
using System.Collections.Generic;

public class UIViewRecognizer : MonoBehaviour
{
  [SerializeField] public List<ViewData> views;
  [SerializeField] public MageAppUIViewMode[] checkOrder = { MageAppUIViewMode.HelpView, MageAppUIViewMode.SettingsView, MageAppUIViewMode.InfoView };
  private AppState _appState;
  private bool _destroyingView;
  private GameObject _obj;
  private OpenUIView _exitView;
  private float _timeClose;

  private string GetViewName(MageAppUIViewMode viewMode)
  {
    string viewName = string.Empty;
    foreach (ViewData view in views)
    {
      if (view.mode == viewMode)
      {
        viewName = view.defName;
        for (int i=0; i<view.names.Count; i++)
          if (view.names[i].lang == _appState.CurrentLang)
          {
            viewName = view.names[i].name;
            break;
          }
        break;
      }
    }
    return viewName;
  }

  private bool ViewIsOpen(MageAppUIViewMode viewMode)
  {
    return (_appState.UIViewMode & viewMode) == viewMode;
  }

  private void CloseView()
  {
    _destroyingView = false;
    if (_appState.IsShowCrossPromotion || _appState.IsShowParentalGate || _appState.IsShowBuyFullVersion) return;
    
    // for settings menu close
    var mode = MageAppUIViewMode.DummyView;
    for (int i=0; i<checkOrder.Length; i++)
    {
      if (ViewIsOpen(checkOrder[i]))
      {
        mode = checkOrder[i];
        break;
      }
    }
    string viewName = GetViewName(mode);
    if (string.IsNullOrEmpty(viewName)) return;
    _obj = GameObject.Find(viewName);
    if (_obj != null)
    {
      CloseUIView closeView = _obj.GetComponentInChildren<CloseUIView>();
      if (closeView == null) return;
      closeView.Invoke("DoTouch", 0);
    }
    MgAudioHelper.Click();
    _destroyingView = true;
    _timeClose = Time.time;
  }

  private void OnBreakCloseUIView(MageAppUIViewMode mode)
  {
    _destroyingView = false;
    _obj = null;
  }

  private void Awake()
  {
    _appState = GlobalSingletonBehaviourStd<AppState>.Instance;
    _exitView = GetComponent<OpenUIView>();
    Messenger.AddListener<MageAppUIViewMode>(AppState.EventTypes.breakCloseUIView, OnBreakCloseUIView);
  }

  private void Update ()
  {
    // proc exit
    if (_destroyingView)
    {
      if (_obj == null || Time.time - _timeClose > 5)
      {
        _destroyingView = false;
        _obj = null;
      }
    }
    else
    {
      if (!UIViewRecognizerHelper.enableRecognizer || ButtonWidget.countTouchInProcess > 0) return;
      #if UNITY_ANDROID || UNITY_BLACKBERRY
      if (Input.GetKeyUp(KeyCode.Escape))
      #else
      if (Debug.isDebugBuild && Input.GetKeyUp(KeyCode.Escape))
      #endif
      {
        // quit from game! : main view
        if (_appState.UIViewMode == MageAppUIViewMode.MainView)
        {
          if (!UIViewRecognizerHelper.enableExitRecognition) return;

          if (UIViewRecognizerHelper.enableExitView)
          {
            if (_exitView != null)
            {
              MgAudioHelper.Click();
              _exitView.Invoke("DoTouch", 0);
            }
          }
          else
          {
            if (Messenger.eventTable.ContainsKey(UIViewRecognizerHelper.exitTriggeredMsg))
            {
              Messenger.Broadcast(UIViewRecognizerHelper.exitTriggeredMsg);
            }
          }
        }
        else CloseView();
      }
    }
  }

  private void OnDestroy()
  {
    _appState = null;
    _exitView = null;
    _obj = null;
    if (Messenger.eventTable.ContainsKey(AppState.EventTypes.breakCloseUIView))
    {
      Messenger.RemoveListener<MageAppUIViewMode>(AppState.EventTypes.breakCloseUIView, OnBreakCloseUIView);
    }
  }

  [System.Serializable] public class NameData
  {
    public MageAppUILang lang;
    public string name;
  }
  [System.Serializable] public class ViewData
  {
    public MageAppUIViewMode mode;
    public string defName;
    public List<NameData> names;
  }
}
