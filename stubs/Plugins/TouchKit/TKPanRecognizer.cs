// Stand-in for prime31 TouchKit: TKPanRecognizer, a drag by minimumNumberOfTouches..maximumNumberOfTouches touches that
// begins once their centroid has moved minPanDistance screen pixels; deltaTranslation is the centroid's last movement.
using System;
using UnityEngine;

public class TKPanRecognizer : TKAbstractGestureRecognizer
{
    public event Action<TKPanRecognizer> gestureRecognizedEvent;
    public event Action<TKPanRecognizer> gestureCompleteEvent;
    public int minimumNumberOfTouches = 1;
    public int maximumNumberOfTouches = 10;
    public Vector2 deltaTranslation;
    float _minPanDistance;
    Vector2 _travel;

    public TKPanRecognizer(float minPanDistance) { _minPanDistance = minPanDistance; }

    internal override void reset() { base.reset(); _travel = Vector2.zero; }

    internal override void frame(bool began)
    {
        if (touches.Count == 0) return;
        var delta = Vector2.zero;
        int active = 0;
        bool moved = false;
        foreach (var t in touches)
        {
            delta += t.deltaPosition;
            if (!ended(t)) active++;
            if (t.phase == TouchPhase.Moved) moved = true;
        }
        delta /= touches.Count;
        bool inRange = active >= minimumNumberOfTouches && active <= maximumNumberOfTouches;
        if (state == TKGestureRecognizerState.Began)
        {
            if (delta != Vector2.zero) deltaTranslation = delta;
            if (!inRange)
            {
                if (gestureCompleteEvent != null) gestureCompleteEvent(this);
                reset();
            }
            else if (moved && gestureRecognizedEvent != null) gestureRecognizedEvent(this);
            return;
        }
        if (!inRange) { _travel = Vector2.zero; return; }
        _travel += delta;
        if (moved && _travel.magnitude >= _minPanDistance)
        {
            deltaTranslation = delta;
            state = TKGestureRecognizerState.Began;
            if (gestureRecognizedEvent != null) gestureRecognizedEvent(this);
        }
    }
}
