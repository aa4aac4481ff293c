/*
 * Exercises the parental gate that stands in front of the settings link buttons, plus
 * AppDomainController's links to sibling apps. A two-finger swipe down passes the swipe gate and
 * runs the button's action. A wrong gesture followed by a tap, the close button or Escape rejects
 * instead. Only one gate can be open at a time. A gate made inside a parent sits just in front of
 * it, and the French system language brings up a picture quiz. Gate() records mg_pgSuccess and
 * mg_pgReject in the order they arrive. The log's "[OpenURL]" and "[OpenApp]" lines show what an
 * action actually did. The sibling-app tests check installed-app detection, store-page fallback,
 * and the state broadcasts after startup and resume.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class ParentalGateTests : GameTest
{
    /// <summary>
    /// Each call adds new listeners. The tests call it once, after OpenSettings, so each gate
    /// result is recorded once.
    /// </summary>
    static List<string> Gate()
    {
        var heard = new List<string>();
        Messenger.AddListener("mg_pgSuccess", () => heard.Add("success"));
        Messenger.AddListener("mg_pgReject", () => heard.Add("reject"));
        return heard;
    }

    static void OpenSettings(SystemLanguage language = SystemLanguage.English)
    {
        // The language is set before Player.Start. With French, the site link opens the
        // picture-quiz view instead of the swipe view.
        Host.SystemLanguage = language;
        Player.Start();
        Player.Tap("btnSettings");
        Player.Wait(0.5f);
    }

    static bool GateShown() { return AppState.Instance.IsShowParentalGate; }

    [Fact]
    public void TheTwoFingerSwipeDownPassesTheGateAndRunsTheButtonsAction()
    {
        OpenSettings();
        var heard = Gate();
        // The gate is shown and no URL is opened until the gate has been passed.
        Player.Tap("btn_review");
        Assert.True(GateShown());
        Assert.NotNull(GameObject.Find("ParentalGateUIView(Clone)"));
        Assert.False(Logged("[OpenURL]"));
        // Once the swipe passes, the button's URL opens, one success is heard, and the gate view
        // is removed.
        Player.Swipe2("down");
        Player.Wait(0.2f);
        Assert.True(Logged("[OpenURL] market://details?id=com.ixlevan.dummy&reviewId=0"));
        Assert.Equal(new[] { "success" }, heard);
        Assert.False(GateShown());
        Assert.Null(GameObject.Find("ParentalGateUIView(Clone)"));
        NoErrors();
    }

    [Fact]
    public void AWrongGestureTheCloseButtonOrEscapeRejectAndASecondGateCannotOpen()
    {
        OpenSettings();
        var heard = Gate();
        Player.Tap("btn_site");
        // While a gate is open, a second CreateUIView returns false and its callback never runs,
        // so "second gate" is never logged.
        Assert.False(AppState.Instance.parentalGateSvc.CreateUIView(p => Debug.Log("second gate")));
        // An upward swipe does not close the gate by itself; the following tap does. Three gates
        // give exactly three rejects in all, so the wrong swipe and the tap together count as one
        // reject.
        Player.Swipe2("up");
        Assert.True(GateShown());
        Player.TapAt(new Vector2(100, 100));
        Assert.False(GateShown());

        Player.Tap("btn_site");
        Player.Tap("close");
        Assert.False(GateShown());

        Player.Tap("btn_site");
        // Escape closes the gate, and the short wait gives the game a frame to handle the key.
        Player.Key(KeyCode.Escape);
        Player.Wait(0.1f);
        Assert.False(GateShown());
        Assert.Equal(new[] { "reject", "reject", "reject" }, heard);
        Assert.False(Logged("[OpenURL]"));
        Assert.False(Logged("second gate"));
        NoErrors();
    }

    [Fact]
    public void AGateOpenedInsideAParentViewSitsJustInFrontOfIt()
    {
        Player.Start();
        var parent = new GameObject("panel");
        parent.transform.position = new Vector3(300, -200, 50);
        // CreateUIView2 puts the view under the given parent. With the parent at z 50, the view
        // lands at z 49, one unit nearer, at the same x and y.
        Assert.True(AppState.Instance.parentalGateSvc.CreateUIView2(p => { }, parent));
        var view = GameObject.Find("ParentalGateUIView(Clone)").transform;
        Assert.Same(parent.transform, view.parent);
        Assert.Equal(new Vector3(300, -200, 49), view.position);
        NoErrors();
    }

    [Fact]
    public void ThePictureQuizGatePassesTheRightPictureAndRejectsAWrongOne()
    {
        OpenSettings(SystemLanguage.French);
        var heard = Gate();
        Player.Tap("btn_site");
        Assert.NotNull(GameObject.Find("ParentalGateUIView_uni(Clone)"));
        // Tapping the wrong picture closes the quiz with a reject and opens nothing.
        Player.TapAt(Player.ScreenPointOf(Answer(false)));
        Assert.False(GateShown());
        Assert.False(Logged("[OpenURL]"));

        Player.Wait(1.1f);
        Player.Tap("btn_site");
        Player.TapAt(Player.ScreenPointOf(Answer(true)));
        Assert.False(GateShown());
        Assert.True(Logged("[OpenURL] http://cyredor.com"));
        Assert.Equal(new[] { "reject", "success" }, heard);
        NoErrors();
    }

    [Fact]
    public void EachLinkButtonOpensItsAddressAfterTheGate()
    {
        OpenSettings();
        // Each button is tapped and its gate passed at once, so the four URLs are logged in button
        // order.
        foreach (var button in new[] { "btn_review", "btn_support", "btn_site", "btn_uri" })
        {
            Player.Tap(button);
            Player.Swipe2("down");
        }
        var urls = Host.Log.FindAll(l => l.StartsWith("[OpenURL] "));
        Assert.Equal(4, urls.Count);
        Assert.Equal("[OpenURL] market://details?id=com.ixlevan.dummy&reviewId=0", urls[0]);
        // The support URL carries percent-encoded user info and ends with a fragment. Only its
        // start and end are fixed.
        Assert.StartsWith("[OpenURL] http://cyredor.com/support-common?userinfo=Android%3BWorld%20of%20Cars%20v.%201.0%3B", urls[1]);
        Assert.EndsWith("#support_form", urls[1]);
        Assert.Equal("[OpenURL] http://cyredor.com", urls[2]);
        Assert.Equal("[OpenURL] http://cyredor.com/privacy", urls[3]);
        NoErrors();
    }

    [Fact]
    public void TheFollowersLockerStaysOnFromTheTapUntilTheGateIsDone()
    {
        OpenSettings();
        var at = Player.ScreenPointOf(GameObject.Find("btn_review"));
        // TouchDown alone, plus a short wait, is enough to bring up links_locker.
        Host.TouchDown(at.x, at.y);
        Player.Wait(0.1f);
        var locker = GameObject.Find("links_locker");
        Assert.NotNull(locker);
        Host.TouchUp(at.x, at.y);
        Player.Wait(0.5f);
        // The locker stays on after the finger lifts, for as long as the gate is open. Escape
        // closes the gate and the locker goes off with it.
        Assert.True(locker.activeSelf);
        Player.Key(KeyCode.Escape);
        Assert.False(locker.activeSelf);
    }

    /// <summary>
    /// AppLinks is cleared first, so the domain holds only the links given here. The domain is then
    /// registered under the key.
    /// </summary>
    static void AddDomain(string key, params (MageAppType type, string id)[] links)
    {
        var domain = new AppSettings.AppDomainSettings();
        domain.AppLinks.Clear();
        foreach (var l in links) domain.AppLinks.Add(l.type, new AppSettings.AppLinkSettings { appId = l.id });
        AppSettings.Instance.ActiveAppDomain.Add(key, domain);
    }

    [Fact]
    public void SiblingAppsOpenWhenInstalledElseTheirStorePageInTheCodesOrder()
    {
        // Three cases: "single" is installed, neither of "pair"'s apps is installed, and "lite"
        // has only a lite link that is not installed.
        AddDomain("single", (MageAppType.Single, "com.x.single"));
        AddDomain("pair", (MageAppType.Full, "com.x.full"), (MageAppType.Lite, "com.x.lite"));
        AddDomain("lite", (MageAppType.Lite, "com.x.liteonly"));
        SysUtilsProxy.installedApps.Add("com.x.single");
        Player.Start();
        var apps = AppDomainController.Instance;
        Assert.True(apps.AppIsInstalled("single"));
        Assert.False(apps.AppIsInstalled("pair"));

        // An installed app opens directly. Otherwise the store page opens: for "pair" the full
        // app's page, for the lite-only domain the lite id. An unknown key returns false.
        Assert.True(apps.GoAppLink("single"));
        Assert.True(Logged("[OpenApp] com.x.single"));
        Assert.True(apps.GoAppLink("pair"));
        Assert.True(Logged("[OpenURL] market://details?id=com.x.full"));
        Assert.True(apps.GoAppLink("lite"));
        Assert.True(Logged("[OpenURL] market://details?id=com.x.liteonly"));
        Assert.False(apps.GoAppLink("unknown"));

        // With only the lite app installed, "pair" opens the lite app.
        SysUtilsProxy.installedApps.Add("com.x.lite");
        Assert.True(apps.GoAppLink("pair"));
        Assert.True(Logged("[OpenApp] com.x.lite"));
        // With both installed, "pair" opens the full app, so the full app wins. The log is cleared
        // first so only this call's line is checked.
        SysUtilsProxy.installedApps.Add("com.x.full");
        Host.Log.Clear();
        apps.GoAppLink("pair");
        Assert.True(Logged("[OpenApp] com.x.full"));
        NoErrors();
    }

    [Fact]
    public void TheAppLinksAreRefreshedAfterStartAndOnResume()
    {
        AddDomain("pair", (MageAppType.Full, "com.x.full"), (MageAppType.Lite, "com.x.lite"));
        var changes = new List<string>();
        Messenger.AddListener<string, bool>("mg_adChangeStateAppLink", (k, on) => changes.Add(k + " " + on));
        // ResetState restarts the app state without Player.Start. Eight frames later "pair" is
        // reported as on, because its lite app is installed.
        AppState.Instance.ResetState();
        SysUtilsProxy.installedApps.Add("com.x.lite");
        Host.Step(8);
        Assert.Equal(new[] { "pair True" }, changes);

        // After the installed list is emptied and the app resumes, the off state is not reported
        // within two frames but is reported within four.
        SysUtilsProxy.installedApps.Clear();
        Host.Pause(true);
        Host.Pause(false);
        Host.Step(2);
        Assert.Single(changes);
        Host.Step(2);
        Assert.Equal(new[] { "pair True", "pair False" }, changes);
        Assert.False(AppDomainController.Instance.AppIsInstalled("pair"));
    }
}
