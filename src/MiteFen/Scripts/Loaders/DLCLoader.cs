/*
 * Base for coroutines that download a set of URLs one after another and hand each response to a
 * subclass. RunLoader creates a persistent object holding a DLCParams with the settings, then adds
 * the loader. The loader's Start reads those settings and walks every key and URL. It repeats the
 * pass while a subclass asks for a retry and the limit allows, then calls the completion hook and
 * destroys the object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class DLCLoader : MonoBehaviour
{
  protected Dictionary<string, string> _loaderParams;
  /// <summary>
  /// Set by a subclass to end the current pass early; it is cleared before each retry pass.
  /// </summary>
  protected bool _isBreakPackRequest;
  /// <summary>
  /// Set by a subclass to ask for another pass; the loop ends when it stays unset.
  /// </summary>
  protected bool _isRetryLoad;
  private int _retryLoadCount;
  private int _maxRetryLoadCount = 1;
  private float _waitAfterWWWerror = 5;
  private float _waitBeforeComplete = 0;
  private float _waitAfterComplete = 0.2f;
  private float _waitBetweenRequest;

  [Serializable]
  public enum LoadingState
  {
    Undefined = -1,
    None,
    Init,
    Ready,
    Run,
    Wait,
    Finalize,
    Stop
  }

  [Serializable]
  public enum ActionState
  {
    None,
    BeforeBreak,
    BeforeDone,
    BeforeFailure,
    AfterBreak,
    AfterDone,
    AfterFailure,
    /// <summary>
    /// Failed and Succeed share the values of AfterBreak and AfterDone.
    /// </summary>
    Failed = AfterBreak,
    Succeed = AfterDone
  }

  public static float delayBetweenLoadItem = 0.2f;
  public static int maxConnection = 5;
  public static float timeoutInLoadingItem = 5;

  /// <summary>
  /// The DLCParams component is filled before T is added, because T's Start reads it.
  /// </summary>
  public static void RunLoader<T>(
    Dictionary<string, string> loaderParams,
    float waitAfterComplete = 0.2f,
    int maxRetryLoadCount = 5,
    float waitAfterWWWerror = 5,
    float waitBeforeComplete = 0,
    float waitBetweenRequest = 0) where T : DLCLoader
  {
    var loaderObj = new GameObject("_auto_" + typeof (T).Name, typeof (DLCParams));
    var component = loaderObj.GetComponent<DLCParams>();
    if (component)
    {
      DontDestroyOnLoad(component.gameObject);
      component.loaderParams = loaderParams;
      component.waitAfterComplete = waitAfterComplete;
      component.maxRetryLoadCount = maxRetryLoadCount;
      component.waitAfterWWWerror = waitAfterWWWerror;
      component.waitBeforeComplete = waitBeforeComplete;
      component.waitBetweenRequest = waitBetweenRequest;
      loaderObj.AddComponent<T>();
    }
  }

  private IEnumerator Start()
  {
    var dlcParams = GetComponent<DLCParams>();
    _loaderParams = dlcParams.loaderParams;
    _maxRetryLoadCount = dlcParams.maxRetryLoadCount;
    _waitAfterWWWerror = dlcParams.waitAfterWWWerror;
    _waitBeforeComplete = dlcParams.waitBeforeComplete;
    _waitAfterComplete = dlcParams.waitAfterComplete;
    _waitBetweenRequest = dlcParams.waitBetweenRequest;

    DoBeforeLoadingPackage();
    while (true)
    {
      // A subclass must not change _loaderParams during this pass, or the enumeration throws.
      foreach (var item in _loaderParams)
      {
        if (_isBreakPackRequest)
        {
          break;
        }
        // The snapshot means only the item that first raised the retry flag in this pass is
        // logged.
        bool isRetryLoad = _isRetryLoad;
        yield return StartCoroutine(MakeRequest(item.Key, item.Value));
        if (_isRetryLoad && !isRetryLoad)
        {
          Debug.Log(GetType().Name + ": " + item.Value + " failed");
        }
      }

      // With maxRetryLoadCount 5 there are at most six passes: the first pass plus five retries.
      if (!_isRetryLoad || _retryLoadCount >= _maxRetryLoadCount)
      {
        break;
      }
      _retryLoadCount++;
      Debug.Log(GetType().Name + ": retry " + _retryLoadCount + " of " + _maxRetryLoadCount + " in " + _waitAfterWWWerror + " s");
      yield return new WaitForSeconds(_waitAfterWWWerror);
      DoBeforeRetryLoadingPackage();
      _isRetryLoad = false;
      _isBreakPackRequest = false;
    }
    if (_isRetryLoad)
    {
      Debug.LogWarning(GetType().Name + ": gave up after " + _retryLoadCount + " retries");
    }

    if (_waitBeforeComplete > 0)
    {
      yield return new WaitForSeconds(_waitBeforeComplete);
    }
    DoAfterLoadingPackage();
    if (_waitAfterComplete > 0)
    {
      yield return new WaitForSeconds(_waitAfterComplete);
    }
    Destroy(gameObject);
  }

  private IEnumerator MakeRequest(string key, string uri)
  {
    var www = new WWW(uri);
    www.threadPriority = ThreadPriority.Low;
    yield return www;
    DoAfterLoadingItem(key, www);
    // The hook runs on errors as well. The pause between requests follows only successful loads,
    // and only when it is at least 0.05 s.
    if (string.IsNullOrEmpty(www.error) && _waitBetweenRequest >= 0.05f)
    {
      yield return new WaitForSeconds(_waitBetweenRequest);
    }
  }

  protected virtual void DoBeforeLoadingPackage()
  {
  }

  protected virtual void DoBeforeRetryLoadingPackage()
  {
  }

  protected virtual void DoAfterLoadingItem(string key, WWW www)
  {
  }

  protected virtual void DoAfterLoadingPackage()
  {
  }
}
