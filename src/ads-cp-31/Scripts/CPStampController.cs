using System;
using Mage;
using System.Collections;
using System.Collections.Generic;
using FullInspector;
using UnityEngine;
using UnityEngine.SceneManagement;
using MageAds;
using UnityEngine.Analytics;

[DisallowMultipleComponent]
public class CPStampController : ButtonWidget
{       

        private const string animIsShowing = "isShowing";
        private const string animIsBouncing = "isBouncing";

        [NonSerialized]
        private Vector3 _currentOffset;

        [InspectorMargin(16)]
        [InspectorOrder(10)]
        [InspectorHeader("Параметры поведения Марки:")]
        [InspectorCategory("Stamp")]
        public GameObject stamp;

        [InspectorCategory("Stamp")]
        [InspectorComment(CommentType.None, "Родительский объект для UIView Cross-promotion (UIContainer)")]
        [InspectorOrder(10.1f)]
        public GameObject parentUIView;

        [InspectorCategory("Stamp")]
        [InspectorComment(CommentType.Info,
            "если parentUIView == null, инициализировать UIContainer, как родительский объект для Cross-promotion")]
        [InspectorOrder(10.2f)]
        public bool forceUIContainer = true;

        [InspectorCategory("Stamp")]
        [InspectorComment(CommentType.Info, "Список объектов которые отключаются при показе UIView Cross-promotion (для повышения fps)")]
        [InspectorOrder(10.3f)]
        public GameObject[] deactivateObjects = new GameObject[0];

        [InspectorCategory("Stamp")]
        [InspectorOrder(10.4f)]
        public Camera workCamera;
        
        [InspectorMargin(16)]
        [InspectorCategory("Stamp")]
        [InspectorComment(CommentType.None, "Смещении позиции префаба относительно угла отображения и уровень по Z")]
        [InspectorOrder(10.6f)]
        [ShowInInspector]
        public Dictionary<MageAppAspectRatio, Vector3> offset
        {
            get
            {
                if (_offset == null)
                {
                    _offset = new Dictionary<MageAppAspectRatio, Vector3>();
                }
                if (!_offset.ContainsKey(MageAppAspectRatio.AspectOthers))
                {
                    _offset.Add(MageAppAspectRatio.AspectOthers, new Vector3(-12f, 74f, 20f));
                }
                return _offset;
            }
            set { _offset = value; }
        }

        [SerializeField]
        [HideInInspector]
        private Dictionary<MageAppAspectRatio, Vector3> _offset;

        [InspectorOrder(10.5f)]
        [InspectorCategory("Stamp")]
        public bool leftAnchor = true;

        [InspectorCategory("Stamp")]
        [InspectorComment(CommentType.None, "Задержка при старте (в фреймах) перед инициализацией и запуском банера CPAppBanner")]
        [InspectorOrder(11)]
        public int waitFramesInInit = 30;

        [InspectorCategory("Stamp")]
        [InspectorOrder(11.1f)]
        public float fadingOutTime = 0.5f;

        [InspectorCategory("Stamp")]
        [InspectorOrder(11.2f)]
        public float fadingInTime = 0.5f;

        [InspectorCategory("Stamp")]
        [InspectorOrder(11.3f)]
        public float timeInShown = 15.0f;

        [InspectorCategory("Stamp")]
        [InspectorOrder(11.4f)]
        public float timeInHidden = 0.5f;

        [InspectorCategory("Stamp")]
        [InspectorOrder(12)]
        public bool resetIconInStampEvent = true;

        [InspectorOrder(12.5f)]
        [InspectorCategory("Stamp")]
        [InspectorComment(CommentType.None, "Parental Gate на банере для других языков")]
        public bool useParentalGateForNoneSupportLang = true;

        [InspectorCategory("Stamp")]
        [InspectorShowIf("usingPlayMaker")]
        [InspectorTooltip("Отпралять сообщение в PM: MG_CP_OPEN_UIVIEW")]
        [InspectorOrder(14)]
        public bool broadcastDoTouchPMEvent;

        private GameObject _goIcon;
        private Transform _trfMove;
        private Vector3 _visiblePosition;
        private bool _stampEnabled = true;
        private bool _stampShow = true;
        private bool _alwaysLandscape = true;

        private AppState _appState;
        private CPStateController _stateController;
        private Animator _animator;
        private Renderer _goIconRenderer;

        private Dictionary<string, Texture2D> _iconCache = new Dictionary<string, Texture2D>();

        private bool __canAsyncUpdateIcon = true;
        private bool __noneInitStamp = true;//отключить обработку обновления штампа

    private IEnumerator BackgroundStampUpdater()
        {
            float timeBounce = 1.0f;
            yield return new WaitForSeconds(0.2f);
            _stampShow = GlobalSingletonBehaviourStd<CPStateController>.Instance.stampState.show;

        while (true)
            {
                if (_animator && _animator.enabled && _stampShow)
                {
                    if (_stampEnabled)
                    {
                        bool _isShowing =  _stateController.stampState.show && _stateController.stampState.enabled;
                        _animator.SetBool(animIsShowing, _isShowing);
                        if (_isShowing)
                        {
                            timeBounce = UnityEngine.Random.Range(timeInShown*0.3f, timeInShown*0.71f);
                            yield return new WaitForSeconds(timeBounce);
                            if (_animator)
                            {
                                if (!_animator.enabled || !_stampShow)
                                {
                                    yield return null;
                                    continue;
                                }

                                if (_animator && _stampEnabled)
                                {
                                    _animator.SetTrigger(animIsBouncing);
                                    yield return null;
                                    yield return new WaitForSeconds(timeInShown - timeBounce);
                                }
                            }
                        }
                        else
                            yield return new WaitForSeconds(timeInHidden);

                        if (_animator)
                        {
                            if (!_animator.enabled)
                            {
                                continue;
                            } 
                            if (_stampEnabled && _stateController.stampState.enabled)
                            {
                                _animator.SetBool(animIsShowing, false);
                                yield return new WaitForSeconds(timeInHidden);
                                // изменить картинку штампа с прозрачного объекта
                                if (_stampEnabled && _stateController.stampState.enabled && _animator.enabled && _stampShow)
                                {
                                    _stateController.appDataHolder.SetNextStampIdx(false);
                                    DoUpdateIcon();    
                                }
                            }
                        }
                    }
                    else
                    {
                        yield return new WaitForSeconds(0.5f);
                    }
                }
                else
                {
                    yield return null;
                }
            }
        }

    private void DoUpdateIcon()
    {
        if (_goIcon == null)
        {
            return;
        }
        CP31AppDataHolder _holder = _stateController.appDataHolder;
        if (_holder == null)
        {
            return;    
        }
            
        string _appID = _holder.ActiveStampBundle;

        if (string.IsNullOrEmpty(_appID))
        {
            return;

        }
        Texture2D _tx2D = null;
        if (_iconCache.ContainsKey(_appID))
        {
            _tx2D = _iconCache[_appID];
        }

        if (_tx2D == null)
        {
            _tx2D = _stateController.SmartLoadImage(_appID);
            if (_tx2D == Texture2D.blackTexture || _tx2D == null)
            {
                if (_stateController.ActiveUpdate > 0)
                {
                    if (_stateController.ResetUpdates())
                    {
                        _holder = _stateController.appDataHolder;
                        _tx2D = _stateController.SmartLoadImage(_holder.ActiveStampBundle);
                    }
                    else
                    {
                        Destroy(gameObject);
                        return;
                    }    
                }
            }
            else
            {
                _iconCache.Add(_appID, _tx2D);    
            }
            
        }
        
        if (_goIconRenderer != null && _tx2D != null)
        {
            _goIconRenderer.material.mainTexture = _tx2D;    
        }
        
        
    }

        private void OnStampUpdate()
        {
            if (__noneInitStamp)
            {
                return;
            }

            _iconCache.Clear();
            if (_stampEnabled && _animator != null)
            {
                DoUpdateIcon();
            }
            
        }

        private void OnStampAction(CPStampAction action, bool activeState)
        {
            switch (action)
            {
                case CPStampAction.Show:
                    if (_stampShow != activeState)
                    {
                        _stampShow = activeState;

                        if (__noneInitStamp)
                        {
                            return;
                        }

                        _animator.SetBool(animIsShowing, _stampShow);
                        _stateController.appDataHolder.SetNextStampIdx(activeState && resetIconInStampEvent);
                        if (_stampShow)
                        {
                            DoUpdateIcon();
                        }
                        else if(__canAsyncUpdateIcon)
                        {
                            __canAsyncUpdateIcon = false; 
                            StartCoroutine(MgCoroutineHelper.WaitThenCallback(20, () =>
                            {
                                DoUpdateIcon();
                                __canAsyncUpdateIcon = true;
                            }));
                        }
                    }
                    break;
            }
        }

        private void OnShowUIView(bool isShow)
        {
            if (__noneInitStamp)
            {
                return;
            }

            if (isShow)
            {
                if (_stateController.stampState.enabled)
                {
                    _stampEnabled = false;
                    if (_animator != null)
                    {
                        _animator.SetBool(animIsShowing, false);    
                    }
                }
            }
            else
            {
                if (_alwaysLandscape)
                {
                    Screen.orientation = ScreenOrientation.Portrait;
                    workCamera.ResetAspect();
                    _appState.ResetAspect();
                }
                widgetSettings.canExecute = true;
                if (!_stampEnabled)
                {
                    _stampEnabled = true;
                    if (_animator != null)
                    {
                        _animator.SetBool(animIsShowing, true);    
                    }
                }    
            }
            
        }

        protected void OnActiveMainObjects(bool isActive)
    {
            if (__noneInitStamp)
            {
                return;
            }

            if (!isActive)
        {
            if (Messenger.eventTable.ContainsKey("mg_uiEnableMainScenario"))
            {
                Messenger.Broadcast("mg_uiEnableMainScenario", false );    
            }
        }
            if (deactivateObjects != null)
            {
                for (int _i = 0; _i < deactivateObjects.Length;_i++)
                {
                    if (deactivateObjects[_i] != null)
                    {
                        deactivateObjects[_i].SetActive(isActive);    
                    }
                }    
            }
            
            if (isActive)
            {
                if (Messenger.eventTable.ContainsKey("mg_uiEnableMainScenario"))
                {
                    Messenger.Broadcast("mg_uiEnableMainScenario", true );    
                }
            }
   
        }

        private void OnAfterCloseUIView()
        {
            widgetSettings.canExecute = true;
            if (!_stampEnabled)
            {
                _stampEnabled = true;
                if (_animator != null)
                {
                    _animator.SetBool(animIsShowing, true);    
                }
            }

            if (_alwaysLandscape)
            {
                Screen.orientation = ScreenOrientation.Portrait;
                StartCoroutine(MgCoroutineHelper.WaitThenCallback(0.2f, () =>
                {
                    _appState.ResetAspect();
                    if (Messenger.eventTable.ContainsKey("mg_uiCamSizeToUIView"))
                    {
                        Messenger.Broadcast("mg_uiCamSizeToUIView");
                    }

                }));
            }
        }

        protected override bool DoBreakTouch()
        {
            bool _result = _appState.IsShowUIView || _appState.lockWidgets;
            if (!_result)
            {
                if (_animator != null)
                {
                    _result = _animator.GetBool(animIsBouncing) || !_animator.GetCurrentAnimatorStateInfo(0).IsName("shownStamp");    
                }

                if (!_result)
                {
                    if (_stateController.IsEmptyAppListForCurrentLang)
                    {
                        _result = true;
                    }
                    
                }
            }
            
            return _result;
        }

        protected override void DoTouch()
    {
            if (!widgetSettings.canExecute || _appState.IsShowUIView || _appState.lockWidgets)
        {
            return;
        }

            Analytics.CustomEvent("CPStamp",new Dictionary<string, object>
            {
                {"action", "touch"}
            });

            var _userLang =_appState.CurrentLang;
            if (!MgCommonUtils.IsFullSupportLang(_userLang))
            {
                if (useParentalGateForNoneSupportLang)
                {
                    _appState.parentalGateSvc.CreateUIView(
                                p =>
                                {
                                    //detect link touch
                                    var _eventName = GetType().Name;
                                    Analytics.CustomEvent(_eventName,new Dictionary<string, object>
                                    {
                                        {"action", "openStore"}
                                    });
                                    Application.OpenURL(AppSettings.Instance.appInfo.GetAppsDevUri());
                                });
                }
                else
                {
                    //detect link touch
                    var _eventName = GetType().Name;
                    Analytics.CustomEvent(_eventName,new Dictionary<string, object>
                    {
                        {"action", "openStore"}
                    });
                    Application.OpenURL(AppSettings.Instance.appInfo.GetAppsDevUri());
                }

                return;
            }

            
            if (Messenger.eventTable.ContainsKey(AppState.EventTypes.cpBeforeCreateUIView))
            {
                    Messenger.Broadcast(AppState.EventTypes.cpBeforeCreateUIView);
            }
            
            if (widgetSettings.parentalGate)
            {
                if (_animator != null)
                {
                    _animator.enabled = false;
                }
                
                _appState.parentalGateSvc.CreateUIView(p =>
                {
                        if (_animator != null)
                        {
                            _animator.enabled = true;
                            DoCreateCPView();
                        }
                },
                (r) =>
                {
                    if (_animator != null)
                    {
                        _animator.enabled = true;
                    }

                    if (Messenger.eventTable.ContainsKey(AppState.EventTypes.cpCancelCreateUIView))
                    {
                        Messenger.Broadcast(AppState.EventTypes.cpCancelCreateUIView);
                    }
                });
            }
            else
            {
                DoCreateCPView();
            }
        }

        private void DoCreateCPView()
    {
        widgetSettings.canExecute = false;

        if (_stateController.stampState.enabled)
        {
            _stampEnabled = false;
            if (_animator != null)
            {
                _animator.SetBool(animIsShowing, false);    
            }
        }

            #if !MAGE_ADS_DISABLE_ANALYTICS_EVENTS

        Analytics.CustomEvent("CPStamp", new Dictionary<string, object>
        {
            { "action", "open" }
        });
            #endif


        MgScreenFaderController.Run(Mage.Effects.MageAppFadingMode.OutContinued, fadingOutTime);
        if (_alwaysLandscape)
        {
            StartCoroutine(MgCoroutineHelper.WaitThenCallback(fadingOutTime + 0.05f, () =>
            {
                Screen.orientation = ScreenOrientation.LandscapeLeft;
            }));
        }

        StartCoroutine(RoutineAction());
    }

        private IEnumerator RoutineAction()
    {
        yield return new WaitForSeconds(fadingOutTime + 0.1f);
        if (_alwaysLandscape)
        {
            _appState.ResetAspect();
            if (Messenger.eventTable.ContainsKey("mg_uiCamSizeToUIView"))
            {
                Messenger.Broadcast("mg_uiCamSizeToUIView");
            }
            yield return null;
        }
        
        if (Messenger.eventTable.ContainsKey(AppState.EventTypes.cpCreateUIView))
        {
            Messenger.Broadcast(AppState.EventTypes.cpCreateUIView, parentUIView );
        }

        yield return new WaitForSeconds(0.1f);
        MgScreenFaderController.Run(Mage.Effects.MageAppFadingMode.In, fadingInTime);

    }


        private void InitStamp()
    {
            __noneInitStamp = false;
        if (leftAnchor)
        {
            _visiblePosition = workCamera.ScreenToWorldPoint(new Vector3(0, Screen.height, 0.0f));
            _visiblePosition.x += _currentOffset.x;
            _visiblePosition.y += _currentOffset.y - 2*workCamera.transform.position.y;

            _visiblePosition.z = workCamera.transform.position.z + _currentOffset.z;

            _visiblePosition.Set(_visiblePosition.x + 0.5f*stamp.GetComponent<Renderer>().bounds.size.x,
                -_visiblePosition.y + 0.5f*stamp.GetComponent<Renderer>().bounds.size.y, _visiblePosition.z);
        }
        else
        {
            _visiblePosition = workCamera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0.0f));
            _visiblePosition.x -= _currentOffset.x;
            _visiblePosition.y += _currentOffset.y - 2*workCamera.transform.position.y;
            _visiblePosition.z = workCamera.transform.position.z + _currentOffset.z;

            _visiblePosition.Set(_visiblePosition.x - 0.5f*stamp.GetComponent<Renderer>().bounds.size.x,
                -_visiblePosition.y + 0.5f*stamp.GetComponent<Renderer>().bounds.size.y, _visiblePosition.z);
        }
        _trfMove.position = _visiblePosition;
        _stampEnabled = _stateController.stampState.enabled;    

        _animator.enabled = true;
    }

    protected override void DoAwake()
    {
        base.DoAwake();

            _appState = GlobalSingletonBehaviourStd<AppState>.Instance;
            _stateController = GlobalSingletonBehaviourStd<CPStateController>.Instance;
            _alwaysLandscape = AppSettings.Instance.CP.alwaysLandscape;

            //важно!!! сбрасываем состояние UIView
            //в противном случае может оставаться раннее открытое состояние UIView Cross-promotion
            //эффект от бага - через раз виджеты Стампа перестают обрабатывать входы 
            _stateController.ResetUIViewState();


            _trfMove = transform.parent.gameObject.transform;
            _trfMove.position = new Vector3(8192.0f, -8192.0f, 0.0f);


            _goIcon = gameObject.FindChild("icon");
            if (_goIcon != null)
            {
                _goIconRenderer = _goIcon.GetComponent<Renderer>();    
            }

            if (workCamera == null)
            {
                workCamera = Camera.main;
            }

            if (parentUIView == null && forceUIContainer)
            {
                parentUIView = _appState.UIContainer;
            }

            if (stamp == null)
            {
                stamp = gameObject.FindChild("stamp");
            }

            Messenger.AddListener(AppState.EventTypes.cpStampUpdate, OnStampUpdate);
            Messenger.AddListener<bool>(AppState.EventTypes.cpShowUIView, OnShowUIView);
            Messenger.AddListener(AppState.EventTypes.cpAfterCloseUIView, OnAfterCloseUIView);
            
            Messenger.AddListener<CPStampAction, bool>(AppState.EventTypes.cpStampAction, OnStampAction);
            Messenger.AddListener<bool>("mg_uiActiveMSObjects", OnActiveMainObjects);


            _animator = GetComponent<Animator>();

            if (AppSettings.Instance.CP.disable)
            {
                Destroy(gameObject);    
            }
            else
            {
                var _currentAspect = MgCommonUtils.GetAspectRatio(workCamera);
                if (!offset.ContainsKey(_currentAspect))
                {
                    _currentAspect = MageAppAspectRatio.AspectOthers;
                }
                _currentOffset = _offset[_currentAspect];

                
                StartCoroutine(MgCoroutineHelper.WaitThenCallback(waitFramesInInit, ()=>
                {
                    InitStamp();
                    DoUpdateIcon();
                    StartCoroutine(BackgroundStampUpdater());
                }));    
                if (_alwaysLandscape)
                {
                    _alwaysLandscape = _alwaysLandscape && _appState.Aspect != MageAppAspectRatio.Aspect4by3;
                    _alwaysLandscape = _alwaysLandscape && !(Screen.autorotateToLandscapeLeft ||Screen.autorotateToLandscapeRight || Screen.autorotateToPortrait);
                }
            }
    }

    protected override void DoDestroy()
    {
        if (Messenger.eventTable.ContainsKey(AppState.EventTypes.cpStampUpdate))
        {
            Messenger.RemoveListener(AppState.EventTypes.cpStampUpdate, OnStampUpdate);    
        }

        if (Messenger.eventTable.ContainsKey(AppState.EventTypes.cpShowUIView))
        {
            Messenger.RemoveListener(AppState.EventTypes.cpShowUIView, (Callback<bool>)OnShowUIView);    
        }

        if (Messenger.eventTable.ContainsKey(AppState.EventTypes.cpAfterCloseUIView))
        {
            Messenger.RemoveListener(AppState.EventTypes.cpAfterCloseUIView, OnAfterCloseUIView);
        }

        if (Messenger.eventTable.ContainsKey(AppState.EventTypes.cpStampAction))
        {
            Messenger.RemoveListener<CPStampAction, bool>(AppState.EventTypes.cpStampAction, OnStampAction);    
        }
        

        if (Messenger.eventTable.ContainsKey("mg_uiActiveMSObjects"))
        {
            Messenger.RemoveListener("mg_uiActiveMSObjects", (Callback<bool>)OnActiveMainObjects);    
        }
        
    }
}
