/*
 * Button widget that shows the cross-promo holder's active banner app and opens its store page
 * when tapped. UpdateAppInfo copies the banner's store URI and short bundle id into the widget,
 * loads its icon and screenshot through the controller, fills the heading and description text
 * meshes, and returns a status code. A tap sends a touchHot analytics event, then an openHot event
 * and the URL open, either at once or inside the callback given to the parental gate view.
 */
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
	/// <summary>
	/// Controller reference, set in DoAwake and again on each UpdateAppInfo call.
	/// </summary>
	CPStateController _cpState = null;

	public CPAppHotInfo() { }

    public string GetUri()
    {
        return this.uriInStore;
    }

    /// <summary>
    /// Returns 1 or 2 when the iconHot or textHot child is missing, and -10 for a null banner.
    /// Otherwise it returns 0 or a negative code for the last problem seen: -1 icon not loaded, -2
    /// empty heading, -4 screenshot not loaded. Later checks overwrite earlier codes, so a missing
    /// icon and a missing screenshot together return -4.
    /// </summary>
    public int UpdateAppInfo()
    {
        this._cpState = GlobalSingletonBehaviourStd<CPStateController>.Instance;
        GameObject goIconHot = this.gameObject.FindChild("iconHot");
        if (goIconHot == null)
        {
            return 1;
        }

        GameObject goTextHot = this.gameObject.FindChild("textHot");
        if (goTextHot == null)
        {
            return 2;
        }

        GameObject goTextDescript = this.gameObject.FindChild("textDescript");
        goIconHot.SetActive(true);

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
        goIconHot.GetComponent<Renderer>().material.mainTexture = bannerIcon;
        // Texture2D.blackTexture is treated as a failed load; the icon's parent is hidden when it
        // has one, otherwise the icon itself.
        if (bannerIcon == Texture2D.blackTexture)
        {
            var targetParent = goIconHot.transform.parent;
            if (targetParent)
            {
                targetParent.gameObject.SetActive(false);
            }
            else
            {
                goIconHot.SetActive(false);
            }
            rc = -1;
        }

        // Without language texts, the heading, description and screenshot are all left untouched.
        if (appInfo.langInfo != null && appInfo.langInfo.bannerText != null)
        {
            TextMesh textMesh = goTextHot.GetComponent<TextMesh>();
            if (textMesh)
            {
                textMesh.text = appInfo.langInfo.bannerText.h1;
                goTextHot.transform.localPosition = appInfo.langInfo.bannerText.h1Position;
                if (string.IsNullOrEmpty(textMesh.text))
                {
                    rc = -2;
                }
            }

            if (goTextDescript)
            {
                textMesh = goTextDescript.GetComponent<TextMesh>();
                if (textMesh)
                {
                    textMesh.text = appInfo.langInfo.bannerText.h2;
                    goTextDescript.transform.localPosition = appInfo.langInfo.bannerText.h2Position;
                }
            }

            GameObject goScreenshot = this.gameObject.FindChild("screenshot");
            if (goScreenshot)
            {
                Texture2D screenshot = this._cpState.SmartLoadImage(appInfo.screenshot);
                if (screenshot != Texture2D.blackTexture)
                {
                    goScreenshot.GetComponent<Renderer>().material.mainTexture = screenshot;
                }
                else
                {
                    goScreenshot.SetActive(false);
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
        // Touches are also refused while the cross-promo view is closing.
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

        // With the parental gate on, only the touch event is sent here; the open event and the URL
        // open wait for the gate's callback.
        if (this.widgetSettings.parentalGate)
        {
            GlobalSingletonBehaviourStd<AppState>.Instance.parentalGateSvc.CreateUIView(p =>
            {
                string openEventName = this._cpState.cpUIViewTypeName;
                Dictionary<string, object> openParameters = new Dictionary<string, object>();

                openParameters.Add("action", "openHot");
                openParameters.Add("bundleId", this.shortBundleId);
                Analytics.CustomEvent(openEventName, openParameters);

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
