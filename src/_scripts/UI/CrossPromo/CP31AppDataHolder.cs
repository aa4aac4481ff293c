/*
 * Holds one parsed cross-promotion JSON config. From it, for the app's current UI language, it
 * derives the ordered list of promoted apps, up to four stamp bundle ids and the list of image
 * names to download. ParseJSON clears old data, reads the root JSON and BundleId, then
 * ParserRawJson builds the app and stamp lists and PrepareAppInfoToLoadList builds the download
 * list. The Apps and StampBundles getters compare the cached language with AppState's current
 * language, rebuild the lists when it changed, and never return an empty list. SafeParseNewJSON
 * tries config sources in turn until one parses, and ClearAppData drops the parsed data.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.IO;
using MgCommonUtils = MageTools.MgCommonUtils;

public class CP31AppDataHolder {

    /// <summary>
    /// Minimum length a language's own sequence needs in ParserRawJson to replace the shared
    /// sequence; GetSequenceApp does not apply this check.
    /// </summary>
    private const int MIN_SEQ = 2;
    /// <summary>
    /// Upper bound on stamp bundles: with 6 eligible apps only the first 4 become stamps, with 2
    /// apps both do.
    /// </summary>
    private const int MAX_APP_TO_STAMP = 4;
    /// <summary>
    /// JSON keys: apps sits inside a language's langCfgInfo, cfgInfo sits at the root, and
    /// langCfgInfo sits under each language-named root field.
    /// </summary>
    private const string SEC_APPS = "apps";
    private const string SEC_CFG_INFO = "cfgInfo";
    private const string SEC_LANG_CFG_INFO = "langCfgInfo";

    /// <summary>
    /// Bundle id stored when the JSON has no BundleId field; CPAppInfoLoader compares bundle ids to
    /// decide whether a downloaded config is new.
    /// </summary>
    public const string unknownBundleId = "1.31.0.0";
    /// <summary>
    /// Initial capacity for the URI dictionary that CPAppImagesLoader.Run builds from
    /// LoadingShortBundleIds.
    /// </summary>
    public const int capacityAppItem = 42;

    private JSONObject _jsonData;
    /// <summary>
    /// Language the cached lists were built for; the value none forces the next Apps or
    /// StampBundles read to reparse.
    /// </summary>
    private MageAppUILang _currentLang = MageAppUILang.none;
    private CP31CfgInfo _cfgInfo = null;
    /// <summary>
    /// Order of short bundle ids used to build _apps: either the shared cfgInfo sequence or the
    /// language's own one.
    /// </summary>
    private List<string> _seqBundleId;
    private List<string> _stampBundles = null;
	/// <summary>
	/// Stamp count after the last parse or SetNextStampIdx call, plus the index into _stampBundles
	/// that ActiveStampBundle returns.
	/// </summary>
	private int _countRandomStamp = 1;
	private int _currentStampIdx = 0;
    private string _bundleId = string.Empty;
    private List<CP31AppInfo> _apps = null;
    /// <summary>
    /// Image names to download: every eligible app's short bundle id, followed by banner and
    /// screenshot keys for hot apps.
    /// </summary>
    private List<string> _loadingShortBundleIds = null;

    public CP31AppDataHolder() { }

    public CP31AppDataHolder(string uri, bool fromResources)
    {
        this.ParseJSON(uri, fromResources);
    }

    /// <summary>
    /// Returns null instead of a holder whose JSON did not parse into app lists.
    /// </summary>
    public static CP31AppDataHolder CreateInstance(string jsonData)
    {
        CP31AppDataHolder instance = new CP31AppDataHolder();
        if (instance.ParseJSON(jsonData))
        {
            return instance;
        }
        return null;
    }

    public string BundleId { get { return this._bundleId; } }

    public List<string> StampBundles
    {
        get
        {
            // A language change since the last parse rebuilds the stamp list; a rebuild that fails
            // before the stamp step leaves the previous list in place.
            if (this._currentLang != GlobalSingletonBehaviourStd<AppState>.Instance.CurrentLang) 
            {
                this.ParserRawJson();
            }
            if (this._stampBundles == null)
            {
                this._stampBundles = new List<string>();
            }
            // An empty stamp list gets one empty-string entry so indexing stays valid, and
            // listeners are told that stamps are disabled.
            if (this._stampBundles.Count < 1)
            {
                this._stampBundles.Add(string.Empty);
                this.DisabledStamp();
            }
            return this._stampBundles;
        }
    }

    /// <summary>
    /// Alternates between the first stamp and a random other one. From index 0 with 3 stamps,
    /// Random.Range(1, 3) picks 1 or 2, and the next call goes back to 0. With one stamp, or when
    /// no list exists yet, the index stays 0; reset forces 0.
    /// </summary>
    public void SetNextStampIdx(bool reset = false)
    {
        if (reset)
        {
            this._currentStampIdx = 0;
            return;
        }
        
        if ((this._currentStampIdx == 0) && (this._stampBundles != null))
        {
            this._countRandomStamp = this._stampBundles.Count;
            if (this._countRandomStamp > 1)
            {
                this._currentStampIdx = UnityEngine.Random.Range(1, this._countRandomStamp);
            }
        }
        else
        {
            this._currentStampIdx = 0;
        }
    }

    public string ActiveStampBundle
    {
        get
        {
			List<string> list = this.StampBundles;
			// Clamps the index back to 0 when the list shrank after a reparse.
			if (this._currentStampIdx >= list.Count)
			{
				this._currentStampIdx = 0;
			}
			return list[this._currentStampIdx];
        }
    }

    public CP31AppInfo ActiveBanner
    {
        get
        {
            // Apps always holds at least one entry, so index 0 is always present.
            return this.Apps[0];
        }
    }

    public List<CP31AppInfo> Apps
    {
        get
        {
            // Rebuilds only when the language changed; if that parse fails, stamps are disabled
            // and the old or placeholder list is returned.
            if ((this._currentLang != GlobalSingletonBehaviourStd<AppState>.Instance.CurrentLang) && !this.ParserRawJson())
            {
                this.DisabledStamp();
            }
            if (this._apps == null)
            {
                this._apps = new List<CP31AppInfo>();
            }
            // A default CP31AppInfo stands in when no app qualified, which keeps ActiveBanner's
            // index 0 valid.
            if (this._apps.Count < 1)
            {
                this._apps.Add(new CP31AppInfo());
            }
            return this._apps;
        }
    }

    /// <summary>
    /// Resolves a language and returns a new copy of its app order. The value none means the
    /// current language. An unsupported language, a missing language section or a section without
    /// langCfgInfo falls back to the default language, and if the default also lacks them the
    /// result is an empty list. The language's own sequence is used unless useDefaultSeq is set or
    /// the sequence is null; otherwise the shared cfgInfo sequence is copied.
    /// </summary>
    public List<string> GetSequenceApp(MageAppUILang lang)
    {
        if (lang == MageAppUILang.none)
        {
            lang = GlobalSingletonBehaviourStd<AppState>.Instance.CurrentLang;
        }

        MageAppUILang defLang = AppSettings.Instance.UI.DefaultLang;
        Dictionary<MageAppUILang, bool> supportedLang = AppSettings.Instance.UI.SupportedLang;

        bool isSupported = supportedLang.SafeGet<MageAppUILang, bool>(lang, false);
        if (!isSupported) 
        {
            lang = AppSettings.Instance.UI.DefaultLang;
        }

        JSONObject langSection = _jsonData.GetField(Enum.GetName(lang.GetType(), lang));
        if (langSection == null)
        {
            if (lang != defLang)
            {
                lang = defLang;
                langSection = _jsonData.GetField(Enum.GetName(lang.GetType(), lang));
            }
            if (langSection == null)
            {
                return new List<string>();
            }
        }

        if (!langSection.keys.Contains(SEC_LANG_CFG_INFO))
        {
            if (lang != AppSettings.Instance.UI.DefaultLang)
            {
                lang = AppSettings.Instance.UI.DefaultLang;
                langSection = _jsonData.GetField(Enum.GetName(lang.GetType(), lang));
                if (langSection == null)
                {
                    return new List<string>();
                }
                if (!langSection.keys.Contains(SEC_LANG_CFG_INFO))
                {
                    return new List<string>();
                }
            }
            else
            {
                return new List<string>();
            }
        }

        langSection = langSection.GetField(SEC_LANG_CFG_INFO);
        if ((langSection == null) || langSection.IsNull)
        {
            return new List<string>();
        }

        CP31LangCfgInfo langCfgInfo = CP31LangCfgInfo.FromJSON(langSection);
        List<string> sequence = null;

        if (!langCfgInfo.useDefaultSeq && (langCfgInfo.sequence != null))
        {
            sequence = new List<string>(langCfgInfo.sequence);
        }

        if (sequence == null) 
        {
            sequence = new List<string>(this._cfgInfo.sequence);
        }
        return sequence;
    }

    public List<string> LoadingShortBundleIds
    {
        get
        {
            if (this._loadingShortBundleIds == null)
            {
                this._loadingShortBundleIds = new List<string>();
            }
            return this._loadingShortBundleIds;
        }
    }

    /// <summary>
    /// Broadcasts cpStampAction with Enabled set to false, but only when the event table has an
    /// entry for that event.
    /// </summary>
    void DisabledStamp()
    {
        if (Messenger.eventTable.ContainsKey(AppState.EventTypes.cpStampAction))
        {
            Messenger.Broadcast<CPStampAction, bool>(AppState.EventTypes.cpStampAction, CPStampAction.Enabled, false);
        }
    }

    /// <summary>
    /// Scans sequenceApp in order and stops at the first app that exists in cfgInfo, is not the
    /// current app's own product, and matches the given type or is Lite or NONE. It adds that app's
    /// banner and screenshot keys to hots unless the banner key is already there. The scan stops at
    /// this match even when its keys were added earlier, so each call contributes at most one hot
    /// app.
    /// </summary>
    void AddHotItemToLoadList(string shortBundelId, MageAppType appType, List<string> sequenceApp, List<string> hots)
    {
        if (sequenceApp == null)
        {
            return;
        }
        
        if (sequenceApp.Count < 1)
        {
            return;
        }

        AppSettings.AppInformation appInfo = AppSettings.Instance.appInfo;
        List<CP31AppInfo> cpInfoData = this._cfgInfo.apps;
        
        int length = sequenceApp.Count;
        for (int i = 0; i < length; i++)
        {
            CP31AppInfo item = cpInfoData.Find(x => x.shortBundleId == sequenceApp[i]);
            if (item == null)
            {
                continue;
            }

            if (!appInfo.IsCurrentAppProduct(item.shortBundleId) && ((item.appType == appType) || (item.appType == MageAppType.Lite) || (item.appType == MageAppType.NONE)))
            {
                if (!hots.Contains(sequenceApp[i] + CP31AppInfo.bannerSuffix))
                {
                    hots.Add(sequenceApp[i] + CP31AppInfo.bannerSuffix);
                    hots.Add(sequenceApp[i] + CP31AppInfo.screenshotSuffix);
                }
                break;
            }
        }
    }

    /// <summary>
    /// Rebuilds _loadingShortBundleIds from scratch. Eligible apps are added in cfgInfo order. Then
    /// come hot keys: first from the shared sequence, then from each enabled supported language
    /// whose langCfgInfo has its own sequence.
    /// </summary>
    void PrepareAppInfoToLoadList()
    {
        AppSettings.AppInformation appInfo = AppSettings.Instance.appInfo;
        MageAppType activeAppType = appInfo.ActiveAppType;
        string selfShortBundleId = appInfo.ShortBundleId;
        List<CP31AppInfo> cpInfoData = this._cfgInfo.apps;

        if (this._loadingShortBundleIds == null)
        {
            this._loadingShortBundleIds = new List<string>();
        }
        else
        {
            this._loadingShortBundleIds.Clear();
        }

        foreach (var app in cpInfoData)
        {
			if (!appInfo.IsCurrentAppProduct(app.shortBundleId) && ((app.appType == activeAppType) || (app.appType == MageAppType.Lite) || (app.appType == MageAppType.NONE)))
            {
                this._loadingShortBundleIds.Add(app.shortBundleId);
            }
        }

        List<string> hotItems = new List<string>();
        this.AddHotItemToLoadList(selfShortBundleId, activeAppType, this._cfgInfo.sequence, hotItems);
        try
        {
            JSONObject hotSection = null;
            List<string> hotSequence = null;
            var supportedLang = AppSettings.Instance.UI.SupportedLang;
            foreach (var lang in supportedLang)
            {
                // Disabled languages and the none entry have no section to read.
                if (!lang.Value || (lang.Key == MageAppUILang.none))
                {
                    continue;
                }

                string langName = Enum.GetName(lang.Key.GetType(), lang.Key);
                hotSection = this._jsonData.GetField(langName);
                if (hotSection == null) 
                {
                    continue;
                }

                if (!hotSection.keys.Contains(SEC_LANG_CFG_INFO))
                {
                    continue;
                }

                hotSection = hotSection.GetField(SEC_LANG_CFG_INFO);
                if ((hotSection == null) || hotSection.IsNull)
                {
                    continue;
                }

                hotSequence = null;
                CP31LangCfgInfo langCfgInfo = CP31LangCfgInfo.FromJSON(hotSection);

                // A language that uses the default sequence would only repeat the hot app already
                // taken from the shared sequence.
                if (!langCfgInfo.useDefaultSeq && (langCfgInfo.sequence != null))
                {
                    hotSequence = langCfgInfo.sequence;
                    this.AddHotItemToLoadList(selfShortBundleId, activeAppType, hotSequence, hotItems);
                }
            }
        }
        catch
        {
            // An exception in one language ends the whole language scan, but hot keys gathered so
            // far are kept.
            Debug.LogError("PrepareAppInfoToLoadList: parsing hots is failed!");
        }

        // Hot keys are appended after the plain ids, so the download list keeps that order.
        for (int i = 0; i < hotItems.Count; i++)
        {
            this._loadingShortBundleIds.Add(hotItems[i]);
        }

    }

    /// <summary>
    /// Builds _apps and _stampBundles for the current language and returns false at the first
    /// missing or invalid section. cfgInfo is parsed once and kept until ClearAppData; a parsedCode
    /// of zero or less counts as a failure. The current language is used when its root section has
    /// langCfgInfo; otherwise the default language is used.
    /// </summary>
    bool ParserRawJson()
    {
        if (this._jsonData == null)
        {
            return false;
        }

        JSONObject langSection = null;

        if (this._cfgInfo == null)
        {
            if (!this._jsonData.keys.Contains(SEC_CFG_INFO))
            {
                return false;
            }

            langSection = this._jsonData.GetField(SEC_CFG_INFO);
            if (langSection == null)
            {
                return false;
            }

            this._cfgInfo = CP31CfgInfo.FromJSON(langSection);
            if (this._cfgInfo.parsedCode <= 0)
            {
                return false;
            }
        }

        langSection = null;

        this._currentLang = GlobalSingletonBehaviourStd<AppState>.Instance.CurrentLang;
        string langName = Enum.GetName(typeof(MageAppUILang), this._currentLang);
        if (this._jsonData.keys.Contains(langName))
        {
            langSection = this._jsonData.GetField(langName);
            if ((langSection == null) || !langSection.keys.Contains(SEC_LANG_CFG_INFO))
            {
                this._currentLang = AppSettings.Instance.UI.DefaultLang;
            }
        }
        else
        {
            this._currentLang = AppSettings.Instance.UI.DefaultLang;
        }

        langName = Enum.GetName(typeof(MageAppUILang), this._currentLang);

        // Fetches the section again when the current language had no root field or when the
        // default language was chosen above.
        if ((langSection == null) || (this._currentLang == AppSettings.Instance.UI.DefaultLang))
        {
            langSection = this._jsonData.GetField(langName);
        }

        if ((langSection == null) || !langSection.keys.Contains(SEC_LANG_CFG_INFO))
        {
            return false;
        }

        langSection = langSection.GetField(SEC_LANG_CFG_INFO);
        if (langSection == null)
        {
            return false;
        }

        CP31LangCfgInfo langCfgInfo = CP31LangCfgInfo.FromJSON(langSection);
        this._seqBundleId = this._cfgInfo.sequence;

        // A language sequence replaces the shared one only when it is not flagged useDefaultSeq
        // and has at least MIN_SEQ entries.
        if (!langCfgInfo.useDefaultSeq && (langCfgInfo.sequence != null) && (langCfgInfo.sequence.Count >= CP31AppDataHolder.MIN_SEQ))
        {
            this._seqBundleId = langCfgInfo.sequence;
        }

        // When useDefaultLang is set, the app order may come from the chosen language while the
        // app texts come from the default language.
        MageAppUILang resultLang = langCfgInfo.useDefaultLang ? AppSettings.Instance.UI.DefaultLang : this._currentLang;
        // Marks the lists as built for AppState's current language, even after a fallback to the
        // default, so the getters stop reparsing until that language changes.
        this._currentLang = GlobalSingletonBehaviourStd<AppState>.Instance.CurrentLang;

        langName = Enum.GetName(resultLang.GetType(), resultLang);
        langSection = null;

        if (this._jsonData.keys.Contains(langName))
        {
            langSection = this._jsonData.GetField(langName);
        }

        if (langSection == null)
        {
            return false;
        }

        // Without langCfgInfo, the apps field below is looked up directly in the language section.
        if (langSection.keys.Contains(SEC_LANG_CFG_INFO))
        {
            langSection = langSection.GetField(SEC_LANG_CFG_INFO);
        }

        if (langSection == null)
        {
            return false;
        }

        if (langSection.keys.Contains(SEC_APPS))
        {
            langSection = langSection.GetField(SEC_APPS);
        } else {
            return false;
        }

        if ((langSection == null) || !langSection.IsObject)
        {
            return false;
        }

        AppSettings.AppInformation appInfo = AppSettings.Instance.appInfo;
        MageAppType activeAppType = appInfo.ActiveAppType;

        if (this._apps == null)
        {
            this._apps = new List<CP31AppInfo>();
        }
        else 
        {
            this._apps.Clear();
        }

        bool isFirst = true;

        // The first eligible app in the sequence is always kept; later ones are kept only when
        // MgCommonUtils.IsAppInstalled returns false for their appId. Each kept app gets its
        // language texts from the apps section under its short bundle id.
        for (int i = 0; i < this._seqBundleId.Count; i++)
        {
            CP31AppInfo item = this._cfgInfo.apps.Find(x => x.shortBundleId == this._seqBundleId[i]);

            if (item == null)
            {
                continue;
            }

            if (!appInfo.IsCurrentAppProduct(item.shortBundleId) && ((item.appType == activeAppType) || (item.appType == MageAppType.Lite) || (item.appType == MageAppType.NONE)))
            {
                if (isFirst || !MgCommonUtils.IsAppInstalled(item.appId))
                {
                    item.UpdateLangInfo(CP31LangAppInfo.FromJSON(this._seqBundleId[i], langSection));
                    this._apps.Add(item);
                    isFirst = false;
                }
            }
        }

        if (this._stampBundles == null)
        {
            this._stampBundles = new List<string>();
        }
        else
        {
            this._stampBundles.Clear();
        }

		// Stamps are the first min(app count, MAX_APP_TO_STAMP) apps in list order.
		this._countRandomStamp = (this._apps.Count < CP31AppDataHolder.MAX_APP_TO_STAMP) ? this._apps.Count : CP31AppDataHolder.MAX_APP_TO_STAMP;
		for (int i = 0; i < this._countRandomStamp; i++)
        {
            this._stampBundles.Add(this._apps[i].shortBundleId);
        }

        return true;
    }

    /// <summary>
    /// Replaces all parsed data from a JSON string. Old data is cleared first, so a failed parse
    /// leaves no JSON or cfgInfo behind. Only the previous bundle id is restored, while _apps and
    /// _stampBundles keep their last built content.
    /// </summary>
    public bool ParseJSON(string data)
    {
        this.ClearAppData();
        this._jsonData = new JSONObject(data);
        if ((this._jsonData == null) || this._jsonData.IsNull)
        {
            return false;
        }

        string oldBundleId = this._bundleId;

        if (this._jsonData.HasField("BundleId"))
        {
            this._bundleId = this._jsonData["BundleId"].str;
        }
        else
        {
            this._bundleId = unknownBundleId;
        }

        bool result = this.ParserRawJson();
        if (result)
        {
            // The download list is built only from a config that produced app lists.
            this.PrepareAppInfoToLoadList();
        }
        else
        {
            this._bundleId = oldBundleId;
        }
        
        return result;
    }

    /// <summary>
    /// Reads the config from a Resources TextAsset or from a file path and decodes it as UTF-8; a
    /// missing asset, empty text or any exception yields false.
    /// </summary>
    public bool ParseJSON(string uri, bool fromResources)
    {
        string data = string.Empty;
        try
        {
            if (fromResources)
            {
                var textAssets = Resources.Load<TextAsset>(uri);
                if (textAssets != null)
                {
                    data = System.Text.Encoding.UTF8.GetString(textAssets.bytes);
                }
            }
            else
            {
                var originBytes = File.ReadAllBytes(uri);
                data = System.Text.Encoding.UTF8.GetString(originBytes);
            }

            if (string.IsNullOrEmpty(data))
            {
                return false;
            }

            return this.ParseJSON(data);
        }
        catch
        {
            return false;
        }
    }

	/// <summary>
	/// Loads the controller's config by trying three sources in turn: NewUpdate, then the previous
	/// ActiveUpdate, then update 0 from Resources. An ActiveUpdate of 0 makes ParseJSON read from
	/// Resources, and ActiveUpdate is left at whichever update parsed. If all three fail, stamps
	/// are disabled and false is returned; an exception also does this and resets ActiveUpdate to
	/// 0.
	/// </summary>
	public bool SafeParseNewJSON()
	{
        CPStateController stateSvc = GlobalSingletonBehaviourStd<CPStateController>.Instance;
        // The loading state is set to Finalize before any attempt, whatever the outcome.
        stateSvc.UpdateState = DLCLoader.LoadingState.Finalize;

        try
        {
            int oldUpdate = stateSvc.ActiveUpdate;
            stateSvc.ActiveUpdate = stateSvc.NewUpdate;

            if (!this.ParseJSON(stateSvc.localCPConfigUri, (stateSvc.ActiveUpdate == 0)))
            {
                stateSvc.ActiveUpdate = oldUpdate;
                if (!this.ParseJSON(stateSvc.localCPConfigUri, (stateSvc.ActiveUpdate == 0)))
                {
                    stateSvc.ActiveUpdate = 0;
                    if (!this.ParseJSON(stateSvc.localCPConfigUri, true))
                    {
                        this.DisabledStamp();
                        return false;
                    }
                }
            }
        }
        catch
        {
            if (stateSvc != null)
            {
                stateSvc.ActiveUpdate = 0;
            }
            Debug.LogError("SafeParseNewJSON exception: ".AddTime());
            this.DisabledStamp();
            return false;
        }

        
        return true;
	}

	/// <summary>
	/// Drops the parsed JSON and cfgInfo and resets the language to none, so cfgInfo is parsed
	/// again after the next ParseJSON.
	/// </summary>
	public void ClearAppData()
	{
        if (this._cfgInfo != null)
        {
            this._cfgInfo.Clear();
            this._cfgInfo = null;
        }
		if (this._jsonData != null)
		{
			this._jsonData.Clear();
			this._jsonData = null;
        }
        this._currentLang = MageAppUILang.none;
    }

}
