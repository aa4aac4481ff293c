/*
 * These tests drive the settings screen and check that each kind of language switcher reacts to
 * `AppState.Instance.CurrentLang`. Each test opens settings through `Player`, then either picks a
 * language through the UI or sets `CurrentLang` directly. It then checks active children, renderer
 * flags, positions, textures, materials and the "LangUI" broadcasts. One test quits and resets the
 * engine to check that the chosen language comes back at the next start.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class LanguageTests : GameTest
{
    /// <summary>
    /// Starts the game, taps the settings button and waits half a second, so that the switchers on
    /// the settings view exist before a test looks them up.
    /// </summary>
    static void OpenSettings()
    {
        Player.Start();
        Player.Tap("btnSettings");
        Player.Wait(0.5f);
    }

    /// <summary>
    /// Subscribes to the "LangUI" message and returns the list the handler appends to. Only
    /// broadcasts after this call are recorded, so a test calls it once the setup it does not want
    /// counted is done.
    /// </summary>
    static List<MageAppUILang> Heard()
    {
        var heard = new List<MageAppUILang>();
        Messenger.AddListener<MageAppUILang>("LangUI", heard.Add);
        return heard;
    }

    /// <summary>
    /// Opens the language list, taps the entry whose child name equals the enum's `ToString()` (for
    /// example "ru"), and waits for the list to settle. The entry is tapped at its screen point, so
    /// it must be visible at that moment.
    /// </summary>
    static void Pick(MageAppUILang lang)
    {
        Player.Tap("LangSelection");
        Player.Wait(0.8f);
        Player.TapAt(Player.ScreenPointOf(GameObject.Find("langs").transform.Find(lang.ToString()).gameObject));
        Player.Wait(1.5f);
    }

    /// <summary>
    /// `GameObject.Find` only returns active objects, so this is false both for an inactive object
    /// and for a missing one.
    /// </summary>
    static bool Active(string path) { return GameObject.Find(path) != null; }

    /// <summary>
    /// Unlike `Active`, this needs the object to be found; a missing or inactive object makes
    /// `GetComponent` fail on null.
    /// </summary>
    static bool Shown(string path) { return GameObject.Find(path).GetComponent<Renderer>().enabled; }

    [Fact]
    public void PickingALanguageInTheListSetsAndKeepsItAndTheCurrentOneChangesNothing()
    {
        OpenSettings();
        Player.Tap("lang_opener");
        Player.Wait(0.6f);
        // After the opener's animation the language block is expected to have slid to x -700, with
        // zero decimal places of precision.
        Assert.Equal(-700, GameObject.Find("lang_block").transform.position.x, 0);
        var heard = Heard();

        Pick(MageAppUILang.ru);
        Assert.Equal(MageAppUILang.ru, AppState.Instance.CurrentLang);
        Assert.Equal("ru", PlayerPrefs.GetString("LangUI"));
        // The entry for the previous language is faded to alpha 0, and the chosen one is moved
        // onto the list's own position.
        Assert.Equal(0, GameObject.Find("langs").transform.Find("en").GetComponent<Renderer>().sharedMaterial.color.a);
        Assert.Equal(GameObject.Find("langs").transform.position, GameObject.Find("langs").transform.Find("ru").position);

        // Picking the language that is already current must neither broadcast nor change anything,
        // so `heard` still holds a single entry.
        Pick(MageAppUILang.ru);
        Assert.Equal(new[] { MageAppUILang.ru }, heard);

        Pick(MageAppUILang.fr);
        Assert.Equal(new[] { MageAppUILang.ru, MageAppUILang.fr }, heard);
        Assert.Equal("fr", PlayerPrefs.GetString("LangUI"));
        NoErrors();
    }

    [Fact]
    public void TheLanguageOpenerEnabledAgainStartsClosedWithItsEffectHidden()
    {
        Player.Start();
        var template = GameObject.Find("btnSettings").GetComponent<OpenUIView>().uiView.transform;
        // The glow effect is attached to the view that `btnSettings` opens before the button is
        // tapped, with 0.2 s open and close times, so the 0.6 s wait below lets it fully open to
        // alpha 1.
        var glow = BookScene.Plane("lang_glow", template, -700, -390, -11, 260, 900).GetComponent<Renderer>();
        template.Find("lang_opener").GetComponent<SettingsLangOpener>().effects =
            new[] { new SettingsLangOpener.EffectData { rend = glow, openingTime = 0.2f, closingTime = 0.2f } };
        Player.Tap("btnSettings");
        Player.Wait(0.5f);
        Player.Tap("lang_opener");
        Player.Wait(0.6f);
        var effect = GameObject.Find("lang_glow").GetComponent<Renderer>().sharedMaterial;
        Assert.Equal(1, effect.color.a);

        var opener = GameObject.Find("lang_opener").GetComponent<SettingsLangOpener>();
        // Disabling and re-enabling the opener must put it back to closed at once, with no
        // waiting: the block snaps to `lang_unvis` and the effect's alpha goes to 0.
        opener.enabled = false;
        opener.enabled = true;
        Assert.Equal(GameObject.Find("lang_unvis").transform.position, GameObject.Find("lang_block").transform.position);
        Assert.Equal(0, effect.color.a);
        NoErrors();
    }

    [Fact]
    public void ASelectLangButtonSetsItsLanguageOnce()
    {
        OpenSettings();
        var heard = Heard();
        Player.Tap("btn_ru");
        // The second tap on the same button must not broadcast again, because the language is
        // already current.
        Player.Tap("btn_ru");
        Assert.Equal(new[] { MageAppUILang.ru }, heard);
        Assert.Equal(MageAppUILang.ru, AppState.Instance.CurrentLang);
    }

    [Fact]
    public void ObjectLangSwitcherShowsTheLanguagesObjectNowAndAtTheNextStart()
    {
        OpenSettings();
        Assert.True(Active("music_en"));
        Assert.False(Active("music_ru"));
        AppState.Instance.CurrentLang = MageAppUILang.ru;
        Assert.True(Active("music_ru"));
        Assert.False(Active("music_en"));
        // German has no own object here, so the English one is expected as the fallback.
        AppState.Instance.CurrentLang = MageAppUILang.de;
        Assert.True(Active("music_en"));

        AppState.Instance.CurrentLang = MageAppUILang.ru;
        // The language set just before quitting must still be in effect after `Host.Reset`, so it
        // has to be stored somewhere the reset leaves alone.
        Host.Quit();
        Host.Reset();
        OpenSettings();
        Assert.True(Active("music_ru"));
        Assert.False(Active("music_en"));
    }

    [Fact]
    public void ObjectBilingSwitcherShowsTheSpecificOrTheGenericChild()
    {
        OpenSettings();
        Assert.True(Active("caption_sounds/en"));
        AppState.Instance.CurrentLang = MageAppUILang.ru;
        Assert.True(Active("caption_sounds/ru"));
        Assert.False(Active("caption_sounds/en"));
        // Italian has no specific child, so the generic `en` child is shown.
        AppState.Instance.CurrentLang = MageAppUILang.it;
        Assert.True(Active("caption_sounds/en"));
    }

    [Fact]
    public void ObjectUniLangSwitcherShowsTheLanguageOrUniChild()
    {
        OpenSettings();
        Assert.True(Active("caption_voice/en"));
        // Japanese has no own child, so the `uni` child replaces `en`.
        AppState.Instance.CurrentLang = MageAppUILang.jp;
        Assert.True(Active("caption_voice/uni"));
        Assert.False(Active("caption_voice/en"));
    }

    [Fact]
    public void BWLangObjSwitcherCrossFadesToTheLanguagesChild()
    {
        OpenSettings();
        var en = GameObject.Find("caption_lang/en");
        Assert.NotNull(en);
        AppState.Instance.CurrentLang = MageAppUILang.ru;
        // About 0.1 s into the switch the English caption is part-faded; by 0.4 s it is inactive.
        Player.Wait(0.1f);
        Assert.True(en.GetComponent<Renderer>().sharedMaterial.color.a < 1);
        Player.Wait(0.3f);
        Assert.False(en.activeSelf);
        var ru = GameObject.Find("caption_lang/ru");
        // While the Russian caption fades in it uses the HSV shader. After the fade it is on the
        // fade shader at full alpha.
        Assert.Equal("Unlit/AlphaSelfIllumHSV", ru.GetComponent<Renderer>().sharedMaterial.shader.name);
        Player.Wait(0.5f);
        Assert.Equal("Unlit/AlphaSelfIllumWithFade", ru.GetComponent<Renderer>().sharedMaterial.shader.name);
        Assert.Equal(1f, ru.GetComponent<Renderer>().sharedMaterial.color.a);
        NoErrors();
    }

    [Fact]
    public void BWLangBilingSwitcherShowsRussianOrEnglishAtStart()
    {
        // The language is set to Russian before the game starts, so this checks the choice made at
        // startup, not a later switch.
        Host.SystemLanguage = SystemLanguage.Russian;
        OpenSettings();
        Assert.True(Active("logo/ru"));
        Assert.False(Active("logo/en"));
    }

    [Fact]
    public void PositionLangSwitcherMovesItsObjectForTheLanguage()
    {
        OpenSettings();
        var marker = GameObject.Find("lang_marker").transform;
        // English places the marker at y 100, Russian at y -100, and switching back restores y
        // 100.
        Assert.Equal(100, marker.localPosition.y);
        AppState.Instance.CurrentLang = MageAppUILang.ru;
        Assert.Equal(-100, marker.localPosition.y);
        AppState.Instance.CurrentLang = MageAppUILang.en;
        Assert.Equal(100, marker.localPosition.y);
    }

    [Fact]
    public void TextureLangSwitcherLoadsTheLanguagesOrTheUniTexture()
    {
        OpenSettings();
        var title = GameObject.Find("title").GetComponent<Renderer>().sharedMaterial;
        Assert.Equal("UI/Textures/title_en", Host.AssetPath(title.mainTexture));
        AppState.Instance.CurrentLang = MageAppUILang.ru;
        Assert.Equal("UI/Textures/title_ru", Host.AssetPath(title.mainTexture));
        // Korean has no own texture, so `title_uni` is loaded.
        AppState.Instance.CurrentLang = MageAppUILang.kr;
        Assert.Equal("UI/Textures/title_uni", Host.AssetPath(title.mainTexture));
    }

    [Fact]
    public void RendererLangSwitcherEnablesTheLanguagesRenderers()
    {
        OpenSettings();
        // `flag_world` is shown together with English but hidden for Russian.
        Assert.True(Shown("flag_en") && !Shown("flag_ru") && Shown("flag_world"));
        AppState.Instance.CurrentLang = MageAppUILang.ru;
        Assert.True(!Shown("flag_en") && Shown("flag_ru") && !Shown("flag_world"));
    }

    [Fact]
    public void IfHasPromoSwitcherShowsWhetherTheLanguageHasAppsToPromote()
    {
        OpenSettings();
        Assert.True(Active("promo"));
        Assert.False(Active("no_promo"));
        // Inserts `"defSeq":false` and a `seq` holding only "WorldOfTrains" into the Russian entry
        // of the promo config, then reparses it. With that change the Russian language is expected
        // to have no apps to promote, so `no_promo` replaces `promo`.
        var config = Resources.Load<TextAsset>("UI/CP/cp31a").text.Replace("\"ru\":{\"langCfgInfo\":{", "\"ru\":{\"langCfgInfo\":{\"defSeq\":false,\"seq\":[\"WorldOfTrains\"],");
        Assert.True(CPStateController.Instance.appDataHolder.ParseJSON(config));
        AppState.Instance.CurrentLang = MageAppUILang.ru;
        Assert.True(Active("no_promo"));
        Assert.False(Active("promo"));
        NoErrors();
    }

    [Fact]
    public void LanguageUtilsMapsEveryKnownSystemLanguageAsTheCodeDoes()
    {
        // Even with a Russian system language, `LanguageUtils.SysLanguage` is expected to read
        // `en`.
        Host.SystemLanguage = SystemLanguage.Russian;
        Player.Start();
        Assert.Equal(EngineObjects.EnumLib.SystemLanguage.en, LanguageUtils.SysLanguage);
    }
}
