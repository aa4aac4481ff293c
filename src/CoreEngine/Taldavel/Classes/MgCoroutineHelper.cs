/*
 * Coroutine bodies that wait a number of seconds, a number of frames, or until the end of the
 * frame, then call an optional callback; a MonoBehaviour must start them with StartCoroutine.
 */
using UnityEngine;
using System;
using System.Collections;

public static class MgCoroutineHelper {

    /// <summary>
    /// WaitForSeconds uses scaled time, so with Time.timeScale at 0 it never finishes.
    /// </summary>
    public static IEnumerator WaitThenCallback(float time, Action callback) {
        yield return new WaitForSeconds(time);
        if(callback != null) {
            callback();
        }
    }
    
    /// <summary>
    /// An int literal selects this overload, so WaitThenCallback(1, cb) waits one frame while
    /// WaitThenCallback(1f, cb) waits one second. A frame count of zero or less calls back at once,
    /// during StartCoroutine.
    /// </summary>
    public static IEnumerator WaitThenCallback(int frame, Action callback) {
        for(int i = 0; i < frame; ++i) {
            yield return null;
        }
        if(callback != null) {
            callback();
        }
    }

    public static IEnumerator WaitEndOfFrameThenCallback(Action callback) {
        yield return new WaitForEndOfFrame();
        if(callback != null) {
            callback();
        }
    }
}
