/*
 * Removes this object when the app type is not Lite: it deactivates it when deactivate is set, and
 * otherwise destroys it.
 */
using UnityEngine;

public class OnlyForLite : MonoBehaviour
{
  public bool deactivate;

  private void Start ()
  {
    if (AppSettings.Instance.appInfo.ActiveAppType != MageAppType.Lite)
    {
      if (deactivate)
      {
        gameObject.SetActive(false);
      }
      else
      {
        Destroy (gameObject);
      }
    }
  }
}
