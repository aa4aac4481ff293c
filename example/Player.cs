// What a player does, as the host turns it into frames, touches and keys: start the game, tap, swipe, drag,
// press a key, wait, and look at the screen. The example's input lines and the tests both go through here.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.StandIn;

public static class Player
{
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    public static void Start(int width = 1024, int height = 768, bool lite = false)
    {
        Host.SetScreen(width, height);
        if (lite) AppSettings.Instance.appInfo.ActiveAppType = MageAppType.Lite;
        Host.RegisterScene(AppSettings.Instance.Scene.MainIndex, BookScene.Build);
        Host.LoadScene(AppSettings.Instance.Scene.MainIndex);
        Host.RunFor(3f);
        var cam = Camera.main;
        Debug.Log(string.Format(Inv, "[Start] screen {0}x{1}, camera size {2}, aspect {3}, {4}",
            width, height, cam.orthographicSize, CamerasManager.DeviceAspect, CamerasManager.DeviceType));
    }

    // the camera that shows an object: the one it hangs under, else the main camera
    static Camera CameraOf(GameObject g)
    {
        for (var t = g.transform; t != null; t = t.parent)
        {
            var c = t.GetComponent<Camera>();
            if (c != null) return c;
        }
        return Camera.main;
    }

    public static Vector2 ScreenPointOf(GameObject g)
    {
        Vector3 p = g.transform.position;
        var col = g.GetComponent<Collider>();
        var ren = g.GetComponent<Renderer>();
        if (col != null) p = col.bounds.center;
        else if (ren != null) p = ren.bounds.center;
        return CameraOf(g).WorldToScreenPoint(p);
    }

    public static void TapAt(Vector2 p)
    {
        Host.TouchDown(p.x, p.y);
        Host.Step(2);
        Host.TouchUp(p.x, p.y);
        Host.Step(2);
    }

    public static bool Tap(string name)
    {
        var g = GameObject.Find(name);
        if (g == null) return false;
        TapAt(ScreenPointOf(g));
        return true;
    }

    // the finger first creeps a few pixels, as a real one does before the drag takes off; a drag takes its time
    // (two thirds of a second), a swipe is a quick flick
    public static void DragAt(Vector2 from, Vector2 to, int steps = 20, int framesPerStep = 2)
    {
        Host.TouchDown(from.x, from.y);
        Host.Step(2);
        Vector2 creep = from + (to - from).normalized * 4;
        Host.TouchMove(creep.x, creep.y);
        Host.Step(1);
        for (int i = 1; i <= steps; i++)
        {
            Vector2 p = Vector2.Lerp(from, to, (float)i / steps);
            Host.TouchMove(p.x, p.y);
            Host.Step(framesPerStep);
        }
        Host.TouchUp(to.x, to.y);
        Host.Step(2);
    }

    public static bool Drag(string name, float x, float y)
    {
        var g = GameObject.Find(name);
        if (g == null) return false;
        DragAt(ScreenPointOf(g), new Vector2(x, y));
        return true;
    }

    // a quick flick of 300 pixels through the middle of the screen (or from a given point)
    public static void Swipe(string direction, Vector2? start = null)
    {
        Vector2 d = direction == "left" ? new Vector2(-300, 0) : direction == "right" ? new Vector2(300, 0)
            : direction == "up" ? new Vector2(0, 300) : new Vector2(0, -300);
        Vector2 from = start ?? new Vector2(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f) - d / 2;
        DragAt(from, from + d, 5, 1);
    }

    // a slow slide of two fingers side by side, 200 pixels through the middle of the screen
    public static void Swipe2(string direction)
    {
        Vector2 d = direction == "left" ? new Vector2(-200, 0) : direction == "right" ? new Vector2(200, 0)
            : direction == "up" ? new Vector2(0, 200) : new Vector2(0, -200);
        Vector2 from = new Vector2(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f) - d / 2, gap = new Vector2(120, 0);
        Host.TouchDown(from.x, from.y, 0);
        Host.TouchDown(from.x + gap.x, from.y, 1);
        Host.Step(2);
        for (int i = 1; i <= 10; i++)
        {
            Vector2 p = from + d * (i / 10f);
            Host.TouchMove(p.x, p.y, 0);
            Host.TouchMove(p.x + gap.x, p.y, 1);
            Host.Step(2);
        }
        Vector2 end = from + d;
        Host.TouchUp(end.x, end.y, 0);
        Host.TouchUp(end.x + gap.x, end.y, 1);
        Host.Step(2);
    }

    public static void Key(KeyCode key)
    {
        Host.Key(key);
        Host.Step(3);
    }

    public static void Wait(float seconds) { Host.RunFor(seconds); }

    // each active object with an enabled renderer or a text
    public static void Screen(TextWriter output)
    {
        foreach (var r in UnityEngine.Object.FindObjectsOfType<Renderer>())
        {
            var tm = r.GetComponent<TextMesh>();
            if (!r.enabled && tm == null) continue;
            var t = r.transform;
            var tex = r.sharedMaterial != null ? r.sharedMaterial.mainTexture : null;
            var alpha = r.sharedMaterial != null && r.sharedMaterial.HasProperty("_Color") ? r.sharedMaterial.color.a : 1f;
            output.WriteLine(string.Format(Inv, "  {0} pos {1} scale {2}{3} alpha {4:0.##}{5}", t.name, t.position, t.lossyScale,
                tex != null ? " texture " + (Host.AssetPath(tex) ?? tex.name) : "", alpha, tm != null ? " text \"" + tm.text.Replace("\n", "\\n") + "\"" : ""));
        }
    }

    // runs one input line; false when it asks to stop
    public static bool Run(string line, TextWriter output)
    {
        var w = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0 || w[0].StartsWith("#")) return true;
        switch (w[0])
        {
            case "tap":
                if (!Tap(string.Join(" ", w, 1, w.Length - 1))) output.WriteLine("no active object named " + string.Join(" ", w, 1, w.Length - 1));
                break;
            case "swipe": Swipe(w[1]); break;
            case "swipe2": Swipe2(w[1]); break;
            case "drag":
                if (!Drag(string.Join(" ", w, 1, w.Length - 3), float.Parse(w[w.Length - 2], Inv), float.Parse(w[w.Length - 1], Inv)))
                    output.WriteLine("no active object named " + string.Join(" ", w, 1, w.Length - 3));
                break;
            case "key": Key((KeyCode)Enum.Parse(typeof(KeyCode), w[1])); break;
            case "wait": Wait(float.Parse(w[1], Inv)); break;
            case "screen": Screen(output); break;
            case "quit": return false;
            default: output.WriteLine("unknown input: " + line); break;
        }
        return true;
    }
}
