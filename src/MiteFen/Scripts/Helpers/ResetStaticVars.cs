/*
 * On Start, resets static proxy and recognizer state, releases the controller's UI view and resets
 * the app state.
 */
using UnityEngine;

public class ResetStaticVars : MonoBehaviour
{
  private void Start ()
  {
    LA_UIEventProxyState.Reset();
    UIViewRecognizerHelper.Reset();
    GlobalSingletonBehaviourStd<GFVController>.Instance.RealaseUIView();
    GlobalSingletonBehaviourStd<AppState>.Instance.ResetState();
  }
}
