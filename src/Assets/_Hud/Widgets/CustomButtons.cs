/*
 * Defines four BaseOpenUrlButton subclasses, and each one only supplies an address through GetUri.
 * These are a store review link built from the app id, a support page carrying an escaped device
 * and app report, a per-platform address taken from an inspector-edited dictionary, and a home
 * link read from settings.
 */
using System;
using System.Collections.Generic;
using System.Text;
using FullInspector;
using UnityEngine;

/// <inheritdoc />
/// <summary>
/// Вешать на коллайдер кнопки
/// </summary>
[DisallowMultipleComponent]
public class ReviewButton : BaseOpenUrlButton
{
    private const string UrlRate = "market://details?id={0}&reviewId=0";

    /// <inheritdoc />
    public override string GetUri()
    {
        return string.Format(UrlRate, AppSettings.Instance.appInfo.AppId);
    }
}
[DisallowMultipleComponent]
public class SupportButton : BaseOpenUrlButton
{
    /// <inheritdoc />
    public override string GetUri()
    {
        // Groups are separated by ';', and the GPU and memory groups use spaces inside them, for
        // example "Android;Name v. 1.0;...".
        var headerInfo = new StringBuilder(Application.platform.ToString());
        headerInfo.Append(";" + BundleInfoBindings.bundleDisplayName).Append(" v. " + BundleInfoBindings.bundleVersion);
        headerInfo.Append(";" + SystemInfo.operatingSystem).Append(";" + SystemInfo.deviceModel);
        headerInfo.Append(";" + "CPU " + SystemInfo.processorType);
        headerInfo.Append(";" + "GPU " + SystemInfo.graphicsDeviceType);
        headerInfo.Append(" GPU_NAME " + SystemInfo.graphicsDeviceName);
        headerInfo.Append(" GPU_VER " + SystemInfo.graphicsDeviceVersion);
        headerInfo.Append(";MEM " + SystemInfo.systemMemorySize);
        headerInfo.Append(" GPU_MEM " + SystemInfo.graphicsMemorySize);

        headerInfo.Append(";DUID_").Append(SystemInfo.deviceUniqueIdentifier);
        // The whole report is escaped so its spaces and separators cannot break the URL;
        // "#support_form" is added after escaping so it stays a real fragment.
        return AppSettings.Instance.UI.UrlSupport + Uri.EscapeDataString(headerInfo.ToString()) + "#support_form";
    }
}
[DisallowMultipleComponent]
public class UriOpenButton : BaseOpenUrlButton
{
    
    [InspectorCategory("Action")] 
    [ShowInInspector]
    [InspectorOrder(2)]
    public Dictionary<RuntimePlatform, string> uri
    {
        get
        {
            // A null or empty dictionary is replaced on read by one mapping iPhone and Android to
            // the current defaultUri. Later changes to defaultUri do not update those entries,
            // because the dictionary is no longer empty.
            if (_uri == null)
                _uri = new Dictionary<RuntimePlatform, string>();
            if (_uri.Count < 1)
                _uri = new Dictionary<RuntimePlatform, string>
                {
                    {RuntimePlatform.IPhonePlayer, defaultUri},
                    {RuntimePlatform.Android, defaultUri},
                };
            return _uri;
        }
        private set { this._uri = value; }
    }

    [InspectorCategory("Action")]
    [InspectorMargin(12)]
    [InspectorOrder(1)]
    public string defaultUri;

    [SerializeField]
    [InspectorHidePrimary]
    private Dictionary<RuntimePlatform, string> _uri;

    /// <inheritdoc />
    public override string GetUri()
    {
        // defaultUri is passed as SafeGet's fallback for platforms with no entry.
        return uri.SafeGet(Application.platform, defaultUri);
    }
}
public class UrlHomeButton : BaseOpenUrlButton
{
    /// <inheritdoc />
    public override string GetUri()
    {
        return AppSettings.Instance.UI.UrlHome;
    }
}
