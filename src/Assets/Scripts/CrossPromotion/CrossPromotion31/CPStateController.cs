/*
 * Manages cross-promotion content: it keeps a parsed app list loaded either from bundled Resources
 * or from one of two downloaded update slots in persistent storage, and it fetches a newer set in
 * the background. ActiveUpdate picks the slot in use (0 is bundled Resources, 1 or 2 a downloaded
 * folder), and NewUpdate is always a downloaded slot other than the active one, so a download
 * never writes over the data being shown. A coroutine started in Start launches CPAppInfoLoader,
 * and loader messages come back through OnRemoteUpdateData: the config step runs first, then the
 * image download, and finally the new holder replaces the active one. The class also opens and
 * closes the promotion UI view in response to messages, and it tracks the view-mode flags it added
 * to AppState. DoAwake must run before any of this, because it builds every URI and reads the
 * settings used later.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

using Mage.Effects;

public class CPStateController : GlobalSingletonBehaviourStd<CPStateController>
{
    /// <summary>
    /// Selects which remote config GetRemoteCPConfigUri returns: the app-specific one, the
    /// product-category one, or the common one, which is the default.
    /// </summary>
    public enum RemoteTypeConfig
    {
        App = 0,
        Cat = 1,
        Com = 2
    }

    /// <summary>
    /// Used both as the Resources asset name and, through cpConfigFile, as the file name
    /// "cp31a.json".
    /// </summary>
    private const string cpConfigName = "cp31a";
    private const string cpConfigFile = "/" + cpConfigName + ".json";
    private const string cpSubFolder = "/UI/CP";
    /// <summary>
    /// Has no leading slash because Resources.Load paths are relative, unlike cpSubFolder, which is
    /// appended to URIs.
    /// </summary>
    private const string cpResFolder = "UI/CP";

    private const string cpSubFolderWithSlash = cpSubFolder + "/";
    private const string cpResFolderWithSlash = cpResFolder + "/";

    /// <summary>
    /// The background loop repeats only while this is true; DoAwake sets it false when no config
    /// parses or CP is disabled.
    /// </summary>
    public bool isBackgroundWorker = true;
    /// <summary>
    /// When false, the worker keeps cycling and waiting but never starts a download.
    /// </summary>
    public bool isAccessToRunUpdate = true;

    /// <summary>
    /// The active data is in _appDataHolder; _appDataHolderNew receives a downloaded config until
    /// DoRemoteUpdateImages swaps it in.
    /// </summary>
    private CP31AppDataHolder _appDataHolder = null;
    private CP31AppDataHolder _appDataHolderNew = null;
    /// <summary>
    /// Lazily parses the config at localCPConfigUri; the second argument is true only for slot 0,
    /// the bundled Resources copy.
    /// </summary>
    public CP31AppDataHolder appDataHolder
    {
        get {
            if (_appDataHolder == null)
            {
                _appDataHolder = new CP31AppDataHolder(localCPConfigUri, ActiveUpdate == 0);
            }

            return _appDataHolder;
        }
        private set { _appDataHolder = value; }
    }

    /// <summary>
    /// After a swap the field is set to null, so the next access creates a fresh, empty holder for
    /// the following download.
    /// </summary>
    public CP31AppDataHolder appDataHolderNew
    {
        get {
            if (_appDataHolderNew == null)
            {
                _appDataHolderNew = new CP31AppDataHolder();
            }
            return _appDataHolderNew; 
        }
        private set { _appDataHolderNew = value; }
    }

    /// <summary>
    /// A list with a single app also counts as empty.
    /// </summary>
    public bool IsEmptyAppListForCurrentLang
    {
        get 
        {
            List<string> seqApp = appDataHolder.GetSequenceApp(AppState.Instance.CurrentLang);
            if (seqApp.Count < 2)
                return true;
            return false;
        }
    }

    public CPStampState stampState;

    /// <summary>
    /// -1 marks that the value has not yet been read from PlayerPrefs.
    /// </summary>
    private int _activeUpdate = -1;
    public int ActiveUpdate
    {
        get
        {
            if (_activeUpdate < 0)
                _activeUpdate = PlayerPrefs.GetInt("mg_CP31_ActiveUpdate", 0);
            return _activeUpdate;
        }
        set
        {
            // Only 0, 1 or 2 are accepted; PlayerPrefs is written and saved only when the value
            // actually changes.
            if (value >= 0 && value <= 2)
            {
                if (_activeUpdate != value)
                {
                    _activeUpdate = value;
                    PlayerPrefs.SetInt("mg_CP31_ActiveUpdate", _activeUpdate);
                    PlayerPrefs.Save();
                }
            }
            else
            {
                Debug.LogError("cpActiveUpdate is bad " + _activeUpdate);
            }
        }
    }

    public int NewUpdate
    {
        // Picks the slot that the next download is written to: 0 gives 1, 1 gives 2, and 2 gives
        // 1.
        get { return ActiveUpdate % 2 + 1; }
    }

    private DLCLoader.LoadingState _updateState = DLCLoader.LoadingState.Undefined;
    /// <summary>
    /// Undefined means the value has not been loaded yet; the getter parses the stored enum name
    /// and defaults to Ready when the key is absent.
    /// </summary>
    public DLCLoader.LoadingState UpdateState
    {
        get
        {
            if (_updateState == DLCLoader.LoadingState.Undefined)
            {
                _updateState = (DLCLoader.LoadingState)Enum.Parse(_updateState.GetType(), PlayerPrefs.GetString(AppState.EventTypes.cpRemoteUpdateData, Enum.GetName(_updateState.GetType(), DLCLoader.LoadingState.Ready)));
            }
            return _updateState;
        }
        set
        {
            DLCLoader.LoadingState updateState = _updateState;
            _updateState = value;

            if (_updateState != updateState)
            {
                PlayerPrefs.SetString(AppState.EventTypes.cpRemoteUpdateData, Enum.GetName(value.GetType(), value));
                PlayerPrefs.Save();
            }
        }
    }

    private string _remoteCPUri = string.Empty;
    public string remoteCPUri
    {
        get { return _remoteCPUri; }
    }

    private string _remoteCPAppConfigUri = string.Empty;

    private string _remoteCPCatConfigUri = string.Empty;

    private string _remoteCPConfigUri = string.Empty;

    /// <summary>
    /// For slot 2 this is _localCPAppConfigUri + "2/cp31a.json"; for slot 0 it is the Resources
    /// path "UI/CP/cp31a", with no extension.
    /// </summary>
    public string localCPConfigUri
    {
        get
        {
            int activeUpdate = ActiveUpdate;
            if (activeUpdate > 0)
            {
                return _localCPAppConfigUri + activeUpdate + cpConfigFile;
            }
            else
            {
                return _localCPResConfigUri;
            }
        }
    }

    /// <summary>
    /// The folder of the inactive slot, where the loaders store a download; it has no trailing
    /// slash.
    /// </summary>
    public string localNewCPUri
    {
        get { return _localCPAppConfigUri + NewUpdate.ToString(); }
    }

    public string localNewCPConfigUri
    {
        get { return localNewCPUri + cpConfigFile; }
    }

    public string GetRemoteCPConfigUri(RemoteTypeConfig typeConfig = RemoteTypeConfig.Com)
    {
        if (typeConfig == RemoteTypeConfig.App)
        {
            return _remoteCPAppConfigUri;
        }
        if (typeConfig == RemoteTypeConfig.Cat)
        {
            return _remoteCPCatConfigUri;
        }
        return _remoteCPConfigUri;
    }

    private string _localCPAppConfigUri;

    private string _localCPResConfigUri; // только чтение из Resources путь без расширения

    /// <summary>
    /// 3 hours, which is 10800 seconds, between download attempts; the check interval is 900
    /// seconds.
    /// </summary>
    private int _updateTimeInterval = 3 /*hour*/ * 60 /*mins*/ * 60; /*secs*/
    private int _checkInterval = 15 /*mins*/ * 60; /*secs*/
    /// <summary>
    /// Refreshed when a download starts and on every loader callback, so the wait in
    /// BackgroundWorker counts from the last loader activity.
    /// </summary>
    private DateTime _lastTimeUpdated = DateTime.Now;

    private AppSettings.CPSettings _settings;

    /// <summary>
    /// For slot 2 and the image "abc" this gives _localCPAppConfigUri + "2/abc.png"; for slot 0 it
    /// gives "UI/CP/abc", a Resources path with no extension.
    /// </summary>
    public string GetLocalCPUri(string imageName)
    {
        int activeUpdate = ActiveUpdate;
        if (activeUpdate > 0)
        {
            return _localCPAppConfigUri + activeUpdate + "/" + imageName + ".png";
        }
        else
        {
            return cpResFolderWithSlash + imageName;
        }
    }

    public Texture2D SmartLoadImage(string imageName)
    {
        string imgUri = GetLocalCPUri(imageName);

        // The backing field has already been filled by GetLocalCPUri reading ActiveUpdate; slot 0
        // loads from Resources, and the other slots read a PNG file from disk.
        if (_activeUpdate == 0)
        {
            return Resources.Load<Texture2D>(imgUri);
        }
        else
        {
            return DLCUtils.LoacalLoadPNGTexture(imgUri, true);
        }
    }

    /// <summary>
    /// Forces slot 0 first, so localCPConfigUri points at the bundled config, and returns whether
    /// that config parsed.
    /// </summary>
    internal bool ResetUpdates()
    {
        ActiveUpdate = 0;
        if (_appDataHolder == null)
        {
            _appDataHolder = new CP31AppDataHolder();
        }
        return appDataHolder.ParseJSON(localCPConfigUri, true);
    }

    /// <summary>
    /// Waits one frame, then loops: it waits in 2-minute steps for the network and in 15-second
    /// steps until UpdateState is Ready. While a download runs, or after Stop, it stays in that
    /// wait.
    /// </summary>
    private IEnumerator BackgroundWorker()
    {
        yield return new WaitForEndOfFrame();

        while (isBackgroundWorker)
        {
            // waiting while have Internet connection
            while (Application.internetReachability == NetworkReachability.NotReachable)
                yield return new WaitForSeconds(2 * 60); // 2 minutes

            // waiting while remote task is done
            while (UpdateState != DLCLoader.LoadingState.Ready)
                yield return new WaitForSeconds(15);

            _lastTimeUpdated = DateTime.Now;
            if (isAccessToRunUpdate)
            {
                // A value of -1 or less turns the scene check off; otherwise, with a value of 3,
                // for example, updates start only in scenes 0 to 2.
                if (_settings.denyRunUpdateFromLevel <= -1 || (Application.loadedLevel < _settings.denyRunUpdateFromLevel))
                {
                    _lastTimeUpdated = DateTime.Now;
                    // Setting Run before the loader starts makes the next iteration's Ready wait
                    // block until a loader callback resets the state.
                    UpdateState = DLCLoader.LoadingState.Run;
                    CPAppInfoLoader.Run(GetRemoteCPConfigUri(RemoteTypeConfig.App), GetRemoteCPConfigUri(RemoteTypeConfig.Cat),
                        GetRemoteCPConfigUri(RemoteTypeConfig.Com));
                }
            }
            // waiting until update will be done
            while ((DateTime.Now - _lastTimeUpdated).TotalSeconds <= _updateTimeInterval)
            {
                // Sleeps in steps of _checkInterval until _updateTimeInterval has passed since the
                // last loader activity.
                yield return new WaitForSeconds(_checkInterval);
            }
        }
    }

    /// <summary>
    /// On a break, the state goes back to Ready so the next cycle retries. On done, the downloaded
    /// config in the inactive slot is parsed. If that fails, the state returns to Ready; if it
    /// succeeds, the image loader starts and the state stays Run until its callback.
    /// </summary>
    private void DoRemoteUpdateConfig(DLCLoader.ActionState actionState)
    {
        _lastTimeUpdated = DateTime.Now;
        switch (actionState)
        {
            case DLCLoader.ActionState.AfterBreak:
                UpdateState = DLCLoader.LoadingState.Ready;
                break;
            case DLCLoader.ActionState.AfterDone:
                if (!appDataHolderNew.ParseJSON(localNewCPConfigUri, false))
                {
                    UpdateState = DLCLoader.LoadingState.Ready;
                    return;
                }

                CPAppImagesLoader.Run();

                break;
            default:
                Debug.LogError(MgUnityExtension.AddTime("DoRemoteUpdateConfig: do not support state ") + actionState);
                break;
        }
    }

    private void DoRemoteUpdateImages(DLCLoader.ActionState actionState)
    {
        _lastTimeUpdated = DateTime.Now;
        switch (actionState)
        {
            case DLCLoader.ActionState.AfterBreak:
                UpdateState = DLCLoader.LoadingState.Ready;
                break;
            case DLCLoader.ActionState.AfterDone:
                // On success, the old holder's data is cleared and the new holder becomes active;
                // the new field is set to null for the lazy getter, the state goes to Ready, and
                // stamp listeners are told about the update.
                if (appDataHolderNew.SafeParseNewJSON())
                {
                    if (_appDataHolder != null)
                    {
                        _appDataHolder.ClearAppData();
                    }
                    _appDataHolder = null;
                    _appDataHolder = _appDataHolderNew;
                    _appDataHolderNew = null;

                    UpdateState = DLCLoader.LoadingState.Ready;

                    if (Messenger.eventTable.ContainsKey(AppState.EventTypes.cpStampAction))
                    {
                        Messenger.Broadcast<CPStampAction, bool>(AppState.EventTypes.cpStampAction, CPStampAction.RemoteUpdateData, true);
                    }
                }
                else
                {
                    // With Stop, BackgroundWorker stays in its Ready wait, and the display falls
                    // back to the bundled slot 0.
                    UpdateState = DLCLoader.LoadingState.Stop;
                    ActiveUpdate = 0;
                }
                break;
            default:
                Debug.LogError(MgUnityExtension.AddTime("DoRemoteUpdateImages: do not support state ") + actionState);
                break;
        }
    }

    /// <summary>
    /// Sends each loader callback to its handler by the loader's action name.
    /// </summary>
    private void OnRemoteUpdateData(DLCLoader.ActionState actionState, string actionName)
    {
        switch (actionName)
        {
            case CPAppInfoLoader.actionName :
                DoRemoteUpdateConfig(actionState);
                break;
            case CPAppImagesLoader.actionName :
                DoRemoteUpdateImages(actionState);
                break;
            default :
                Debug.LogError(MgUnityExtension.AddTime("OnRemoteUpdateData: do not support action: ") + actionName);
                break;
        }
    }

    /// <summary>
    /// A language change only asks the stamp views to refresh; the broadcast is sent only when a
    /// listener is registered.
    /// </summary>
    private void OnSwitchLangUI(MageAppUILang lang)
    {
        if (Messenger.eventTable.ContainsKey(AppState.EventTypes.cpStampUpdate))
        {
            Messenger.Broadcast(AppState.EventTypes.cpStampUpdate);
        }
    }

    private void OnStampAction(CPStampAction action, bool activeState)
    {
        switch (action)
        {
            case CPStampAction.Enabled :
                stampState.enabled = activeState;
                break;
            case CPStampAction.Show :
                stampState.show = activeState;
                break;
            case CPStampAction.RemoteUpdateData :
                if (activeState)
                {
                    if (Messenger.eventTable.ContainsKey(AppState.EventTypes.cpStampUpdate))
                    {
                        Messenger.Broadcast(AppState.EventTypes.cpStampUpdate);
                    }
                }
                break;
        }
    }
    
    /// <summary>
    /// Settings are read first because everything below depends on them; test mode shortens the
    /// intervals to 150 and 60 seconds.
    /// </summary>
    protected override void DoAwake()
    {
        base.DoAwake();
        _settings = AppSettings.Instance.CP;

        stampState.enabled = false;
        stampState.show = true;
        if (_settings.testMode)
        {
            _updateTimeInterval = 2 /*mins*/ * 60 + 30; /*secs*/
            _checkInterval = 1 /*min*/ * 60; /*secs*/

            if (_settings.resetActiveUpdate)
                ActiveUpdate = 0;
        }

        AppSettings.DLCSettings dlcSettings = AppSettings.Instance.DLC;
        _remoteCPUri = dlcSettings.SuffixContentUri + cpSubFolder;  //base remote cross-promotion uri
        
        // For example: SuffixContentUri + "/" + ShortBundleId + "/UI/CP/" + platform +
        // "/cp31a.json"; the category URI uses "/Cat/" + ProductCategory instead.
        _remoteCPAppConfigUri = dlcSettings.SuffixContentUri + "/" + AppSettings.Instance.appInfo.ShortBundleId + cpSubFolderWithSlash + Application.platform + cpConfigFile;
        _remoteCPCatConfigUri = dlcSettings.SuffixContentUri + "/Cat/" + AppSettings.Instance.appInfo.ProductCategory + cpSubFolderWithSlash + Application.platform + cpConfigFile;
        _remoteCPConfigUri = _remoteCPUri + "/" + Application.platform + cpConfigFile;

        // Ends with "/UI/CP/" so that a slot number can be appended directly.
        _localCPAppConfigUri = Application.persistentDataPath + "/" + AppSettings.Instance.appInfo.ActiveAppTypeStr + cpSubFolderWithSlash;
        _localCPResConfigUri = cpResFolderWithSlash + cpConfigName;

        // Forcing Ready at startup keeps a stored Run or Stop state from the last session from
        // blocking the worker.
        UpdateState = DLCLoader.LoadingState.Ready;

        _appDataHolder = new CP31AppDataHolder();
        bool tryParseStatus = _appDataHolder.ParseJSON(localCPConfigUri, ActiveUpdate == 0);
        // If the active slot's file does not parse, the code falls back to slot 0 and parses the
        // bundled config.
        if (!tryParseStatus)
        {
            ActiveUpdate = 0;
            tryParseStatus = _appDataHolder.ParseJSON(localCPConfigUri, true);
        }

        // The worker and the stamp are enabled only if a config parsed and CP is not disabled in
        // settings.
        isBackgroundWorker = tryParseStatus && _settings.disable == false;
        stampState.enabled = isBackgroundWorker;

        Messenger.AddListener<DLCLoader.ActionState, string>(AppState.EventTypes.cpRemoteUpdateData, OnRemoteUpdateData);
        Messenger.AddListener<CPStampAction, bool>(AppState.EventTypes.cpStampAction, OnStampAction);

        Messenger.AddListener<GameObject>(AppState.EventTypes.cpCreateUIView, OnCreateUIView);
        Messenger.AddListener(AppState.EventTypes.cpCloseUIView, OnCloseUIView);

        if (AppSettings.Instance.UI.IsMultiLang)
        {
            Messenger.AddListener<MageAppUILang> (AppState.EventTypes.langUI, OnSwitchLangUI);
        }
    }

    /// <summary>
    /// Runs after DoAwake, so the URIs and the state are already set when the worker starts.
    /// </summary>
    void Start()
    {
        StartCoroutine(BackgroundWorker());
    }

    /// <summary>
    /// Each listener is removed only if its event is still in the table; the language listener is
    /// removed only in multi-language builds, the same condition under which it was added.
    /// </summary>
    protected override void DoDestroy()
    {
        if (AppSettings.Instance.UI.IsMultiLang && Messenger.eventTable.ContainsKey(AppState.EventTypes.langUI))
        {
            Messenger.RemoveListener<MageAppUILang>(AppState.EventTypes.langUI, OnSwitchLangUI);
        }

        if (Messenger.eventTable.ContainsKey(AppState.EventTypes.cpStampAction))
        {
            Messenger.RemoveListener<CPStampAction, bool>(AppState.EventTypes.cpStampAction, OnStampAction);
        }
        if (Messenger.eventTable.ContainsKey(AppState.EventTypes.cpRemoteUpdateData))
        {
            Messenger.RemoveListener<DLCLoader.ActionState, string>(AppState.EventTypes.cpRemoteUpdateData, OnRemoteUpdateData);
        }

        if (Messenger.eventTable.ContainsKey(AppState.EventTypes.cpCreateUIView))
        {
            Messenger.RemoveListener<GameObject>(AppState.EventTypes.cpCreateUIView, OnCreateUIView);
        }
        if (Messenger.eventTable.ContainsKey(AppState.EventTypes.cpCloseUIView))
        {
            Messenger.RemoveListener(AppState.EventTypes.cpCloseUIView, OnCloseUIView);
        }

        base.DoDestroy();
    }

    /// <summary>
    /// Holds the flags this class ORed into AppState.UIViewMode; Undefined means no promotion view
    /// is open.
    /// </summary>
    private MageAppUIViewMode _cpUIViewMode = MageAppUIViewMode.Undefined;
    public MageAppUIViewMode cpUIViewMode
    {
        get { return _cpUIViewMode; }
    }

    // название класса, в котором будет происходить проверка на активацию режима вывода
    public readonly string cpUIViewTypeName = typeof(CPUIViewManager).Name;

    private GameObject _cpUIViewInstance = null;

    /// <summary>
    /// Reports the result of CreateUIView through cpShowUIView and, on success, deactivates
    /// "mg_uiActiveMSObjects".
    /// </summary>
    private void OnCreateUIView(GameObject parentUIView)
    {
        bool isCreated = CreateUIView(parentUIView);
        if (Messenger.eventTable.ContainsKey(AppState.EventTypes.cpShowUIView))
        {
            Messenger.Broadcast(AppState.EventTypes.cpShowUIView, isCreated);
        }
        if (isCreated && Messenger.eventTable.ContainsKey("mg_uiActiveMSObjects"))
        {
            Messenger.Broadcast("mg_uiActiveMSObjects", false);
        }
    }

    /// <summary>
    /// Refuses a second view. The prefab path comes from the current language, falling back to the
    /// default one; in portrait, such as 720x1280, "_P" is appended unless alwaysLandscape is set.
    /// A missing prefab returns false and leaves the state unchanged.
    /// </summary>
    private bool CreateUIView(GameObject parentUIView)
    {
        if (_cpUIViewInstance != null || _cpUIViewMode != MageAppUIViewMode.Undefined)
            return false;

        var dataPrefabs = AppSettings.Instance.CP.UriPrefabs;
        string dataFileUri = dataPrefabs.SafeGetByDefKey(AppState.Instance.CurrentLang, AppSettings.Instance.UI.DefaultLang);
        if (!AppSettings.Instance.CP.alwaysLandscape && Screen.width < Screen.height)
            dataFileUri += "_P";

        GameObject cpContainer = Resources.Load(dataFileUri) as GameObject;
        if (cpContainer == null)
            return false;

        _cpUIViewInstance = Instantiate(cpContainer) as GameObject;
        _cpUIViewMode = AppSettings.Instance.CP.UIViewMode;
        AppState.Instance.UIViewMode |= _cpUIViewMode;

        _cpUIViewInstance.name = cpContainer.name;

        if (parentUIView)
        {
            // Changing the parent keeps the world transform, so the prefab's local position and
            // scale are copied back afterwards.
            _cpUIViewInstance.transform.parent = parentUIView.transform;

            _cpUIViewInstance.transform.localPosition = cpContainer.transform.localPosition;
            _cpUIViewInstance.transform.localScale = cpContainer.transform.localScale;
        }

        return true;
    }

    /// <summary>
    /// Keeps a second close request from starting another fade while the first one is running.
    /// </summary>
    private bool __isclosing = false;

    public bool IsClosingUIView
    {
        get { return __isclosing; }
    }

    /// <summary>
    /// Locks widgets and fades out over 0.25 s; after 0.35 s it removes the mode flags, destroys
    /// the view, fades in over 0.5 s, restores the previous lock value, and broadcasts reactivation
    /// and cpAfterCloseUIView.
    /// </summary>
    private void OnCloseUIView()
    {
        if (__isclosing || _cpUIViewInstance == null)
            return;
        __isclosing = true;

        AppState appState = AppState.Instance;
        bool lockState = appState.lockWidgets;
        appState.lockWidgets = true;

        float fading = 0.25f;
        float fadingInTime = 0.5f;
        MgScreenFaderController.Run(MageAppFadingMode.OutContinued, fading);
        StartCoroutine(MgCoroutineHelper.WaitThenCallback(fading + 0.1f, delegate {
            appState.UIViewMode &= ~_cpUIViewMode;
            _cpUIViewMode = MageAppUIViewMode.Undefined;
            if (_cpUIViewInstance != null)
            {
                Destroy(_cpUIViewInstance);
                _cpUIViewInstance = null;
            }

            MgScreenFaderController.Run(MageAppFadingMode.In, fadingInTime);
            __isclosing = false;
            appState.lockWidgets = lockState;

            if (Messenger.eventTable.ContainsKey("mg_uiActiveMSObjects"))
            {
                Messenger.Broadcast("mg_uiActiveMSObjects", true);
            }
            if (Messenger.eventTable.ContainsKey(AppState.EventTypes.cpAfterCloseUIView))
            {
                Messenger.Broadcast(AppState.EventTypes.cpAfterCloseUIView);
            }
        }));
    }

    /// <summary>
    /// Immediate teardown, with no fade, widget lock or broadcasts; it leaves __isclosing
    /// unchanged.
    /// </summary>
    public void ResetUIViewState()
    {
        AppState appState = AppState.Instance;
        appState.UIViewMode &= ~_cpUIViewMode;
        _cpUIViewMode = MageAppUIViewMode.Undefined;
        if (_cpUIViewInstance != null)
        {
            Destroy(_cpUIViewInstance);
            _cpUIViewInstance = null;
        }
    }
}
