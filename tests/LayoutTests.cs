using System.Collections.Generic;
using Mage.Effects;
using MageTools;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class LayoutTests : GameTest
{
    /// <summary>
    /// World-space renderer bounds; throws if the named object is not found or is inactive.
    /// </summary>
    static Bounds Box(string name) { return GameObject.Find(name).GetComponent<Renderer>().bounds; }

    static float Alpha(GameObject g) { return g.GetComponent<Renderer>().sharedMaterial.color.a; }

    // the main camera's view in world units: left, right, bottom, top
    static Vector4 View()
    {
        var cam = Camera.main;
        // Half-width is half-height times aspect; for example, a half-height of 680 on 1136×640
        // gives 680 × 1.775 = 1207 units each side of the camera's x.
        float hw = cam.orthographicSize * cam.aspect, y = cam.transform.position.y;
        return new Vector4(cam.transform.position.x - hw, cam.transform.position.x + hw, y - cam.orthographicSize, y + cam.orthographicSize);
    }

    static UIViewRecognizer Recognizer() { return Object.FindObjectOfType<UIViewRecognizer>(); }

    // a 16:9 screen, its main camera 680 units half-height, centred at y 88
    static void AnchorScreen()
    {
        // The camera stays at x 0, so the view spans x -1207..1207 and y -592..768.
        Host.SetScreen(1136, 640);
        var camObj = BookScene.Node("Main Camera", null, 0, 88, -100);
        camObj.tag = "MainCamera";
        var cam = camObj.AddComponent<Camera>();
        cam.orthographic = true;
        cam.orthographicSize = 680;
    }

    /// <summary>
    /// `stripScale` and `containerScale` are the strip panel's and the UI container's expected x
    /// scales at each resolution, checked to three decimals.
    /// </summary>
    [Theory]
    [InlineData(1024, 768, 0.889f, 1f)]
    [InlineData(960, 640, 1f, 680f / 768)]
    [InlineData(1136, 640, 1f, 680f / 768)]
    public void EachLayoutHelperFitsItsObjectToTheAspect(int width, int height, float stripScale, float containerScale)
    {
        Player.Start(width, height);
        var ui = GameObject.Find("UICamera").GetComponent<Camera>();
        Assert.Equal(768, ui.orthographicSize);
        Assert.Equal(stripScale, GameObject.Find("strip_panel").transform.localScale.x, 3);
        // The strip's back stretches to the UI camera's full width, 2 × 768 × aspect, and its
        // frame's edges sit on the two arrow objects.
        Assert.Equal(2 * 768 * ui.aspect, Box("strip_back").size.x, 0);
        Assert.Equal(GameObject.Find("strip_left").transform.position.x, Box("strip_frame").min.x, 1);
        Assert.Equal(GameObject.Find("strip_right").transform.position.x, Box("strip_frame").max.x, 1);
        var view = View();
        var bg = Box("background");
        Assert.True(bg.min.x <= view.x && bg.max.x >= view.y && bg.min.y <= view.z && bg.max.y >= view.w);
        Player.Tap("pack_07_Promo");
        Player.Wait(1.5f);
        // After opening the promo pack, the bottom of `Btn` must not fall below the view's bottom
        // edge.
        Assert.True(Box("Btn").min.y >= view.z);

        Player.Key(KeyCode.Escape);
        Player.Wait(0.5f);
        // The exit view's container scales with the main camera. At 680 it is 680/768 on the wider
        // screens, and setting the camera to 600 below makes it 600/768.
        Assert.Equal(containerScale, AppState.Instance.UIContainer.transform.localScale.x, 3);
        Assert.True(Box("tileItem0").max.y >= view.w - 0.1f);
        Assert.True(Box("tileItem" + (GameObject.Find("exit_tiles").transform.childCount - 1)).min.y <= view.z + 0.1f);
        // The close button sits 40 scaled units in from the view's right and top edges; for
        // example, at 680/768 that inset is about 35.4 units.
        Assert.Equal(view.y - 40 * containerScale, Box("btnExitClose").max.x, 1);
        Assert.Equal(view.w - 40 * containerScale, Box("btnExitClose").max.y, 1);
        Assert.Equal((view.z + view.w) / 2, Box("exit_panel").center.y, 1);

        // the container follows the camera, the stretched frame its arrows
        Camera.main.orthographicSize = 600;
        // Moving the right arrow after layout checks that the frame keeps following it later, not
        // only at start.
        GameObject.Find("strip_right").transform.position += new Vector3(100, 0, 0);
        Player.Wait(0.1f);
        Assert.Equal(600f / 768, AppState.Instance.UIContainer.transform.localScale.x, 3);
        Assert.Equal(GameObject.Find("strip_right").transform.position.x, Box("strip_frame").max.x, 1);

        NoErrors();
    }

    [Fact]
    public void TheUIScalerThatAlsoPlacesItsRootKeepsItsXAndZ()
    {
        Player.Start(1024, 768);
        var ui = GameObject.Find("UICamera");
        var panel = BookScene.Node("panel", ui.transform, 50, -700, 100);
        panel.SetActive(false);
        var scaler = panel.AddComponent<UIViewScaler>();
        scaler.workCamera = ui.GetComponent<Camera>();
        // The content is 2304 wide. A 4:3 view of half-height 768 is 2048 wide, and 2048/2304
        // gives the expected 0.889. The component is added while inactive so that the scaling runs
        // on activation, after these fields are set.
        scaler.contentSize = new Vector2(2304, 150);
        scaler.aspectScaleCorrect = scaler.aspectPosCorrect = new[] { MageAppAspectRatio.Aspect4by3 };
        panel.SetActive(true);
        // Besides scaling, the scaler places the root, but only along y; the x of 50 and z of 100
        // set at creation must survive.
        Assert.Equal(0.889f, panel.transform.localScale.x, 3);
        Assert.Equal(50, panel.transform.localPosition.x);
        Assert.Equal(100, panel.transform.localPosition.z);
        NoErrors();
    }

    [Fact]
    public void TheBackKeyOpensTheExitViewAndClosesTheOpenView()
    {
        Player.Start();
        // The first Back press opens the exit view under the UI container, switches to `DummyView`
        // and logs exactly one click sound.
        Player.Key(KeyCode.Escape);
        var exit = GameObject.Find("exitView");
        Assert.Equal(AppState.Instance.UIContainer.transform, exit.transform.parent);
        Assert.Equal(MageAppUIViewMode.DummyView, AppState.Instance.UIViewMode);
        Assert.Single(Host.Log.FindAll(l => l.Contains("SingleClick")));
        Player.Wait(0.5f);
        Player.Tap("btnExitClose");
        Assert.Null(GameObject.Find("exitView"));
        Assert.Equal(MageAppUIViewMode.NormalView, AppState.Instance.UIViewMode);

        // a help view that its button opened: the Back key closes it, with a click
        var help = BookScene.Node("help", null);
        var close = BookScene.Plane("btnHelpClose", help.transform, 0, 0, -1, 100, 100, null, true).AddComponent<CloseUIView>();
        close.uiView = help;
        close.viewMode = MageAppUIViewMode.HelpView;
        help.SetActive(false);
        var open = BookScene.Plane("btnHelp", null, 0, 0, -20, 100, 100, null, true).AddComponent<OpenUIView>();
        open.uiView = help;
        open.viewMode = MageAppUIViewMode.HelpView;
        // The recognizer must know the help view by name before the Back key can tell that the
        // open view is the help view and close it.
        Recognizer().views.Add(new UIViewRecognizer.ViewData { mode = MageAppUIViewMode.HelpView, defName = "help", names = new List<UIViewRecognizer.NameData>() });
        Player.Tap("btnHelp");
        Assert.NotNull(GameObject.Find("help"));
        Assert.Equal(MageAppUIViewMode.HelpView, AppState.Instance.UIViewMode);
        Player.Key(KeyCode.Escape);
        Assert.Null(GameObject.Find("help"));
        Assert.Equal(MageAppUIViewMode.NormalView, AppState.Instance.UIViewMode);
        // The count is cumulative: one click from opening the exit view and one from closing the
        // help view.
        Assert.Equal(2, Host.Log.FindAll(l => l.Contains("SingleClick")).Count);

        // the Back key closes the exit view too; in the reader it asks to leave
        Player.Key(KeyCode.Escape);
        // The first press opens and the second closes the exit view, adding two more clicks.
        Player.Key(KeyCode.Escape);
        Assert.Null(GameObject.Find("exitView"));
        Assert.Equal(4, Host.Log.FindAll(l => l.Contains("SingleClick")).Count);
        int exits = 0;
        Messenger.AddListener(UIViewRecognizerHelper.exitTriggeredMsg, () => exits++);
        // Tapping "3" and waiting opens the reader. There a Back press sends `exitTriggeredMsg`
        // once and does not open the exit view.
        Player.Tap("3");
        Player.Wait(2.5f);
        Player.Key(KeyCode.Escape);
        Assert.Equal(1, exits);
        Assert.Null(GameObject.Find("exitView"));
        NoErrors();
    }

    [Fact]
    public void TheBackKeyWaitsForTouchesTheRecognizerAndTheGates()
    {
        Player.Start();
        var p = Player.ScreenPointOf(GameObject.Find("3"));
        Host.TouchDown(p.x, p.y);
        // A held touch blocks the Back key. The touch is then dragged to y 5 and released, so no
        // tap lands before the next check.
        Host.Step(2);
        Player.Key(KeyCode.Escape);
        Assert.Null(GameObject.Find("exitView"));
        Host.TouchMove(p.x, 5);
        Host.TouchUp(p.x, 5);
        Host.Step(2);

        // While "LockMessage" is true the Back key is ignored; unlocking restores it.
        Messenger.Broadcast("LockMessage", true);
        Player.Key(KeyCode.Escape);
        Assert.Null(GameObject.Find("exitView"));
        Messenger.Broadcast("LockMessage", false);

        Player.Key(KeyCode.Escape);
        // The first press opens the exit view. With the parental gate flag added to the view mode,
        // the second press must leave it open.
        AppState.Instance.UIViewMode |= MageAppUIViewMode.ParentalGateView;
        Player.Key(KeyCode.Escape);
        Assert.NotNull(GameObject.Find("exitView"));
        NoErrors();
    }

    [Fact]
    public void FadesRunOverTheirTimeAndCallBack()
    {
        Player.Start(1136, 640);
        var state = AppState.Instance;
        // In a 1 s continued fade-out the fading view is shown, with alpha about 0.5 halfway
        // through. After 1.1 s the flag is cleared and the colour stays solid black.
        MgScreenFaderController.Run(new FadingParams { duration = 1, mode = MageAppFadingMode.OutContinued, color = Color.black });
        Player.Wait(0.5f);
        var fader = GameObject.Find("_fvtAuto_MgScreenFader").GetComponent<GUITexture>();
        Assert.True(state.IsShowFadingView);
        Assert.Equal(0.5f, fader.color.a, 1);
        Player.Wait(0.6f);
        Assert.False(state.IsShowFadingView);
        Assert.Equal(Color.black, fader.color);
        MgScreenFaderController.Run(MageAppFadingMode.In, 0.5f);
        Player.Wait(0.6f);
        Assert.Equal(0, fader.color.a);
        // After a 0.5 s fade-in the fader is fully transparent and disabled.
        Assert.False(fader.enabled);

        var backs = new List<MonoBehaviour>();
        MgPlaneFader.StartPlaneFader(b => backs.Add(b));
        var plane = MgPlaneFader.instance;
        // The plane fader sits just in front of z -100, the depth of the camera in `AnchorScreen`.
        // It spans the full camera width at a half-height of 680.
        Assert.Equal(-99.6f, plane.transform.position.z, 3);
        Assert.Equal(2 * 680 * Camera.main.aspect, plane.GetComponent<Renderer>().bounds.size.x, 0);
        Player.Wait(0.5f);
        Assert.Equal(0.5f, Alpha(plane), 1);
        Player.Wait(0.55f);
        // The callback fires once, by about 1.05 s, with the plane at 0.85 alpha. The plane is
        // then gone by 2.55 s; Unity's bool conversion of a destroyed object is false.
        Assert.Single(backs);
        Assert.Equal(0.85f, Alpha(plane), 2);
        Player.Wait(1.5f);
        Assert.False(plane);

        var panel = GameObject.Find("ad_fading");
        panel.AddComponent<MgTransparentEffect>();
        // An event that names another object must leave this panel alone; it reads alpha 0.
        Messenger.Broadcast("AE_TransparentEffect", new AnimationEvent { stringParameter = "other", floatParameter = 1, intParameter = 30 });
        Player.Wait(0.1f);
        Assert.Equal(0, Alpha(panel));
        // An event naming the panel fades it up: between 0.4 and 0.8 alpha at 0.25 s, and 1 by
        // 0.55 s.
        Messenger.Broadcast("AE_TransparentEffect", new AnimationEvent { stringParameter = "ad_fading", floatParameter = 1, intParameter = 30 });
        Player.Wait(0.25f);
        Assert.InRange(Alpha(panel), 0.4f, 0.8f);
        Player.Wait(0.3f);
        Assert.Equal(1, Alpha(panel));

        var flicker = panel.AddComponent<AlphaFlicker>();
        flicker.rend = panel.GetComponent<Renderer>();
        // The expected alphas are 0.2 at 0.5 s and 0.6 at 0.75 s into the loop; after `Stop` and a
        // further 1 s the alpha rests at 0.5.
        flicker.RunLoop(1, 0.2f, 1);
        Player.Wait(0.5f);
        Assert.Equal(0.2f, Alpha(panel), 1);
        Player.Wait(0.25f);
        Assert.Equal(0.6f, Alpha(panel), 1);
        flicker.Stop(0.5f, true, 0.5f);
        Player.Wait(1f);
        Assert.Equal(0.5f, Alpha(panel), 2);

        var fade = GameObject.Find("fadeTexture");
        int calls = 0;
        // The fade texture is brought to z -50. Its callback runs once per fade, within 0.3 s,
        // ending at alpha 1 for fade-out and alpha 0 for fade-in, with the object deactivated
        // after fade-in.
        TextureLoader.ShowFadeTexture(EnumLibrary.FadeMode.FadeOut, () => calls++);
        Assert.Equal(-50, fade.transform.position.z);
        Player.Wait(0.3f);
        Assert.Equal(1, calls);
        Assert.Equal(1, Alpha(fade));
        TextureLoader.ShowFadeTexture(EnumLibrary.FadeMode.FadeIn, () => calls++);
        Player.Wait(0.3f);
        Assert.Equal(2, calls);
        Assert.Equal(0, Alpha(fade));
        Assert.False(fade.activeSelf);
        NoErrors();
    }

    [Fact]
    public void AFadeByModeAfterOneWithItsOwnParamsEndsTheFadingView()
    {
        Player.Start(1136, 640);
        // With `isAutoSetUIViewMode` false, the first fade is made not to set the fading-view
        // state. The later fade by mode must still raise the flag at once and clear it when done.
        MgScreenFaderController.Run(new FadingParams { duration = 0.2f, mode = MageAppFadingMode.OutContinued, color = Color.black, isAutoSetUIViewMode = false });
        Player.Wait(0.3f);
        MgScreenFaderController.Run(MageAppFadingMode.In, 0.2f);
        Assert.True(AppState.Instance.IsShowFadingView);
        Player.Wait(0.3f);
        Assert.False(AppState.Instance.IsShowFadingView);
    }

    [Fact]
    public void TheStripScrollsBySwipePanAndTapSnappingToItemsUnlessBlocked()
    {
        Player.Start();
        var strip = GameObject.Find("strip").transform;
        var at = Player.ScreenPointOf(GameObject.Find("strip_center"));
        var active = new List<int>();
        // Only the first argument, the active item, is recorded; tapping the centre is expected to
        // report item 0.
        Messenger.AddListener<int, int>("mg_uiSPTapActiveItem", (item, i) => active.Add(item));
        Player.Tap("strip_right");
        Player.Wait(1);
        Assert.Equal(600, strip.localPosition.x);
        // The items are 600 units apart. A swipe left from 150 right of the centre carries the
        // strip from 600 to -600, and a 200-unit drag right returns it to 600.
        Player.Swipe("left", at + new Vector2(150, 0));
        Player.Wait(1);
        Assert.Equal(-600, strip.localPosition.x);
        Player.DragAt(at, at + new Vector2(200, 0), 10, 1);
        Player.Wait(1);
        Assert.Equal(600, strip.localPosition.x);
        Player.Tap("strip_left");
        Player.Wait(1);
        Assert.Equal(0, strip.localPosition.x);
        Player.Tap("strip_center");
        Assert.Equal(new[] { 0 }, active);

        // With `lockWidgets` set, and after unlocking with the exit view open, neither arrow taps
        // nor swipes move the strip from 0.
        AppState.Instance.lockWidgets = true;
        Player.Tap("strip_right");
        Player.Swipe("left", at + new Vector2(150, 0));
        Player.Wait(1);
        AppState.Instance.lockWidgets = false;
        Player.Key(KeyCode.Escape);
        Player.Tap("strip_right");
        Player.Swipe("left", at + new Vector2(150, 0));
        Player.Wait(1);
        Assert.Equal(0, strip.localPosition.x);
        NoErrors();
    }

    [Fact]
    public void ReloadGoesToTheLogoSceneWhichResetsTheUIStateWhileOneSoundWaitsForTheBook()
    {
        Player.Start();
        var fone = GameObject.Find("FoneAudio");
        Assert.True(fone.GetComponent<AudioSource>().isPlaying);
        Player.Key(KeyCode.Escape);
        UIViewRecognizerHelper.enableExitView = false;
        LA_UIEventProxyState.isLocked = true;

        new GameObject("RestartApp").AddComponent<RestartApp>();
        // The tap near the screen's top-left corner is the restart gesture. One step later level 0
        // is loaded, and the exit view, the event lock and the view mode are all reset.
        Player.TapAt(new Vector2(150, Screen.height - 60));
        Host.Step();
        Assert.Equal(0, Application.loadedLevel);
        Assert.Null(GameObject.Find("GameController"));
        Assert.False(fone.GetComponent<AudioSource>().isPlaying);
        Assert.Equal(MageAppUIViewMode.NormalView, AppState.Instance.UIViewMode);
        Assert.True(UIViewRecognizerHelper.enableExitView);
        Assert.False(LA_UIEventProxyState.isLocked);

        Host.LoadScene(1);
        Player.Wait(1);
        // The earlier `fone` reference must be the single `FoneAudio` after the book scene loads,
        // and playing again. This shows it survived the logo scene and was not duplicated.
        Assert.Single(System.Array.FindAll(Object.FindObjectsOfType<AudioSource>(), a => a.name == "FoneAudio"));
        Assert.True(fone.GetComponent<AudioSource>().isPlaying);
        NoErrors();
    }

    [Theory]
    [InlineData(1024, 768, MageAppAspectRatio.Aspect4by3, 768)]
    [InlineData(960, 640, MageAppAspectRatio.Aspect3by2, 768)]
    [InlineData(1280, 800, MageAppAspectRatio.Aspect16by10, 768)]
    [InlineData(1136, 640, MageAppAspectRatio.Aspect16by9, 768)]
    [InlineData(2048, 960, MageAppAspectRatio.AspectOthers, 768)]
    [InlineData(1024, 1024, MageAppAspectRatio.AspectOthers, 1024)]
    public void AspectsAreClassifiedAndTheUICameraWidensOnNarrowScreens(int width, int height, MageAppAspectRatio aspect, float size)
    {
        // `CameraSizeToUIView` keeps a half-height of 768 on wide screens. On the square 1024×1024
        // screen it widens to 1024, the half-height that keeps a 4:3 view's width (768 × 4/3).
        Host.SetScreen(width, height);
        var cam = new GameObject("cam").AddComponent<Camera>();
        cam.gameObject.AddComponent<CameraSizeToUIView>();
        Assert.Equal(aspect, MgCommonUtils.GetAspectRatio(cam));
        Assert.Equal(size, cam.orthographicSize, 1);
    }

    [Theory]
    [InlineData(AnchorWidget.AnchorType.TopLeft, -1097, 718)]
    [InlineData(AnchorWidget.AnchorType.TopMidle, 10, 718)]
    [InlineData(AnchorWidget.AnchorType.BottomRight, 1117, -542)]
    [InlineData(AnchorWidget.AnchorType.BottomMidle, 10, -542)]
    [InlineData(AnchorWidget.AnchorType.LeftMidle, -1097, 88)]
    [InlineData(AnchorWidget.AnchorType.Center, 10, 88)]
    [InlineData(AnchorWidget.AnchorType.RelativeLeft, 1317, 88)]
    [InlineData(AnchorWidget.AnchorType.RelativeTop, 1117, 188)]
    [InlineData(AnchorWidget.AnchorType.None, 10, 0)]
    public void AnchorsPinToTheScreenOrBesideAWidgetWithTheAspectsOffsetAndScale(AnchorWidget.AnchorType type, float x, float y)
    {
        // Every expected position uses half-sizes of the unscaled 200×100 plane, even though the
        // ×2 scale is applied. For example, TopLeft is -1207 + 100 + 10 offset = -1097 and 768 -
        // 50 = 718; BottomRight is 1207 - 100 + 10 = 1117.
        AnchorScreen();
        // The reference widget, with no offset or scale, sits at 1207 - 100 = 1107. The relative
        // types are placed from it: RelativeTop gives 1107 + 10 and 88 + 50 + 50 = 188.
        var right = BookScene.Plane("right", null, 0, 0, 0, 200, 100).AddComponent<AnchorWidget>();
        right.anchor = AnchorWidget.AnchorType.RightMidle;
        var w = BookScene.Plane("w", null, 0, 0, 0, 200, 100).AddComponent<AnchorWidget>();
        w.anchor = type;
        w.relativeWidget = right.gameObject;
        // Offsets and scale factors are looked up by the current aspect; 1136×640 is 16:9, so the
        // 10-unit x offset and the ×2 scale apply.
        w.offset = new Dictionary<MageAppAspectRatio, Vector3> { { MageAppAspectRatio.Aspect16by9, new Vector3(10, 0, 0) } };
        w.applyScaleCoef = true;
        w.scaleCoef = new Dictionary<MageAppAspectRatio, Vector3> { { MageAppAspectRatio.Aspect16by9, new Vector3(2, 2, 1) } };
        // Three frames are stepped so the anchors have run before positions are read.
        Host.Step(3);
        Assert.Equal(x, w.transform.position.x, 1);
        Assert.Equal(y, w.transform.position.y, 1);
        Assert.Equal(new Vector3(2, 2, 1), w.transform.localScale);
        Assert.Equal(new Vector3(1107, 88, 0), right.transform.position);
    }

    [Fact]
    public void AWidgetThatItsNeighbourResizedFirstIsNotResizedAgain()
    {
        AnchorScreen();
        var right = BookScene.Plane("right", null, 0, 0, 0, 200, 100).AddComponent<AnchorWidget>();
        right.anchor = AnchorWidget.AnchorType.RightMidle;
        // `right` waits two frames before resizing, and `w` depends on it. After four frames
        // `right` is expected at 1107 + 10 with scale 2, not resized or moved a second time.
        right.waitFrameToResize = 2;
        right.offset = new Dictionary<MageAppAspectRatio, Vector3> { { MageAppAspectRatio.Aspect16by9, new Vector3(10, 0, 0) } };
        right.applyScaleCoef = true;
        right.scaleCoef = new Dictionary<MageAppAspectRatio, Vector3> { { MageAppAspectRatio.Aspect16by9, new Vector3(2, 2, 1) } };
        var w = BookScene.Plane("w", null, 0, 0, 0, 200, 100).AddComponent<AnchorWidget>();
        w.anchor = AnchorWidget.AnchorType.RelativeLeft;
        w.relativeWidget = right.gameObject;
        Host.Step(4);
        Assert.Equal(new Vector3(1117, 88, 0), right.transform.position);
        Assert.Equal(new Vector3(2, 2, 1), right.transform.localScale);
        NoErrors();
    }

    [Fact]
    public void FloatingObjectsPlacedWithoutAnimationReportReadyOnce()
    {
        Player.Start();
        int ready = 0;
        Messenger.AddListener("EverythingIsReadyToPlay", () => ready++);
        BookScene.Plane("floating1", null, 0, 0, 0, 100, 100).AddComponent<AttachToScreenSide>();
        BookScene.Plane("floating2", null, 0, 0, 0, 100, 100).AddComponent<AttachToScreenSide>();
        // Two floating objects placed at once must produce exactly one "EverythingIsReadyToPlay".
        Messenger.Broadcast("PlaceFloatingObjects");
        Host.Step(2);
        Assert.Equal(1, ready);
        NoErrors();
    }

    [Fact]
    public void TheStripSnapsToWholeItemsOrMovesByThem()
    {
        Player.Start();
        var scroll = Object.FindObjectOfType<HScrollProxyWidget>();
        var strip = scroll.transform;
        // Positions map to items 600 apart, rounding at the halfway point: 299 → 0, 301 → 1, -899
        // → -1, -901 → -2.
        foreach (var (x, item) in new[] { (0f, 0), (299f, 0), (301f, 1), (-301f, -1), (-899f, -1), (-901f, -2) })
            Assert.Equal(item, scroll.CurrentItemByPos(x));
        strip.localPosition = new Vector3(250, 0, 0);
        // From 250, which is item 0, moving one item snaps to item 1 at 600.
        scroll.MoveItems(1);
        Player.Wait(1);
        Assert.Equal(600, strip.localPosition.x);
        strip.localPosition = new Vector3(250, 0, 0);
        // This overload moves from the current 250 by one item width instead of snapping: 250 -
        // 600 = -350.
        scroll.MoveItems(-1, 0.5f, 1);
        Player.Wait(1);
        Assert.Equal(-350, strip.localPosition.x);
        NoErrors();
    }
}
