/*
 * Turns the ads configuration JSON into AdsConfigData. Fields absent from the JSON keep their
 * defaults of 0 or false, and null is returned only when parsing throws.
 */
using System;
using UnityEngine;

[Serializable]
public class AdsConfigData
{ 
	/// <summary>
	/// RZ_RateLoader stores a zero value as 5.
	/// </summary>
	public int loopCount;
	public int timeBetweenAds;
	public bool onlyTimeMode;
}

public class RZ_JSONParser
{
	public static AdsConfigData JSONParse(string jsonString)
	{
		var data = new AdsConfigData { };

		try
		{
			var json = new JSONObject(jsonString, -2, false, false);
			if (json.HasField("loopCount"))
				data.loopCount = (int)json["loopCount"].i;
			if (json.HasField("timeBetweenAds"))
				data.timeBetweenAds = (int)json["timeBetweenAds"].i;
			if (json.HasField("onlyTimeMode"))
				data.onlyTimeMode = json["onlyTimeMode"].b;
		}
		catch
		{
			Debug.Log("Parser error");
			return null;
		}

		return data;
	}
}
