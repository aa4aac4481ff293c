/*
 * Tests for start-up and shared services: which auto-created service objects exist for a full or
 * lite start, camera size and device class for a screen size, how the UI language is picked and
 * stored, default AppSettings values, the screen sleep timeout around a screen change, and small
 * utility types. Each test runs on a fresh host, and Host.Reset starts a new run inside a test.
 */
using System.Collections.Generic;
using Beldero.Utils;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void StartUpCreatesTheServicesAndFitsTheCameraToTheScreen()
    {
        int stabilized = 0;
        var packs = new List<PacksManager.NamesEnum>();
        // Counts the stabilized-camera messages; one start must send exactly one.
        Messenger.AddListener("CameraIsStabilizied", () => stabilized++);
        // Records each activated pack; a plain start should activate only the free pack.
        Messenger.AddListener<PacksManager.NamesEnum, TouchManager.TouchType>("ActivateNewPack", (p, t) => packs.Add(p));
        Player.Start(1024, 768);
        foreach (var name in new[] { "_auto_AppState", "_auto_AppDomainController", "_auto_CPStateController" })
            Assert.NotNull(GameObject.Find(name));
        // The GFV controller is absent on a full start and present on the lite start below.
        Assert.Null(GameObject.Find("_auto_GFVController"));
        // At 1024x768 the orthographic size equals the screen height and the device counts as big;
        // 1136x640 gives 680, a 16:9 aspect and a small device.
        Assert.Equal(768, Camera.main.orthographicSize);
        Assert.Equal(DeviceInterfaceType.BigDevice, CamerasManager.DeviceType);
        Assert.Equal(1, stabilized);
        Assert.Equal(new[] { PacksManager.FreePack }, packs);
        NoErrors();

        Host.Reset();
        Player.Start(1136, 640, lite: true);
        Assert.Equal(680, Camera.main.orthographicSize);
        Assert.Equal(DeviceAspectRatio.SixteenToNine, CamerasManager.DeviceAspect);
        Assert.Equal(DeviceInterfaceType.SmallDevice, CamerasManager.DeviceType);
        Assert.NotNull(GameObject.Find("_auto_GFVController"));
        Assert.NotNull(GameObject.Find("_auto_FVTSwitchAppController"));
        NoErrors();
    }

    [Fact]
    public void TheUILanguageComesFromThePrefsElseTheSupportedSystemLanguage()
    {
        // With the host's default system language, English is chosen.
        Assert.Equal(MageAppUILang.en, AppState.Instance.CurrentLang);

        Host.Reset();
        Host.SystemLanguage = SystemLanguage.Russian;
        Assert.Equal(MageAppUILang.ru, AppState.Instance.CurrentLang);

        Host.Reset();
        Host.SystemLanguage = SystemLanguage.French;
        Assert.Equal(MageAppUILang.fr, AppState.Instance.CurrentLang);

        Host.Reset();
        Host.SystemLanguage = SystemLanguage.French;
        // Turning off French support makes a French system fall back to English.
        AppSettings.Instance.UI.SupportedLang[MageAppUILang.fr] = false;
        Assert.Equal(MageAppUILang.en, AppState.Instance.CurrentLang);

        var heard = new List<MageAppUILang>();
        Messenger.AddListener<MageAppUILang>("LangUI", heard.Add);
        // Setting the language sends one "LangUI" message and stores its code under the "LangUI"
        // pref.
        AppState.Instance.CurrentLang = MageAppUILang.ru;
        Assert.Equal(new[] { MageAppUILang.ru }, heard);

        Host.Reset();
        // After a reset the stored pref is read back and chosen as the language.
        Assert.Equal("ru", PlayerPrefs.GetString("LangUI", ""));
        Assert.Equal(MageAppUILang.ru, AppState.Instance.CurrentLang);
    }

    [Fact]
    public void AppSettingsAnswersItsDerivedValuesFromItsDefaults()
    {
        var settings = AppSettings.Instance;
        Assert.Equal("com.ixlevan.dummy", settings.appInfo.BundleIdentifier);
        Assert.Equal("market://details?id=com.ixlevan.dummy", settings.appInfo.GetUriInStore());
        Assert.Equal("market://details?id=com.ixlevan.*", settings.appInfo.GetFullVersionUri());
        Assert.Equal("UI/Sounds/SingleClick", settings.UI.UriClick);
        Assert.Equal(10, settings.thisApp.pagesInPack);
        Assert.Equal(1, settings.Scene.MainIndex);
        Assert.Equal(0.5f, settings.Effect.fading.duration);
    }

    [Fact]
    public void AScreenChangeKeepsTheScreenOnThenHandsItsSleepBackToTheSystem()
    {
        Player.Start();
        Host.Log.Clear();
        Player.Tap("3");
        // A screen change logs the system setting first and then never-sleep, in that order.
        Assert.Equal(new[] { "[Screen] sleepTimeout SystemSetting", "[Screen] sleepTimeout NeverSleep" }, Host.Log.FindAll(l => l.StartsWith("[Screen]")));
        // The screen stays awake until somewhere between 11.9 s and 12.1 s after the change, then
        // the system setting is restored.
        Host.RunFor(11.9f);
        Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);
        Host.RunFor(0.2f);
        Assert.Equal(SleepTimeout.SystemSetting, Screen.sleepTimeout);
        NoErrors();
    }

    /// <summary>
    /// Marked for auto-creation, so reading Instance is expected to build an active object and then
    /// return that same one.
    /// </summary>
    [MonoBehaviourSingleton(auto_create: true, dont_destroy_on_load: true)]
    class AutoSingleton : MonoBehaviourSingleton<AutoSingleton> { }

    class GlobalOne : GlobalSingletonBehavior<GlobalOne> { }

    [Fact]
    public void TheUtilityClassesWorkWhenCalled()
    {
        var holder = new GameObject("holder").AddComponent<AppSetingsHolder>();
        Assert.Same(AppSettings.Instance, holder.appSettings);

        // The triangles (0,1,2) and (2,1,3) share the edge 1-2; the expected result is the four
        // other edges, without 1-2 in either direction.
        var boundary = GraphMesh.CreateEdgesOfRank(new[] { 0, 1, 2, 2, 1, 3 }, 1, 1);
        Assert.Equal(4, boundary.edges.Count);
        Assert.DoesNotContain(boundary.edges, e => (e.v0.id == 1 && e.v1.id == 2) || (e.v0.id == 2 && e.v1.id == 1));

        // Boxed<int> converts from and back to int without explicit construction.
        Boxed<int> boxed = 7;
        Assert.Equal(7, (int)boxed);

        var single = AutoSingleton.Instance;
        Assert.NotNull(single);
        Assert.Same(single, AutoSingleton.Instance);
        Assert.True(single.gameObject.activeSelf);

        var global = GlobalOne.Instance;
        Assert.Same(global, GlobalOne.Instance);
        // Reading Instance twice must leave exactly one GlobalOne in the scene.
        Assert.Single(Object.FindObjectsOfType<GlobalOne>());
        NoErrors();
    }
}
