/*
 * Holds the app's editor-configured settings in one ScriptableObject asset. The static Instance
 * property loads it lazily from Resources, or creates an empty one if loading throws. Most
 * per-variant values live in dictionaries keyed by app type or runtime platform, and their
 * properties pick the entry for appInfo.ActiveAppType or for Android. Changing ActiveAppType
 * therefore changes what PNS, ProductName, BundleVersion, ShortBundleId, BundleIdentifier and the
 * APK expansion flags return. Many getters create missing dictionaries and default entries on
 * first read, so reading a property can change serialized data. Nested serializable classes group
 * the settings by area, and the Inspector* attributes lay them out in FullInspector categories.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using FullInspector;
using Mage;
using Mage.Effects;
using CyreDorType = MageAppType;
using CyreDorUILang = MageAppUILang;
using CyreDorUIViewMode = MageAppUIViewMode;

/// <summary>
/// The base class is parameterized with FullInspector's Full Serializer backend, which is what lets
/// the Dictionary fields in this class and its nested classes be serialized; Unity's built-in
/// serializer does not handle dictionaries.
/// </summary>
public class AppSettings : BaseScriptableObject<FullInspector.FullSerializerSerializer> {
  private const string assetName = "AppSettings";
  private const string subPath = "Settings/";

  /// <summary>
  /// Matches only strings made entirely of digits and dots, such as "2.5.1". It does not check that
  /// the dots separate valid numbers, so "1..2" still matches, and GetVersion guards the actual
  /// parse with a catch.
  /// </summary>
  private const string bundleVersionPattern = @"^([\d\.]+)$";

  #region FIELD settings

  #region ACS/PNS  

  /// <summary>
  /// Notification settings per app type. The field stays null until the PNS or PNSList getter first
  /// creates it with Full and Lite entries.
  /// </summary>
  [SerializeField]
  [InspectorHidePrimary]
  [InspectorKeyWidth(0.1f)]
  private Dictionary<CyreDorType, PNSSettings> _PNSList;

  /// <summary>
  /// Returns the entry for appInfo.ActiveAppType. If that type has no entry (for example Single,
  /// when only Full and Lite were seeded), a new empty PNSSettings is added and returned, so this
  /// getter writes to serialized data. A null appInfo makes the read of ActiveAppType throw.
  /// </summary>
  public PNSSettings PNS {
    get {
      if (_PNSList == null) {
        _PNSList = new Dictionary<CyreDorType, PNSSettings>() { { CyreDorType.Full, new PNSSettings() }, { CyreDorType.Lite, new PNSSettings() } };
      }
      var appType = appInfo.ActiveAppType;
      if (!_PNSList.ContainsKey(appType)) {
        _PNSList.Add(appType, new PNSSettings());
      }
      return _PNSList[appType];
    }
  }

  [InspectorMargin(20)]
  [InspectorOrder(20f)]
  [InspectorCategory("ACS")]  
  [InspectorKeyWidth(0.1f)]
  [InspectorHeader("Push Notification Service (PNS)")]
  [ShowInInspector]
  public Dictionary<CyreDorType, PNSSettings> PNSList {
    get {
      if (_PNSList == null) {
        _PNSList = new Dictionary<CyreDorType, PNSSettings>() { { CyreDorType.Full, new PNSSettings() }, { CyreDorType.Lite, new PNSSettings() } };
      }
      return _PNSList;
    }
    // Assigning null never clears the data. It keeps the current dictionary, or creates the
    // Full/Lite defaults if none exists yet. Any non-null dictionary replaces the stored one as
    // is.
    set {
      if (value == null) {
        if (_PNSList == null) {
          _PNSList = new Dictionary<CyreDorType, PNSSettings>() { { CyreDorType.Full, new PNSSettings() }, { CyreDorType.Lite, new PNSSettings() } };
        }
      } else {
        _PNSList = value;
      }
    }
  }
  /// <summary>
  /// Backing field for PNSTestMode. The property's setter is private, so outside code can only read
  /// the value restored from the asset.
  /// </summary>
  [SerializeField]
  [InspectorOrder(20.01f)]
  [InspectorHidePrimary]
  private bool _pnsTestMode = false;
  [InspectorOrder(20.02f)]
  [InspectorMargin(6)]
  [InspectorCategory("ACS")]
  [ShowInInspector]
  public bool PNSTestMode {
    get {
      return _pnsTestMode;
    }
    private set {
      _pnsTestMode = value;
    }
  }

  /// <summary>
  /// AppLinks
  /// </summary>
  [SerializeField]
  [InspectorHidePrimary]
  [InspectorKeyWidth(0.1f)]
  private Dictionary<RuntimePlatform, Dictionary<string, AppDomainSettings>> _appDomains;
  [InspectorOrder(20.1f)]
  [InspectorHeader("AppLinks для AppDomain активной платформы исполнения")]  
  [InspectorMargin(20)]
  [InspectorCategory("ACS")]
  [ShowInInspector]
  [InspectorKeyWidth(0.1f)]
  public Dictionary<string, AppDomainSettings> ActiveAppDomain {
    get {
      if (_appDomains == null) {
        _appDomains = new Dictionary<RuntimePlatform, Dictionary<string, AppDomainSettings>>();
      }
      if (_appDomains.Count < 1) {
        _appDomains.Add(RuntimePlatform.Android
          , new Dictionary<string, AppDomainSettings>()
          );
      }
      return _appDomains.SafeGet(RuntimePlatform.Android, new Dictionary<string, AppDomainSettings>());
    }
    // Null keeps whatever is stored and only makes sure the outer dictionary exists. A non-null
    // map is stored under the Android key, replacing any previous Android entry.
    set {
      if (value == null) {
        if (_appDomains == null) {
          _appDomains = new Dictionary<RuntimePlatform, Dictionary<string, AppDomainSettings>>();
        }
      } else {
        if (_appDomains == null) {
          _appDomains = new Dictionary<RuntimePlatform, Dictionary<string, AppDomainSettings>>();
        }
        _appDomains.SafeSet(RuntimePlatform.Android, value);
      }
    }
  }

  #endregion

  #region DLC

  /// <summary>
  /// Nested settings objects like this one are public fields with no initializer, so their contents
  /// come from the serialized asset.
  /// </summary>
  [InspectorMargin(20)]
  [InspectorCategory("DLC")]
  [InspectorOrder(10f)]
  [InspectorHeader("Параметры загружаемого контента (DLC)")]
  [ShowInInspector]
  public DLCSettings DLC;

  #endregion
  #region CP

  [InspectorMargin(20)]
  [InspectorOrder(10.1f)]
  [InspectorCategory("DLC")]
  [ShowInInspector]
  [InspectorHeader("Параметры конфигурации cross-promotion (CP)")]
  public CPSettings CP;
  #endregion

  #region IAB    
  [InspectorMargin(20)]
  [InspectorOrder(25f)]
  [InspectorCategory("IAP")]
  [InspectorHeader("Параметры конфигурации InApp")]
  [ShowInInspector]
  public IAPSettings IAP;
  #endregion

  #region Scene
  [InspectorMargin(20)]
  [InspectorCategory("Scene")]
  [InspectorOrder(50f)]
  [InspectorDivider]
  [InspectorTooltip("Параметры конфигурации сцен")]
  [InspectorHeader("Конфигурация сцен")]
  [ShowInInspector]
  public SceneSettings Scene;
  #endregion

  #region UI

  [InspectorMargin(20)]
  [InspectorCategory("UI")]
  [InspectorOrder(30f)]
  [InspectorHeader("Параметры UI: язык, Resources, UIView")]
  [ShowInInspector]
  public UISettings UI;
  [InspectorMargin(20)]
  [InspectorCategory("UI")]
  [InspectorOrder(30.1f)]
  [InspectorHeader("Параметры Effects: fading")]
  [ShowInInspector]
  public EffectSettings Effect;
  #endregion  

  #region This-->

  [InspectorMargin(20)]
  [InspectorCategory("This App")]
  [InspectorOrder(100f)]
  [InspectorHeader("Параметры этого приложения")]
  [ShowInInspector]
  public ThisAppSettings thisApp;

  [InspectorOrder(20.2f)]
  [ShowInInspector]
  [InspectorTooltip("При выходе из фона обновлять статус AppLinks")]
  [InspectorCategory("ACS")]
  public bool refreshAppLinksInResume = true;
  #endregion

  #region Instance
  private static AppSettings _instance;
  /// <summary>
  /// On first access, loads the asset named AppSettings with the .asset extension from the
  /// Settings/ folder through MgCommonUtils and caches it. If loading throws, a new in-memory
  /// instance with default field values is created and cached instead, so the asset is not retried
  /// later in the session. If loading returns null without throwing, nothing is cached and the next
  /// access tries again.
  /// </summary>
  public static AppSettings Instance {
    get {
      try {
        if (_instance == null) {
          _instance = MgCommonUtils.CreateFromResources<AppSettings>(subPath, assetName, ".asset");
        }
      } catch {
        _instance = ScriptableObject.CreateInstance<AppSettings>();
      }
      return _instance;
    }
  }
  #endregion

  #endregion
  #region PRIVATE: define SETTINGS
  /// <summary>
  /// Backing field for useInputMT, which has a private setter, so only the serialized value or this
  /// class can change it.
  /// </summary>
  [SerializeField]
  [InspectorHidePrimary]
  [InspectorOrder(48.01f)]
  private bool _useInputMT = false;
  [InspectorOrder(48.02f)]
  [InspectorMargin(16)]
  [InspectorHeader("Multi Touch")]
  [InspectorTooltip("для поддержки старых проектов без мультитач")]
  [ShowInInspector]
  [InspectorDivider]
  [InspectorCategory("Main")]
  public bool useInputMT {
    get {
      return _useInputMT;
    }
    private set {
      _useInputMT = value;
    }
  }

  /// <summary>
  /// Several properties read appInfo.ActiveAppType, so this object decides which per-type entry PNS
  /// and the AppInformation properties resolve to.
  /// </summary>
  [InspectorMargin(16)]
  [InspectorCategory("Main")]
  [InspectorOrder(1f)]
  [InspectorHeader("Параметры Application")]
  [ShowInInspector]
  public AppInformation appInfo;

  [InspectorOrder(49f)]
  [InspectorMargin(16)]
  [InspectorCategory("Main")]
  [InspectorCategory("ACS")]
  [InspectorCategory("DLC")]
  [ShowInInspector]
  [InspectorDivider]
  [InspectorHeader("Active Runtime Platform")]
  public RuntimePlatform ActivePlatform {
    get {
      return RuntimePlatform.Android;
    }
  }
  #endregion
  #region other

  /// <summary>
  /// The fields after enabled are shown in the inspector only while enabled is true. Hiding them
  /// only affects the display; their stored values remain.
  /// </summary>
  [Serializable]
  public class PNSSettings : BaseObject {
    public bool enabled = false;
    [InspectorShowIf("enabled")]
    public string appId;
    [InspectorShowIf("enabled")]
    public string googleProjectNumber;
    [InspectorShowIf("enabled")]
    [InspectorTooltip("Показывать Push сообщения внутри приложения(когда приложение активно)")]
    public bool inAppAlertNotification = false;
  }

  [Serializable]
  public class AppLinkSettings : BaseObject {
    public string appId;
  }
  /// <summary>
  /// App link settings for one domain, keyed by app type. It uses the same lazy Full/Lite seeding
  /// and null-tolerant setter as PNSList.
  /// </summary>
  [Serializable]
  public class AppDomainSettings : BaseObject {
    [SerializeField]
    [InspectorKeyWidth(0.1f)]
    [InspectorHidePrimary]
    private Dictionary<CyreDorType, AppLinkSettings> _appLinks;
    [InspectorHeader("Список AppLinks для AppDomain")]
    [ShowInInspector]
    [InspectorKeyWidth(0.1f)]
    [InspectorMargin(20)]
    public Dictionary<CyreDorType, AppLinkSettings> AppLinks {
      get {
        if (_appLinks == null) {
          _appLinks = new Dictionary<CyreDorType, AppLinkSettings>() { { CyreDorType.Full, new AppLinkSettings() }, { CyreDorType.Lite, new AppLinkSettings() } };
        }
        return _appLinks;
      }
      // Null keeps the existing map, or seeds Full and Lite defaults if there is none. A non-null
      // value replaces the map.
      set {
        if (value == null) {
          if (_appLinks == null) {
            _appLinks = new Dictionary<CyreDorType, AppLinkSettings>() { { CyreDorType.Full, new AppLinkSettings() }, { CyreDorType.Lite, new AppLinkSettings() } };
          }
        } else {
          _appLinks = value;
        }
      }
    }
  }

  [Serializable]
  public class DLCSettings : BaseObject {

    private const string defaultSuffixContentUri = "http://u.cyredor.com";

    /// <summary>
    /// Read-only: it always returns the private constant, so the inspector shows it but cannot
    /// change it, and nothing about it is serialized.
    /// </summary>
    [ShowInInspector]
	  [InspectorOrder(2f)]
	  public string SuffixContentUri {
	    get {
	      return defaultSuffixContentUri;
	    }
	  }
    [ShowInInspector]
    [InspectorOrder(1f)]
    [InspectorComment(FullInspector.CommentType.None, "Trace in log into Debug mode")]
    public bool trace = false;
  }

  /// <summary>
  /// Settings for the cross-promotion view. The disable flag has the lowest inspector order, so it
  /// appears first.
  /// </summary>
  [Serializable]
  public class CPSettings : BaseObject {
    [InspectorOrder(1f)]
    [InspectorComment(CommentType.Warning, "TestMode: тестовый режим.")]
    public bool testMode = false;

    /// <summary>
    /// Shown only while testMode is true, because of the InspectorShowIf condition.
    /// </summary>
    [InspectorComment(FullInspector.CommentType.None, "!D TestMode: Сброс сохраненных настроек.")]
    [InspectorTooltip("Применяется при testMode == true. Если true то сбрасывает сохраненные настройки!")]
    [InspectorShowIf("testMode")]
    [InspectorOrder(2f)]
    public bool resetActiveUpdate = true;
    [InspectorOrder(3f)]
    [InspectorComment("Trace in log into Debug mode(define UNITY_DEBUG)")]
    public bool trace = false;

    [InspectorComment(FullInspector.CommentType.None, "Индекс сцены с которой отключается фоновая загрузка контента.")]
    [InspectorTooltip("Индекс сцены с которой отключается фоновая загрузка контента. Если -1, то работает всегда.")]
    [InspectorOrder(4f)]
    public int denyRunUpdateFromLevel = -1;

    [InspectorOrder(5f)]
    public CyreDorUIViewMode UIViewMode = CyreDorUIViewMode.CrossPromotionView;

    [InspectorOrder(5.2f)]
    [InspectorComment(CommentType.Warning, "alwaysLandscape: в проекте только префаб для landscape UIView")]
    public bool alwaysLandscape = false;

    [InspectorOrder(5.5f)]
    [SerializeField]
    [InspectorHidePrimary]
    private Dictionary<CyreDorUILang, string> _uriPrefabs;
    /// <summary>
    /// A null or empty map is replaced on read with defaults that point both English and Russian to
    /// the same Resources path. Assigning null or an empty dictionary through the setter therefore
    /// lasts only until the next read.
    /// </summary>
    [InspectorOrder(5.51f)]
    [ShowInInspector]
    public Dictionary<CyreDorUILang, string> UriPrefabs {
      get {
        if (_uriPrefabs == null || _uriPrefabs.Count < 1) {
          _uriPrefabs = new Dictionary<CyreDorUILang, string>() {
            { CyreDorUILang.en, "UI/CPUIViewControl" },
            { CyreDorUILang.ru, "UI/CPUIViewControl" }
          };
        }
        return _uriPrefabs;
      }
      set {
        _uriPrefabs = value;
      }
    }

    [InspectorOrder(6f)]
    [InspectorComment(CommentType.None, "Пауза перед завершением задачи загрузки изображений. (>=0.25 sec)")]
    public float waitBeforeCompleteImagesLoading = 0.25f;
    public int waitAfterCompleteImagesLoading = 250;
    [InspectorOrder(0.1f)]
    [InspectorComment(CommentType.Warning, "Отключить кросс промоушен")]
    public bool disable = false;
  }

  [Serializable]
  public class IAPSettings : BaseObject {
    [InspectorOrder(2f)]
    [InspectorShowIf("enabled")]
    [InspectorName("UIView Mode")]
    public CyreDorUIViewMode UIViewMode = CyreDorUIViewMode.InAppView;
    [InspectorName("Broadcast PlayMaker Events")]
    [InspectorOrder(2.1)]
    public bool broadcastPMEvents = true;
    [InspectorShowIf("isGetFullVersion")]
    [InspectorOrder(2f)]
    public CyreDorUIViewMode GetFullVersionViewMode = CyreDorUIViewMode.BuyFullVersionView;
    [InspectorOrder(1f)]
    public bool enabled = false;

    /// <summary>
    /// Used only by the InspectorShowIf conditions. While enabled is true, UIViewMode and
    /// UriPrefabs are shown; while it is false, GetFullVersionViewMode and GetFullVersionUriPrefabs
    /// are shown. Exactly one group is visible at a time.
    /// </summary>
    private bool isGetFullVersion {
	    get {
	      return !enabled;
	    }
	  }

    [SerializeField]
    [InspectorHidePrimary]
    [InspectorOrder(3f)]
    private Dictionary<CyreDorUILang, string> _uriPrefabs;
    [InspectorOrder(3.1f)]
    [InspectorShowIf("enabled")]
    [ShowInInspector]
    public Dictionary<CyreDorUILang, string> UriPrefabs {
      get {
        if (_uriPrefabs == null || _uriPrefabs.Count < 1) {
          _uriPrefabs = new Dictionary<CyreDorUILang, string>() {
            { CyreDorUILang.en, "UI/InAppUIViewControl" },
            { CyreDorUILang.ru, "UI/InAppUIViewControl" }
          };
        }
        return _uriPrefabs;
      }
      set {
        _uriPrefabs = value;
      }
    }

    [InspectorOrder(3f)]
    [InspectorHidePrimary]
    [SerializeField]
    private Dictionary<CyreDorUILang, string> _uriGfVPrefabs;
    [InspectorOrder(3.1f)]
    [InspectorShowIf("isGetFullVersion")]
    [ShowInInspector]
    public Dictionary<CyreDorUILang, string> GetFullVersionUriPrefabs {
      get {
        if (_uriGfVPrefabs == null || _uriGfVPrefabs.Count < 1) {
          _uriGfVPrefabs = new Dictionary<CyreDorUILang, string>() {
            { CyreDorUILang.en, "UI/GetFullVersionViewControl" },
            { CyreDorUILang.ru, "UI/GetFullVersionViewControl" }
          };
        }
        return _uriGfVPrefabs;
      }
      set {
        _uriGfVPrefabs = value;
      }
    }
    [InspectorOrder(5f)]
    public bool trace = false;
    [InspectorOrder(6f)]
    [InspectorMargin(12)]
    [InspectorHeader("Отслеживать наличие полной врсии на устройстве")]
    public bool trackFullVersion = true;

    /// <summary>
    /// InspectorRange limits the inspector slider to 0.2 to 2 seconds. Code that assigns the field
    /// directly is not clamped.
    /// </summary>
    [InspectorRange(0.2f, 2f)]
    [InspectorTooltip("Задержка перед закрытием UIView InApp/GetFullVersion для создания эффектов")]
    [InspectorOrder(4.1f)]
    public float timeWaitBeforeClose = 0.2f;
  }

  [Serializable]
  public class SceneSettings : BaseObject {
    [ShowInInspector]
    public int LogoIndex {
      get {
        return 0;
      }
    }

    [ShowInInspector]
    public int MainIndex {
      get {
        return 1;
      }
    }

    [ShowInInspector]
    public int ContentIndex {
      get {
        return 2;
      }
    }

    [InspectorMargin(6)]
    [InspectorComment(CommentType.None, "Splash scene (custom Logotype)")]
    public int SplahIndex { get; private set; }

    [InspectorComment(CommentType.None, "Очистка ресурсов")]
    [InspectorMargin(6)]
    [InspectorTooltip("Сцена для очистки ресурсов")]
    public int CleanerIndex { get; private set; }
  }

  [Serializable]
  public class UISettings : BaseObject {
    [SerializeField][InspectorHidePrimary]
    private Dictionary<CyreDorUILang, bool> _supportedLang;

    [SerializeField]
    [InspectorHidePrimary]
    private bool _isMultiLang = true;

    [SerializeField]
    [InspectorHidePrimary]
    private CyreDorUILang _defaultLang = CyreDorUILang.en;
    /// <summary>
    /// Cache for DefaultLangStr. It is filled on the first read while empty.
    /// </summary>
    private string _defaultLangStr = string.Empty;

    /// <summary>
    /// Must equal the number of entries in the default SupportedLang map, which is 12. The getter
    /// treats a smaller map as incomplete, and the setter accepts only a map of exactly this size.
    /// </summary>
    private const int LangCount = 12;

    [InspectorComment(FullInspector.CommentType.None, "!R")]
    [ShowInInspector]
    public bool IsMultiLang {
      get { return _isMultiLang; }
      private set { _isMultiLang = value; }
    }

    [InspectorComment(FullInspector.CommentType.None, "!R")]
    [ShowInInspector]
    public CyreDorUILang DefaultLang {
      get {
        return _defaultLang;
      }
      // Only en and ru are accepted. Any other value logs an error and leaves the previous default
      // language unchanged.
      private set {
        if (value == CyreDorUILang.en || value == CyreDorUILang.ru) {
          _defaultLang = value;
        } else {
          Debug.LogError("AppSettings:DefaultLang: '".AddTime() + value + "' no suppoerted value!");
        }
      }
    }

    /// <summary>
    /// The enum name is computed once and cached. Because the cache is refilled only when empty, a
    /// later change to DefaultLang does not change the returned string.
    /// </summary>
    public string DefaultLangStr {
      get {
        if (string.IsNullOrEmpty(_defaultLangStr)) {
          _defaultLangStr = Enum.GetName(typeof(CyreDorUILang), DefaultLang);
        }
        return _defaultLangStr;
      }
    }

    [InspectorShowIf("_isMultiLang")]
    [ShowInInspector]
    public Dictionary<CyreDorUILang, bool> SupportedLang {
      get {
        if (_supportedLang == null || _supportedLang.Count < LangCount) {
          if (_supportedLang != null) {
            _supportedLang.Clear();
          }
          _supportedLang = new Dictionary<CyreDorUILang, bool>()
          {
            { CyreDorUILang.none, false },
            { CyreDorUILang.en, true },
            { CyreDorUILang.ru, true },
            { CyreDorUILang.jp, false },
            { CyreDorUILang.fr, false },
            { CyreDorUILang.sp, false },
            { CyreDorUILang.it, false },
            { CyreDorUILang.pt, false },
            { CyreDorUILang.de, false },
            { CyreDorUILang.cn, false },
            { CyreDorUILang.kr, false },
            { CyreDorUILang.tr, false }
          };
        }
        return _supportedLang;
      }
      set {
        if (value != null && value.Count == LangCount) {
          _supportedLang = value;
        }
      }
    }

    [InspectorComment(FullInspector.CommentType.None, "Сайт: домашняя страница")]
    [InspectorMargin(12)]
    [ShowInInspector]
    public string UrlHome {
      get {
        return defaultUrlHome;
      }
    }
    [InspectorComment(FullInspector.CommentType.None, "Сайт: страница поддержки")]
    [ShowInInspector]
    public string UrlSupport {
      get {
        return defaultUrlSupport;
      }
    }
    [InspectorComment(FullInspector.CommentType.None, "Путь к текстовым assets в Resources")]
    [ShowInInspector]
    public string UriTexts {
      get {
        return "UI/Texts/";
      }
    }
    [InspectorComment(FullInspector.CommentType.None, "Путь к текстурам в Resources")]
    [ShowInInspector]
    public string UriTextures {
      get {
        return "UI/Textures/";
      }
    }
    [InspectorComment(FullInspector.CommentType.None, "Путь к звуковым эффектам в Resources")]
    [ShowInInspector]
    public string UriSounds {
      get {
        return "UI/Sounds/";
      }
    }

    /// <summary>
    /// NonSerialized, so every instance starts with "SingleClick". The private setter maps null or
    /// empty input back to the same name.
    /// </summary>
    [NonSerialized]
    private string _clickName = "SingleClick";
    [InspectorComment(FullInspector.CommentType.None, "Имя аудиофайла клика")]
    [ShowInInspector]
    public string ClickName {
      get {
        return _clickName;
      }
      private set {
        if (!string.IsNullOrEmpty(value)) {
          _clickName = value;
        } else {
          _clickName = "SingleClick";
        }
      }
    }
    /// <summary>
    /// Joins the sounds folder and the click name. With the defaults this gives
    /// "UI/Sounds/SingleClick".
    /// </summary>
    [ShowInInspector]
    public string UriClick {
      get {
        return UriSounds + ClickName;
      }
    }
    private const string defaultUrlSupport = "http://cyredor.com/support-common?userinfo=";
    private const string defaultUrlHome = "http://cyredor.com";    

    /// <summary>
    /// Defaults to SleepTimeout.NeverSleep (-1). Per the inspector comment, -2 selects the system
    /// setting.
    /// </summary>
    [InspectorComment(FullInspector.CommentType.None, "Screen SleepTimeout.NeverSleep = -1 or SleepTimeout.SystemSetting = -2")]
    public int sleepTimeout = UnityEngine.SleepTimeout.NeverSleep;
  }

  [Serializable]
  public class EffectSettings : BaseObject {
    [InspectorTooltip("Параметры по умолчанию для ScreenFading")]
    public Mage.Effects.FadingParams fading;
  }

  [Serializable]
  public class AppInformation : BaseObject {
    private const string defaultSuffixBundleId = "com.ixlevan";
    private const string defaultCompanyName = "IXLEVAN LIMITED";
    private const string defaultProductName = "dummy";    

    [InspectorOrder(1.1f)]
    [ShowInInspector]
    public string CompanyName {
      get {
        return defaultCompanyName;
      }
    }

    [InspectorOrder(1.1f)]
    [SerializeField]
    [InspectorHidePrimary]
    private Dictionary<CyreDorType, string> _productNames;
    /// <summary>
    /// The getter returns defaultProductName when the active type has no entry. The setter writes
    /// only under the active type, so setting the name while Lite is active leaves Full's name
    /// unchanged.
    /// </summary>
    [InspectorOrder(1.11f)]
    [ShowInInspector]
    public string ProductName {
      get {
        if (_productNames == null) { _productNames = new Dictionary<CyreDorType, string>(); }
        return _productNames.SafeGet(_activeAppType, defaultProductName);
      }
      set {
        if (_productNames == null) { _productNames = new Dictionary<CyreDorType, string>(); }
        _productNames.SafeSet(_activeAppType, value);
      }
    }
    
    [InspectorOrder(1.21f)]
    [ShowInInspector]
    [InspectorMargin(12)]
    
    public CyreDorType ActiveAppType {
      get {
        return _activeAppType;
      }
      set {
        _activeAppType = value;
      }
    }

    public string ActiveAppTypeStr {
      get {
        return Enum.GetName(typeof(CyreDorType), _activeAppType);
      }
    }

    /// <summary>
    /// Parses a version string and falls back to 1.0.0.1. Example: "2.5" matches, Version gives
    /// Build and Revision as -1, and these are clamped to 0, giving 2.5.0.0. "abc" fails the regex
    /// and returns 1.0.0.1. "1..2" passes the regex, but the Version constructor throws, which is
    /// caught, so it also returns 1.0.0.1.
    /// </summary>
    private Version GetVersion(string ver) {
      var v = new Version(1, 0, 0, 1);
      if (Regex.IsMatch(ver, bundleVersionPattern)) {
        Match m = Regex.Match(ver, bundleVersionPattern);
        try {
          var curVer = new Version(m.Groups[0].Value);
          var Major = curVer.Major < 0 ? 1 : curVer.Major;
          var Minor = curVer.Minor < 0 ? 0 : curVer.Minor;
          var Build = curVer.Build < 0 ? 0 : curVer.Build;
          var Revision = curVer.Revision < 0 ? 0 : curVer.Revision;
          v = new Version(Major, Minor, Build, Revision);
        } catch {

        }
      }
      return v;
    }

    private int GetBundleCode(Version version) {
      return 1000 * (1000 * version.Major + 100 * version.Minor + version.Build) + version.Revision;
    }

    [InspectorOrder(1.3f)]
    [SerializeField]
    [InspectorHidePrimary]
    private Dictionary<CyreDorType, string> _bundleVersions;
    [InspectorOrder(1.31f)]
    [ShowInInspector]
    public string BundleVersion {
      get {
        if (_bundleVersions == null) { _bundleVersions = new Dictionary<CyreDorType, string>(); }
        return _bundleVersions.SafeGet(_activeAppType, "1.0.0.0");
      }
      private set {
        if (_bundleVersions == null) { _bundleVersions = new Dictionary<CyreDorType, string>(); }
        _bundleVersions.SafeSet(_activeAppType, value);
        var v = GetVersion(value);
      }
    }
    /// <summary>
    /// Stores newVersion as the bundle version of the currently active app type only.
    /// </summary>
    public void UpdateBuildVersion(string newVersion, bool updatePlayerSetings = true) {
      BundleVersion = newVersion;
    }

    [InspectorOrder(2.11f)]
    [ShowInInspector]
    [InspectorMargin(12)]
    [InspectorDivider]
    
    public CyreDorCategory ProductCategory {
      get {
        return _productCategory;
      }
      set {
        _productCategory = value;
      }
    }

    [InspectorOrder(3.11f)]
    [ShowInInspector]
    [InspectorHeader("Application ID:")]
    [InspectorIndent]
    [InspectorMargin(12)]
    [InspectorTooltip("App ID приложения используется при поиске в AppStore, etc.")]
    [InspectorDivider]    
    public string AppId {
      get {
        return BundleIdentifier;
      }
      private set {
        if (_appIds == null) { _appIds = new Dictionary<CyreDorType, string>(); }
        _appIds.SafeSet(_activeAppType, value);
      }
    }

    /// <summary>
    /// Same value as AppId, so the URL scheme follows the bundle identifier.
    /// </summary>
    public string AppUrlScheme {      
      get {
        return AppId;
      }
    }

    [InspectorOrder(3.2f)]
    [ShowInInspector]    
    [InspectorIndent]
    [InspectorMargin(12)]
    [InspectorComment(CommentType.Warning, "App ID полной версии приложения!")]
    [InspectorTooltip("Используется в Lite версии: GetFullVersion, etc.!")]
    public string FullVersionAppId {      
      get {
        return ActiveAppType == CyreDorType.Single ? GetBundleIdentifier(CyreDorType.Single) : GetBundleIdentifier(CyreDorType.Full);
      }
      private set {
      }
    }

    [InspectorOrder(3.21f)]
    [ShowInInspector]
    [InspectorIndent]
    [InspectorMargin(12)]
    [InspectorComment(CommentType.Warning, "App ID лайт версии приложения!")]
    public string LiteVersionAppId {
      get {
        return ActiveAppType == CyreDorType.Single ? GetBundleIdentifier(CyreDorType.Single) : GetBundleIdentifier(CyreDorType.Lite);
      }
      private set {
      }
    }

    /// <summary>
    /// Always uses the Full entry, even when Single is active, unlike FullVersionAppId. It prefixes
    /// the id with the store's details URI scheme.
    /// </summary>
    public string GetFullVersionUri() {
      string uri = "market://details?id=" + GetBundleIdentifier(CyreDorType.Full);
      return uri;
    }
    /// <summary>
    /// Null or empty input falls back to the active app's AppId. Any other id is used as given.
    /// </summary>
    public string GetUriInStore(string appId = null) {
      if (string.IsNullOrEmpty(appId)) {
        appId = AppId;
      }
      return "market://details?id=" + appId;
    }

    /// <summary>
    /// Cache for FullVersionAppUrlScheme. GetBundleIdentifier never returns an empty string (at
    /// worst it returns the prefix plus ".*"), so after the first read the value stays fixed for
    /// the object's lifetime, and later ActiveAppType changes are not reflected.
    /// </summary>
    private string _fullVersionAppUrlScheme = string.Empty;
    [NotSerialized]
    public string FullVersionAppUrlScheme {
      get {
        if (string.IsNullOrEmpty(_fullVersionAppUrlScheme)) {
          _fullVersionAppUrlScheme = FullVersionAppId;
        }
        return _fullVersionAppUrlScheme;
      }
    }

    public string GetFullVersionAppUrl() {
      return FullVersionAppUrlScheme;
    }

    /// <summary>
    /// Returns a fixed store developer-page URL. It does not depend on any setting.
    /// </summary>
    public string GetAppsDevUri() {
      string uri = string.Empty;
      
      uri = "https://play.google.com/store/apps/dev?id=DEVELOPER_ID";

      return uri;
    }



    [InspectorOrder(3.3f)]
    [SerializeField]
    [InspectorHidePrimary]
    private Dictionary<CyreDorType, string> _shortBundleIds;
    [InspectorOrder(3.31f)]
    [ShowInInspector]
    [InspectorMargin(8)]
    [InspectorDivider]    
    public string ShortBundleId {
      get {
        if (_shortBundleIds == null) { _shortBundleIds = new Dictionary<CyreDorType, string>(); }
        return _shortBundleIds.SafeGet(_activeAppType, defaultProductName);
      }
      private set {
        if (_shortBundleIds == null) { _shortBundleIds = new Dictionary<CyreDorType, string>(); }
        _shortBundleIds.SafeSet(_activeAppType, value);
      }
    }
    /// <summary>
    /// Mirrors FullVersionAppId: Single reads its own entry, and every other type reads the Full
    /// entry, with the same product-name default.
    /// </summary>
    public string FullVersionShortBundleId {
      get {
        if (_shortBundleIds == null) { _shortBundleIds = new Dictionary<CyreDorType, string>(); }
        if (_activeAppType == CyreDorType.Single) {
          return _shortBundleIds.SafeGet(_activeAppType, defaultProductName);
        } else {
          return _shortBundleIds.SafeGet(CyreDorType.Full, defaultProductName);
        }
      }
    }
    public string LiteVersionShortBundleId {
      get {
        if (_shortBundleIds == null) { _shortBundleIds = new Dictionary<CyreDorType, string>(); }
        return _shortBundleIds.SafeGet(CyreDorType.Lite, defaultProductName);
      }
    }
    /// <summary>
    /// Checks the Lite, Full and Single entries in that order and returns true on the first match.
    /// Missing entries compare as defaultProductName, so passing that default name returns true
    /// whenever any of the three is absent.
    /// </summary>
    public bool IsCurrentAppProduct(string shortBundleId) {
      if (_shortBundleIds == null) { _shortBundleIds = new Dictionary<CyreDorType, string>(); }
      string bundleId = _shortBundleIds.SafeGet(CyreDorType.Lite, defaultProductName);
      if (bundleId == shortBundleId) {
        return true;
      }
      bundleId = _shortBundleIds.SafeGet(CyreDorType.Full, defaultProductName);
      if (bundleId == shortBundleId) {
        return true;
      }
      bundleId = _shortBundleIds.SafeGet(CyreDorType.Single, defaultProductName);
      if (bundleId == shortBundleId) {
        return true;
      }
      return false;
    }

    [InspectorOrder(3.35f)]
    [SerializeField]
    [InspectorHidePrimary]
    private Dictionary<RuntimePlatform, string> _prefixBundleId;
    [InspectorOrder(3.4f)]
    [InspectorHeader("Application Bundle Identifier:")]
    [InspectorIndent]
    [ShowInInspector]
    [InspectorMargin(12)]
    [InspectorDivider]
    [InspectorTooltip("!C BundleIdentifier = GetSafePrefixBundleId() + ShortBundleId")]
    public string BundleIdentifier {
      get {
        string bundleId = ShortBundleId;
        if (string.IsNullOrEmpty(bundleId)) {
          bundleId = GetSafePrefixBundleId() + ".*";
        } else {
          bundleId = GetSafePrefixBundleId() + "." + bundleId;
        }
        return bundleId;
      }      
    }

    [InspectorOrder(3.351f)]
    [ShowInInspector]    
    public Dictionary<RuntimePlatform, string> prefixBundleId {
      get {
        if (_prefixBundleId == null) { _prefixBundleId = new Dictionary<RuntimePlatform, string>(); }
        if (_prefixBundleId.Count < 1) {
          _prefixBundleId = new Dictionary<RuntimePlatform, string>() {
            { RuntimePlatform.Android, defaultSuffixBundleId }
          };
        }
        return _prefixBundleId;
      }
      private set {
        _prefixBundleId = value;
      }
    }

    /// <summary>
    /// The call to prefixBundleId must come before _prefixBundleId is indexed directly, because
    /// that getter is what guarantees the field is non-null. Lookup order is the current
    /// Application.platform, then Android, then the constant. In the editor, for instance,
    /// Application.platform reports an editor platform, so without an entry for it the Android
    /// prefix is used.
    /// </summary>
    public string GetSafePrefixBundleId() {
      RuntimePlatform platform = Application.platform;
      if (prefixBundleId.ContainsKey(platform)) {
        return _prefixBundleId[platform];
      } else {
        if (_prefixBundleId.ContainsKey(RuntimePlatform.Android)) {
          return _prefixBundleId[RuntimePlatform.Android];
        }
        return defaultSuffixBundleId;
      }
    }

    /// <summary>
    /// Same prefix lookup with the result converted by ToLowerInvariant, so the output does not
    /// depend on the current culture.
    /// </summary>
    public string GetSafeLowerPrefixBundleId() {
      return GetSafePrefixBundleId().ToLowerInvariant();
    }

    /// <summary>
    /// Unlike BundleIdentifier, a missing or empty entry here yields the wildcard form rather than
    /// the default product name. It also does not create _shortBundleIds when the field is null.
    /// </summary>
    public string GetBundleIdentifier(CyreDorType appType) {
      if (_shortBundleIds == null) {
        return GetSafePrefixBundleId() + ".*";
      }
      string bundleId = _shortBundleIds.SafeGet(appType, string.Empty);
      if (string.IsNullOrEmpty(bundleId)) {
        return GetSafePrefixBundleId() + ".*";
      } else {
        return GetSafePrefixBundleId() + "." + bundleId;
      }
    }

    [InspectorOrder(5f)]
    [SerializeField]
    [InspectorHidePrimary]
    private bool _disableAnalytics = true;
    [InspectorOrder(5.01f)]
    [ShowInInspector]
    [InspectorHeader("Unity Analytics 5.2+")]
    [InspectorMargin(12)]
    [InspectorComment(CommentType.Info, "Отключение Unity Analytics")]
    [InspectorDivider]
    public bool DisableAnalytics {
      get {
        return _disableAnalytics;
      }
      set {
        _disableAnalytics = value;
      }
    }

    /// <summary>
    /// Shared key for every per-type dictionary in this class. It defaults to Full.
    /// </summary>
    [InspectorOrder(0.1f)]
    [SerializeField]
    [InspectorHidePrimary]
    private CyreDorType _activeAppType = CyreDorType.Full;

    /// <summary>
    /// isAndroid is always true and isAndroidOBB is always false. They exist for the
    /// InspectorShowIf conditions, so SplitApplicationBinary and androidStore are always shown and
    /// usePatchOBB is always hidden.
    /// </summary>
    public bool isAndroid { get { return true; } }
    public bool isAndroidOBB {
      get { return false; }
    }
    [InspectorMargin(10)]
    [ShowInInspector]
    [InspectorHeader("APK Expansion")]    
    [InspectorOrder(7.2f)]
    [InspectorShowIf("isAndroid")]
    public bool SplitApplicationBinary {
      get {
        if (_splitBinary == null) {
          _splitBinary = new Dictionary<CyreDorType, bool>() { { CyreDorType.Full, false }, { CyreDorType.Lite, false }, { CyreDorType.Single, false } };
        }
        return _splitBinary.SafeGet(_activeAppType, false);
      }
      set {
        if (_splitBinary == null) {
          _splitBinary = new Dictionary<CyreDorType, bool>() { { CyreDorType.Full, false }, { CyreDorType.Lite, false }, { CyreDorType.Single, false } };
        }
        _splitBinary.SafeSet(_activeAppType, value);
      }
    }

    [InspectorOrder(7.21f)]
    [ShowInInspector]
    [InspectorShowIf("isAndroidOBB")]
    public bool usePatchOBB {
      get {
        if (_usePatchOBB == null) {
          _usePatchOBB = new Dictionary<CyreDorType, bool>() { { CyreDorType.Full, false }, { CyreDorType.Lite, false }, { CyreDorType.Single, false } };
        }
        var val = _usePatchOBB.SafeGet(_activeAppType, false);
        return val && SplitApplicationBinary;
      }
      set {
        if (_usePatchOBB == null) {
          _usePatchOBB = new Dictionary<CyreDorType, bool>() { { CyreDorType.Full, false }, { CyreDorType.Lite, false }, { CyreDorType.Single, false } };
        }
        _usePatchOBB.SafeSet(_activeAppType, value);
      }
    }

    [InspectorOrder(2.1f)]
    [SerializeField]
    [InspectorHidePrimary]
    private CyreDorCategory _productCategory;
    [InspectorOrder(7f)]
    [ShowInInspector]
    [InspectorComment(CommentType.Info, "Магазин распространения:")]
    [InspectorDivider]
    [InspectorHeader("Android settings")]
    [InspectorMargin(12)]
    [InspectorShowIf("isAndroid")]
    public CyreDorAndroidStore androidStore = CyreDorAndroidStore.None;
    /// <summary>
    /// Filled by AppId's private setter, keyed by app type.
    /// </summary>
    [InspectorOrder(3.1f)]
    [SerializeField]
    [InspectorHidePrimary]
    private Dictionary<CyreDorType, string> _appIds;
    /// <summary>
    /// Both maps stay null until SplitApplicationBinary or usePatchOBB first creates them with
    /// false for each of the three app types.
    /// </summary>
    [SerializeField]
    [InspectorHidePrimary]
    private Dictionary<CyreDorType, bool> _splitBinary;
    [SerializeField]
    [InspectorHidePrimary]
    private Dictionary<CyreDorType, bool> _usePatchOBB;
  }

  [Serializable]
  public class ThisAppSettings : BaseObject {

    #region PUBLIC: path

    [ShowInInspector]
    [InspectorComment(FullInspector.CommentType.None, "Путь к настройкам в Resources")]
    public string uriSettingsUIView {
      get {
        return "UI/Menus/SettingsUIView";
      }
    }

    [InspectorComment(FullInspector.CommentType.None, "Путь к главному замку в Resources")]
    [ShowInInspector]
    public string uriMainLockPrefab = "UI/main_lock";

    /// <summary>
    /// The "(Clone)" suffix matches the name Unity gives to objects created with Instantiate, here
    /// from the prefab at uriMainLockPrefab.
    /// </summary>
    [InspectorComment(FullInspector.CommentType.None, "Имя объекта с главным замком")]
    [ShowInInspector]
    public string mainLockName = "main_lock(Clone)";

    [InspectorComment(FullInspector.CommentType.None, "Путь к замкам в Resources")]
    [ShowInInspector]
    public string uriLockPrefab = "UI/lock";

    [ShowInInspector]
    [InspectorComment(FullInspector.CommentType.None, "Приставка к пакам для встроенных покупок")]
    public string productPrefixInApp {
      get {
        return "com.cyredor.a.WorldOfCarsLite.ru.";
      }
    }

    [ShowInInspector]
    [InspectorComment(FullInspector.CommentType.None, "Путь к контенту в Resources")]
    public string uriContent {
      get {
        return "Content/";
      }
    }
    [ShowInInspector]
    [InspectorComment(FullInspector.CommentType.None, "Путь к озвучке машин в Resources")]
    public string uriCarSounds {
      get {
        return "/Sounds/Cars/";
      }
    }
    [ShowInInspector]
    [InspectorComment(FullInspector.CommentType.None, "Путь к голосовой озвучке в Resources")]
    public string uriVoice {
      get {
        return "/Sounds/Voice/";
      }
    }
    [ShowInInspector]
    [InspectorComment(FullInspector.CommentType.None, "Путь к обложкам страниц в Resources")]
    public string uriPagePreviews {
      get {
        return "/PagesPreview/";
      }
    }
    [ShowInInspector]
    [InspectorComment(FullInspector.CommentType.None, "Путь к страницам в Resources")]
    public string uriPages {
      get {
        return "/Pages/";
      }
    }
    [ShowInInspector]
    [InspectorComment(FullInspector.CommentType.None, "Путь к файлам со стихами в Resources")]
    public string uriTexts {
      get {
        return "/Texts/";
      }
    }
    #endregion
    #region PUBLIC: constants

    /// <summary>
    /// Fixed frame counts used while loading pages, previews and prefabs. All three are getter-only
    /// and return 3.
    /// </summary>
    [ShowInInspector]
    [InspectorComment(FullInspector.CommentType.None, "Количество кадров при загрузке страниц")]
    public int loadingIllustrationFrames { get { return 3; } }

    [ShowInInspector]
    [InspectorComment(FullInspector.CommentType.None, "Количество кадров при загрузке обложек страниц")]
    public int loadingPreviewsFramesNumber { get { return 3; } }

    [ShowInInspector]
    [InspectorComment(FullInspector.CommentType.None, "Количество кадров при загрузке префабов")]
    public int loadingPrefabFrames { get { return 3; } }

    [ShowInInspector]
    [InspectorComment(FullInspector.CommentType.None, "Длительность смены страниц")]
    public float changingPageTime = 0.7f;

    [ShowInInspector]
    [InspectorComment(FullInspector.CommentType.None, "Длительность движения слайдера настроек")]
    public float changingSettingTime = 0.5f;

    [ShowInInspector]
    [InspectorComment(FullInspector.CommentType.None, "Длительность смены паков")]
    public float changingPackTime { get { return 1.0f; } }

    [ShowInInspector]
    [InspectorComment(FullInspector.CommentType.None, "Длительность перехода между сценами")]
    public float changingSceneTime { get { return 2.0f; } }

    [ShowInInspector]
    [InspectorComment(FullInspector.CommentType.None, "Длительность перехода к пазлам")]
    public float preparingForPuzzlingTime { get { return 1.5f; } }

    /// <summary>
    /// Seconds before switching from NeverSleep to the system setting. This is separate from
    /// UISettings.sleepTimeout, which holds a SleepTimeout mode value rather than a duration.
    /// </summary>
    [ShowInInspector]
    [InspectorComment(FullInspector.CommentType.None, "Время перехода от NeverSleep к SystemSettings в секундах")]
    public float sleepTimeout = 10.0f;

    /// <summary>
    /// Fixed at 10 and not serialized, so changing the page count requires a code change.
    /// </summary>
    [ShowInInspector]
    [InspectorComment(FullInspector.CommentType.None, "Количество страниц в паке")]
    public int pagesInPack { get { return 10; } }
    #endregion
  }
  #endregion
}
