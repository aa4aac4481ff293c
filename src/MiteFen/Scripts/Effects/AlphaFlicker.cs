/*
 * Fades the alpha of a renderer's material colour. SetAlpha sets it once, and RunLoop starts a
 * back-and-forth fade between two alphas that Update advances every frame. Stop ends the loop
 * either by snapping to a final alpha or by starting a timed fade toward it. The loop and that
 * fade share one timer, start and target.
 */
using UnityEngine;

public class AlphaFlicker : MonoBehaviour
{
  public Renderer rend;
  private Material _material;
  private float _maxAlpha, _minAlpha, _start, _target;
  private bool _isRunning, _loop;
  private bool _isReverting;
  private Color _color;
  private float _timer;
  private float _time;

  /// <summary>
  /// Renderer.material gives this renderer its own material instance, so alpha changes stay off
  /// other objects. It fails when there is no renderer or no _Color property.
  /// </summary>
  private bool Init()
  {
    if (rend == null) return false;
    _material = rend.material;
    if (_material == null || !_material.HasProperty("_Color")) return false;

    return true;
  }

  /// <summary>
  /// Flips direction for the next leg: a rising leg is followed by max to min, and a falling one by
  /// min to max.
  /// </summary>
  private void LoopAlphas()
  {
    if (_start < _target)
    {
      _start = _maxAlpha;
      _target = _minAlpha;
    }
    else
    {
      _start = _minAlpha;
      _target = _maxAlpha;
    }
  }

  public void SetAlpha(float alpha)
  {
    if (!Init ()) return;

    _color = _material.color;
    _color.a = alpha;
    _material.color = _color;
  }

  public void RunLoop(float duration = 1, float min = 0, float max = 1)
  {
    if (!Init ()) return;

    _isReverting = false;
    _loop = true;
    _color = _material.color;
    _time = duration * 0.5f;
    _minAlpha = min; _maxAlpha = max;
    // Picks the first leg's direction from the current alpha, then starts it from there. With
    // alpha 1, min 0 and max 1, the first leg fades 1 to 0 over duration/2, and each later leg
    // spans the full min-max range.
    _target = _color.a; _start = _minAlpha;
    LoopAlphas();
    _start = _color.a;
    _timer = 0;
    _isRunning = true;
  }

  // HOW-TO: after call "Stop" recheck "IsRunning" after some time, cause animation can continue playing during short "revertTime" (delay)
  public void Stop(float stopAlpha = 0, bool revertAlpha = false, float revertTime = 1)
  {
    if (_isRunning)
    {
      if (revertAlpha)
      {
        _color = _material.color;
        _isReverting = true;
        _start = _color.a;
        _target = stopAlpha;
        _time = revertTime;
        _timer = 0;
      }
      else
      {
        _color = _material.color;
        _color.a = stopAlpha;
        _material.color = _color;
      }
    }
    _isRunning = false;
  }

  private void Update()
  {
    if (_isRunning && _loop)
    {
      _timer += Time.deltaTime / _time;
      _color.a = Mathf.Lerp(_start, _target, _timer);
      if (_target > _start)
      {
        if (_color.a >= _target) _color.a = _target;
      }
      else if (_color.a <= _target) _color.a = _target;
      if (_timer >= 1)
      { LoopAlphas(); _timer = 0; }

      _material.color = _color;
    }

    if (_isReverting)
    {
      _timer += Time.deltaTime / _time;
      _color.a = Mathf.Lerp(_start, _target, _timer);
      if (_target > _start)
      {
        if (_color.a >= _target) _color.a = _target;
      }
      else if (_color.a <= _target) _color.a = _target;
      if (_timer >= 1)
        _isReverting = false;

      _material.color = _color;
    }
  }

  public enum FlickerType
  {
    Once,
    Loop
  }
}
