// Stand-in for prime31 TouchKit: TKSwipeRecognizer, one touch travelling at least minimumDistance screen pixels mostly
// along one axis, at an average of at least minimumVelocity pixels/second, within 0.5 s of touching down.
using System;
using UnityEngine;

[Flags]
public enum TKSwipeDirection { Left = 1, Right = 2, Up = 4, Down = 8, Horizontal = Left | Right, Vertical = Up | Down, All = Horizontal | Vertical }

public class TKSwipeRecognizer : TKAbstractGestureRecognizer
{
    const float MaximumDuration = 0.5f;
    public event Action<TKSwipeRecognizer> gestureRecognizedEvent;
    public TKSwipeDirection completedSwipeDirection;
    public float swipeVelocity;
    TKSwipeDirection _directions;
    float _minimumDistance, _minimumVelocity, _startTime;
    Vector2 _start;

    public TKSwipeRecognizer() : this(TKSwipeDirection.All) { }

    public TKSwipeRecognizer(TKSwipeDirection direction, float minimumDistance = 50f, float minimumVelocity = 200f)
    {
        _directions = direction;
        _minimumDistance = minimumDistance;
        _minimumVelocity = minimumVelocity;
    }

    internal override void frame(bool began)
    {
        if (began)
        {
            if (state != TKGestureRecognizerState.Possible || touches.Count != 1) { state = TKGestureRecognizerState.FailedOrEnded; return; }
            state = TKGestureRecognizerState.Began;
            _start = touches[0].position;
            _startTime = Time.time;
        }
        if (state != TKGestureRecognizerState.Began || touches.Count == 0) return;
        var t = touches[0];
        float elapsed = Time.time - _startTime;
        if (elapsed > MaximumDuration + 1e-4f) { state = TKGestureRecognizerState.FailedOrEnded; return; }
        var d = t.position - _start;
        float distance = d.magnitude, ax = Math.Abs(d.x), ay = Math.Abs(d.y);
        if (t.phase != TouchPhase.Began && distance >= _minimumDistance && (ax >= 2f * ay || ay >= 2f * ax))
        {
            var direction = ax > ay ? (d.x < 0 ? TKSwipeDirection.Left : TKSwipeDirection.Right) : (d.y < 0 ? TKSwipeDirection.Down : TKSwipeDirection.Up);
            if ((direction & _directions) == 0) { state = TKGestureRecognizerState.FailedOrEnded; return; }
            float velocity = distance / Math.Max(elapsed, 1e-3f);
            if (velocity >= _minimumVelocity)
            {
                completedSwipeDirection = direction;
                swipeVelocity = velocity;
                state = TKGestureRecognizerState.Recognized;
                if (gestureRecognizedEvent != null) gestureRecognizedEvent(this);
                reset();
                return;
            }
        }
        if (ended(t)) state = TKGestureRecognizerState.FailedOrEnded;
    }
}
