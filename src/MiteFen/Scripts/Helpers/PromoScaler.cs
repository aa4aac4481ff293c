/*
 * Shrinks the object when its bottom edge, height below its position, reaches the screen bottom.
 * Example: y -2, height 4 and yMin -5 give a scale of 3/4.
 */
using UnityEngine;

public class PromoScaler : MonoBehaviour
{
  public float height;

  private void Start ()
  {
    if (transform.position.y-height <= CamerasManager.main.ScreenRectInUnits.yMin)
    {
      var hv = CamerasManager.main.ScreenRectInUnits.yMin-(transform.position.y-height);
      var scale = (height-hv)/height;
      transform.localScale = new Vector3(scale, scale, 1);
    }
  }
}
