// Stand-in for prime31 TouchKit: the recognizer base class (touch tracking, boundaryFrame filter, state, enabled,
// touchLocation), the recognizer states and TKRect (screen pixels, origin at the bottom-left like Unity's screen).
using UnityEngine;
using System.Collections.Generic;

public enum TKGestureRecognizerState { Possible, Began, Recognized, FailedOrEnded }

public struct TKRect
{
    public float x, y, width, height;

    public TKRect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }

    public bool contains(Vector2 point) { return point.x >= x && point.x <= x + width && point.y >= y && point.y <= y + height; }
}

public abstract class TKAbstractGestureRecognizer
{
    // only touches that begin inside boundaryFrame (when set) are considered
    public TKRect? boundaryFrame;
    internal readonly List<Touch> touches = new List<Touch>();
    Vector2 _location;
    TKGestureRecognizerState _state = TKGestureRecognizerState.Possible;
    bool _enabled = true;

    public bool enabled { get { return _enabled; } set { _enabled = value; if (!value) reset(); } }

    // setting FailedOrEnded drops the gesture in progress: its touches are ignored until they end and the state is Possible again
    public TKGestureRecognizerState state
    {
        get { return _state; }
        set { if (value == TKGestureRecognizerState.FailedOrEnded) reset(); else _state = value; }
    }

    // the centroid of the tracked touches in screen pixels (the last one seen once they are gone)
    public Vector2 touchLocation() { return _location; }

    internal virtual void reset() { touches.Clear(); _state = TKGestureRecognizerState.Possible; }

    internal static bool ended(Touch t) { return t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled; }

    int indexOf(int fingerId)
    {
        for (int i = 0; i < touches.Count; i++) if (touches[i].fingerId == fingerId) return i;
        return -1;
    }

    internal void process(Touch[] all)
    {
        for (int i = 0; i < touches.Count; i++)
        {
            var t = touches[i];
            t.phase = TouchPhase.Canceled;
            t.deltaPosition = Vector2.zero;
            foreach (var a in all) if (a.fingerId == t.fingerId) t = a;
            touches[i] = t;
        }
        bool began = false;
        foreach (var a in all)
            if (a.phase == TouchPhase.Began && indexOf(a.fingerId) < 0 && (!boundaryFrame.HasValue || boundaryFrame.Value.contains(a.position)))
            {
                touches.Add(a);
                began = true;
            }
        if (touches.Count > 0)
        {
            var sum = Vector2.zero;
            foreach (var t in touches) sum += t.position;
            _location = sum / touches.Count;
        }
        frame(began);
        touches.RemoveAll(ended);
    }

    // called every frame while enabled, with touches holding this frame's state of the tracked touches
    internal abstract void frame(bool began);
}
