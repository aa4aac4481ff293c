using System.Collections.Generic;
using FullInspector;
using UnityEngine;
using UnityEngine.Analytics;

[DisallowMultipleComponent]
public class CPAppHotInfo : ButtonWidget
{
    [InspectorHeader("Параметры Cross Promo:")]
    [InspectorCategory("Action")]
    [InspectorMargin(16)]
    public string shortBundleId;

    [InspectorCategory("Action")]
    public string uriInStore;
	CPStateController _cpState = null;

	public CPAppHotInfo() { }

    public string GetUri()
    {
        return this.uriInStore;
    }

    public int UpdateAppInfo()
    {
        this._cpState = GlobalSingletonBehaviourStd<CPStateController>.Instance;
        GameObject child = this.gameObject.FindChild("iconHot");
        if (child == null)
        {
            return 1;
        }

        GameObject child1 = this.gameObject.FindChild("textHot");
        if (child1 == null)
        {
            return 2;
        }

        GameObject child2 = this.gameObject.FindChild("textDescript");
        child.SetActive(true);

        CP31AppDataHolder holder = this._cpState.appDataHolder;
        CP31AppInfo appInfo = holder.ActiveBanner;

        if (appInfo == null)
        {
            return -10;
        }

        int rc = 0;
        this.uriInStore = appInfo.uriInStore;
        this.shortBundleId = appInfo.shortBundleId;

        Texture2D bannerIcon = this._cpState.SmartLoadImage(appInfo.bannerIcon);
        child.GetComponent<Renderer>().material.mainTexture = bannerIcon;
        if (bannerIcon == Texture2D.blackTexture)
        {
            var targetParent = child.transform.parent;
            if (targetParent)
            {
                targetParent.gameObject.SetActive(false);
            }
            else
            {
                child.SetActive(false);
            }
            rc = -1;
        }

        if (appInfo.langInfo != null && appInfo.langInfo.bannerText != null)
        {
            TextMesh textMesh = child1.GetComponent<TextMesh>();
            if (textMesh)
            {
                textMesh.text = appInfo.langInfo.bannerText.h1;
                child1.transform.localPosition = appInfo.langInfo.bannerText.h1Position;
                if (string.IsNullOrEmpty(textMesh.text))
                {
                    rc = -2;
                }
            }

            if (child2)
            {
                textMesh = child2.GetComponent<TextMesh>();
                if (textMesh)
                {
                    textMesh.text = appInfo.langInfo.bannerText.h2;
                    child2.transform.localPosition = appInfo.langInfo.bannerText.h2Position;
                }
            }

            GameObject child3 = this.gameObject.FindChild("screenshot");
            if (child3)
            {
                Texture2D texture2D = this._cpState.SmartLoadImage(appInfo.screenshot);
                if (texture2D != Texture2D.blackTexture)
                {
                    child3.GetComponent<Renderer>().material.mainTexture = texture2D;
                }
                else
                {
                    child3.SetActive(false);
                    rc = -4;
                }
            }
        }

        return rc;
    }

    protected override void DoAwake()
    {
		if (this._cpState == null)
		{
			this._cpState = GlobalSingletonBehaviourStd<CPStateController>.Instance;
		}
    }

    protected override bool DoBreakTouch()
    {
        bool result = base.DoBreakTouch();
        if (!result)
        {
            result = this._cpState.IsClosingUIView;
        }
        return result;
    }

    protected override void DoTouch()
    {
        string eventName = this._cpState.cpUIViewTypeName;
        Dictionary<string, object> parameters = new Dictionary<string, object>();

        parameters.Add("action", "touchHot");
        parameters.Add("bundleId", this.shortBundleId);
        Analytics.CustomEvent(eventName, parameters);

        if (this.widgetSettings.parentalGate)
        {
            GlobalSingletonBehaviourStd<AppState>.Instance.parentalGateSvc.CreateUIView(p =>
            {
                string eventName1 = this._cpState.cpUIViewTypeName;
                Dictionary<string, object> parameters1 = new Dictionary<string, object>();

                parameters1.Add("action", "openHot");
                parameters1.Add("bundleId", this.shortBundleId);
                Analytics.CustomEvent(eventName1, parameters1);

                Application.OpenURL(this.GetUri());
            });
        }
        else
        {
            eventName = this._cpState.cpUIViewTypeName;
            parameters = new Dictionary<string, object>();

            parameters.Add("action", "openHot");
            parameters.Add("bundleId", this.shortBundleId);
            Analytics.CustomEvent(eventName, parameters);

            Application.OpenURL(this.GetUri());
        }
    }
}
