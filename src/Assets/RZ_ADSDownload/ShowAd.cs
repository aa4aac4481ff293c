/*
 * Answers each "ShowAd" message by deciding whether to play a Unity Ads video, fading a material
 * in before it and out after it, and broadcasting "endAd" with the puzzle flag in every case. The
 * elapsed time is kept in seconds and compared in minutes with timeBetweenAds. When onlyTimeMode
 * is 0, the persisted reload counter must also reach loopCount. Update drives both fades frame by
 * frame.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class ShowAd : MonoBehaviour {

	public static readonly string showAds = "ShowAd";
	public static readonly string endAds = "endAd";
	public int maxNumberOfReload = 5;
	public bool hackMode;
	public GameObject fading;

	private Color _color;
	private float time;
	private float timerForAd;
	private Material _material;
	private bool onlyTimeMode;
	private bool changeAlpha;
	private bool changeAlphaBack;
	private bool adInPuzzle;
	private int viewInHour;
	private float soundVolume;
	private bool _isReady;
	
	void Start () {
		// This overrides any value set in the inspector.
		hackMode = false;
		_material = fading.GetComponent<Renderer>().material;
		_color = _material.color;
		Messenger.AddListener<bool>(
			showAds,
			posibilityOfShowingAd);
	}
	
	void showNextAd()
	{
		if (_isReady)
		{
			// The current volume is saved here and restored in HandleShowResult.
			var options = new ShowOptions {resultCallback = HandleShowResult};
			soundVolume = AudioListener.volume;
			Advertisement.Show(options: options);
		}
		// The counter is reset after every attempt, whether or not the ad was ready.
		PlayerPrefs.SetInt("numberOfReload", 0);
	}
	
	void posibilityOfShowingAd(bool inPuzzle)
	{
		adInPuzzle = inPuzzle;
		// The counter is raised before any check and persists across sessions.
		PlayerPrefs.SetInt("numberOfReload", PlayerPrefs.GetInt("numberOfReload") + 1);
		if (hackMode) {
			_isReady = Advertisement.IsReady();
			changeAlpha = true;
		}
		else 
		{
			// For example, 330 seconds gives 5.5 minutes, which meets the default of 5.
			if (time/60 >= PlayerPrefs.GetInt("timeBetweenAds", 5))
			{
				if (PlayerPrefs.GetInt("onlyTimeMode", 1) == 1) {
					changeAlpha = true;
					_isReady = Advertisement.IsReady();
				}
				else
				{
					if (PlayerPrefs.GetInt("numberOfReload", 0) >= PlayerPrefs.GetInt("loopCount", 5))
					{
						_isReady = Advertisement.IsReady();
						changeAlpha = true;
					}
					else
					{
						Messenger.Broadcast( endAds, adInPuzzle );
					}
				}
			}
			else
			{
				Messenger.Broadcast(endAds, adInPuzzle); 
			}
		}
	}
	
	void HandleShowResult( ShowResult result )
	{
		Debug.Log("\nHandleShowResult\n");
		
		switch( result )
		{
		case ShowResult.Finished:
		case ShowResult.Failed:
		case ShowResult.Skipped:
			changeAlphaBack = true;
			break;
		}
		AudioListener.volume = soundVolume;
	}

	void OnDestroy()
	{
		if (Messenger.eventTable.ContainsKey(
			showAds))
		{
			Messenger.RemoveListener<bool>(
				showAds,
				posibilityOfShowingAd);
		}
	}

	/// <summary>
	/// The fade-in adds 0.02 per frame until alpha passes 1, holds for one more second, then shows
	/// the ad. The fade-out after the result subtracts 0.04 per frame down to 0, then broadcasts
	/// endAd and restarts the timer.
	/// </summary>
	void Update()
	{
		time += Time.deltaTime;
		if (changeAlphaBack)
		{
			_color.a -= 0.04f;
			_material.color = _color;
			if (_color.a <= 0f)
			{
				changeAlphaBack = false;
				Messenger.Broadcast(endAds, adInPuzzle);
				time = 0f;
			}
		}
		if (changeAlpha)
		{
			if (_isReady)
			{
				_color.a += 0.02f;
				_material.color = _color;
				if (_color.a > 1)
				{
					timerForAd += Time.deltaTime;
					if (timerForAd >= 1f)
					{
						changeAlpha = false;
						showNextAd();
						time = 0f;
						timerForAd = 0f;
					}
				}
			} else {
				Messenger.Broadcast(endAds, adInPuzzle);
				changeAlpha = false;
				_color.a = 0f;
				_material.color = _color;
			}
		}
	}
}
