// The language part of the settings view: the opener that slides the language list in, the list itself
// (LangSelection, one choice per language), a button for Russian, and the settings' captions that follow the
// language, one of each switcher kind.
using System.Collections.Generic;
using UnityEngine;

public static partial class BookScene
{
    /// <summary>
    /// Eleven languages in one order, used for three things: naming the choice planes under
    /// "langs", naming the planes under "caption_lang", and filling LangSelection.langOrder. Each
    /// plane takes its name from the language's ToString.
    /// </summary>
    static readonly MageAppUILang[] LangOrder =
    {
        MageAppUILang.en, MageAppUILang.ru, MageAppUILang.jp, MageAppUILang.fr, MageAppUILang.sp, MageAppUILang.it,
        MageAppUILang.pt, MageAppUILang.de, MageAppUILang.cn, MageAppUILang.kr, MageAppUILang.tr,
    };

    /// <summary>
    /// Called by Settings with the settings view, so every object placed under view here opens and
    /// closes with that view's copy.
    /// </summary>
    static void Language(Transform view)
    {
        // The block starts at x = -700, the same spot as the "lang_vis" node that the opener gets
        // as visTr below.
        var block = Node("lang_block", view, -700, 0, -10);
        var selection = Node("LangSelection", block.transform);
        // The selection gets two box colliders. This first one is 220 x 70 at the selection's
        // origin.
        selection.AddComponent<BoxCollider>().size = new Vector3(220, 70, 0);
        // This second collider is centred 390 units down and is 860 tall, so it spans from +40 to
        // -820. That matches the 840-tall form_center plane, also centred at -390.
        var list = selection.AddComponent<BoxCollider>();
        list.center = new Vector3(10, -390, 0);
        list.size = new Vector3(260, 860, 0);
        // At local z = 1 the form sits behind the selection's choice planes, which are at z = -1
        // under "langs".
        var form = Node("form", block.transform, 0, 0, 1);
        var lang = selection.AddComponent<LangSelection>();
        lang.formTopRend = Plane("form_top", form.transform, 0, 40, 0, 240, 20).GetComponent<Renderer>();
        lang.formCenterRend = Plane("form_center", form.transform, 0, -390, 0, 240, 840).GetComponent<Renderer>();
        lang.formBottomTr = Plane("form_bottom", form.transform, 0, -40, 0, 240, 20).transform;
        lang.langsPTr = Node("langs", selection.transform, 0, 0, -1).transform;
        // Every choice plane is made at the same local spot and size, 200 x 60. Placing them apart
        // is left to the components.
        foreach (var l in LangOrder) Plane(l.ToString(), lang.langsPTr, 0, 0, 0, 200, 60);
        lang.langOrder = LangOrder;
        // The locker covers the list area, 300 x 900 around y = -390. It is made inactive and
        // handed to LangSelection.
        var locker = Node("lang_locker", block.transform, 0, -390, -5);
        locker.AddComponent<BoxCollider>().size = new Vector3(300, 900, 0);
        locker.SetActive(false);
        lang.lockerObj = locker;

        // Unlike lang_locker, this 240 x 80 locker over the selection's 70-tall collider is left
        // active. It is handed to the opener.
        var selectLocker = Node("lang_select_locker", block.transform, 0, 0, -6);
        selectLocker.AddComponent<BoxCollider>().size = new Vector3(240, 80, 0);
        // The opener is a touchable plane on the view, not on the block.
        var opener = Plane("lang_opener", view, -900, 100, -2, 100, 100, null, true).AddComponent<SettingsLangOpener>();
        opener.blocks = new[]
        {
            new SettingsLangOpener.BlockData
            {
                // The block moves between two nodes at the same y and z: "lang_vis" at x = -700
                // and "lang_unvis" at x = -1500.
                parentTr = block.transform,
                visTr = Node("lang_vis", view, -700, 0, -10).transform,
                unvisTr = Node("lang_unvis", view, -1500, 0, -10).transform,
            },
        };
        // The opener gets an empty array, not null, so it has no effects to run.
        opener.effects = new SettingsLangOpener.EffectData[0];
        // The chained assignment sets both the opening time and the closing time to 0.4 seconds.
        opener.openingTime = opener.closingTime = 0.4f;
        opener.selectLockerObj = selectLocker;

        Plane("btn_ru", view, -900, -100, -2, 100, 60, null, true).AddComponent<SelectLangButton>().lang = MageAppUILang.ru;

        // the captions
        Plane("title", view, 300, 130, -2, 300, 60).AddComponent<TextureLangSwitcher>().uniMode = true;

        var music = Node("caption_music", view, -420, 100, -2);
        music.AddComponent<ObjectLangSwitcher>().settings = new ObjectLangSwitcher.ObjectLangSwitcherSettings
        {
            langObjects = new Dictionary<MageAppUILang, GameObject>
            {
                { MageAppUILang.en, Plane("music_en", music.transform, 0, 0, 0, 120, 40) },
                { MageAppUILang.ru, Plane("music_ru", music.transform, 0, 0, 0, 120, 40) },
            },
        };
        var sounds = Node("caption_sounds", view, -420, 10, -2);
        Plane("ru", sounds.transform, 0, 0, 0, 120, 40);
        Plane("en", sounds.transform, 0, 0, 0, 120, 40);
        var biling = sounds.AddComponent<ObjectBilingSwitcher>();
        biling.specificLang = MageAppUILang.ru;
        biling.genericLang = MageAppUILang.en;
        var voice = Node("caption_voice", view, -420, -80, -2);
        // Three children named "en", "ru" and "uni", while the specific languages listed are only
        // en and ru.
        foreach (var n in new[] { "en", "ru", "uni" }) Plane(n, voice.transform, 0, 0, 0, 120, 40);
        voice.AddComponent<ObjectUniLangSwitcher>().specificLang = new[] { MageAppUILang.en, MageAppUILang.ru };
        var caption = Node("caption_lang", view, -900, 30, -2);
        foreach (var l in LangOrder) Plane(l.ToString(), caption.transform, 0, 0, 0, 100, 30);
        caption.AddComponent<BWLangObjSwitcher>();
        var logo = Node("logo", view, 400, 60, -2);
        Plane("ru", logo.transform, 0, 0, 0, 200, 60);
        Plane("en", logo.transform, 0, 0, 0, 200, 60);
        logo.AddComponent<BWLangBilingSwitcher>();
        // The marker's key none holds its starting position, and ru holds a spot 200 units lower,
        // level with btn_ru at y = -100.
        var marker = Plane("lang_marker", view, -820, 100, -3, 20, 20).AddComponent<PositionLangSwitcher>();
        marker.localPositions = new PositionLangSwitcher.PositionLangSwitcherSettings
        {
            positions = new Dictionary<MageAppUILang, Vector3> { { MageAppUILang.none, new Vector3(-820, 100, -3) }, { MageAppUILang.ru, new Vector3(-820, -100, -3) } },
        };
        var flags = Node("flags", view, 200, -100, -2);
        // "flag_world" appears only in the deactivate map, under ru.
        var flagsSwitcher = flags.AddComponent<RendererLangSwitcher>();
        flagsSwitcher.settings = new RendererLangSwitcher.RendererLangSwitcherSettings
        {
            activateRendererCurrLang = new Dictionary<MageAppUILang, GameObject>
            {
                { MageAppUILang.en, Plane("flag_en", flags.transform, 0, 0, 0, 60, 40) },
                { MageAppUILang.ru, Plane("flag_ru", flags.transform, 0, 0, 0, 60, 40) },
            },
            deactivateRendererCurrLang = new Dictionary<MageAppUILang, GameObject> { { MageAppUILang.ru, Plane("flag_world", flags.transform, 0, 0, 0, 60, 40) } },
        };
        var promo = Node("more_apps", view, 200, 60, -2);
        var ifPromo = promo.AddComponent<IfHasPromoSwitcher>();
        ifPromo.trueObj = Plane("no_promo", promo.transform, 0, 0, 0, 80, 40);
        ifPromo.falseObj = Plane("promo", promo.transform, 0, 0, 0, 80, 40);

        // LanguageUtils is made at the scene root, outside the settings view.
        Node("LanguageUtils", null).AddComponent<LanguageUtils>();
    }
}
