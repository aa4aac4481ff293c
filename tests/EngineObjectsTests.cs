using System.Collections.Generic;
using EngineObjects;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>
/// every test builds its own scene through Engine() or Player.Start, because GameTest resets the
/// host before and after each one
/// </summary>
public class EngineObjectsTests : GameTest
{
    // the book scene with an engine running, as the puzzle has it
    static void Engine()
    {
        Player.Start();
        Object.Instantiate(Resources.Load("Prefabs/Engine"));
        Host.Step();
    }

    static GameObject Box(string name = "box") { return BookScene.Plane(name, null, 0, 0, 0, 100, 100); }

    static Vector2 ScreenOf(Vector3 world) { return Camera.main.WorldToScreenPoint(world); }

    static float Alpha(GameObject g) { return g.GetComponent<Renderer>().sharedMaterial.color.a; }

    [Fact]
    public void AMovingObjectGoesStraightToItsTargetInItsTime()
    {
        Engine();
        var box = Box();
        // the box starts at the origin, so halfway through the 0.5 s move it must sit at (50, 25);
        // the position is checked to whole units only
        MovingObj.CreateMovingObject(box, new Vector3(100, 50, 0), false, true, 0.5f);
        Player.Wait(0.25f);
        Assert.Equal(50, box.transform.position.x, 0);
        Assert.Equal(25, box.transform.position.y, 0);
        Player.Wait(0.3f);
        Assert.Equal(new Vector3(100, 50, 0), box.transform.position);
        Assert.Empty(MovingObj.MovObjects);

        // no time is given here, so the default move is expected to finish within the 1.1 s waited
        // below
        MovingObj.CreateMovingObject(box, Vector3.zero);
        Player.Wait(1.1f);
        Assert.Equal(Vector3.zero, box.transform.position);
        Assert.Empty(MovingObj.MovObjects);

        // faded out and deleted on its way
        MovingObj.CreateMovingObject(box, new Vector3(100, 50, 0), false, true, 0.5f);
        // the fade deletes the box at 0.25 s, while the 0.5 s move is still running; the move must
        // drop out of MovObjects without logging an exception
        AlphaObj.CreateAlphaObj(box, 0, true, 0.25f);
        Player.Wait(0.6f);
        Assert.Empty(MovingObj.MovObjects);
        NoErrors();
    }

    [Fact]
    public void AScalingObjectGrowsToItsScaleInItsTime()
    {
        Engine();
        var box = Box();
        // the scale grows linearly from 1 to 3 over 1 s, so it reads 2 at 0.5 s
        new ScalingObj(box, 3f, true, 1f);
        Player.Wait(0.5f);
        Assert.Equal(2, box.transform.localScale.x, 2);
        Player.Wait(0.6f);
        Assert.Equal(new Vector3(3, 3, 3), box.transform.localScale);
        NoErrors();
    }

    [Fact]
    public void ARotatingObjectTurnsToItsAngleInItsTime()
    {
        Engine();
        var box = Box();
        // the turn is linear from 0 to 90 degrees over 0.5 s, so it reads 45 at 0.25 s
        new RotatingObj(box, new Vector3(0, 0, 90), true, 0.5f);
        Player.Wait(0.25f);
        Assert.Equal(45, box.transform.eulerAngles.z, 1);
        Player.Wait(0.3f);
        // eulerAngles are read back from a quaternion, so the end angle is compared to 3 decimals
        // rather than exactly
        Assert.Equal(90, box.transform.eulerAngles.z, 3);
        Assert.Empty(RotatingObj.RotatingObjects);

        // with no time given, the turn back to zero must end within the 1.1 s waited below
        new RotatingObj(box, Vector3.zero);
        Player.Wait(1.1f);
        Assert.Equal(0, box.transform.eulerAngles.z, 3);
        Assert.Empty(RotatingObj.RotatingObjects);
        NoErrors();
    }

    [Fact]
    public void AnAlphaObjectFadesTheObjectWithItsChildrenAndDeletesThemAtTheEnd()
    {
        Engine();
        var box = Box();
        // the child is parented to the box, so the fade has to reach it too; going from 1 to 0
        // over 0.5 s, both read 0.5 at 0.25 s
        var child = BookScene.Plane("child", box.transform, 0, 0, 0, 10, 10);
        AlphaObj.CreateAlphaObj(box, 0, true, 0.5f);
        Player.Wait(0.25f);
        Assert.Equal(0.5f, Alpha(box), 2);
        Assert.Equal(0.5f, Alpha(child), 2);
        Player.Wait(0.3f);
        // the fade was created with delete set, so once it ends the box and its child are both
        // gone
        Assert.Null(GameObject.Find("box"));
        Assert.Null(GameObject.Find("child"));

        var other = Box("other");
        // SetAlpha applies at once, without a frame step
        AlphaObj.SetAlpha(other, 0.3f);
        Assert.Equal(0.3f, Alpha(other));

        // a faded object destroyed on the way stops no other fade
        var gone = Box("gone");
        // neither fade deletes its object; "gone" is destroyed before the first step, and "other"
        // must still reach alpha 1
        AlphaObj.CreateAlphaObj(other, 1, false, 0.5f);
        AlphaObj.CreateAlphaObj(gone, 0, false, 0.5f);
        Object.Destroy(gone);
        Player.Wait(0.6f);
        Assert.Equal(1, Alpha(other));
        NoErrors();
    }

    [Fact]
    public void ABouncingObjectSwingsItsScaleAndSettles()
    {
        Engine();
        var box = Box();
        BouncingObj.CreateStandardBounceObj(box);
        // both extremes start at the resting scale 1, so only swings past it move them
        float max = 1, min = 1;
        for (int i = 0; i < 100; i++)
        {
            Host.Step();
            max = Mathf.Max(max, box.transform.localScale.x);
            min = Mathf.Min(min, box.transform.localScale.x);
        }
        // the bounce must overshoot above 1 and dip below 1 within these bands, then come back to
        // 1 within 2 decimals after 100 steps
        Assert.InRange(max, 1.05f, 1.1f);
        Assert.InRange(min, 0.9f, 0.99f);
        Assert.Equal(1, box.transform.localScale.x, 2);
        NoErrors();
    }

    [Fact]
    public void TheCameraObjectsSetTheCameraAndZoomItOverTime()
    {
        Engine();
        CameraObj.SetCamera();
        CameraObj.SetPos(new Vector3(10, 20, -100));
        CameraObj.SetSize(600);
        Assert.Equal(new Vector3(10, 20, -100), Camera.main.transform.position);
        Assert.Equal(600, Camera.main.orthographicSize);

        // the zoom from 600 to 400 is linear over about 1 s: 500 at 0.5 s, 400 and an empty
        // PanningCameras list at 1.1 s
        CameraPanObj.SetCameraPanning(400);
        Player.Wait(0.5f);
        Assert.Equal(500, Camera.main.orthographicSize, 0);
        Player.Wait(0.6f);
        Assert.Equal(400, Camera.main.orthographicSize);
        Assert.Empty(CameraPanObj.PanningCameras);
        NoErrors();
    }

    [Fact]
    public void ATextLayoutBuildsItsObjectsAndButtonsAndIsRemovedAgain()
    {
        Engine();
        // the first line is the scene header and the second the camera; each later line describes
        // one object, with "%" between a key and its value and ";" between fields
        ButtonsImportExport.SetSceneSettings("0:Garage\n" +
            "camera:0,0,0,1,0,0,-100,500,1,900,2\n" +
            "name%shed;pos%10,20,5;scale%2,2,1\n" +
            "name%sign;pos%0,0,5;scale%1,1,1;texture%sign.png\n" +
            "name%door;pos%30,40,5;scale%1,1,1;texture%;parent%shed;btn%RectBtn,Special,TactButton\n");
        var shed = GameObject.Find("shed").transform;
        var door = GameObject.Find("door").transform;
        // objects with no parent field are placed under MainSceneObject
        Assert.Same(GameObject.Find("MainSceneObject").transform, shed.parent);
        Assert.Same(shed, door.parent);
        Assert.Same(shed.parent, GameObject.Find("sign").transform.parent);
        // shed is at (10, 20, 5) with scale 2, yet door ends exactly at its pos; so pos is taken
        // as a world position, not a local one
        Assert.Equal(new Vector3(30, 40, 5), door.position);
        Assert.Equal(new Vector3(2, 2, 1), shed.localScale);
        Assert.Equal(500, Camera.main.orthographicSize);
        Assert.Equal(900, Camera.main.farClipPlane);
        Assert.Contains(ButtonsGroup.GroupsList[ButtonGroupType.Special].ButtonsInGroup, b => b.gObj == door.gameObject);

        // RemoveButtons takes down the whole layout, the root and GeneralObjectsList included
        ButtonsImportExport.RemoveButtons();
        Assert.Null(GameObject.Find("MainSceneObject"));
        Assert.Null(GameObject.Find("door"));
        Assert.Empty(GeneralGameObject.GeneralObjectsList);
        NoErrors();
    }

    [Fact]
    public void AnInfoObjectShowsAPopupOverTheLockedSceneUntilItIsClosed()
    {
        Engine();
        // with no button yet
        InfoObj.CreateInfoObject("Stars/Prefabs/Small", 0.5f, new Color(0, 0, 0, 0.5f));
        InfoObj.CloseLastInfoObject();
        var sign = BookScene.Plane("sign", null, 600, -540, 0, 100, 100, "PuzzleData/Textures/Buttons/btnBack");
        sign.AddComponent<ButtonCreator>();
        Host.Step();
        var clicked = new List<ButtonObjParams>();
        Messenger.AddListener<ButtonObjParams>("ButtonClicked", clicked.Add);

        InfoObj.CreateInfoObject("Stars/Prefabs/Large", 0.5f, new Color(0, 0, 0, 0.5f));
        var popup = GameObject.Find("Large(Clone)").transform;
        Assert.Equal(768f / 400 * 0.5f, popup.localScale.x, 3);
        Assert.Equal(-1, popup.position.z);
        // the backdrop sprite takes the alpha of the colour passed in
        Assert.Equal(0.5f, Alpha(GameObject.Find("Sprite")));
        // while the popup is open, the Common group is locked, so tapping the sign yields no click
        Assert.True(Logged("Locking group Common: Group is locked = True"));
        Player.Tap("sign");
        Assert.Empty(clicked);

        InfoObj.CloseLastInfoObject();
        // the popup and its backdrop are only gone after a frame step
        Host.Step();
        Assert.Null(GameObject.Find("Large(Clone)"));
        Assert.Null(GameObject.Find("Sprite"));
        Assert.True(Logged("Unlocking group Common: Group is locked = False"));
        Player.Tap("sign");
        Assert.Single(clicked);

        // a smaller popup is scaled by its own size
        InfoObj.CreateInfoObject("Stars/Prefabs/Small", 0.5f, new Color(0, 0, 0, 0.5f));
        // 768 / 100 * 0.5 = 3.84
        Assert.Equal(768f / 100 * 0.5f, GameObject.Find("Small(Clone)").transform.localScale.x, 3);
        NoErrors();
    }

    [Fact]
    public void TheDeviceObjectClassifiesTheScreen()
    {
        foreach (var (w, h, screen) in new[] { (1024, 768, DeviceObj.ScreenType.iPad), (960, 640, DeviceObj.ScreenType.iPod4), (1136, 640, DeviceObj.ScreenType.iPod5) })
        {
            Host.Reset();
            Player.Start(w, h);
            DeviceObj.Initialize();
            Assert.Equal(screen, DeviceObj.DeviceScreen);
            Assert.Equal((float)h / w, DeviceObj.ScreenRatio);
            Assert.Equal(60, Application.targetFrameRate);
        }
        NoErrors();
    }

    [Fact]
    public void AButtonCreatorMakesItsObjectAButtonByItsPictureOrItsCollider()
    {
        Engine();
        var sign = BookScene.Plane("sign", null, 600, -540, 0, 100, 100, "PuzzleData/Textures/Buttons/btnBack");
        sign.AddComponent<ButtonCreator>();
        // the gate has no picture, only a 100×100 box collider, so ButtonCreator has to build its
        // button from the collider
        var gate = BookScene.Node("gate", null, -600, -540, 0);
        gate.AddComponent<BoxCollider>().size = new Vector3(100, 100, 1);
        gate.AddComponent<ButtonCreator>().ButtonGroup = ButtonGroupType.Special;
        Host.Step();
        var clicked = new List<ButtonObjParams>();
        Messenger.AddListener<ButtonObjParams>("ButtonClicked", clicked.Add);

        Player.Tap("sign");
        Player.Tap("gate");
        // this point lies between the two buttons and must produce no click
        Player.TapAt(ScreenOf(new Vector3(0, -540, 0)));
        Assert.Equal(new[] { sign, gate }, clicked.ConvertAll(b => b.gObj));
        Assert.Equal(ButtonGroupType.Special, clicked[1].ButtonGroupType);
        Assert.True(Logged("gate sadf"));
        NoErrors();
    }

    [Fact]
    public void ADraggedButtonFollowsTheFingerWithinItsLimitsAndIsReleased()
    {
        Engine();
        var knob = ButtonObj.CreateObjectFromTexture("knob", "PuzzleData/Textures/Buttons/btnBack");
        knob.transform.position = new Vector3(0, -540, 0);
        var button = ButtonObj.CreateButtonObj(knob, ButtonAreaType.RectBtn, ButtonGroupType.Draggable, ButtonType.TactButton);
        // MaxX caps the drag at x 200, while y follows the finger freely to -500
        button.MaxX = 200;
        var released = new List<ButtonObjParams>();
        Messenger.AddListener<ButtonObjParams>("DraggedObjReleased", released.Add);

        Player.DragAt(ScreenOf(knob.transform.position), ScreenOf(new Vector3(600, -500, 0)));
        Assert.Equal(200, knob.transform.position.x, 3);
        Assert.Equal(-500, knob.transform.position.y, 3);
        // on release, the message carries the button itself, and no dragged object is left
        Assert.Equal(new[] { button }, released);
        Assert.Null(DraggedObj.CurrentDraggedObj);
        NoErrors();
    }

    [Fact]
    public void AButtonMadeByItsNameIsMadeOnceAndWorksAsARadioButton()
    {
        Engine();
        var first = ButtonObj.CreateButtonObj("knob", "PuzzleData/Textures/Buttons/btnBack", false, false, 0, ButtonAreaType.RectBtn, ButtonGroupType.Common, ButtonType.RadioButton);
        var again = ButtonObj.CreateButtonObj("knob", "PuzzleData/Textures/Buttons/btnBack", false, false, 0, ButtonAreaType.RectBtn, ButtonGroupType.Common, ButtonType.RadioButton);
        // a second call with the same name returns the existing object instead of making a new one
        Assert.Same(first.gObj, again.gObj);

        first.gObj.transform.position = new Vector3(0, -540, 0);
        Player.Tap("knob");
        // a tapped radio button stays locked
        Assert.True(first.bLocked);
        NoErrors();
    }

    [Fact]
    public void TheZStackPutsTheLastObjectOnTopAndClosesUpWhenOneLeaves()
    {
        // the stack holds two objects; with these arguments the bounds are expected at 90 and 87
        zStackManager.Set_zStack(2, 10, 100);
        Assert.Equal(90, zStackManager.Min_zHeap);
        Assert.Equal(87, zStackManager.Min_zInfo);
        var a = new GeneralGameObject(new GameObject("a"));
        var b = new GeneralGameObject(new GameObject("b"));
        var c = new GeneralGameObject(new GameObject("c"));
        zStackManager.PutTo_zStack(a);
        zStackManager.PutTo_zStack(b);
        // the first object goes one unit below Min_zHeap, and each later one a unit further down
        Assert.Equal(89, a.gObj.transform.position.z);
        Assert.Equal(88, b.gObj.transform.position.z);

        // a third push drops the oldest object (index -1) and moves the others up one place
        zStackManager.PutTo_zStack(c);
        Assert.Equal(-1, a.zStackIdx);
        Assert.Equal(89, b.gObj.transform.position.z);
        Assert.Equal(88, c.gObj.transform.position.z);

        // removing an object closes the gap, so c moves up to 89
        zStackManager.RemoveFrom_zStack(b);
        Assert.Equal(89, c.gObj.transform.position.z);
        // a is no longer in the stack, so removing it changes nothing
        zStackManager.RemoveFrom_zStack(a);
        Assert.Equal(0, c.zStackIdx);

        // pushing an object that is already in the stack keeps one entry at its place
        zStackManager.PutTo_zStack(c);
        Assert.Equal(89, c.gObj.transform.position.z);
        zStackManager.RemoveFrom_zStack(c);
        zStackManager.PutTo_zStack(a);
        Assert.Equal(89, a.gObj.transform.position.z);
        NoErrors();
    }
}
