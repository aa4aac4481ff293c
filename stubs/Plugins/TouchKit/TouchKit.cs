// Stand-in for prime31 TouchKit: the hidden persistent singleton that reads Input's touches every frame and feeds
// each enabled registered recognizer (the project's patch enabledGestureRecognizers included).
using System.Collections.Generic;
using UnityEngine;

public class TouchKit : MonoBehaviour
{
    static TouchKit _instance;
    static List<TKAbstractGestureRecognizer> _recognizers = new List<TKAbstractGestureRecognizer>();

    static List<TKAbstractGestureRecognizer> recognizers { get { return _recognizers ?? (_recognizers = new List<TKAbstractGestureRecognizer>()); } }

    public static TouchKit instance
    {
        get
        {
            if (_instance == null)
            {
                var go = new GameObject("TouchKit");
                go.hideFlags = HideFlags.HideAndDontSave;
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<TouchKit>();
            }
            return _instance;
        }
    }

    // world units per screen pixel of the main camera when it is orthographic (a perspective or missing camera gives 1)
    public Vector2 pixelsToUnityUnitsMultiplier
    {
        get
        {
            var cam = Camera.main;
            float m = cam != null && cam.orthographic && cam.pixelHeight > 0 ? 2f * cam.orthographicSize / cam.pixelHeight : 1f;
            return new Vector2(m, m);
        }
    }

    public static void addGestureRecognizer(TKAbstractGestureRecognizer recognizer)
    {
        _instance = instance; // the first registration creates the singleton that drives the recognizers
        if (!recognizers.Contains(recognizer)) recognizers.Add(recognizer);
    }

    public static void removeGestureRecognizer(TKAbstractGestureRecognizer recognizer)
    {
        if (recognizers.Remove(recognizer)) recognizer.reset();
    }

    public static void enabledGestureRecognizers(bool enabled)
    {
        foreach (var r in recognizers.ToArray()) r.enabled = enabled;
    }

    void Update()
    {
        var touches = Input.touches;
        foreach (var r in recognizers.ToArray())
            if (r.enabled && recognizers.Contains(r)) r.process(touches);
    }
}
