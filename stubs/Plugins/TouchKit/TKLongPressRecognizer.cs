// Stand-in for prime31 TouchKit: TKLongPressRecognizer, one touch held minimumPressDuration seconds without moving more
// than allowableMovement screen pixels; gestureCompleteEvent when it is then released.
using System;
using UnityEngine;

public class TKLongPressRecognizer : TKAbstractGestureRecognizer
{
    public event Action<TKLongPressRecognizer> gestureRecognizedEvent;
    public event Action<TKLongPressRecognizer> gestureCompleteEvent;
    float _minimumPressDuration, _allowableMovement, _startTime;
    Vector2 _start;

    public TKLongPressRecognizer(float minimumPressDuration, float allowableMovement)
    {
        _minimumPressDuration = minimumPressDuration;
        _allowableMovement = allowableMovement;
    }

    internal override void frame(bool began)
    {
        if (began)
        {
            if (state == TKGestureRecognizerState.Possible && touches.Count == 1)
            {
                state = TKGestureRecognizerState.Began;
                _start = touches[0].position;
                _startTime = Time.time;
            }
            else if (state == TKGestureRecognizerState.Began) { state = TKGestureRecognizerState.FailedOrEnded; return; }
        }
        if (touches.Count == 0) return;
        var t = touches[0];
        if (state == TKGestureRecognizerState.Recognized)
        {
            if (!ended(t)) return;
            if (gestureCompleteEvent != null) gestureCompleteEvent(this);
            reset();
            return;
        }
        if (state != TKGestureRecognizerState.Began) return;
        if (ended(t) || Vector2.Distance(t.position, _start) > _allowableMovement) { state = TKGestureRecognizerState.FailedOrEnded; return; }
        if (Time.time - _startTime >= _minimumPressDuration - 1e-4f)
        {
            state = TKGestureRecognizerState.Recognized;
            if (gestureRecognizedEvent != null) gestureRecognizedEvent(this);
        }
    }
}
