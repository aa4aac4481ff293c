/*
 * Drives the lite build through the test host and checks its purchase locks. The tests start with
 * lite mode, choose the third pack, and inspect four things: the locks, the get-full-version view,
 * the billing answer and the full-version-installed message. Each test acts through Player taps,
 * swipes and waits, then checks scene objects by name, the AppState singleton and the host log. A
 * paid pack is expected to show one "main_lock(Clone)" object and ten IAPUILinkedLock components.
 * A free pack or the full build shows neither.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class LiteTests : GameTest
{
    /// <summary>
    /// Expected on the main lock of pack 3 and in the billing log line. Pack 3 is the pack these
    /// tests treat as paid.
    /// </summary>
    const string Product = "com.cyredor.a.WorldOfCarsLite.ru.03_Na_slugbe";

    static int SmallLocks() { return Object.FindObjectsOfType<IAPUILinkedLock>().Length; }

    /// <summary>
    /// The 1.5 s wait lets the pack change finish before anything is asserted. The other test files
    /// use the same wait after a pack tap.
    /// </summary>
    static void ChoosePack3()
    {
        Player.Tap("pack_03_Na_slugbe");
        Player.Wait(1.5f);
    }

    [Fact]
    public void APaidPackGetsTheMainLockAndALockOnEachPreviewButTheFreePackNone()
    {
        // The game starts on the free pack 1, so no lock of either kind may exist yet.
        Player.Start(lite: true);
        Assert.Null(GameObject.Find("main_lock(Clone)"));
        Assert.Equal(0, SmallLocks());

        ChoosePack3();
        Assert.Equal(Product, GameObject.Find("main_lock(Clone)").GetComponent<IAPUILockButton>().productId);
        Assert.Equal(10, SmallLocks());

        // Going back to the free pack must leave neither the main lock nor any linked lock.
        Player.Tap("pack_01_Na_doroge");
        Player.Wait(1.5f);
        Assert.Null(GameObject.Find("main_lock(Clone)"));
        Assert.Equal(0, SmallLocks());
        NoErrors();
    }

    [Fact]
    public void TappingALockShowsTheGetFullVersionViewWhoseButtonOpensTheStoreBehindTheGate()
    {
        Player.Start(lite: true);
        ChoosePack3();
        // "4" is a preview object. On a locked pack, tapping it opens the get-full-version view
        // and raises IsShowBuyFullVersion.
        Player.Tap("4");
        Assert.True(AppState.Instance.IsShowBuyFullVersion);
        Assert.NotNull(GameObject.Find("GetFull_container/GetFullVersionViewControl"));

        // btnGet goes through the parental gate. No OpenURL is logged until the two-finger swipe
        // down passes it.
        Player.Tap("btnGet");
        Assert.False(Logged("[OpenURL]"));
        Player.Swipe2("down");
        Assert.True(Logged("[OpenURL] market://details?id=com.ixlevan.*"));

        // Closing clears the flag and removes the view, but the pack's main lock stays.
        Player.Tap("btnClose");
        Player.Wait(0.1f);
        Assert.False(AppState.Instance.IsShowBuyFullVersion);
        Assert.Null(GameObject.Find("GetFullVersionViewControl"));
        Assert.NotNull(GameObject.Find("main_lock(Clone)"));

        Player.Tap("4");
        // Releasing the view directly through GFVController must also remove it, as closing does.
        GFVController.Instance.RealaseUIView();
        Player.Wait(0.1f);
        Assert.Null(GameObject.Find("GetFullVersionViewControl"));
        NoErrors();
    }

    [Fact]
    public void WithInAppPurchasesTheUnpaidAnswerKeepsTheLockAndABoughtProductLiftsIt()
    {
        // Set before Player.Start. With IAP on, the test expects the IAP proxy service object to
        // exist and the GFV controller object not to.
        AppSettings.Instance.IAP.enabled = true;
        Player.Start(lite: true);
        Assert.NotNull(GameObject.Find("_auto_IAPProxyService"));
        Assert.Null(GameObject.Find("_auto_GFVController"));
        ChoosePack3();
        Player.Tap("4");
        // The billing stub answers "not paid", so both the main lock and the ten linked locks
        // stay.
        Assert.True(Logged("[Billing] purchase " + Product + ": not paid"));
        Assert.NotNull(GameObject.Find("main_lock(Clone)"));
        Assert.Equal(10, SmallLocks());

        // After the product is marked as bought, a second tap on the preview removes every lock.
        Billing.MarkBoughtForTest(Product);
        Player.Tap("4");
        Assert.Null(GameObject.Find("main_lock(Clone)"));
        Assert.Equal(0, SmallLocks());
        NoErrors();
    }

    [Fact]
    public void LiteOnlyObjectsExistInLiteAndNoLockAppearsInFull()
    {
        Player.Start(lite: true);
        Assert.NotNull(GameObject.Find("lite_banner"));
        Assert.NotNull(GameObject.Find("lite_badge"));

        // Host.Reset gives a fresh scene, and Player.Start without lite runs the full build.
        Host.Reset();
        Player.Start();
        // GameObject.Find skips inactive objects, so the root list is searched directly. This
        // tells an inactive lite_banner apart from a lite_badge that does not exist.
        var roots = new List<GameObject>(UnityEngine.SceneManagement.SceneManager.GetActiveScene().GetRootGameObjects());
        Assert.False(roots.Find(g => g.name == "lite_banner").activeSelf);
        Assert.Null(roots.Find(g => g.name == "lite_badge"));
        ChoosePack3();
        Assert.Null(GameObject.Find("main_lock(Clone)"));
        Assert.Equal(0, SmallLocks());
        NoErrors();
    }

    [Fact]
    public void TheLiteBuildTracksWhetherTheFullVersionIsInstalled()
    {
        var answers = new List<bool>();
        // Registered before start so the check made during startup is captured: false, because the
        // full version is not installed yet.
        Messenger.AddListener<bool>("mg_fvtAction", answers.Add);
        Player.Start(lite: true);
        Assert.Equal(new[] { false }, answers);
        // Once the full version's id is in the installed list, a pause and resume cycle makes the
        // game check again and broadcast true.
        SysUtilsProxy.installedApps.Add(AppSettings.Instance.appInfo.FullVersionAppId);
        Host.Pause(true);
        Host.Pause(false);
        Assert.Equal(new[] { false, true }, answers);
    }
}
