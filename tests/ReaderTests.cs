/*
 * Checks the page reader. A preview opens its page with verse, voice and a bookmark over that
 * preview. Swipes turn pages with wrap-around, and on a wide screen they walk a two-by-five grid.
 * A missing page picture still lets the reader turn on and stay unlocked. The tests also cover the
 * bookmark, car sounds on tapping the page, Home, how the language switches voice against car
 * sound, volumes from prefs and settings, and the ShowAd rules. PageTexture counts only the "page"
 * child sitting within one unit of the reader's position and returns null when none does.
 */
using System.IO;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class ReaderTests : GameTest
{
    /// <summary>
    /// Path prefixes for the pack 1 sounds. The page number is appended.
    /// </summary>
    const string Voice = "01_Na_doroge/Sounds/Voice/", Cars = "01_Na_doroge/Sounds/Cars/";

    static string PageTexture()
    {
        var reader = GameObject.Find("reader").transform;
        // Only a page sitting at the reader's centre counts, so other "page" children placed
        // elsewhere under the reader are skipped.
        foreach (Transform page in reader)
            if (page.name.StartsWith("page") && (page.position - reader.position).magnitude < 1)
                return Host.AssetPath(page.GetComponent<Renderer>().sharedMaterial.mainTexture);
        return null;
    }

    static string Verse() { return GameObject.Find("verse").GetComponent<TextMesh>().text; }

    static float VerseY() { return GameObject.Find("verse").transform.position.y; }

    /// <summary>
    /// True when GameController's locker object is inactive, meaning input is allowed.
    /// </summary>
    static bool Unlocked() { return !Object.FindObjectOfType<GameController>().lockerObj.activeSelf; }

    static void Open(string preview) { Player.Tap(preview); Player.Wait(2.5f); }

    static void Home() { Player.Tap("btnHome"); Player.Wait(2.5f); }

    [Fact]
    public void TappingAPreviewOpensItsPageWithVerseVoiceAndBookmark()
    {
        // A Russian system language makes the page play its voice and show its verse. Without it,
        // the car sound plays and the verse is hidden.
        Host.SystemLanguage = SystemLanguage.Russian;
        Player.Start();
        Open("3");
        Assert.Equal("Content/01_Na_doroge/Pages/3", PageTexture());
        Assert.Contains("страница 3", Verse());
        Assert.True(AudioController.IsPlaying(Voice + 3));
        // The bookmark's x must match preview 3's bottomPosition exactly.
        Assert.Equal(MarkerManager.PreviewsInfo[3].bottomPosition.x, GameObject.Find("bookmark").transform.position.x, 0);
        Assert.True(Unlocked());

        Home();
        Open("7");
        Assert.Equal("Content/01_Na_doroge/Pages/7", PageTexture());
        Assert.Contains("страница 7", Verse());
        Assert.True(AudioController.IsPlaying(Voice + 7));
        Assert.Equal(MarkerManager.PreviewsInfo[7].bottomPosition.x, GameObject.Find("bookmark").transform.position.x, 0);
        NoErrors();
    }

    [Fact]
    public void SwipingTurnsPagesWrappingAroundAndStopsTheOldSounds()
    {
        Host.SystemLanguage = SystemLanguage.Russian;
        Player.Start();
        Open("10");
        // From page 10 a left swipe wraps to page 1, stops voice 10 and starts voice 1. A right
        // swipe wraps back.
        Player.Swipe("left", new Vector2(300, 500));
        Player.Wait(2f);
        Assert.Equal("Content/01_Na_doroge/Pages/1", PageTexture());
        Assert.Contains("страница 1", Verse());
        Assert.False(AudioController.IsPlaying(Voice + 10));
        Assert.True(AudioController.IsPlaying(Voice + 1));

        Player.Swipe("right", new Vector2(300, 500));
        Player.Wait(2f);
        Assert.Equal("Content/01_Na_doroge/Pages/10", PageTexture());
        NoErrors();
    }

    [Fact]
    public void APageWithoutItsPictureStillTurnsAndLeavesThePageUnlocked()
    {
        // Copies every resources file into DataPath/Resources and deletes page 5's picture.
        // File.Copy without overwrite throws if a file is already there, so the copy folder must
        // start empty.
        string resources = Host.ResourcesPath, copy = Path.Combine(DataPath, "Resources");
        foreach (var file in Directory.GetFiles(resources, "*", SearchOption.AllDirectories))
        {
            string to = Path.Combine(copy, Path.GetRelativePath(resources, file));
            Directory.CreateDirectory(Path.GetDirectoryName(to));
            File.Copy(file, to);
        }
        File.Delete(Path.Combine(copy, "Content/01_Na_doroge/Pages/5.png"));
        // The finally block restores the host's resources path even when an assertion fails.
        Host.ResourcesPath = copy;
        try
        {
            Player.Start();
            // Turning from page 4 onto the page with no picture leaves input unlocked, and the
            // next swipe reaches page 6 normally.
            Open("4");
            Player.Swipe("left", new Vector2(300, 500));
            Player.Wait(2f);
            Assert.True(Unlocked());
            Player.Swipe("left", new Vector2(300, 500));
            Player.Wait(2f);
            Assert.Equal("Content/01_Na_doroge/Pages/6", PageTexture());
            NoErrors();
        }
        finally { Host.ResourcesPath = resources; }
    }

    [Fact]
    public void OnAWideScreenSwipesWalkTheTwoByFiveGrid()
    {
        Player.Start(1136, 640);
        Open("3");
        // Traced from page 3: up gives 2, down gives 3, left gives 8 (+5), right gives 3 (-5),
        // down gives 4. Up and down step by one and left and right by five.
        foreach (var step in new[] { ("up", 2), ("down", 3), ("left", 8), ("right", 3), ("down", 4) })
        {
            Player.Swipe(step.Item1, new Vector2(400, 320));
            Player.Wait(2f);
            Assert.Equal("Content/01_Na_doroge/Pages/" + step.Item2, PageTexture());
        }
        NoErrors();
    }

    [Fact]
    public void TheBookmarkOpensThePreviewItIsTappedOrDroppedOn()
    {
        Player.Start();
        Open("3");
        // The x positions are fractions of the screen width in tenths. A tap at 7.5 tenths opens
        // page 8, and dropping the bookmark at 1.5 tenths opens page 2.
        float column = Screen.width / 10f;
        Player.TapAt(new Vector2(7.5f * column, 40));
        Player.Wait(2f);
        Assert.Equal("Content/01_Na_doroge/Pages/8", PageTexture());

        Player.Drag("bookmark", 1.5f * column, 40);
        Player.Wait(2f);
        Assert.Equal("Content/01_Na_doroge/Pages/2", PageTexture());
        Assert.Equal(MarkerManager.PreviewsInfo[2].bottomPosition.x, GameObject.Find("bookmark").transform.position.x, 0);
        Assert.True(Unlocked());
        NoErrors();
    }

    [Fact]
    public void TappingThePagePlaysItsCarSoundButNotOverItselfNorWhileLocked()
    {
        Player.Start();
        Open("5");
        // With no Russian language set, the car sound plays as soon as the page opens.
        Assert.True(AudioController.IsPlaying(Cars + 5));
        Player.Wait(2f);
        Host.Log.Clear();
        // Two taps 0.1 s apart produce one Cars/5 log line, so the sound does not restart over
        // itself.
        Player.Tap("reader");
        Player.Wait(0.1f);
        Player.Tap("reader");
        Assert.Single(Host.Log.FindAll(l => l.Contains("Sounds/Cars/5")));

        Player.Wait(2f);
        // While LockMessage holds input, a tap on the page plays no car sound.
        Messenger.Broadcast("LockMessage", true);
        Player.Tap("reader");
        Player.Wait(0.1f);
        Assert.False(AudioController.IsPlaying(Cars + 5));
        NoErrors();
    }

    [Fact]
    public void HomeShowsTheMainScreenAgainAndClearsThePage()
    {
        Host.SystemLanguage = SystemLanguage.Russian;
        Player.Start();
        Open("4");
        Home();
        Assert.False(AudioController.IsPlaying(Voice + 4));
        // After Home no page sits at the reader's centre, so PageTexture is null. Preview 4 is
        // back at its main-screen spot and scale.
        Assert.Null(PageTexture());
        Assert.Equal(new Vector3(400, 196, 5), GameObject.Find("4").transform.position);
        Assert.Equal(new Vector3(1, 1, 1), GameObject.Find("4").transform.localScale);
        Assert.True(Unlocked());
        Assert.True(Logged("[Analytics] GameController"));
        NoErrors();
    }

    [Fact]
    public void WithoutRussianTheCarSoundReplacesTheVoiceAndTheVerseIsHidden()
    {
        Player.Start();
        Open("6");
        Assert.True(AudioController.IsPlaying(Cars + 6));
        Assert.False(AudioController.IsPlaying(Voice + 6));
        // A hidden verse is one placed above the camera's top edge, at y greater than
        // orthographicSize.
        Assert.True(VerseY() > Camera.main.orthographicSize);

        // Switching to Russian at runtime brings the verse into view. Turning the page then plays
        // the voice of the new page.
        AppState.Instance.CurrentLang = MageAppUILang.ru;
        Player.Wait(1f);
        Assert.Contains("страница 6", Verse());
        Assert.True(VerseY() < Camera.main.orthographicSize);
        Player.Swipe("left", new Vector2(300, 500));
        Player.Wait(2f);
        Assert.True(AudioController.IsPlaying(Voice + 7));

        // Switching back to English stops that voice and moves the verse above the top edge again.
        AppState.Instance.CurrentLang = MageAppUILang.en;
        Player.Wait(0.5f);
        Assert.False(AudioController.IsPlaying(Voice + 7));
        Assert.True(VerseY() > Camera.main.orthographicSize);
        NoErrors();
    }

    [Fact]
    public void SoundVolumesStartFromThePrefsAndFollowTheSettings()
    {
        Host.SystemLanguage = SystemLanguage.Russian;
        // The CarSounds pref is read at start and sets the car volume to 0.4, while the voice
        // plays at volume 1.
        PlayerPrefs.SetFloat("CarSounds", 0.4f);
        Player.Start();
        Open("2");
        Assert.True(Logged("Sounds/Voice/2' volume 1"));
        Player.Wait(4f);
        Player.Tap("reader");
        Player.Wait(0.2f);
        Assert.True(Logged("Sounds/Cars/2' volume 0.4"));

        // A CarSounds setting changed with WithoutDelay applies from the next tap, which then
        // plays at 0.2.
        Messenger.Broadcast("ChangeSetting", EnumLibrary.SettingsEnum.CarSounds, 0.2f, EnumLibrary.ChangingSettingMode.WithoutDelay);
        Player.Wait(2f);
        Player.Tap("reader");
        Player.Wait(0.2f);
        Assert.True(Logged("Sounds/Cars/2' volume 0.2"));
        NoErrors();
    }

    [Fact]
    public void ShowAdShowsAnAdOnlyWhenItsTimeAndCountRulesAllow()
    {
        Player.Start();
        var ends = new System.Collections.Generic.List<bool>();
        Messenger.AddListener<bool>("endAd", ends.Add);

        // With the prefs at their start values, ShowAd true only answers endAd true and shows no
        // advertisement.
        Messenger.Broadcast("ShowAd", true);
        Assert.Equal(new[] { true }, ends);
        Assert.False(Logged("[Advertisement]"));

        // With no time gap and loopCount 2, the first ShowAd false answers at once without an ad.
        // The second shows an ad and resets numberOfReload to 0.
        PlayerPrefs.SetInt("timeBetweenAds", 0);
        PlayerPrefs.SetInt("onlyTimeMode", 0);
        PlayerPrefs.SetInt("loopCount", 2);
        PlayerPrefs.SetInt("numberOfReload", 0);
        Messenger.Broadcast("ShowAd", false);
        Assert.Equal(new[] { true, false }, ends);
        Messenger.Broadcast("ShowAd", false);
        Player.Wait(4f);
        Assert.True(Logged("[Advertisement] Show"));
        Assert.Equal(new[] { true, false, false }, ends);
        Assert.Equal(0, PlayerPrefs.GetInt("numberOfReload"));

        // With onlyTimeMode set to 1, the ad shows on the first call regardless of the count,
        // giving the fourth endAd.
        PlayerPrefs.SetInt("onlyTimeMode", 1);
        Host.Log.Clear();
        Messenger.Broadcast("ShowAd", true);
        Player.Wait(4f);
        Assert.True(Logged("[Advertisement] Show"));
        Assert.Equal(4, ends.Count);
        NoErrors();
    }
}
