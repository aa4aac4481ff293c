/*
 * Downloads the ads configuration JSON through DLCLoader and stores its values in PlayerPrefs,
 * where ShowAd reads them. Run ignores calls while a load is running, and the flag is cleared when
 * the package finishes. A failed request, an exception or an unparsable body sets _isRetryLoad
 * instead of storing anything.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class RZ_RateLoader : DLCLoader
{
	/// <summary>
	/// Set after RunLoader is started, and cleared in DoAfterLoadingPackage.
	/// </summary>
	private static bool __isLoading = false;
	
	public static void Run(string uri)
	{
		if (__isLoading) return;
		
		Dictionary<string, string> config = new Dictionary<string, string>(1);
		config.Add("controlVariable", uri);

		Debug.Log("Run " + uri);

		RunLoader<RZ_RateLoader>(config, 0.2f, 5, 5f, 0f, 0f);

		__isLoading = true;
	}
	
	protected override void DoAfterLoadingItem(string key, WWW www)
	{
		Debug.Log("Value from server0: " + Encoding.UTF8.GetString(www.bytes));
		
		if (_isBreakPackRequest)
			return;
		
		try
		{
			if (www == null || !string.IsNullOrEmpty(www.error))
			{
				_isRetryLoad = true;
				return;
			}

			var serverValue = Encoding.UTF8.GetString(www.bytes);
			
			Debug.Log("Value from server: " + serverValue );
			
			CheckValue(serverValue);
		}
		catch
		{
			_isRetryLoad = true;
		}
	}
	
	void CheckValue(string s)
	{
		// The parser returns null only when parsing throws; missing fields come back as 0 or
		// false.
		AdsConfigData adsConfigData = RZ_JSONParser.JSONParse( s );
		if( adsConfigData == null )
		{
			_isRetryLoad = true;
		}
		else
		{
			Debug.Log("Parse ok");

			PlayerPrefs.SetInt("loopCount", adsConfigData.loopCount);
			PlayerPrefs.SetInt("timeBetweenAds", adsConfigData.timeBetweenAds);
			PlayerPrefs.SetString( "onlyTimeMode", adsConfigData.onlyTimeMode.ToString() );
			
			// A loopCount of 0, whether sent or absent, is stored as 5 instead.
			if(adsConfigData.loopCount == 0)
				PlayerPrefs.SetInt("loopCount", 5);
			// The SetInt calls write the 1/0 form, which ShowAd reads with GetInt and a default of
			// 1.
			if(adsConfigData.onlyTimeMode)
				PlayerPrefs.SetInt("onlyTimeMode", 1);
			if(!adsConfigData.onlyTimeMode)
				PlayerPrefs.SetInt("onlyTimeMode", 0);
			
			PlayerPrefs.Save();
		}
	}
	
	protected override void DoAfterLoadingPackage()
	{
		__isLoading = false;
	}
}
