/*
 * Downloads the app, category and common cross-promo config JSONs and saves one whose BundleId
 * differs from the active holder's as the new local config. Each loaded item recreates the new
 * local folder, parses the JSON into a temporary CP31AppDataHolder and compares bundle ids. Once a
 * new config is saved, the package request is broken and later items are ignored. After the
 * package, the result is broadcast on cpRemoteUpdateData.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;

public class CPAppInfoLoader : DLCLoader
{
    public const string actionName = "CPAppInfoLoader";

    const string sectionCommonConfig = "config";
    const string sectionCatConfig = "catconfig";
    const string sectionAppConfig = "appconfig";

    /// <summary>
    /// True until a new config has been saved; while it is true the package counts as failed, and
    /// once it is false later items are skipped.
    /// </summary>
    bool _skipedContent = true;

    internal static void Run(string uriAppConfig, string uriCatConfig, string uriCommonConfig)
    {
        Dictionary<string, string> uriResource = new Dictionary<string, string>(3);
        uriResource.Add(sectionAppConfig, uriAppConfig);
        uriResource.Add(sectionCatConfig, uriCatConfig);
        uriResource.Add(sectionCommonConfig, uriCommonConfig);
        DLCLoader.RunLoader<CPAppInfoLoader>(uriResource, 0.2f, 5, 5f, 0f, 0f);
    }

    protected override void DoAfterLoadingItem(string key, WWW www)
    {
        if (this._isBreakPackRequest || !this._skipedContent)
        {
            return;
        }

        bool isCommonConfig = (key == sectionCommonConfig);

        try
        {
            if ((www == null) || !string.IsNullOrEmpty(www.error))
            {
                // Only a failed common config asks for a retry; a failed app or category config is
                // just passed over.
                if (isCommonConfig)
                {
                    this._isRetryLoad = true;
                }
                return;
            }

            CPStateController stateSvc = GlobalSingletonBehaviourStd<CPStateController>.Instance;
            
            string newLocalUri = stateSvc.localNewCPUri;
            // The new local folder is deleted and recreated for each item that loaded, before its
            // JSON is parsed.
            if (Directory.Exists(newLocalUri))
            {
                Directory.Delete(newLocalUri, true);
            }

            Directory.CreateDirectory(newLocalUri);

            var data = www.bytes;
            string jsonConfig = System.Text.Encoding.UTF8.GetString(data);
            var holder = CP31AppDataHolder.CreateInstance(jsonConfig);
            if (holder == null)
            {
                if (isCommonConfig)
                {
                    this._isRetryLoad = true;
                }
                return;
            }

            // A different bundle id means new content: the raw bytes go to localNewCPConfigUri,
            // the rest of the package is stopped and the retry flag is cleared.
            if (holder.BundleId != stateSvc.appDataHolder.BundleId)
            {
                string filePath = stateSvc.localNewCPConfigUri;
                File.WriteAllBytes(filePath, data);
                this._skipedContent = false;
                this._isBreakPackRequest = true;
                this._isRetryLoad = false;
            }
            else
            {
                this._skipedContent = true;
            }
        }

        catch
        {
            if (isCommonConfig)
            {
                this._isRetryLoad = true;
            }
        }
    }

    protected override void DoAfterLoadingPackage()
    {
        // Fails when no new config was saved, when a retry is pending, or when free disk space is
        // below the fixed threshold checked here.
        bool isFailed = this._skipedContent || this._isRetryLoad;

        if (!isFailed)
        {
            isFailed = (SysUtilsProxy.FreeDiskSpace < 33554432L);
            if (isFailed)
            {
                Debug.LogError("CPAppInfoLoader:DoAfterLoadingPackage: NOT ENOUGH DISK SPACE!");
            }
        }

        DLCLoader.ActionState actionState = isFailed ? DLCLoader.ActionState.Failed : DLCLoader.ActionState.Succeed;
        if (Messenger.eventTable.ContainsKey(AppState.EventTypes.cpRemoteUpdateData))
        {
            Messenger.Broadcast<DLCLoader.ActionState, string>(AppState.EventTypes.cpRemoteUpdateData, actionState, CPAppInfoLoader.actionName);
        }
    }

}
