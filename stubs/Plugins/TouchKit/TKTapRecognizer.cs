// Stand-in for prime31 TouchKit: TKTapRecognizer, numberOfTouchesRequired touches down and up numberOfTapsRequired
// times, each within maxDuration seconds and without moving more than maxDeltaMovement screen pixels.
using System;
using System.Collections.Generic;
using UnityEngine;

public class TKTapRecognizer : TKAbstractGestureRecognizer
{
    public event Action<TKTapRecognizer> gestureRecognizedEvent;
    public int numberOfTapsRequired = 1;
    public int numberOfTouchesRequired = 1;
    float _maxDuration, _maxDeltaMovement, _startTime;
    int _taps, _maxCount;
    readonly Dictionary<int, Vector2> _starts = new Dictionary<int, Vector2>();

    public TKTapRecognizer(float maxDurationForTapConsideration, float maxDeltaMovementForTapConsideration)
    {
        _maxDuration = maxDurationForTapConsideration;
        _maxDeltaMovement = maxDeltaMovementForTapConsideration;
    }

    internal override void frame(bool began)
    {
        if (began)
        {
            if (state == TKGestureRecognizerState.Possible) { state = TKGestureRecognizerState.Began; _taps = 0; _maxCount = 0; _starts.Clear(); }
            if (_maxCount == 0) _startTime = Time.time;
            foreach (var t in touches) if (!_starts.ContainsKey(t.fingerId)) _starts[t.fingerId] = t.position;
            _maxCount = Math.Max(_maxCount, touches.Count);
            if (_maxCount > numberOfTouchesRequired) { state = TKGestureRecognizerState.FailedOrEnded; return; }
        }
        if (state != TKGestureRecognizerState.Began) return;
        if (Time.time - _startTime > _maxDuration + 1e-4f) { state = TKGestureRecognizerState.FailedOrEnded; return; }
        foreach (var t in touches)
            if (Vector2.Distance(t.position, _starts[t.fingerId]) > _maxDeltaMovement) { state = TKGestureRecognizerState.FailedOrEnded; return; }
        if (touches.Count == 0 || !touches.TrueForAll(ended)) return;
        if (_maxCount != numberOfTouchesRequired) { state = TKGestureRecognizerState.FailedOrEnded; return; }
        if (++_taps < numberOfTapsRequired)
        {
            // wait for the next tap, which must begin within maxDuration
            _maxCount = 0;
            _starts.Clear();
            _startTime = Time.time;
            return;
        }
        state = TKGestureRecognizerState.Recognized;
        if (gestureRecognizedEvent != null) gestureRecognizedEvent(this);
        reset();
    }
}
