/*
 * Downloads the PNG textures named in the new holder's LoadingShortBundleIds and keeps their bytes
 * in memory. Once the whole package has loaded, it writes them into the new local cross-promo
 * folder. Per-item failures set the base loader's retry or break flags and empty the cache. After
 * writing, the result is broadcast on cpRemoteUpdateData as Failed or Succeed, together with this
 * loader's action name.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.IO;
using Foundation.Tasks;
using MgCommonUtils = MageTools.MgCommonUtils;

public class CPAppImagesLoader : DLCLoader
{
    public const string actionName = "CPAppImagesLoader";

    /// <summary>
    /// Downloaded bytes by item key, filled per item and written out after the package.
    /// </summary>
    Dictionary<string, byte[]> _imagesCache = new Dictionary<string, byte[]>();
    /// <summary>
    /// Target folder, read lazily from the controller and cleared after each package so the next
    /// run reads it again.
    /// </summary>
    string _localUri = string.Empty;

    /// <summary>
    /// Each key in LoadingShortBundleIds, including banner and screenshot keys, maps to the remote
    /// Textures/&lt;key&gt;.png.
    /// </summary>
    internal static void Run()
    {
        string remoteCPUri = GlobalSingletonBehaviourStd<CPStateController>.Instance.remoteCPUri;
        CP31AppDataHolder holder = GlobalSingletonBehaviourStd<CPStateController>.Instance.appDataHolderNew;
        Dictionary<string, string> uriScreenshot = new Dictionary<string, string>(CP31AppDataHolder.capacityAppItem);
        foreach (var shortBundleId in holder.LoadingShortBundleIds)
        {
            uriScreenshot.Add(shortBundleId, remoteCPUri + MgCommonUtils.CreateFilePathAsURI("Textures", shortBundleId + ".png"));
        }

        DLCLoader.RunLoader<CPAppImagesLoader>(uriScreenshot, DLCLoader.delayBetweenLoadItem, DLCLoader.maxConnection, DLCLoader.timeoutInLoadingItem, AppSettings.Instance.CP.waitBeforeCompleteImagesLoading);
    }

    /// <summary>
    /// A retry starts with an empty cache, so no bytes from the failed pass are written.
    /// </summary>
    protected override void DoBeforeRetryLoadingPackage()
    {
        base.DoBeforeRetryLoadingPackage();
        this._imagesCache.Clear();
    }

    protected override void DoAfterLoadingItem(string key, WWW www)
    {
        try
        {
            if (string.IsNullOrEmpty(this._localUri))
            {
                this._localUri = GlobalSingletonBehaviourStd<CPStateController>.Instance.localNewCPUri;
            }

            if (string.IsNullOrEmpty(www.error))
            {
                byte[] copiedBytes = new byte[www.bytes.Length];
                www.bytes.CopyTo(copiedBytes, 0);
                this._imagesCache.Add(key, copiedBytes);
            }
            else
            {
                // A failed item asks for a retry and drops all cached bytes; an exception also
                // breaks the package request.
                this._isRetryLoad = true;
                this._imagesCache.Clear();
            }
        }
        catch
        {
            this._isRetryLoad = true;
            this._isBreakPackRequest = true;
            this._imagesCache.Clear();
        }
    }

    protected override void DoAfterLoadingPackage()
    {
        if (string.IsNullOrEmpty(this._localUri))
        {
            this._localUri = GlobalSingletonBehaviourStd<CPStateController>.Instance.localNewCPUri;
        }
        UnityTask.Run(this.DoAfterLoadingPackageAsync);
    }

    /// <summary>
    /// Runs through UnityTask.Run. A failed write sets the break flag, but the remaining files are
    /// still tried. Cleanup and the broadcast are handed to the main thread, and a set retry or
    /// break flag reports Failed.
    /// </summary>
    void DoAfterLoadingPackageAsync()
    {
        string filePath;
        foreach (var item in this._imagesCache)
        {
            filePath = this._localUri + MgCommonUtils.CreateFilePathAsURI(item.Key + ".png");
            try
            {
                File.WriteAllBytes(filePath, item.Value);
            }
            catch
            {
                this._isBreakPackRequest = true;
            }
        }

        UnityTask.RunOnMain(() =>
            {
                this._localUri = string.Empty;
                this._imagesCache.Clear();

                DLCLoader.ActionState actionState = (this._isRetryLoad || this._isBreakPackRequest) ? DLCLoader.ActionState.Failed : DLCLoader.ActionState.Succeed;
                if (Messenger.eventTable.ContainsKey(AppState.EventTypes.cpRemoteUpdateData))
                {
                    Messenger.Broadcast<DLCLoader.ActionState, string>(AppState.EventTypes.cpRemoteUpdateData, actionState, CPAppImagesLoader.actionName);
                }
            }
        );

        UnityTask.Delay(AppSettings.Instance.CP.waitAfterCompleteImagesLoading);
    }
}
