// The book scene (scene index AppSettings.Scene.MainIndex) as the Unity editor would have saved it: the objects
// that the game's scripts find by name, with their components and serialized fields set.
using System.Collections.Generic;
using UnityEngine;

public static class BookScene
{
    // a quad mesh of w x h units in the XY plane, as the scene's planes are
    public static Mesh Quad(float w, float h)
    {
        var m = new Mesh { name = "Quad" };
        m.vertices = new[] { new Vector3(-w / 2, -h / 2, 0), new Vector3(w / 2, h / 2, 0), new Vector3(w / 2, -h / 2, 0), new Vector3(-w / 2, h / 2, 0) };
        m.uv = new[] { new Vector2(0, 0), new Vector2(1, 1), new Vector2(1, 0), new Vector2(0, 1) };
        m.triangles = new[] { 0, 1, 2, 1, 0, 3 };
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
        if (collider) g.AddComponent<BoxCollider>().size = new Vector3(w, h, 1);
        return g;
    }

    public static void Build()
    {
        // GameController wakes before the camera reports that it is set (Unity's script execution order)
        var gameObj = Node("GameController", null);
        var containers = Node("containers", null);
        var locker = Node("locker", null, 0, 0, -50);
        locker.AddComponent<BoxCollider>().size = new Vector3(8192, 8192, 1);
        var game = gameObj.AddComponent<GameController>();
        game.lockerObj = locker;
        game.containersObj = containers;

        // the camera: 768 units half-height on 4:3, 680 on the wider screens (as PuzzleCamera lays out)
        var camObj = Node("Main Camera", null, 0, 0, -100);
        camObj.tag = "MainCamera";
        var cam = camObj.AddComponent<Camera>();
        cam.orthographic = true;
        cam.orthographicSize = 768;
        cam.nearClipPlane = 0.3f;
        cam.farClipPlane = 1000;
        var sizer = camObj.AddComponent<CameraSizeController>();
        sizer.cameraType = CameraType.Main;
        sizer.anchor = ObjectAnchor.MiddleCenter;
        sizer.exceptionList = new List<CameraSizeController.CameraSizeException>
        {
            new CameraSizeController.CameraSizeException
            {
                exceptionProportions = new List<DeviceAspectRatio> { DeviceAspectRatio.ThreeToTwo, DeviceAspectRatio.SixteenToTen, DeviceAspectRatio.SixteenToNine },
                orthographicSize = 680,
            },
        };
    }
}
