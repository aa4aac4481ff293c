// The layout helpers, the Back key and the effects' objects: the UI camera with its strip of items along the bottom,
// the exit view that the Back key opens into the UI container, the fade texture, the background sound that outlives
// a scene load, and the logo scene.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;

public static partial class BookScene
{
    static void Layout()
    {
        // the UI camera shows the whole UI view, far to the side of the book: a strip of items along the bottom edge,
        // laid out for 3:2 and shrunk to fit 4:3; its back spans the screen, its frame stretches between the arrows
        var uiCamObj = Node("UICamera", null, 10000, 0, -100);
        var uiCam = uiCamObj.AddComponent<Camera>();
        uiCam.orthographic = true;
        uiCam.orthographicSize = 680;
        uiCam.depth = 1;
        uiCam.clearFlags = CameraClearFlags.Depth;
        uiCamObj.AddComponent<CameraSizeToUIView>();
        var panel = Node("strip_panel", uiCamObj.transform, 0, -700, 100);
        var scaler = panel.AddComponent<UIViewScaler>();
        scaler.workCamera = uiCam;
        scaler.contentSize = new Vector2(2304, 150);
        scaler.aspectScaleCorrect = new[] { MageAppAspectRatio.Aspect4by3 };
        var resizer = Plane("strip_back", panel.transform, 0, 0, 2, 2304, 150).AddComponent<MgResizerX>();
        resizer.workCamera = uiCam;
        resizer.aspectScaleCorrect = new[] { MageAppAspectRatio.Aspect3by2, MageAppAspectRatio.Aspect16by10, MageAppAspectRatio.Aspect16by9 };
        var left = Plane("strip_left", panel.transform, -800, 0, -1, 120, 120, null, true);
        var right = Plane("strip_right", panel.transform, 800, 0, -1, 120, 120, null, true);
        var center = Plane("strip_center", panel.transform, 0, 0, -1, 500, 120, null, true);
        var frame = Plane("strip_frame", panel.transform, 0, 0, 1, 100, 130);
        var edge = frame.GetComponent<MeshFilter>().sharedMesh;
        edge.vertices = System.Array.ConvertAll(edge.vertices, v => v + new Vector3(50, 0, 0));
        var stretcher = frame.AddComponent<TextureStretcher>();
        stretcher.leftObjTr = left.transform;
        stretcher.rightObjTr = right.transform;
        var strip = Node("strip", panel.transform);
        for (int i = 0; i < 5; i++) Plane("strip_item" + i, strip.transform, i * 600, 0, 0, 500, 110);
        var scroll = strip.AddComponent<HScrollProxyWidget>();
        scroll.workCamera = uiCam;
        scroll.settings.tapObjects.tapLeft = new[] { left };
        scroll.settings.tapObjects.tapRight = new[] { right };
        scroll.settings.tapObjects.tapCenter = new[] { center };

        // the exit view, a template that the Back key's OpenUIView copies into the UI container: a tiled backdrop
        // over the screen, the panel in the middle and the close button at the top right corner
        var exitView = Node("exitView", null);
        exitView.AddComponent<BoxCollider>().size = new Vector3(4096, 4096, 1);
        var tiles = Node("exit_tiles", exitView.transform, 0, 0, 2);
        Plane("tileItem", tiles.transform, 0, 0, 0, 2800, 256);
        tiles.AddComponent<TileBuilder>();
        Plane("exit_panel", exitView.transform, 0, 0, 0, 1200, 640).AddComponent<AnchorWidget>().anchor = AnchorWidget.AnchorType.Center;
        var close = Plane("btnExitClose", exitView.transform, 0, 0, -1, 160, 160, null, true);
        close.AddComponent<CloseUIView>().uiView = exitView;
        close.AddComponent<AnchorWidget>().offset = new Dictionary<MageAppAspectRatio, Vector3> { { MageAppAspectRatio.AspectOthers, new Vector3(-40, -40, 0) } };
        exitView.SetActive(false);

        var recognizer = Node("UIViewRecognizer", null);
        recognizer.AddComponent<OpenUIView>().uiView = exitView;
        recognizer.AddComponent<UIViewRecognizer>().views.Add(new UIViewRecognizer.ViewData
        {
            mode = MageAppUIViewMode.DummyView, defName = "exitView", names = new List<UIViewRecognizer.NameData>(),
        });

        // TextureLoader's fade texture waits behind the background
        Plane("fadeTexture", null, 0, 0, 250, 2048, 1536).GetComponent<Renderer>().sharedMaterial.color = Color.black;

        // the background sound plays in this scene only, and one object of it outlives the scene loads
        var fone = Node("FoneAudio", null);
        fone.AddComponent<DontDestroyOnLoad>();
        var audio = fone.AddComponent<AudioSource>();
        audio.clip = Resources.Load<AudioClip>("UI/Sounds/Fone");
        audio.loop = true;
        fone.AddComponent<RestartFoneAudio>();

        // the logo scene resets the UI state before the book is loaded again (the debug RELOAD button, RestartApp,
        // is not in the book scene: its fixed corner covers the first pack tile on wide screens)
        Host.RegisterScene(AppSettings.Instance.Scene.LogoIndex, Logo);
    }

    // the logo scene (its art and its loader of the next scene are not among the scripts)
    static void Logo()
    {
        Node("logo", null).AddComponent<ResetStaticVars>();
    }
}
