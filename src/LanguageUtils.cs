/*
 * At Awake, sets the static SysLanguage from the name of Application.systemLanguage, so the value
 * is in place before any Start in the same scene load runs.
 */
using UnityEngine;
using System.Collections.Generic;

using System.Xml.XPath;

public class LanguageUtils:MonoBehaviour
{
	#region LanguageSettings
	
    public static EngineObjects.EnumLib.SystemLanguage SysLanguage;
	private static Dictionary<string,int> iw;
    public static string LanguageSettingsFileName="/Lang.txt";

    private void Awake()
    {
        // Every case, the default included, assigns en.
        switch (Application.systemLanguage.ToString())
        {
            case "English":
                SysLanguage = EngineObjects.EnumLib.SystemLanguage.en;
                break;
            case "Russian":
                SysLanguage = EngineObjects.EnumLib.SystemLanguage.en;
                break;
            case "Ukraine":
                SysLanguage = EngineObjects.EnumLib.SystemLanguage.en;
                break;
            default:
                SysLanguage = EngineObjects.EnumLib.SystemLanguage.en;
                break;
        }
    }

	#endregion
	
}
