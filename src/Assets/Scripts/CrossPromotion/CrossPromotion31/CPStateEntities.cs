/*
 * Serializable data types for the cross-promotion config, with JSON conversion in both directions.
 * CP31CfgInfo holds the app order and the app entries, CP31AppInfo describes one app,
 * CP31LangAppInfo carries per-language banner and list texts, CP31TextInfo holds two headlines
 * with positions, and CP31LangCfgInfo holds language ordering. The FromJSON methods accept null
 * input and missing keys by keeping defaults, and parsedCode fields record how complete a parse
 * was.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

#region CPTextInfo
/// <summary>
/// JSON keys are "h1", "h1Pos", "h2" and "h2Pos"; positions pass through the JSONTemplates Vector3
/// helpers.
/// </summary>
[System.Serializable]
public class CP31TextInfo
{
    public string h1 = string.Empty;
    public Vector3 h1Position = Vector3.zero;
    public string h2 = string.Empty;
    public Vector3 h2Position = Vector3.zero;

    public JSONObject ToJSON()
    {
        JSONObject json = JSONObject.obj;
        json.AddField("h1", h1);
        json.AddField("h1Pos", JSONTemplates.FromVector3(h1Position));
        json.AddField("h2", h2);
        json.AddField("h2Pos", JSONTemplates.FromVector3(h2Position));
        return json;
    }

    /// <summary>
    /// With null input or missing keys, the empty strings and zero vectors are kept.
    /// </summary>
    public static CP31TextInfo FromJSON(JSONObject json)
    {
        CP31TextInfo obj = new CP31TextInfo();
        if (json != null)
        {
            if (json.keys.Contains("h1"))
                obj.h1 = json["h1"].str;
            if (json.keys.Contains("h1Pos"))
                obj.h1Position = JSONTemplates.ToVector3(json.GetField("h1Pos"));

            if (json.keys.Contains("h2"))
                obj.h2 = json["h2"].str;
            if (json.keys.Contains("h2Pos"))
                obj.h2Position = JSONTemplates.ToVector3(json.GetField("h2Pos"));
        }
        return obj;
    }
}
#endregion

#region CP31LangAppInfo
[System.Serializable]
public class CP31LangAppInfo
{
    /// <summary>
    /// When both "hot" and "app" are absent the code ends as 3, because the "app" check runs last.
    /// </summary>
    public int parsedCode = 0; // 0 - is already default, 1 - parsed and certainly all good, 2 - parsed but bannerText is absent, 3 - parsed but appText is absent

    public CP31TextInfo bannerText;
    public CP31TextInfo appText;
    public string iconLabel = string.Empty;

    /// <summary>
    /// The banner goes under "hot" and the app text under "app"; null parts are left out.
    /// </summary>
    public JSONObject ToJSON()
    {
        JSONObject json = JSONObject.obj;
        json.AddField("iLabel", iconLabel);

        if (bannerText != null)
            json.AddField("hot", bannerText.ToJSON());
        if (appText != null)
            json.AddField("app", appText.ToJSON());

        return json;
    }

    /// <summary>
    /// For example, {"iLabel":"X","app":{...}} has no "hot", so it gives parsedCode 2 and an empty
    /// banner text. Null input returns parsedCode 0 with null texts.
    /// </summary>
    public static CP31LangAppInfo FromJSON(JSONObject json)
    {
        CP31LangAppInfo obj = new CP31LangAppInfo();
        obj.parsedCode = 0;
        if (json != null)
        {
            obj.parsedCode = 1;
            if (json.keys.Contains("iLabel"))
                obj.iconLabel = json["iLabel"].str;
            else
                obj.iconLabel = string.Empty;

            if (json.keys.Contains("hot"))
            {
                obj.bannerText = CP31TextInfo.FromJSON(json.GetField("hot"));
            }
            else
            {
                obj.bannerText = new CP31TextInfo();
                obj.parsedCode = 2;
            }
           
            if (json.keys.Contains("app"))
                obj.appText = CP31TextInfo.FromJSON(json.GetField("app"));
            else
            {
                obj.appText = new CP31TextInfo();
                obj.parsedCode = 3;
            }
        }
        return obj;
    }

    /// <summary>
    /// Looks up the child object keyed by the short bundle id; if it is absent, null is passed on,
    /// giving parsedCode 0. parentJson itself must not be null.
    /// </summary>
    public static CP31LangAppInfo FromJSON(string shortBundleId, JSONObject parentJson)
    {
        JSONObject json = null;
        if (parentJson.keys.Contains(shortBundleId))
            json = parentJson.GetField(shortBundleId);

        return CP31LangAppInfo.FromJSON(json);
    }
}
#endregion

#region CP3AppInfo
[System.Serializable]
public class CP31AppInfo
{
    // identify files are images
    public static readonly string stampName = "CPAppStamp";
    public static readonly string appItemName = "CPAppItem";
    public static readonly string bannerName = "AppHot";

    public static readonly string bannerSuffix = "_hot";
    public static readonly string screenshotSuffix = "_shot";

    public string uriInStore
    {
        get { return AppSettings.Instance.appInfo.GetUriInStore(appId); }
    }

    public string bannerIcon
    {
        get { return shortBundleId + bannerSuffix; }
    }

    public string screenshot
    {
        get { return shortBundleId + screenshotSuffix; }
    }

    /// <summary>
    /// Without a usable parent object, "sbId" is written inside the entry. With one, the short
    /// bundle id becomes the entry's key in the parent instead, replacing any existing entry.
    /// </summary>
    public JSONObject ToJSON(JSONObject parent = null)
    {
        JSONObject json = JSONObject.obj;

        if (parent == null || parent.IsNull || !parent.IsObject)
        {
            json.AddField("appId", appId);
            json.AddField("appTp", Enum.GetName(typeof(MageAppType), appType));
            json.AddField("sbId", shortBundleId);
        } 
        else
        {
            json.AddField("appId", appId);
            json.AddField("appTp", Enum.GetName(typeof(MageAppType), appType));

            if (parent.keys.Contains(shortBundleId))
                parent.SetField(shortBundleId, json);
            else
                parent.AddField(shortBundleId, json);
        }

        return json;
    }

    public bool UpdateLangInfo(CP31LangAppInfo obj)
    {
        langInfo = obj;
        return true;
    }

    public string appId = string.Empty;
    public string shortBundleId = string.Empty;
    public MageAppType appType = MageAppType.Lite;

    public CP31LangAppInfo langInfo;

    /// <summary>
    /// A missing "appTp" leaves Lite; an unknown name makes Enum.Parse throw. langInfo starts as an
    /// empty default until the three-argument overload or UpdateLangInfo fills it.
    /// </summary>
    public static CP31AppInfo FromJSON(string shortBundleId, JSONObject json)
    {
        CP31AppInfo obj = new CP31AppInfo();
        obj.shortBundleId = shortBundleId;
        obj.langInfo = new CP31LangAppInfo();

        if (json != null)
        {
            if (json.keys.Contains("appId"))
                obj.appId = json["appId"].str;

            obj.appType = MageAppType.Lite;
            if (json.keys.Contains("appTp"))
                obj.appType = (MageAppType)Enum.Parse(typeof(MageAppType), json["appTp"].str);
        }
        return obj;
    }

    public static CP31AppInfo FromJSON(string shortBundleId, JSONObject json, JSONObject jsonLang)
    {
        CP31AppInfo obj = FromJSON(shortBundleId, json);
        obj.langInfo = CP31LangAppInfo.FromJSON(jsonLang);
        return obj;
    }
}

#endregion

#region CP31LangCfgInfo
[System.Serializable]
public class CP31LangCfgInfo
{

    public bool useDefaultLang = true; // если поле в JSON не определено, то использовать по умолчанию предложенный язык, иначе использовать тот, что указан в JSON
    public bool useDefaultSeq = true;  // если поле в JSON не определено, то использовать по умолчанию предложенную последовательность, иначе использовать тот, что указан в JSON

    public List<string> sequence; // последовательность языков для отображения

    /// <summary>
    /// "defLang" and "defSeq" are written only when false, which matches FromJSON reading an absent
    /// key as true; "seq" is always written.
    /// </summary>
    public JSONObject ToJSON()
    {
        JSONObject json = JSONObject.obj;
        if (useDefaultLang == false)
        {
            json.AddField("defLang", useDefaultLang);
        }
        if (useDefaultSeq == false)
        {
            json.AddField("defSeq", useDefaultSeq);
        }
        JSONObject jsonLangSeq = JSONObject.arr;
        json.AddField("seq", jsonLangSeq);
        // The array is fetched again from json after AddField, and the strings are added to that
        // instance.
        jsonLangSeq = json.GetField("seq");
        for (int i = 0; i < sequence.Count; i++)
        {
            jsonLangSeq.list.Add(JSONObject.StringObject(sequence[i]));
        }
        return json;
    }

    /// <summary>
    /// "seq" is read only when "defSeq" is false; if that leaves the list empty, useDefaultSeq goes
    /// back to true.
    /// </summary>
    public static CP31LangCfgInfo FromJSON(JSONObject json)
    {
        CP31LangCfgInfo obj = new CP31LangCfgInfo();
        obj.sequence = new List<string>();

        if (json != null)
        {
            if (json.keys.Contains("defLang"))
                obj.useDefaultLang = json["defLang"].b;
            else
                obj.useDefaultLang = true;

            if (json.keys.Contains("defSeq"))
                obj.useDefaultSeq = json["defSeq"].b;
            else
                obj.useDefaultSeq = true;

            if (obj.useDefaultSeq == false) // если надо взять список из json
            {
                if (json.keys.Contains("seq"))
                {
                    JSONObject jsonSeq = json.GetField("seq");
                    if (jsonSeq != null)
                    {
                        for (int i = 0; i < jsonSeq.list.Count; i++)
                        {
                            obj.sequence.Add(jsonSeq.list[i].str);
                        }
                    }
                }
                if (obj.sequence.Count < 1)
                    obj.useDefaultSeq = true;
            }
        }
        return obj;
    }
}
#endregion

#region CP31CfgInfo
[System.Serializable]
public class CP31CfgInfo
{
    public int parsedCode; // 0 - is already default

    public List<string> sequence;
    public List<CP31AppInfo> apps;

    /// <summary>
    /// "seq" and "apps" are written only when non-empty; each app is added under its short bundle
    /// id through ToJSON(null), so it also carries "sbId".
    /// </summary>
    public JSONObject ToJSON()
    {
        JSONObject json = JSONObject.obj;
        JSONObject jsonLangSeq = JSONObject.arr;
        if (sequence != null && sequence.Count > 0)
        {
            json.AddField("seq", jsonLangSeq);
            jsonLangSeq = json.GetField("seq");
            for (int i = 0; i < sequence.Count; i++)
            {
                jsonLangSeq.list.Add(JSONObject.StringObject(sequence[i]));
            }
        }

        if (apps != null && apps.Count > 0)
        {
            jsonLangSeq = JSONObject.arr;
            json.AddField("apps", jsonLangSeq);

            jsonLangSeq = json.GetField("apps");
            for (int i = 0; i < apps.Count; i++)
            {
                jsonLangSeq.AddField(apps[i].shortBundleId, apps[i].ToJSON(null));
            }

            jsonLangSeq = JSONObject.arr;
        }

        return json;
    }

    /// <summary>
    /// parsedCode is 1 after a normal parse and 2 for null input. If "seq" or "apps" is present but
    /// resolves to null, a new default instance with null lists is returned instead.
    /// </summary>
    public static CP31CfgInfo FromJSON(JSONObject json)
    {
        CP31CfgInfo obj = new CP31CfgInfo();
        obj.sequence = new List<string>();
        obj.parsedCode = 1;

        if (json != null)
        {
            if (json.keys.Contains("seq"))
            {
                JSONObject jsonSeq = json.GetField("seq");
                if (jsonSeq != null)
                {
                    for (int i = 0; i < jsonSeq.list.Count; i++)
                    {
                        obj.sequence.Add(jsonSeq.list[i].str);
                    }
                }
                else
                {
                    obj.parsedCode = -1;
                    return new CP31CfgInfo();
                }
            }

            if (obj.apps == null)
                obj.apps = new List<CP31AppInfo>();
            else
                obj.apps.Clear();

            if (json.keys.Contains("apps"))
            {
                JSONObject jsonSeq = json.GetField("apps");
                if (jsonSeq != null)
                {
                    // Each key of the "apps" object becomes that app's shortBundleId.
                    for (int i = 0; i < jsonSeq.keys.Count; i++)
                    {
                        JSONObject jsonApp = jsonSeq.GetField(jsonSeq.keys[i]);
                        if (jsonApp != null || jsonApp.IsObject)
                        {
                            obj.apps.Add(CP31AppInfo.FromJSON(jsonSeq.keys[i], jsonApp));
                        }
                    }
                }
                else
                {
                    obj.parsedCode = -2;
                    return new CP31CfgInfo();
                }
            }
        }
        else
        {
            obj.parsedCode = 2;
        }
        return obj;
    }

    /// <summary>
    /// Empties both lists but leaves parsedCode as it is.
    /// </summary>
    internal void Clear()
    {
        if (sequence != null)
            sequence.Clear();
        if (apps != null)
            apps.Clear();
    }
}
#endregion
