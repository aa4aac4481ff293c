/*
 * Delays screen dimming. EnableDimmingAfter keeps the screen awake and stores in static fields
 * when to hand sleep control back to the system. Update on any enabled instance does that once the
 * stored time passes.
 */
using UnityEngine;

public class ScreenDimmer : MonoBehaviour
{
  public bool autoStart;
  public float startDelay = 180;
  private static bool _waitForSwitching;
  private static float _switchingTime;

  public static void EnableDimmingAfter(float delay = 180)
  {
    var f = 0f;
    if (Screen.sleepTimeout == SleepTimeout.NeverSleep)
    {
      Screen.sleepTimeout = SleepTimeout.SystemSetting;
    }
    f = delay - Screen.sleepTimeout;
    Screen.sleepTimeout = SleepTimeout.NeverSleep;
    _switchingTime = Time.time + f;
    _waitForSwitching = true;
  }
  public static void DisableDimming()
  {
    if (Screen.sleepTimeout != SleepTimeout.NeverSleep)
    {
      Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }
    _waitForSwitching = false;
  }

  private void Awake()
  {
    if (autoStart)
      EnableDimmingAfter(startDelay);
  }

  private void Update()
  {
    // The timing is static, so with no active instance the setting is never restored.
    if (_waitForSwitching && Time.time>_switchingTime)
    {
      Screen.sleepTimeout = SleepTimeout.SystemSetting;
      _waitForSwitching = false;
    }
  }
}
