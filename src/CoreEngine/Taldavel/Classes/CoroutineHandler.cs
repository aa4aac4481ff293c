/*
 * Coroutines to pass to StartCoroutine: delayed callbacks, an action repeated each frame for a
 * period, and an unload of unused assets before a callback.
 */
using UnityEngine;
using System;
using System.Collections;

public static class CoroutineHandler {

    public static IEnumerator WaitForANumberOfFrames(int frames, Action callback) {
        return MgCoroutineHelper.WaitThenCallback(frames, callback);
    }

    public static IEnumerator WaitForAPeriodOfTime(float time, Action callback) {
        return MgCoroutineHelper.WaitThenCallback(time, callback);
    }

    public static IEnumerator DoSmthEveryFrame(float time, Action action) {
        float endTime = Time.time + time;
        while(Time.time < endTime) {
            action();
            yield return null;
        }
        // This last call comes after the period ends, so even a zero time runs the action once.
        action();
    }

    public static IEnumerator UnusedAssetsUnloader(int frames, Action callback) {
        yield return Resources.UnloadUnusedAssets();
        GC.Collect();
        yield return MgCoroutineHelper.WaitThenCallback(frames, callback);
    }
}
