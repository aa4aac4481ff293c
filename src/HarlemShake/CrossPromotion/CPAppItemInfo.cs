/*
 * Fills one cross-promotion list entry from the app at a given index in the controller's
 * appDataHolder, and reports how that went as a status code. UpdateItemInfo finds and caches the
 * icon, title, description and label children on first use. It then sets the icon texture, the
 * visible label, the title and description text and positions, and a "flag" child. It returns 1 if
 * a required child is missing and -10 or -11 (deactivating the item) if the data or the indexed
 * app is missing. It returns -1 for a black icon texture, -2 for an empty title, and 0 otherwise.
 */
using MageAppInfo;
using UnityEngine;
using FullInspector;

[DisallowMultipleComponent]
public class CPAppItemInfo : MonoBehaviour {
    public string shortBundleId;
    public string uriInStore;
	/// <summary>
	/// Each name is looked up as a child object, and only the one whose name matches the app's
	/// iconLabel stays visible.
	/// </summary>
	public string[] iconLabelNames = new string[] { "f1", "f2", "f3", "f4" };

    private GameObject _goIcon;
    private GameObject _goTextTitle;
    private GameObject _goTextDescript;
	/// <summary>
	/// Starts empty so the length check in UpdateItemInfo allocates a slot per label name on the
	/// first call.
	/// </summary>
	private GameObject[] _goLabels = new GameObject[0];

    public int UpdateItemInfo(int indexItem)
    {
	    int returnValue = 0;
        gameObject.SetActive(true);
        if (_goIcon == null) {
            _goIcon = gameObject.FindChild("icon");
		}
        if (_goTextTitle == null) {
            _goTextTitle = gameObject.FindChild("textTitle");
		}
        if (_goTextDescript == null) {
            _goTextDescript = gameObject.FindChild("textDescript");
        }
        // Missing children give a positive code, so CPUIViewManager's "< 0" check does not count
        // this as a failed update.
        if (_goIcon == null || _goTextTitle == null || _goTextDescript == null) {
            if (Debug.isDebugBuild) {
                Debug.LogError("CrossPromotion: not config app item");
			}
            return 1;
        }
        _goIcon.SetActive(true);
        if (_goIcon.transform.parent) {
            _goIcon.transform.parent.gameObject.SetActive(true);
        }
		if (iconLabelNames != null) {
			// The cache is rebuilt only when the name count changes, and slots that are already
			// found are not searched again.
			if (_goLabels == null || _goLabels.Length != iconLabelNames.Length) {
				_goLabels = new GameObject[iconLabelNames.Length];
			}
			for (int i = 0; i < iconLabelNames.Length; i++) {
				if (_goLabels[i] == null) {
					_goLabels[i] = gameObject.FindChild(iconLabelNames[i]);
				}
			}
		}

        var holder = CPStateController.Instance.appDataHolder;
        if (holder == null || holder.Apps == null)
        {
            this.gameObject.SetActive(false);
	        return -10;
        }
        CP31AppInfo info = null;
        // An out-of-range index leaves info null, which leads to the -11 path below.
        if (indexItem >=0 && indexItem < holder.Apps.Count)
            info = holder.Apps[indexItem];
        if (info == null)
        {
	        this.gameObject.SetActive(false);
	        return -11;
        }

        uriInStore = info.uriInStore;
        shortBundleId = info.shortBundleId;
        
        Texture2D lobbyTexture = CPStateController.Instance.SmartLoadImage(info.shortBundleId);
        _goIcon.GetComponent<Renderer>().material.mainTexture = lobbyTexture;
        // The black texture counts as "no image": the icon's parent is hidden, or the icon itself
        // if it has no parent.
        if (lobbyTexture == Texture2D.blackTexture) {
	        var parent = _goIcon.transform.parent;
            if (parent) {
                parent.gameObject.SetActive(false);
            } else {
	            _goIcon.SetActive(false);
            }
	        returnValue = -1;
        }
        
        if (info != null && info.langInfo != null) {
			for (int i = 0; i < _goLabels.Length; i++) {
				if (_goLabels[i] != null) {
					// For example, iconLabel "f2" shows the f2 child and hides f1, f3 and f4; an
					// unmatched label hides them all.
					_goLabels[i].SetActive(_goLabels[i].name == info.langInfo.iconLabel);
				}
			}
			if (info.langInfo.appText != null) {
				TextMesh meshText = _goTextTitle.GetComponent<TextMesh>();
				if (meshText) {
					meshText.text = info.langInfo.appText.h1;
					_goTextTitle.transform.localPosition = info.langInfo.appText.h1Position;
					if (string.IsNullOrEmpty(meshText.text)) {
						// Overwrites an earlier -1, so an empty title is reported even when the
						// icon is also missing.
						returnValue = -2;
					}
				}
				meshText = _goTextDescript.GetComponent<TextMesh>();
				if (meshText) {
					meshText.text = info.langInfo.appText.h2;
					_goTextDescript.transform.localPosition = info.langInfo.appText.h2Position;
				}
			}
			
			var goFlag = gameObject.FindChild("flag");
			if (goFlag != null) {
				// The flag is shown for every app type except Full.
				goFlag.SetActive(info.appType != MageAppType.Full);
			}
		}

        return returnValue;
    }
}
