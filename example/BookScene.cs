// The book scene (scene index AppSettings.Scene.MainIndex) as the Unity editor would have saved it: the objects
// that the game's scripts find by name, with their components and serialized fields set.
using System.Collections.Generic;
using UnityEngine;

public static partial class BookScene
{
    // a quad mesh of w x h units in the XY plane, vertices as Unity's Quad orders them (the top two last)
    public static Mesh Quad(float w, float h)
    {
        var m = new Mesh { name = "Quad" };
        m.vertices = new[] { new Vector3(-w / 2, -h / 2, 0), new Vector3(w / 2, -h / 2, 0), new Vector3(-w / 2, h / 2, 0), new Vector3(w / 2, h / 2, 0) };
        m.uv = new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, 1), new Vector2(1, 1) };
        m.triangles = new[] { 0, 3, 1, 3, 0, 2 };
        return m;
    }

    public static GameObject Node(string name, Transform parent, float x = 0, float y = 0, float z = 0)
    {
        var g = new GameObject(name);
        g.transform.parent = parent;
        g.transform.localPosition = new Vector3(x, y, z);
        return g;
    }

    // a textured plane; with a box collider when it is touched
    public static GameObject Plane(string name, Transform parent, float x, float y, float z, float w, float h, string texture = null, bool collider = false)
    {
        var g = Node(name, parent, x, y, z);
        g.AddComponent<MeshFilter>().sharedMesh = Quad(w, h);
        var r = g.AddComponent<MeshRenderer>();
        r.sharedMaterial = new Material(Shader.Find("Unlit/Transparent")) { name = name };
        if (texture != null) r.sharedMaterial.mainTexture = Resources.Load<Texture2D>(texture);
        if (collider) g.AddComponent<BoxCollider>().size = new Vector3(w, h, 0);
        return g;
    }

    static readonly string[] PackNames = { "01_Na_doroge", "02_Na_stroike", "03_Na_slugbe", "04_Transport", "05_Na_vode", "06_V_vozduhe", "07_Promo" };

    // the main screen: background, top bar with the pack tiles, bottom bar, the ten page previews, the swipe band,
    // and the floating buttons (in the containers object that GameController shows when the previews are in)
    static void MainScreen(Transform containers)
    {
        Plane("background", null, 0, 0, 200, 2048, 1536).AddComponent<BckgScaler>();

        var topBar = Plane("top_bar", null, 0, 618, 10, 2048, 300);
        topBar.AddComponent<BarController>().barType = EnumLibrary.BarType.TopMain;
        for (int i = 0; i < PackNames.Length; i++)
        {
            var tile = Plane("pack_" + PackNames[i], topBar.transform, -870 + i * 290, 0, -1, 260, 260, null, true);
            Plane("headlight", tile.transform, 0, -110, -1, 120, 40, "UI/Design/Headlight/headlight");
            Plane("cover", tile.transform, 0, 20, -0.5f, 240, 200);
            Node("Title", tile.transform, 0, 120, -1);
            var packName = (PacksManager.NamesEnum)(i + 1);
            if (packName == PacksManager.NamesEnum._07_Promo)
            {
                var promo = tile.AddComponent<PromoPackController>();
                promo.shiningObj = Plane("shining", tile.transform, 0, 0, -0.2f, 300, 300);
                promo.parentTr = Node("promo_place", null, 0, -60, 0).transform;
                promo.packName = packName;
            }
            else tile.AddComponent<PackController>().packName = packName;
        }
        Node("ForPreview", null, 0, 440, 0);

        Plane("bottom_bar", null, 0, -693, 10, 2048, 150).AddComponent<BarController>().barType = EnumLibrary.BarType.Bottom;

        // two rows of five between the bars
        var previews = Node("previews", null);
        for (int n = 1; n <= 10; n++)
            Plane(n.ToString(), previews.transform, -800 + (n - 1) % 5 * 400, n <= 5 ? 196 : -346, 5, 360, 270, null, true)
                .AddComponent<PagePreviewController>();

        Node("packs_swipe", null).AddComponent<PacksSwipeController>();

        Floating("btnHome", containers, -940, 690, ObjectAnchor.UpperLeft).AddComponent<HomeBtnController>();
        Floating("btnSettings", containers, -940, -690, ObjectAnchor.LowerLeft);
    }

    // the reader: the two page planes and the divider strip, the verse block, the reader's top frame,
    // the bookmark for each kind of device, and the ad fader
    static void Reader()
    {
        var reader = Node("reader", null, 0, 150, 20);
        reader.AddComponent<BoxCollider>().size = new Vector3(2048, 1236, 0);
        Plane("page1", reader.transform, 0, 0, 0, 2048, 1236);
        Plane("page2", reader.transform, 0, 0, 0, 2048, 1236);
        Plane("divider", reader.transform, 0, 0, -1, 40, 1236);
        reader.AddComponent<PageController>();

        var text = Node("text", null, 0, 900, -2);
        Plane("background", text.transform, 0, 0, 0, 760, 200);
        Plane("frame", text.transform, 0, 100, -0.5f, 600, 80);
        var verse = Node("verse", text.transform, 0, 0, -1);
        verse.AddComponent<MeshRenderer>();
        var mesh = verse.AddComponent<TextMesh>();
        mesh.text = "";
        mesh.characterSize = 40;
        mesh.anchor = TextAnchor.LowerLeft;
        text.AddComponent<TextController>();

        var topReader = Node("top_reader", null, 0, 720, -1);
        Plane("topframe_middle", topReader.transform, 0, 0, 0, 1200, 100);
        Plane("topframe_right", topReader.transform, 880, 0, 0, 300, 100);
        topReader.AddComponent<BarController>().barType = EnumLibrary.BarType.TopReader;

        foreach (var device in new[] { DeviceInterfaceType.BigDevice, DeviceInterfaceType.SmallDevice })
        {
            var marker = Plane(device == DeviceInterfaceType.BigDevice ? "bookmark" : "bookmark_side", null, -2000, -2000, -3, 220, 180);
            marker.AddComponent<EmptyButtonWidget>();
            marker.AddComponent<MarkerController>().markerType = device;
        }

        var fading = Plane("ad_fading", null, 0, 0, -60, 4096, 4096);
        fading.GetComponent<Renderer>().sharedMaterial.color = new Color(0, 0, 0, 0);
        Node("ShowAd", null).AddComponent<ShowAd>().fading = fading;
    }

    // a button that keeps its place at a screen corner whatever the aspect
    static GameObject Floating(string name, Transform parent, float x, float y, ObjectAnchor anchor)
    {
        var g = Plane(name, parent, x, y, -5, 120, 120, null, true);
        var attach = g.AddComponent<AttachToScreenSide>();
        attach.connectedCamera = CameraType.Main;
        attach.anchor = anchor;
        attach.animateMovement = true;
        return g;
    }

    public static void Build()
    {
        // GameController wakes before the camera reports that it is set (Unity's script execution order)
        var gameObj = Node("GameController", null);
        var containers = Node("containers", null);
        var locker = Node("locker", null, 0, 0, -50);
        locker.AddComponent<BoxCollider>().size = new Vector3(8192, 8192, 0);
        var game = gameObj.AddComponent<GameController>();
        game.lockerObj = locker;
        game.containersObj = containers;
        // hands the screen's sleep back to the system after GameController keeps it on
        Node("ScreenDimmer", null).AddComponent<ScreenDimmer>();

        MainScreen(containers.transform);
        Reader();
        Layout();
        Settings(containers.transform);
        Lite();
        Puzzle();
        CrossPromo();

        // the camera: 768 units half-height on 4:3, 680 on the wider screens (as PuzzleCamera lays out), top aligned
        var camObj = Node("Main Camera", null, 0, 0, -100);
        camObj.tag = "MainCamera";
        var cam = camObj.AddComponent<Camera>();
        cam.orthographic = true;
        cam.orthographicSize = 768;
        cam.nearClipPlane = 0.3f;
        cam.farClipPlane = 1000;
        var sizer = camObj.AddComponent<CameraSizeController>();
        sizer.cameraType = CameraType.Main;
        sizer.anchor = ObjectAnchor.UpperCenter;
        sizer.exceptionList = new List<CameraSizeController.CameraSizeException>
        {
            new CameraSizeController.CameraSizeException
            {
                exceptionProportions = new List<DeviceAspectRatio> { DeviceAspectRatio.ThreeToTwo, DeviceAspectRatio.SixteenToTen, DeviceAspectRatio.SixteenToNine },
                orthographicSize = 680,
            },
        };
        // the UI container under the camera, where the UI views open, adapted to the camera size
        Node("UIContainer", camObj.transform, 0, 0, 10).AddComponent<AdaptUIContainer>();
    }
}
