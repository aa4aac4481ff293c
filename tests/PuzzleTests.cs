/*
 * Exercises the picture puzzle built from page 3. The page is copied into a RenderTexture, shown
 * as the Background, and cut into pieces named like "c1_1" that start scattered. A piece dropped
 * near its FinalPos snaps there and plays PlaceFixed plus a small star. A piece dropped far away
 * slides back. The last piece plays PuzzleFinished, a large star and the ShowAd/endAd messages,
 * then the page returns to the reader. The tests also cover the difficulty radio buttons, leaving
 * early with Back or Escape, and the z order while dragging. Helpers turn a piece's world spot
 * into a screen point through the main camera so drags can aim at it.
 */
using System.Collections.Generic;
using EngineObjects;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class PuzzleTests : GameTest
{
    /// <summary>
    /// The pieces of the default difficulty, which has level_2 active. level_3 builds "c2_1" to
    /// "c2_6" instead, and level_1 builds "c0_" pieces.
    /// </summary>
    static readonly string[] Quarters = { "c1_1", "c1_2", "c1_3", "c1_4" };

    static List<string> Listen(string message)
    {
        var heard = new List<string>();
        Messenger.AddListener(message, () => heard.Add(message));
        return heard;
    }

    // opens page 3 and starts its puzzle
    static void StartPuzzle(int width = 1024, int height = 768)
    {
        // Waits 2.5 s for the page to open, then 5 s for the puzzle to be cut and scattered. The
        // first test shows the scatter finished after 1.6 + 3.4 = 5 s.
        Player.Start(width, height);
        Player.Tap("3");
        Player.Wait(2.5f);
        Player.Tap("btnPuzzle");
        Player.Wait(5f);
    }

    static Vector3 FinalPos(string piece) { return GeneralGameObject.GeneralObjectsList[GameObject.Find(piece)].FinalPos; }

    /// <summary>
    /// WorldToScreenPoint returns a Vector3, and the implicit conversion to Vector2 drops the
    /// depth.
    /// </summary>
    static Vector2 ScreenOf(Vector3 world) { return Camera.main.WorldToScreenPoint(world); }

    static void DropAt(string piece, Vector3 world)
    {
        Player.DragAt(Player.ScreenPointOf(GameObject.Find(piece)), ScreenOf(world));
        Player.Wait(0.5f);
    }

    static string Texture(string name) { return Host.AssetPath(GameObject.Find(name).GetComponent<Renderer>().sharedMaterial.mainTexture); }

    static Transform Page() { return GameObject.Find("page1").transform; }

    static void AssertPageInTheReader()
    {
        Assert.Equal(new Vector3(0, 150, 20), Page().position);
        Assert.Equal(Vector3.one, Page().localScale);
        Assert.Equal(1, Page().GetComponent<Renderer>().sharedMaterial.color.a);
        Assert.Null(GameObject.Find("Background"));
        Assert.Null(GameObject.Find("c1_1"));
    }

    [Fact]
    public void ThePuzzleButtonCutsTheOpenPageIntoScatteredPiecesAndSlidesTheButtonsIn()
    {
        var starts = new List<bool>();
        Messenger.AddListener<bool>("PrepareForPuzzleGaming", starts.Add);
        // With no page open, btnPuzzle does nothing: no PrepareForPuzzleGaming is sent and the
        // locker stays off.
        Player.Start();
        Player.Tap("btnPuzzle");
        Player.Wait(1f);
        Assert.Empty(starts);
        Assert.False(Object.FindObjectOfType<GameController>().lockerObj.activeSelf);

        Player.Tap("3");
        Player.Wait(2.5f);
        // The screen point is saved now so the later second tap hits the same place.
        Vector2 button = Player.ScreenPointOf(GameObject.Find("btnPuzzle"));
        Player.TapAt(button);
        Player.Wait(1.6f);
        // Sampled 1.6 s in, when the page has moved to (0, 0, 20).
        Assert.Equal(new Vector3(0, 0, 20), Page().position);

        Player.Wait(3.4f);
        var background = GameObject.Find("Background").transform;
        Assert.Equal(new Vector3(150, 300, 220), background.position);
        Assert.Equal(background.position.x, Page().position.x, 1);
        // The page is shrunk vertically to 500/1236, about 0.405, and made fully transparent. The
        // pieces show its copy instead.
        Assert.Equal(500f / 1236, Page().localScale.y, 3);
        Assert.Equal(0, Page().GetComponent<Renderer>().sharedMaterial.color.a);
        var clone = (RenderTexture)background.GetComponent<Renderer>().sharedMaterial.mainTexture;
        // The copy's size is allowed a one-pixel tolerance: 899 to 900 wide and 543 to 544 high.
        Assert.InRange(clone.width, 899, 900);
        Assert.InRange(clone.height, 543, 544);

        var spots = new List<Vector3>();
        foreach (var name in Quarters)
        {
            var piece = GameObject.Find(name);
            Assert.Same(clone, piece.GetComponent<Renderer>().sharedMaterial.mainTexture);
            // Each piece starts away from its final spot. Together the four pieces occupy exactly
            // the four listed spots, in any order.
            Assert.NotEqual(FinalPos(name), piece.transform.position);
            spots.Add(piece.transform.position);
        }
        foreach (var spot in new[] { new Vector3(-450, -180, 200), new Vector3(350, -180, 200), new Vector3(-450, -480, 200), new Vector3(350, -480, 200) })
            Assert.Contains(spot, spots);
        // the top left quarter shows the top left quarter of the page's copy
        var uv = GameObject.Find("c1_1").GetComponent<MeshFilter>().sharedMesh.uv;
        // 21.75 is half of 543.5 - 500. The top-left vertex maps to v = 521.75 / 543.5 ≈ 0.96, and
        // the inner corner to u = 0.5, v = 271.75 / 543.5 ≈ 0.5.
        Assert.Equal(new Vector2(0, (21.75f + 500) / 543.5f), uv[0], new Vector2Comparer(0.01f));
        Assert.Equal(new Vector2(0.5f, (21.75f + 250) / 543.5f), uv[2], new Vector2Comparer(0.01f));

        // At 1024x768, btnBack sits at (-1024, 768, -10) and level_1 at x -954, with level_2
        // active by default.
        Assert.Equal(new Vector3(-1024, 768, -10), GameObject.Find("btnBack").transform.position);
        Assert.Equal(-954, GameObject.Find("level_1").transform.position.x);
        Assert.Equal("PuzzleData/Textures/Buttons/level_2_active", Texture("level_2"));
        Assert.Equal("PuzzleData/Textures/Buttons/level_1", Texture("level_1"));

        // A second tap on the same spot sends PrepareForPuzzleGaming with true exactly once.
        Player.TapAt(button);
        Player.Wait(1f);
        Assert.Equal(new[] { true }, starts);
        NoErrors();

        Host.Reset();
        StartPuzzle(1136, 640);
        // At 1136x640 the background sits at y 388 instead of 300. btnBack's x is -680 * 16 / 9 ≈
        // -1208.9.
        Assert.Equal(new Vector3(150, 388, 220), GameObject.Find("Background").transform.position);
        Assert.Equal(-680 * 16 / 9f, GameObject.Find("btnBack").transform.position.x, 2);
        Assert.NotNull(GameObject.Find("c1_4"));
        NoErrors();
    }

    [Fact]
    public void APieceDroppedNearItsPlaceLocksThereAndOneDroppedFarSlidesBack()
    {
        StartPuzzle();
        var stars = new List<EffectsObj.StarSize>();
        // Records the star size of every ShowEffect, so each fixed piece and the finish can be
        // counted.
        Messenger.AddListener<GameObject, EffectsObj.EffectType, EffectsObj.StarSize>("ShowEffect", (g, t, s) => stars.Add(s));
        Vector3 place = FinalPos("c1_1");
        DropAt("c1_1", place);
        // Dropped exactly on its spot, the piece stays there. The pick-up and fix sounds play, and
        // one small star appears at the spot with z 0.
        Assert.Equal(place, GameObject.Find("c1_1").transform.position);
        Assert.True(Logged("[Audio] Service/PartTaken"));
        Assert.True(Logged("[Audio] Service/PlaceFixed"));
        Assert.Equal(new[] { EffectsObj.StarSize.Small }, stars);
        Assert.Equal(new Vector3(place.x, place.y, 0), GameObject.Find("Small(Clone)").transform.position);

        // A fixed piece cannot be moved: dragging it 400 right and 300 down leaves it in place.
        DropAt("c1_1", place + new Vector3(400, -300, 0));
        Assert.Equal(place, GameObject.Find("c1_1").transform.position);

        var far = GameObject.Find("c1_2").transform;
        Vector3 spot = far.position;
        // A drop far from the final spot sends the piece back to its start with the Slide sound
        // and no star.
        DropAt("c1_2", new Vector3(0, 650, 0));
        Assert.Equal(spot, far.position);
        Assert.True(Logged("[Audio] Service/Slide"));
        Assert.Single(stars);
        NoErrors();
    }

    [Fact]
    public void TheLastPieceFinishesThePuzzleAndThePageGoesBackToTheReader()
    {
        StartPuzzle();
        var stars = new List<EffectsObj.StarSize>();
        Messenger.AddListener<GameObject, EffectsObj.EffectType, EffectsObj.StarSize>("ShowEffect", (g, t, s) => stars.Add(s));
        var ads = new List<string>();
        Messenger.AddListener<bool>("ShowAd", p => ads.Add("ShowAd " + p));
        Messenger.AddListener<bool>("endAd", p => ads.Add("endAd " + p));
        var finished = Listen("PuzzleGameFinished");

        foreach (var name in Quarters) DropAt(name, FinalPos(name));
        Player.Wait(2f);
        Assert.True(Logged("[Audio] Service/PuzzleFinished"));
        // Four small stars come first, one per piece, so the fifth entry is the large finishing
        // star.
        Assert.Equal(EffectsObj.StarSize.Large, stars[4]);
        Assert.Contains("ShowAd True", ads);
        Assert.Contains("endAd True", ads);

        // Six seconds after the last drop the puzzle has finished once and the page is back in the
        // reader. The effects and btnBack are gone.
        Player.Wait(4f);
        Assert.Single(finished);
        AssertPageInTheReader();
        Assert.Null(GameObject.Find("Large(Clone)"));
        Assert.Null(GameObject.Find("Engine(Clone)"));
        Assert.True(GameObject.Find("btnBack") == null);

        Player.Tap("btnPuzzle");
        Player.Wait(5f);
        // The puzzle can be started again on the same page. The PlaceFixed count of 5 is the first
        // round's four plus this drop, since the log was not cleared.
        Assert.Equal(500f / 1236, Page().localScale.y, 3);
        DropAt("c1_3", FinalPos("c1_3"));
        Assert.Equal(5, Host.Log.FindAll(l => l.Contains("Service/PlaceFixed")).Count);
        NoErrors();
    }

    [Fact]
    public void TheDifficultyButtonsRebuildThePiecesForTheirComplexity()
    {
        StartPuzzle();
        Player.Tap("level_3");
        Player.Wait(3f);
        // level_3 removes the c1 pieces and builds "c2_1" to "c2_6".
        Assert.Null(GameObject.Find("c1_1"));
        for (int i = 1; i <= 6; i++) Assert.NotNull(GameObject.Find("c2_" + i));

        Player.Tap("level_1");
        Player.Wait(3f);
        Assert.Null(GameObject.Find("c2_1"));
        // level_1 has "c0_2" but no "c0_3", and its pieces snap like the others.
        Assert.NotNull(GameObject.Find("c0_2"));
        Assert.Null(GameObject.Find("c0_3"));
        DropAt("c0_2", FinalPos("c0_2"));
        Assert.True(Logged("[Audio] Service/PlaceFixed"));
        NoErrors();
    }

    [Fact]
    public void OneRadioButtonIsActiveAndTappingItAgainDoesNothing()
    {
        StartPuzzle();
        Player.Tap("level_3");
        Player.Wait(3f);
        Assert.Equal("PuzzleData/Textures/Buttons/level_3_active", Texture("level_3"));
        Assert.Equal("PuzzleData/Textures/Buttons/level_2", Texture("level_2"));
        Assert.Equal("PuzzleData/Textures/Buttons/level_1", Texture("level_1"));

        var piece = GameObject.Find("c2_1");
        // The log is cleared so that re-tapping the active level_3 can be shown to play no audio
        // and keep the very same "c2_1" object.
        Host.Log.Clear();
        Player.Tap("level_3");
        Player.Wait(3f);
        Assert.Same(piece, GameObject.Find("c2_1"));
        Assert.DoesNotContain(Host.Log, l => l.StartsWith("[Audio]"));

        Player.Tap("level_2");
        Player.Wait(3f);
        Assert.Equal("PuzzleData/Textures/Buttons/level_2_active", Texture("level_2"));
        Assert.Equal("PuzzleData/Textures/Buttons/level_3", Texture("level_3"));
        Assert.NotNull(GameObject.Find("c1_1"));
        NoErrors();
    }

    [Fact]
    public void BackAndTheEscapeKeyLeaveThePuzzleEarly()
    {
        StartPuzzle();
        var finished = Listen("PuzzleGameFinished");
        Player.Tap("btnBack");
        Player.Wait(0.2f);
        // 0.2 s after the tap, btnBack is scaled to 1.03 on x and y while the puzzle winds down.
        Assert.Equal(new Vector3(1.03f, 1.03f, 1), GameObject.Find("btnBack").transform.localScale);
        Player.Wait(4f);
        Assert.Single(finished);
        AssertPageInTheReader();

        Player.Tap("btnPuzzle");
        Player.Wait(5f);
        Assert.NotNull(GameObject.Find("c1_1"));
        // Escape ends the puzzle the same way, so PuzzleGameFinished has now been heard twice.
        Player.Key(KeyCode.Escape);
        Player.Wait(4f);
        Assert.Equal(2, finished.Count);
        AssertPageInTheReader();
        NoErrors();
    }

    [Fact]
    public void ADraggedPieceComesToTheTopOfTheZStackAndAPieceSnapsWithinEightyUnits()
    {
        StartPuzzle();
        var piece = GameObject.Find("c1_4").transform;
        Vector2 from = Player.ScreenPointOf(piece.gameObject);
        Host.TouchDown(from.x, from.y);
        Host.Step(2);
        Host.TouchMove(from.x + 20, from.y + 20);
        Host.Step(2);
        // While held, the piece sits at Min_zHeap - Heap_zStep and follows the touch's 20-pixel
        // offset on screen.
        Assert.Equal(zStackManager.Min_zHeap - zStackManager.Heap_zStep, piece.position.z);
        Assert.Equal(new Vector2(from.x + 20, from.y + 20), ScreenOf(piece.position), new Vector2Comparer(0.01f));
        Host.TouchUp(from.x + 20, from.y + 20);
        Player.Wait(0.5f);
        // After release the piece goes back to z 200, and no Slide sound is logged.
        Assert.Equal(200, piece.position.z);
        Assert.False(Logged("Service/Slide"));

        Vector3 place = FinalPos("c1_4");
        // A drop 84 units from the spot does not snap, but one 76 units away does.
        DropAt("c1_4", place + new Vector3(84, 0, 0));
        Assert.NotEqual(place, piece.position);
        DropAt("c1_4", place + new Vector3(0, -76, 0));
        Assert.Equal(place, piece.position);
        NoErrors();
    }

    /// <summary>
    /// Compares vectors with a tolerance of eps on each axis. GetHashCode returns 0 for every
    /// vector, so near-equal vectors are never split by differing hashes and Equals alone decides.
    /// </summary>
    class Vector2Comparer : IEqualityComparer<Vector2>
    {
        readonly float _eps;
        public Vector2Comparer(float eps) { _eps = eps; }
        public bool Equals(Vector2 a, Vector2 b) { return Mathf.Abs(a.x - b.x) <= _eps && Mathf.Abs(a.y - b.y) <= _eps; }
        public int GetHashCode(Vector2 v) { return 0; }
    }
}
