/*
 * Tracks whether the companion apps listed in the active app-domain settings are installed on the
 * device, and either opens them or sends the user to their store page. DoAwake seeds a cache of
 * install flags for every configured key and fills it with CheckAppLink. CheckAppLink probes each
 * app's local URI, trying Single first, then Full with a fallback to Lite, then Lite alone.
 * GoAppLink runs the same probe order but also opens the app or its store page, updating the cache
 * as it goes. RefreshAppLinks rechecks every cached key after a wait on Start and, when enabled,
 * after each resume, then broadcasts for each flag that changed.
 */
using System.Collections.Generic;
using Foundation.Tasks;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Analytics;

public class AppDomainController : GlobalSingletonBehaviourStd<AppDomainController>
{
    /// <summary>
    /// Per-key domain settings, taken from AppSettings once in DoAwake and only read after that.
    /// </summary>
    private Dictionary<string, AppSettings.AppDomainSettings> _appDomains;
    /// <summary>
    /// Cached install flags. Only keys from _appDomains are ever written, so the key set stays
    /// fixed after DoAwake.
    /// </summary>
    private Dictionary<string, bool> _appLinkLocal;
    private bool _refreshStatus;

    public bool AppIsInstalled(string appKey, bool forceCheck = false)
    {
        if (forceCheck)
            CheckAppLink(appKey);

        // An unknown key reads as not installed instead of throwing.
        return _appLinkLocal.ContainsKey(appKey) ? _appLinkLocal[appKey] : false;
    }

    public void RefreshAppLinks()
    {
        // Iterates over a copy of the keys because CheckAppLink writes through the indexer during
        // the loop, which would break enumeration of the live key collection.
        foreach (string key in new List<string>(_appLinkLocal.Keys))
        {
            bool oldValue = _appLinkLocal[key];
            CheckAppLink(key);

            if (oldValue != _appLinkLocal[key])
            {
                // Broadcasts only when the messenger's event table already has an entry for this
                // event key.
                if(Messenger.eventTable.ContainsKey(EventKey.mg_adChangeStateAppLink))
                    Messenger.Broadcast(EventKey.mg_adChangeStateAppLink, key, _appLinkLocal[key]);
            }
        }
    }

    public bool GoAppLink(string appKey)
    {
        if (string.IsNullOrEmpty(appKey))
            return false;

        if (!_appDomains.ContainsKey(appKey))
            return false;

        AppSettings.AppDomainSettings appDomain = _appDomains[appKey];
        Dictionary<MageAppType, AppSettings.AppLinkSettings> apps = appDomain.AppLinks;
        // Link types are tried in a fixed priority: Single, then Full, then Lite. Only the first
        // one present is used.
        if(apps.ContainsKey(MageAppType.Single))
        {
            string appId = apps[MageAppType.Single].appId;
            string appUri = MgCommonUtils.GetAppLocalUri(appId);
            if(SysUtilsProxy.AppIsInstalled(appUri))
            {
                _appLinkLocal[appKey] = true;
                // Only the Single branch records analytics events.
                Analytics.CustomEvent("AppLink", new Dictionary<string, object>
                {
                    {"action", "open"},
                    {"app", appKey}
                });
                SysUtilsProxy.OpenApp(appUri, true);
            }
            else
            {
                _appLinkLocal[appKey] = false;
                Analytics.CustomEvent("AppLink", new Dictionary<string, object>
                {
                    {"action", "openStore"},
                    {"app", appKey}
                });
                MgCommonUtils.GetAppInStore(appId);
            }
            // Returns true whether the app or its store page was opened. False comes only from an
            // empty or unknown key, or a domain with none of the three link types.
            return true;
        }
        else if (apps.ContainsKey(MageAppType.Full))
        {
            string appId = apps[MageAppType.Full].appId;
            string appUri = MgCommonUtils.GetAppLocalUri(appId);
            if(SysUtilsProxy.AppIsInstalled(appUri))
            {
                _appLinkLocal[appKey] = true;
                SysUtilsProxy.OpenApp(appUri, true);
            }
            else if(apps.ContainsKey(MageAppType.Lite))
            {
                // If Full is not installed but Lite is listed, Lite is tried. If neither is
                // installed, the store target depends on the running app: a Full host opens the
                // Full store page, and any other host opens the Lite one.
                string fullAppId = appId;
                appId = apps[MageAppType.Lite].appId;
                appUri = MgCommonUtils.GetAppLocalUri(appId);
                if(SysUtilsProxy.AppIsInstalled(appUri))
                {
                    _appLinkLocal[appKey] = true;
                    SysUtilsProxy.OpenApp(appUri, true);
                }
                else
                {
                    _appLinkLocal[appKey] = false;
                    if (AppSettings.Instance.appInfo.ActiveAppType == MageAppType.Full)
                        MgCommonUtils.GetAppInStore(fullAppId);
                    else
                        MgCommonUtils.GetAppInStore(appId);
                }
            }
            else
            {
                _appLinkLocal[appKey] = false;
                MgCommonUtils.GetAppInStore(appId);
            }
            return true;
        }
        else if (apps.ContainsKey(MageAppType.Lite))
        {
            string appId = apps[MageAppType.Lite].appId;
            string appUri = MgCommonUtils.GetAppLocalUri(appId);
            if(SysUtilsProxy.AppIsInstalled(appUri))
            {
                _appLinkLocal[appKey] = true;
                SysUtilsProxy.OpenApp(appUri, true);
            }
            else
            {
                _appLinkLocal[appKey] = false;
                MgCommonUtils.GetAppInStore(appId);
            }
            return true;
        }
                
        return false;
    }

    private bool CheckAppLink(string appKey)
    {
        if (string.IsNullOrEmpty(appKey))
            return false;

        if (!_appDomains.ContainsKey(appKey))
            return false;

        AppSettings.AppDomainSettings appDomain = _appDomains[appKey];
        Dictionary<MageAppType, AppSettings.AppLinkSettings> apps = appDomain.AppLinks;
        string appId = string.Empty;

        // Mirrors GoAppLink's priority and fallback, but only refreshes the cached flag and does
        // not open anything.
        if (apps.ContainsKey(MageAppType.Single))
        {
            appId = apps[MageAppType.Single].appId;
            string appUri = MgCommonUtils.GetAppLocalUri(appId);
            _appLinkLocal[appKey] = SysUtilsProxy.AppIsInstalled(appUri);
            return true;
        }
        else if (apps.ContainsKey(MageAppType.Full))
        {
            appId = apps[MageAppType.Full].appId;
            string appUri = MgCommonUtils.GetAppLocalUri(appId);
            if(SysUtilsProxy.AppIsInstalled(appUri) == true)
            {
                _appLinkLocal[appKey] = true;
            }
            else if(apps.ContainsKey(MageAppType.Lite))
            {
                appId = apps[MageAppType.Lite].appId;
                appUri = MgCommonUtils.GetAppLocalUri(appId);
                _appLinkLocal[appKey] = SysUtilsProxy.AppIsInstalled(appUri);
            }
            else
            {
                _appLinkLocal[appKey] = false;
            }
            return true;
        }
        else if (apps.ContainsKey(MageAppType.Lite))
        {
            appId = apps[MageAppType.Lite].appId;
            string appUri = MgCommonUtils.GetAppLocalUri(appId);
            _appLinkLocal[appKey] = SysUtilsProxy.AppIsInstalled(appUri);
        }

        return false;
    }

    #region Unity methods
    protected override void DoAwake()
    {
        base.DoAwake();
        _appDomains = AppSettings.Instance.ActiveAppDomain;
        _appLinkLocal = new Dictionary<string, bool>();
        // Read only once, so changing the setting later has no effect on resume behaviour.
        _refreshStatus = AppSettings.Instance.refreshAppLinksInResume;
        foreach (string appKey in _appDomains.Keys)
        {
            // Seeds false before probing so that every configured key exists in the cache, even
            // one with no recognised link type. RefreshAppLinks iterates over exactly these keys.
            _appLinkLocal.Add(appKey, false);
            CheckAppLink(appKey);
        }
    }

    private void Start()
    {
        // Schedules one recheck after a wait of 7 through MgCoroutineHelper, which lets listeners
        // hear about any flag changes.
        StartCoroutine(MgCoroutineHelper.WaitThenCallback(7, () => RefreshAppLinks()));
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        // True means the app is going into the background, so only a resume triggers the shorter
        // wait of 3 before the refresh.
        if (pauseStatus)
            return;

        if (!_refreshStatus)
            return;
        StartCoroutine(MgCoroutineHelper.WaitThenCallback(3, () => RefreshAppLinks()));
    }
    #endregion
}
