using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class CrossPromoTests : GameTest
{
    // no test reaches an outside host: unless a test serves content, the game's requests go to a closed loopback port
    const string NoServer = "http://127.0.0.1:9";
    [ModuleInitializer] internal static void NoOutsideHosts() { Host.HttpProxy = NoServer; }

    string _root;

    // the content server on a free loopback port, serving www/ or a copy of it with some files replaced
    void Serve(params string[] fileAndText)
    {
        _root = ContentServer.DefaultRoot;
        if (fileAndText.Length > 0)
        {
            _root = Path.Combine(DataPath, "www");
            foreach (var f in Directory.GetFiles(ContentServer.DefaultRoot, "*", SearchOption.AllDirectories))
            {
                var to = Path.Combine(_root, Path.GetRelativePath(ContentServer.DefaultRoot, f));
                Directory.CreateDirectory(Path.GetDirectoryName(to));
                File.Copy(f, to);
            }
            for (int i = 0; i < fileAndText.Length; i += 2) Put(fileAndText[i], fileAndText[i + 1]);
        }
        Host.HttpProxy = "http://127.0.0.1:" + ContentServer.Start(_root);
    }

    void Put(string file, string text)
    {
        var path = Path.Combine(_root, file);
        if (text == null) File.Delete(path);
        else File.WriteAllText(path, text);
    }

    const string Config = "u.cyredor.com/UI/CP/Android/cp31a.json", Ads = "config.example/App/Android/WorldOfCarsLite/AdsShower.json";

    public override void Dispose()
    {
        ContentServer.Stop();
        Host.HttpProxy = NoServer;
        base.Dispose();
    }

    // frames until the condition holds, letting the requests' threads run
    static void Until(Func<bool> done, int frames = 6000)
    {
        for (int i = 0; !done(); i++)
        {
            Assert.True(i < frames, "not done in " + frames + " frames");
            Host.Step();
            Thread.Sleep(1);
        }
    }

    static Animator Stamp() { return GameObject.Find("CPAppStamp").GetComponent<Animator>(); }
    static bool StampIn(string state) { return Stamp().GetCurrentAnimatorStateInfo(0).IsName(state); }
    static Texture Icon() { return GameObject.Find("CPAppStamp/icon").GetComponent<Renderer>().material.mainTexture; }
    static string Text(string path) { return GameObject.Find(path).GetComponent<TextMesh>().text; }
    static bool Active(string name) { return GameObject.Find(name) != null; }

    static void OpenView()
    {
        Player.Start();
        Until(() => StampIn("shownStamp"));
        Player.Tap("CPAppStamp");
        Assert.True(AppState.Instance.IsShowParentalGate);
        Player.Swipe2("down");
        Player.Wait(2f);
    }

    [Fact]
    public void TheBackgroundUpdateDownloadsTheConfigAndImagesAndTheStampShowsTheNewApps()
    {
        Serve();
        int stampUpdates = 0;
        Messenger.AddListener("mg_cpStampUpdate", () => stampUpdates++);
        Player.Start();
        Until(() => PlayerPrefs.GetInt("mg_CP31_ActiveUpdate") == 1 && Icon().width == 4);
        var folder = Path.Combine(DataPath, "Full/UI/CP/1");
        Assert.True(File.Exists(Path.Combine(folder, "cp31a.json")));
        foreach (var image in new[] { "WorldOfShips", "WorldOfTrains", "WorldOfAnimals", "WorldOfShips_hot", "WorldOfShips_shot" })
            Assert.True(File.Exists(Path.Combine(folder, image + ".png")), image);
        var cp = CPStateController.Instance;
        Assert.Equal("1.31.2.1", cp.appDataHolder.BundleId);
        Assert.Equal("WorldOfShips", cp.appDataHolder.ActiveStampBundle);
        Assert.Equal(DLCLoader.LoadingState.Ready, cp.UpdateState);
        Assert.Null(Host.AssetPath(Icon()));
        Assert.Equal(1, stampUpdates);
        NoErrors();
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void WithTheServerDownOrABrokenConfigTheBuiltInDataStaysAndTheLogSaysWhy(bool broken)
    {
        if (broken) Serve(Config, "{\"BundleId\":\"1.31.9.9\",\"cfgInfo\":");
        Player.Start();
        Until(() => Logged("CPAppInfoLoader: gave up after 5 retries"), 12000);
        Assert.True(Logged(broken ? "[WWW] http://u.cyredor.com/UI/CP/Android/cp31a.json: 33 bytes" : "[WWW] http://u.cyredor.com/UI/CP/Android/cp31a.json: Connection refused"));
        Assert.True(Logged("CPAppInfoLoader: http://u.cyredor.com/UI/CP/Android/cp31a.json failed"));
        Assert.True(Logged("CPAppInfoLoader: retry 5 of 5 in 5 s"));
        Player.Wait(0.5f);
        Assert.Equal(0, CPStateController.Instance.ActiveUpdate);
        Assert.Equal(DLCLoader.LoadingState.Ready, CPStateController.Instance.UpdateState);
        Assert.Equal("1.31.1.1", CPStateController.Instance.appDataHolder.BundleId);
        Assert.StartsWith("UI/CP/World", Host.AssetPath(Icon()));
        Assert.False(Active("_auto_CPAppInfoLoader"));
        Assert.False(File.Exists(Path.Combine(DataPath, "Full/UI/CP/1/cp31a.json")));
        NoErrors();
    }

    [Fact]
    public void TheStampShowsAtTheBottomRightCornerBouncesAndChangesItsIconAfterEachHideCycle()
    {
        Player.Start();
        Until(() => StampIn("shownStamp"));
        Assert.Equal(new Vector3(906, -712, -80), GameObject.Find("CPStamp").transform.position);
        Assert.Equal("UI/CP/WorldOfTrains", Host.AssetPath(Icon()));
        Until(() => StampIn("bounceStamp"), 1200);
        Until(() => StampIn("shownStamp"));
        Until(() => StampIn("hiddenStamp"), 1200);
        Until(() => Host.AssetPath(Icon()) != "UI/CP/WorldOfTrains", 120);
        Assert.Contains(Host.AssetPath(Icon()), new[] { "UI/CP/WorldOfAnimals", "UI/CP/WorldOfPlanes" });
        Until(() => StampIn("shownStamp"));
        Until(() => StampIn("hiddenStamp"), 1200);
        Until(() => Host.AssetPath(Icon()) == "UI/CP/WorldOfTrains", 120);
        NoErrors();
    }

    [Fact]
    public void WithCrossPromotionDisabledThereIsNoStampAndNoDownload()
    {
        AppSettings.Instance.CP.disable = true;
        Player.Start();
        Assert.False(Active("CPAppStamp"));
        Assert.False(Logged("cp31a.json"));
        NoErrors();
    }

    [Fact]
    public void TheStampOpensTheViewBehindTheGateWithATilePerAppThatOpensItsStorePage()
    {
        OpenView();
        Assert.NotNull(GameObject.Find("_fvtAuto_MgScreenFader").GetComponent<GUITexture>());
        Assert.True(Active("CPUIViewControl"));
        Assert.False(Active("top_bar") || Active("previews") || Active("bottom_bar"));
        Assert.False(Stamp().GetBool("isShowing"));
        var apps = new[] { "WorldOfTrains", "WorldOfAnimals", "WorldOfPlanes" };
        for (int i = 0; i < apps.Length; i++)
        {
            Assert.Equal(apps[i].Replace("WorldOf", "World of "), Text("CPAppItem" + i + "/AppItem/textTitle"));
            Assert.Equal("A picture book for kids", Text("CPAppItem" + i + "/AppItem/textDescript"));
            Assert.Equal("UI/CP/" + apps[i], Host.AssetPath(GameObject.Find("CPAppItem" + i + "/AppItem/icon").GetComponent<Renderer>().material.mainTexture));
        }
        Assert.Equal("World of Trains", Text("AppHot/textHot"));
        Assert.Equal("UI/CP/WorldOfTrains_hot", Host.AssetPath(GameObject.Find("iconHot").GetComponent<Renderer>().material.mainTexture));

        Player.Tap("AppHot");
        Assert.True(Logged("[OpenURL] market://details?id=com.cyredor.a.WorldOfTrainsLite"));
        var list = GameObject.Find("AppItemController").transform;
        Player.DragAt(new Vector2(512, 200), new Vector2(512, 300));
        Player.Wait(2f);
        Assert.InRange(list.localPosition.y, 100, 244);
        Player.Tap("CPAppItem1/AppItem");
        Assert.True(Logged("[OpenURL] market://details?id=com.cyredor.a.WorldOfAnimalsLite"));
        NoErrors();
    }

    [Fact]
    public void InALanguageWithoutFullSupportTheStampOpensTheDevelopersPageBehindTheQuizGate()
    {
        Player.Start();
        AppState.Instance.CurrentLang = MageAppUILang.fr;
        Until(() => StampIn("shownStamp"));
        Player.Tap("CPAppStamp");
        Player.TapAt(Player.ScreenPointOf(Answer(true)));
        Assert.True(Logged("[OpenURL] https://play.google.com/store/apps/dev?id=DEVELOPER_ID"));
        Player.Wait(1f);
        Assert.False(Active("CPUIViewControl"));
        NoErrors();
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void TheCloseButtonOrEscapeBringsTheMainScreenBack(bool escape)
    {
        OpenView();
        if (escape) Player.Key(KeyCode.Escape);
        else Player.Tap("btnClose");
        Assert.True(Logged("[Analytics] CPUIViewManager {action: close, bundleId: none}"));
        Player.Wait(1.5f);
        Assert.False(Active("CPUIViewControl"));
        Assert.True(Active("top_bar") && Active("previews") && Active("bottom_bar"));
        Assert.True(Stamp().GetBool("isShowing"));
        Assert.False(AppState.Instance.IsShowUIView || AppState.Instance.lockWidgets);
        Player.Tap("3");
        Player.Wait(3f);
        Assert.True(Logged("[Audio] Content/01_Na_doroge/Sounds/Cars/3"));
        NoErrors();
    }

    [Fact]
    public void ALanguageSwitchChangesTheStampsIconAndTheViewsTexts()
    {
        Player.Start();
        Until(() => StampIn("shownStamp"));
        AppState.Instance.CurrentLang = MageAppUILang.ru;
        Host.Step();
        Assert.Equal("UI/CP/WorldOfAnimals", Host.AssetPath(Icon()));
        Player.Tap("CPAppStamp");
        Player.Swipe2("down");
        Player.Wait(2f);
        Assert.Equal("Мир животных", Text("AppHot/textHot"));
        Assert.Equal(new[] { "Мир животных", "Мир поездов", "Мир самолётов" },
            new[] { Text("CPAppItem0/AppItem/textTitle"), Text("CPAppItem1/AppItem/textTitle"), Text("CPAppItem2/AppItem/textTitle") });
        Player.Tap("btnClose");
        Player.Wait(1.5f);
        AppState.Instance.CurrentLang = MageAppUILang.en;
        Host.Step();
        Assert.Equal("UI/CP/WorldOfTrains", Host.AssetPath(Icon()));
        NoErrors();
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void TheAdFrequencyConfigLandsInThePrefsAndABrokenOneGivesTheDefaults(bool broken)
    {
        if (broken) Serve(Ads, "<html>");
        else Serve();
        PlayerPrefs.SetInt("loopCount", 7);
        PlayerPrefs.SetInt("timeBetweenAds", 9);
        PlayerPrefs.SetInt("onlyTimeMode", 0);
        Player.Start();
        Until(() => Logged("Parse ok"));
        Assert.False(Logged("Parser error"));
        Assert.Equal(broken ? new[] { 5, 0, 0 } : new[] { 3, 2, 1 },
            new[] { PlayerPrefs.GetInt("loopCount"), PlayerPrefs.GetInt("timeBetweenAds"), PlayerPrefs.GetInt("onlyTimeMode") });
        NoErrors();
    }

    [Fact]
    public void ALoaderRetriesAfterAnErrorThenCompletesAndGoes()
    {
        Serve(Ads, null);
        Player.Start();
        Until(() => Logged("RZ_RateLoader: retry 1 of 5 in 5 s"));
        Assert.True(Logged("[WWW] http://config.example/App/Android/WorldOfCarsLite/AdsShower.json: 404 Not Found"));
        Put(Ads, "{\"loopCount\":0,\"timeBetweenAds\":4,\"onlyTimeMode\":false}");
        Until(() => !Active("_auto_RZ_RateLoader"));
        Assert.False(Logged("RZ_RateLoader: retry 2"));
        Assert.Equal(new[] { 5, 4, 0 }, new[] { PlayerPrefs.GetInt("loopCount"), PlayerPrefs.GetInt("timeBetweenAds"), PlayerPrefs.GetInt("onlyTimeMode") });
        Host.Log.Clear();
        RZ_RateLoader.Run("http://config.example/App/Android/WorldOfCarsLite/AdsShower.json");
        Assert.True(Logged("Run http://config.example"));
        NoErrors();
    }

    [Fact]
    public void AConfigWithoutTheCurrentLanguageTakesTheDefaultOnesTextsAndOneWithoutItIsRefused()
    {
        Player.Start();
        AppState.Instance.CurrentLang = MageAppUILang.ru;
        string app = "{\"iLabel\":\"f2\",\"app\":{\"h1\":\"Ships\"}}";
        string cfg = "{\"BundleId\":\"1.31.3.1\",\"cfgInfo\":{\"seq\":[\"A\",\"B\"],\"apps\":{\"A\":{\"appId\":\"x.a\"},\"B\":{\"appId\":\"x.b\"}}},";
        var holder = CP31AppDataHolder.CreateInstance(cfg + "\"en\":{\"langCfgInfo\":{\"apps\":{\"A\":" + app + "}}}}");
        Assert.Equal(new[] { "A", "B" }, holder.Apps.ConvertAll(a => a.shortBundleId));
        Assert.Equal("Ships", holder.Apps[0].langInfo.appText.h1);
        Assert.Equal("f2", holder.Apps[0].langInfo.iconLabel);
        Assert.Equal(2, holder.Apps[0].langInfo.parsedCode);
        Assert.Equal(0, holder.Apps[1].langInfo.parsedCode);
        Assert.Equal("market://details?id=x.b", holder.Apps[1].uriInStore);
        Assert.Null(CP31AppDataHolder.CreateInstance(cfg + "\"ru\":{\"langCfgInfo\":{\"apps\":{\"A\":" + app + "}}}}"));
        Assert.Null(CP31AppDataHolder.CreateInstance("{\"ru\":{}}"));
        NoErrors();
    }

    [Fact]
    public void TheListScrollsOnlyAQuarterScreenPastItsEndsAndEasesBackInside()
    {
        OpenView();
        var list = GameObject.Find("AppItemController").transform;
        Host.TouchDown(512, 100);
        Host.Step(2);
        for (int y = 110; y <= 600; y += 10) { Host.TouchMove(512, y); Host.Step(); }
        Assert.Equal(244 + 96, list.localPosition.y, 1);
        Host.TouchUp(512, 600);
        Player.Wait(2f);
        Assert.Equal(244, list.localPosition.y, 1);
        Host.TouchDown(512, 600);
        Host.Step(2);
        for (int y = 590; y >= 60; y -= 10) { Host.TouchMove(512, y); Host.Step(); }
        Assert.Equal(-96, list.localPosition.y, 1);
        Host.TouchUp(512, 60);
        Player.Wait(2f);
        Assert.Equal(0, list.localPosition.y, 1);
        NoErrors();
    }
}
