/*
 * AppState is the persistent app-wide state object, created through GlobalSingletonBehaviourStd.
 * When it wakes it caches AppSettings, starts the parental gate service and the other singleton
 * controllers that the settings call for, and sets the frame rate and starting scene index. After
 * that it holds UI state: the view mode as combinable bit flags, the current UI language, cached
 * aspect values and the UI container under the main camera. Changes to view mode and language are
 * broadcast through Messenger, but only when that event name is already in Messenger.eventTable.
 * Most getters are lazy: they fill a field once, using a sentinel such as -1, AspectOthers, none
 * or null to mean "not loaded yet".
 */
using UnityEngine;
using System.Collections.Generic;
using static EnumLibrary;
using FullInspector;

[System.Serializable]
public enum MageAppUIViewEvent {
    /// <summary>
    /// EventTypes builds event strings from these member names with Enum.GetName, so renaming a
    /// member changes the event names. LangUI is also the PlayerPrefs key for the saved language,
    /// so renaming it would orphan saved choices.
    /// </summary>
    LangUI, BeforeCreateUIView, CancelCreateUIView, CreateUIView, ShowUIView, BreakCloseUIView, CloseUIView, AfterCloseUIView
}

[System.Serializable]
public enum MageAppUILang { none, en, ru, jp, fr, sp, it, pt, de, cn, kr, tr };

[System.Serializable]
public enum MageAppUIViewMode {
    /// <summary>
    /// NormalView, MainView and Undefined all equal 0, the state with no flags set.
    /// </summary>
    NormalView = 0,
    MainView = NormalView,
    Undefined = NormalView,
    /// <summary>
    /// Each view is a separate bit so several can be active in _uiViewMode at once; 0x800 is not
    /// used.
    /// </summary>
    ParentalGateView = 0x1,
    CrossPromotionView = 0x2,
    BuyFullVersionView = 0x4,
    InAppView = 0x8,
    InAppActionView = 0x10,
    InfoWithInAppView = 0x20,
    HelpView = 0x40,
    DummyView = 0x80,
    FadingView = 0x100,
    SettingsView = 0x200,
    InfoView = 0x400,
    PlayMakerView = 0x1000,
}

public class AppState : GlobalSingletonBehaviourStd<AppState> {
    public static class EventTypes {
        public const string adChangeStateAppLink = "mg_adChangeStateAppLink";
        public const string uiCameraSizeToUIView = "mg_uiCamSizeToUIView";
        public const string uiActiveMainSceneObjects = "mg_uiActiveMSObjects";
        public const string uiEnableMainScenario = "mg_uiEnableMainScenario";

        public const string uiStartScreenFading = "mg_uiStartFading";
        public const string uiRunScreenFading = "mg_uiRunFading";
        public const string uiEndScreenFading = "mg_uiEndFading";

        public const string uiSPTapActiveItem = "mg_uiSPTapActiveItem";
        public const string uiSPTapNavItem = "mg_uiSPTapNavItem";
        public const string uiSPLongTapNavItem = "mg_uiSPLongTapNavItem";
        public const string uiSPMoveFinished = "mg_uiSPMoveFinished";

        public static readonly string sysRestartApp = "mg_SysRestartApp";
        /// <summary>
        /// Evaluates to "MageAppUIViewMode", the name under which UIViewMode changes are broadcast.
        /// </summary>
        public static readonly string UIViewMode = typeof(MageAppUIViewMode).Name;
        /// <summary>
        /// Evaluates to "LangUI"; CurrentLang uses it both as the Messenger event and as the
        /// PlayerPrefs key.
        /// </summary>
        public static readonly string langUI = System.Enum.GetName(typeof(MageAppUIViewEvent), MageAppUIViewEvent.LangUI);

        public static readonly string beforeCreateUIView = System.Enum.GetName(typeof(MageAppUIViewEvent), MageAppUIViewEvent.BeforeCreateUIView);
        public static readonly string cancelCreateUIView = System.Enum.GetName(typeof(MageAppUIViewEvent), MageAppUIViewEvent.CancelCreateUIView);
        public static readonly string createUIView = System.Enum.GetName(typeof(MageAppUIViewEvent), MageAppUIViewEvent.CreateUIView);
        public static readonly string showUIView = System.Enum.GetName(typeof(MageAppUIViewEvent), MageAppUIViewEvent.ShowUIView);
        /// <summary>
        /// Evaluates to "breakCloseUIView", built by prefixing the CloseUIView member name.
        /// </summary>
        public static readonly string breakCloseUIView = "break" + System.Enum.GetName(typeof(MageAppUIViewEvent), MageAppUIViewEvent.CloseUIView);
        public static readonly string closeUIView = System.Enum.GetName(typeof(MageAppUIViewEvent), MageAppUIViewEvent.CloseUIView);
        public static readonly string afterCloseUIView = System.Enum.GetName(typeof(MageAppUIViewEvent), MageAppUIViewEvent.AfterCloseUIView);

        public static readonly string pgShowUIView = "mg_pgShowUIView";
        public static readonly string pgSuccess = "mg_pgSuccess";
        public static readonly string pgReject = "mg_pgReject";

        public static readonly string cpRemoteUpdateData = "mg_cpRemoteUpdateData";
        public static readonly string cpStampAction = "mg_cpStampAction";
        public static readonly string cpStampUpdate = "mg_cpStampUpdate";
        public static readonly string cpBeforeCreateUIView = "mg_cpBeforeCreateUIView";
        public static readonly string cpCancelCreateUIView = "mg_cpCancelCreateUIView";
        public static readonly string cpCreateUIView = "mg_cpCreateUIView";
        public static readonly string cpShowUIView = "mg_cpShowUIView";
        public static readonly string cpCloseUIView = "mg_cpCloseUIView";
        public static readonly string cpAfterCloseUIView = "mg_cpAfterCloseUIView";

        public static readonly string fvtAction = "mg_fvtAction";

        public static readonly string gfvBeforeCreateUIView = "mg_gfvBeforeCreateUIView";
        public static readonly string gfvCancelCreateUIView = "mg_gfvCancelCreateUIView";
        public static readonly string gfvCreateUIView = "mg_gfvCreateUIView";
        public static readonly string gfvShowUIView = "mg_gfvShowUIView";
        public static readonly string gfvCloseUIView = "mg_gfvCloseUIView";
        public static readonly string gfvAfterCloseUIView = "mg_gfvAfterCloseUIView";
        
        public static readonly string iapRequestProductData = "mg_iapReqProduct";
        public static readonly string iapRequestProductDataComplete = "mg_iapReqProductComplete";
        public static readonly string iapAction = "mg_iapAction";
        public static readonly string iapActionComplete = "mg_iapActionComplete";
        public static readonly string iapIdleRestored = "mg_iapIdleRestored";
        public static readonly string iapBeforeCreateUIView = "mg_iapBeforeCreateUIView";
        public static readonly string iapCancelCreateUIView = "mg_iapCancelCreateUIView";
        public static readonly string iapCreateUIView = "mg_iapCreateUIView";
        public static readonly string iapShowUIView = "mg_iapShowUIView";
        public static readonly string iapCloseUIView = "mg_iapCloseUIView";
        public static readonly string iapBeforeCloseUIView = "mg_iapUIViewBeforeClose";
        public static readonly string iapAfterCloseUIView = "mg_iapUIViewAfterClose";
        public static readonly string iapUICommand = "mg_iapUICommand";
        public static readonly string iapUICommandCanExecute = "mg_iapUICmdCanExecute";
        public static readonly string iapUnlockProductComplete = "mg_iapUnlockProductComplete";

        public static readonly string pnsNotification = "mg_pnsNotification";
    }

    public static class PMEvents {
        public const string gfvGetButtonDoTouch = "MG_GFV_BUTTON_DO_TOUCH";
        public const string gfvBeforeCloseUIView = "MG_GFV_BEFORE_CLOSE_UIVIEW";
        public const string gfvCloseUIView = "MG_GFV_CLOSE_UIVIEW";

        public const string cpOpenUIView = "MG_CP_OPEN_UIVIEW";
        public const string cpCloseUIView = "MG_CP_CLOSE_UIVIEW";
        
        public const string iapOpenUIView = "MG_IAP_OPEN_UIVIEW";
        public const string iapBeforeCloseUIView = "MG_IAP_BEFORE_CLOSE_UIVIEW";
        public const string iapCloseUIView = "MG_IAP_CLOSE_UIVIEW";
        public const string iapUnlockProductComplete = "MG_IAP_UNLOCK_PRODUCT_COMPLETE";
        
        public const string pgOpenUIView = "MG_PG_OPEN_UIVIEW";
        public const string pgSuccess = "MG_PG_SUCCESS";
        public const string pgReject = "MG_PG_REJECT";
        public const string pgCloseUIView = "MG_PG_CLOSE_UIVIEW";
    }

    /// <summary>
    /// Shared static layout values; ResetState does not touch them.
    /// </summary>
    public static bool fixedCameraSettings = false;
    public static Vector2 pageSize = Vector2.zero;
    public static float bottomBarHeight = 0f;
    public static float topMainScreenBarPosition = 0f;
    public static float bottomMainScreenBarPosition = 0f;
    public static bool unnormalDevice = false;

    [System.NonSerialized]
    public int loadingSceneIndex = -1;

    #region Check application step
    [System.NonSerialized]
    private int _checkDUID = -1;
    /// <summary>
    /// Read lazily from PlayerPrefs key "mg_CheckDUID", with 1 used when the key is absent. A
    /// negative field means "not read", so if a negative value is set it is saved, and each later
    /// get then reads PlayerPrefs again. The setter saves to disk right away.
    /// </summary>
    public int checkDUID {
        get {
            if(_checkDUID < 0) {
                _checkDUID = PlayerPrefs.GetInt("mg_CheckDUID", 1);
            }
            return _checkDUID;
        }
        set {
            _checkDUID = value;
            PlayerPrefs.SetInt("mg_CheckDUID", _checkDUID);
            PlayerPrefs.Save();
        }
    }

    [System.NonSerialized]
    private int _inAppPatch = -1;
    /// <summary>
    /// Same lazy pattern as checkDUID, using key "mg_InAppPatch", which defaults to 0 when absent;
    /// the only ways to change it are ApplyInAppPatch and ResetInAppPatch.
    /// </summary>
    public int inAppPatch {
        get {
            if(_inAppPatch < 0) {
                ReadInAppPatch();
            }
            return _inAppPatch;
        }
    }

    public void ApplyInAppPatch(int patch = 1) {
        _inAppPatch = patch;
        PlayerPrefs.SetInt("mg_InAppPatch", _inAppPatch);
        PlayerPrefs.Save();
    }

    public void ReadInAppPatch() {
        _inAppPatch = PlayerPrefs.GetInt("mg_InAppPatch", 0);
    }

    /// <summary>
    /// Stores 0 for the patch and 1 for checkDUID, saving each immediately.
    /// </summary>
    public void ResetInAppPatch() {
        ApplyInAppPatch(0);
        checkDUID = 1;
    }
    #endregion


    private AppSettings _settings;
    #region Services
    public IParentalGateService parentalGateSvc { get; private set; }
    #endregion

    /// <summary>
    /// Runs once, from the base Awake, after this object has become the registered instance.
    /// _settings is assigned first because RunServices and Init both read it.
    /// </summary>
    protected override void DoAwake()
    {
        base.DoAwake();

        _settings = AppSettings.Instance;

        RunServices();
        Init();
    }

    protected override void DoDestroy()
    {
        base.DoDestroy();
    }

    private void RunServices() {
        // The implementation must be registered before Instance is read so that the factory can
        // build a ParentalGateService.
        MgSvcFactory<IParentalGateService>.RegisterClass<ParentalGateService>();
        parentalGateSvc = MgSvcFactory<IParentalGateService>.Instance;

        if(_settings == null) {
            _settings = AppSettings.Instance;
        }
        Screen.sleepTimeout = _settings.UI.sleepTimeout;
        // Each Run finds the existing singleton or creates it. For any app type other than Full,
        // exactly one of IAPProxyService or GFVController starts, depending on IAP.enabled. A Lite
        // app with trackFullVersion also starts FVTSwitchAppController, and CPStateController
        // starts for every app type.
        GlobalSingletonBehaviourStd<AppDomainController>.Run();
        if(_settings.appInfo.ActiveAppType != MageAppType.Full) {
            if(_settings.IAP.enabled) {
                GlobalSingletonBehaviourStd<IAPProxyService>.Run();
            } else {
                GlobalSingletonBehaviourStd<GFVController>.Run();
            }

            if(_settings.appInfo.ActiveAppType == MageAppType.Lite && _settings.IAP.trackFullVersion) {
                GlobalSingletonBehaviourStd<FVTSwitchAppController>.Run();
            }
        }
        GlobalSingletonBehaviourStd<CPStateController>.Run();
    }

    private void Init() {
        Application.targetFrameRate = 60;
        loadingSceneIndex = _settings.Scene.MainIndex;

        InitHOTween();
    }

    private void InitHOTween()
    {
    }

    /// <summary>
    /// Writes _uiViewMode directly rather than through UIViewMode, so no view-mode event is
    /// broadcast on reset. It also clears the aspect caches so they are worked out again.
    /// </summary>
    public void ResetState() {
        loadingSceneIndex = _settings.Scene.MainIndex;
        lockWidgets = false;
        _uiViewMode = MageAppUIViewMode.NormalView;
        ResetAspect();
    }

    #region Aspect
    [System.NonSerialized]
    private MageAppAspectRatio _aspect = MageAppAspectRatio.AspectOthers;
    [System.NonSerialized]
    private int _aspectIndex = -1;

    /// <summary>
    /// Clears both local caches and calls MgCommonUtils.ResetAspect, so the next reads of Aspect
    /// and AspectIndex compute fresh values.
    /// </summary>
    public void ResetAspect() {
        _aspect = MageAppAspectRatio.AspectOthers;
        _aspectIndex = -1;
        MgCommonUtils.ResetAspect();
    }

    public MageAppAspectRatio Aspect {
        get {
            if(_aspect == MageAppAspectRatio.AspectOthers) {
                _aspect = MgCommonUtils.GetAspectRatio();
            }
            return _aspect;
        }
    }
    public int AspectIndex {
        get {
            if(_aspectIndex < 0) {
                _aspectIndex = MgCommonUtils.GetAspectRatioToIndex();
            }
            return _aspectIndex;
        }
    }
    #endregion

    #region UIContainer
    [System.NonSerialized]
    public bool forceCreateUIContainer = true;
    [System.NonSerialized]
    public Vector3 UIContainerLocalPos = new Vector3(0, 0, 10f);

    private GameObject _UIContainer = null;
    /// <summary>
    /// Looks for a child named "UIContainer" under Camera.main. If there is none and
    /// forceCreateUIContainer is true, it creates one parented to the camera at UIContainerLocalPos
    /// (by default 10 units along local z), at unit scale and with an AdaptUIContainer. Otherwise
    /// it returns null. Unity's null check treats a destroyed container as null, so it is searched
    /// for again.
    /// </summary>
    public GameObject UIContainer {
        get {
            if(_UIContainer == null) {
                _UIContainer = Camera.main.gameObject.FindChild("UIContainer");
                if(_UIContainer == null && forceCreateUIContainer) {
                    _UIContainer = new GameObject("UIContainer");
                    _UIContainer.transform.parent = Camera.main.transform;
                    _UIContainer.transform.localPosition = UIContainerLocalPos;
                    _UIContainer.transform.localScale = Vector3.one;
                    _UIContainer.AddComponent<AdaptUIContainer>();
                }
            }
            return _UIContainer;
        }
    }
    #endregion

    #region UIViewMode
    [System.NonSerialized]
    public bool lockWidgets = false;
    private MageAppUIViewMode _uiViewMode = MageAppUIViewMode.NormalView;
    /// <summary>
    /// Broadcasts only on a real change, and only when some listener has registered the UIViewMode
    /// event name.
    /// </summary>
    public MageAppUIViewMode UIViewMode {
        get { return _uiViewMode; }
        set {
            if(_uiViewMode != value) {
                _uiViewMode = value;
                if(Messenger.eventTable.ContainsKey(EventTypes.UIViewMode)) {
                    Messenger.Broadcast<MageAppUIViewMode>(EventTypes.UIViewMode, _uiViewMode);
                }
            }
        }
    }

    /// <summary>
    /// If the DummyView bit is set, this is true only when some other flag is also set; otherwise
    /// it is true whenever any flag is set. Examples: DummyView alone gives false,
    /// DummyView|InAppView gives true, InAppView gives true and 0 gives false.
    /// </summary>
    public bool IsShowUIView { get { return ((_uiViewMode & MageAppUIViewMode.DummyView) == MageAppUIViewMode.DummyView)? (_uiViewMode != MageAppUIViewMode.DummyView) : (_uiViewMode != MageAppUIViewMode.NormalView); } }
    public bool IsShowParentalGate { get { return ((_uiViewMode & MageAppUIViewMode.ParentalGateView) == MageAppUIViewMode.ParentalGateView); } }
    public bool IsShowCrossPromotion { get { return ((_uiViewMode & MageAppUIViewMode.CrossPromotionView) == MageAppUIViewMode.CrossPromotionView); } }
    /// <summary>
    /// Tests against the mode chosen in the IAP settings rather than a fixed flag; if that mode is
    /// 0, the test is true for every value.
    /// </summary>
    public bool IsShowBuyFullVersion { get { return ((_uiViewMode & AppSettings.Instance.IAP.GetFullVersionViewMode) == AppSettings.Instance.IAP.GetFullVersionViewMode); } }
    /// <summary>
    /// True if any of the three in-app flags is set.
    /// </summary>
    public bool IsShowInAppUIView { get { return ((_uiViewMode & MageAppUIViewMode.InAppView) == MageAppUIViewMode.InAppView) || ((_uiViewMode & MageAppUIViewMode.InAppActionView) == MageAppUIViewMode.InAppActionView) || ((_uiViewMode & MageAppUIViewMode.InfoWithInAppView) == MageAppUIViewMode.InfoWithInAppView); } }
    public bool IsShowDummyView { get { return ((_uiViewMode & MageAppUIViewMode.DummyView) == MageAppUIViewMode.DummyView); } }
    public bool IsShowFadingView { get { return ((_uiViewMode & MageAppUIViewMode.FadingView) == MageAppUIViewMode.FadingView); } }
    /// <summary>
    /// Adds the bit only when no other view is showing, and returns whether it did. It writes the
    /// field directly, so unlike the UIViewMode setter it sends no broadcast.
    /// </summary>
    public bool ApplyPlayMakerUIView() {
        if(IsShowUIView) {
            return false;
        }
        _uiViewMode |= MageAppUIViewMode.PlayMakerView;
        return true;
    }
    /// <summary>
    /// Clears just this bit, leaving other flags alone, and also sends no broadcast.
    /// </summary>
    public void ResetPlayMakerUIView() {
        _uiViewMode &= ~MageAppUIViewMode.PlayMakerView;
    }
    #endregion

    #region Language
    /// <summary>
    /// In multi-language mode it maps the system language to a member; unmapped languages take the
    /// configured default, or en when that is none. If the mapped language is missing from
    /// SupportedLang or set to false there, the result falls back to the configured default or en,
    /// without checking that fallback against SupportedLang. For example, a German system with de
    /// unsupported and a default of none yields en. In single-language mode it returns the
    /// configured default, or ru when that is none.
    /// </summary>
    public MageAppUILang DefaultLang {
        get {
            if(_settings.UI.IsMultiLang) {
                MageAppUILang lang = MageAppUILang.none;
                switch(Application.systemLanguage) {
                case SystemLanguage.English:
                    lang = MageAppUILang.en;
                    break;
                case SystemLanguage.Russian:
                    lang = MageAppUILang.ru;
                    break;
                case SystemLanguage.Japanese:
                    lang = MageAppUILang.jp;
                    break;
                case SystemLanguage.French:
                    lang = MageAppUILang.fr;
                    break;
                case SystemLanguage.Spanish:
                    lang = MageAppUILang.sp;
                    break;
                case SystemLanguage.Italian:
                    lang = MageAppUILang.it;
                    break;
                case SystemLanguage.Portuguese:
                    lang = MageAppUILang.pt;
                    break;
                case SystemLanguage.German:
                    lang = MageAppUILang.de;
                    break;
                case SystemLanguage.Chinese:
                    lang = MageAppUILang.cn;
                    break;
                case SystemLanguage.Korean:
                    lang = MageAppUILang.kr;
                    break;
                case SystemLanguage.Turkish:
                    lang = MageAppUILang.tr;
                    break;
                default:
                    lang = _settings.UI.DefaultLang;
                    if(lang == MageAppUILang.none) {
                        lang = MageAppUILang.en;
                    }
                    break;
                }
                Dictionary<MageAppUILang, bool> supported = _settings.UI.SupportedLang;
                if(supported.ContainsKey(lang) && supported[lang]) {
                    return lang;
                }
                lang = _settings.UI.DefaultLang;
                if(lang == MageAppUILang.none) {
                    lang = MageAppUILang.en;
                }
                return lang;
            } else {
                MageAppUILang lang = _settings.UI.DefaultLang;
                if(lang == MageAppUILang.none) {
                    return MageAppUILang.ru;
                }
                return lang;
            }
        }
    }

    [System.NonSerialized]
    private MageAppUILang _currentLang = MageAppUILang.none;

    /// <summary>
    /// In multi-language mode the first read loads the saved name from PlayerPrefs "LangUI", falls
    /// back to DefaultLang's name, and caches the result. A saved string that names no member makes
    /// Enum.Parse throw. In single-language mode it returns DefaultLang each time without caching,
    /// unless the setter has filled the field.
    /// </summary>
    public MageAppUILang CurrentLang {
        get {
            if(_currentLang == MageAppUILang.none) {
                MageAppUILang lang = DefaultLang;
                if(_settings.UI.IsMultiLang) {
                    _currentLang = (MageAppUILang)System.Enum.Parse(_currentLang.GetType(), PlayerPrefs.GetString(EventTypes.langUI, System.Enum.GetName(lang.GetType(), lang)));
                } else {
                    return lang;
                }
            }
            return _currentLang;
        }
        // Rejects none with an error log. Every valid set is broadcast, even when the language is
        // unchanged, but it is saved only on change. oldLang is the raw field, so if the getter
        // never ran, the first set always saves.
        set {
            if(value == MageAppUILang.none) {
                Debug.LogError(MgUnityExtension.AddTime("CurrentLang: attempt set ") + value);
                return;
            }
            MageAppUILang oldLang = _currentLang;
            _currentLang = value;
            if(Messenger.eventTable.ContainsKey(EventTypes.langUI)) {
                Messenger.Broadcast<MageAppUILang>(EventTypes.langUI, _currentLang);
            }
            if(_currentLang != oldLang) {
                PlayerPrefs.SetString(EventTypes.langUI, System.Enum.GetName(_currentLang.GetType(), _currentLang));
                PlayerPrefs.Save();
            }
        }
    }

    public string CurrentLangStr {
        // The getter goes through CurrentLang so the language is loaded first. The setter needs
        // the exact, case-sensitive member name; Enum.Parse throws on anything else.
        get { return System.Enum.GetName(_currentLang.GetType(), CurrentLang); }
        set { CurrentLang = (MageAppUILang)System.Enum.Parse(typeof(MageAppUILang), value); }
    }
    #endregion

    #region SettingsDefaultValues
    private static Dictionary<SettingsEnum, float> _settingsDefaultValues;

    /// <summary>
    /// Built once, on first read, and kept for the app's lifetime. The music default depends on
    /// CamerasManager.DeviceAspect at that moment: 0.3 for FourToThree and 0.225 otherwise. Later
    /// aspect changes do not alter it.
    /// </summary>
    public static Dictionary<SettingsEnum, float> SettingsDefaultValues {
        get {
            if(_settingsDefaultValues == null) {
                _settingsDefaultValues = new Dictionary<SettingsEnum, float>();
                if(CamerasManager.DeviceAspect == DeviceAspectRatio.FourToThree) {
                    _settingsDefaultValues.Add(EnumLibrary.SettingsEnum.Music, 0.3f);
                } else {
                    _settingsDefaultValues.Add(EnumLibrary.SettingsEnum.Music, 0.225f);
                }
                _settingsDefaultValues.Add(EnumLibrary.SettingsEnum.CarSounds, 0.7f);
                _settingsDefaultValues.Add(EnumLibrary.SettingsEnum.Voice, 1);
            }
            return _settingsDefaultValues;
        }
    }
    #endregion
}
