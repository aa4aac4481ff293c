/*
 * Checks the main screen at startup and as packs change, using asset paths of each object's shared
 * main texture. At startup the test checks the 1024x768 layout, pack 1's ten previews and the
 * headlight tiles. After pack changes it checks the previews, the active headlight and how often
 * ActivateNewPack is broadcast. It also covers band swipes, including wrap-around, swipes outside
 * the band, and swipes while LockMessage holds input. The promo pack must replace the previews
 * with its banner, and the previews must come back when another pack is chosen.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class MainScreenTests : GameTest
{
    /// <summary>
    /// GameObject.Find returns only active objects, so a missing or hidden name makes this throw
    /// rather than return null.
    /// </summary>
    static string Texture(string name)
    {
        return Host.AssetPath(GameObject.Find(name).GetComponent<Renderer>().sharedMaterial.mainTexture);
    }

    static string HeadlightOf(string pack)
    {
        // The headlight is a child of the pack tile. Its texture ends in "_active" only on the
        // current pack.
        var tile = GameObject.Find("pack_" + pack).transform.Find("headlight");
        return Host.AssetPath(tile.GetComponent<Renderer>().sharedMaterial.mainTexture);
    }

    static List<PacksManager.NamesEnum> ListenToPacks()
    {
        var packs = new List<PacksManager.NamesEnum>();
        // The tests call this after Player.Start, so only pack changes caused by the test's own
        // input are recorded.
        Messenger.AddListener<PacksManager.NamesEnum, TouchManager.TouchType>("ActivateNewPack", (p, t) => packs.Add(p));
        return packs;
    }

    [Fact]
    public void StartUpLaysOutTheFreePackAndUnlocksInputOnce()
    {
        int ready = 0;
        // Counts EverythingIsReadyToPlay broadcasts. Startup must send exactly one.
        Messenger.AddListener("EverythingIsReadyToPlay", () => ready++);
        Player.Start(1024, 768);

        // Exact bar positions for a 1024x768 screen.
        Assert.Equal(468, AppState.topMainScreenBarPosition);
        Assert.Equal(-618, AppState.bottomMainScreenBarPosition);
        // Previews are named "1" to "10". At start each shows the matching pack 1 preview picture.
        for (int n = 1; n <= 10; n++) Assert.Equal("Content/01_Na_doroge/PagesPreview/" + n, Texture(n.ToString()));
        Assert.Equal("UI/Design/Headlight/headlight_active", HeadlightOf("01_Na_doroge"));
        Assert.Equal("UI/Design/Headlight/headlight", HeadlightOf("02_Na_stroike"));
        Assert.True(AppState.fixedCameraSettings);
        Assert.Equal(1, ready);
        // The input locker must be off once startup has finished.
        Assert.False(Object.FindObjectOfType<GameController>().lockerObj.activeSelf);
        Assert.Equal(10, MarkerManager.PreviewsInfo.Count);
        NoErrors();
    }

    [Fact]
    public void TappingAPackTileChangesThePreviewsAndTheActiveTileOnce()
    {
        Player.Start(1024, 768);
        var packs = ListenToPacks();

        Player.Tap("pack_03_Na_slugbe");
        Player.Wait(1.5f);
        Assert.Equal("Content/03_Na_slugbe/PagesPreview/4", Texture("4"));
        // Preview 4 keeps this spot after a pack change. ReaderTests expects the same spot after
        // Home.
        Assert.Equal(new Vector3(400, 196, 5), GameObject.Find("4").transform.position);
        Assert.Equal("UI/Design/Headlight/headlight_active", HeadlightOf("03_Na_slugbe"));
        Assert.Equal("UI/Design/Headlight/headlight", HeadlightOf("01_Na_doroge"));

        // Tapping the pack that is already active must not broadcast again, so the list holds a
        // single entry.
        Player.Tap("pack_03_Na_slugbe");
        Player.Wait(1.5f);
        Assert.Equal(new[] { PacksManager.NamesEnum._03_Na_slugbe }, packs);

        Player.Tap("pack_05_Na_vode");
        Player.Wait(1.5f);
        Assert.Equal("Content/05_Na_vode/PagesPreview/9", Texture("9"));
        NoErrors();
    }

    [Fact]
    public void ASecondPackChangeBeforeTheFirstIsHalfWayEndsOnTheSecondPack()
    {
        Player.Start(1024, 768);
        Player.Tap("pack_03_Na_slugbe");
        Player.Wait(0.2f);
        // Sent 0.2 s into the first change, well before its 1.5 s. The screen must still end on
        // pack 5's previews.
        Messenger.Broadcast("ActivateNewPack", PacksManager.NamesEnum._05_Na_vode, TouchManager.TouchType.Tap);
        Player.Wait(1.5f);
        Assert.Equal("Content/05_Na_vode/PagesPreview/9", Texture("9"));
        NoErrors();
    }

    [Fact]
    public void SwipingInTheBandTurnsPacksAndWrapsAroundButNotOutsideOrWhileLocked()
    {
        Player.Start(1024, 768);
        var packs = ListenToPacks();

        // A swipe with no start point falls inside the band and moves from pack 1 to pack 2.
        Player.Swipe("left");
        Player.Wait(1.5f);
        Assert.Equal("Content/02_Na_stroike/PagesPreview/1", Texture("1"));

        // A swipe starting at (600, 740) lies outside the band, and a swipe while LockMessage is
        // true is ignored. Neither is recorded, so only pack 2 is in the list.
        Player.Swipe("left", new Vector2(600, 740));
        Player.Wait(1.5f);
        Messenger.Broadcast("LockMessage", true);
        Player.Swipe("left");
        Player.Wait(1.5f);
        Messenger.Broadcast("LockMessage", false);
        Assert.Equal(new[] { PacksManager.NamesEnum._02_Na_stroike }, packs);

        // Two right swipes from pack 2 go to pack 1 and then wrap to the last pack, 07_Promo.
        Player.Swipe("right");
        Player.Wait(1.5f);
        Player.Swipe("right");
        Player.Wait(1.5f);
        Assert.Equal(PacksManager.NamesEnum._07_Promo, packs[packs.Count - 1]);
        NoErrors();
    }

    [Fact]
    public void ThePromoPackShowsItsBannerInsteadOfThePreviews()
    {
        Player.Start(1136, 640);
        Player.Tap("pack_07_Promo");
        Player.Wait(1.5f);
        Assert.NotNull(GameObject.Find("Banner"));
        Assert.NotNull(GameObject.Find("Btn"));
        // An x scale of 0 means preview "1" is still present but squeezed out of sight while the
        // banner shows.
        Assert.Equal(0, GameObject.Find("1").transform.localScale.x);

        Player.Tap("pack_02_Na_stroike");
        Player.Wait(1.5f);
        // Leaving the promo pack removes its banner and brings the previews back with the new
        // pack's pictures.
        Assert.Null(GameObject.Find("Banner"));
        Assert.Equal("Content/02_Na_stroike/PagesPreview/1", Texture("1"));
        NoErrors();
    }
}
