/*
 * Fits a UI root to the orthographic camera once, in Awake. For listed aspect ratios it scales the
 * root to the visible area, and for others listed it moves the root vertically.
 */
using UnityEngine;

public class UIViewScaler : MonoBehaviour
{
  public Camera workCamera;
  public Vector2 contentSize;
  public MageAppAspectRatio[] aspectScaleCorrect;
  public MageAppAspectRatio[] aspectPosCorrect;
  public float baseUICamSize = 768;
  public float baseUIScale = 1.5f;

  private void Awake()
  {
    Vector3 scale = transform.localPosition;
    MageAppAspectRatio screenAspect = GlobalSingletonBehaviourStd<AppState>.Instance.Aspect;
    if (workCamera == null) workCamera = Camera.main;
    float newUIScale = 1f;

    // calc UIRoot scale
    Vector2 UIScreenSize = new Vector2(
      workCamera.orthographicSize * workCamera.aspect * 2f, // width
      workCamera.orthographicSize * 2f); // height
    if (aspectScaleCorrect != null)
      for (int i = 0; i < aspectScaleCorrect.Length; i++)
      {
        if (screenAspect == aspectScaleCorrect[i])
        {
          // Starts from the camera aspect over baseUIScale, then shrinks so contentSize fits the
          // visible width and height. Example: aspect 1.333 with baseUIScale 1.5 gives about
          // 0.889.
          newUIScale = workCamera.aspect / baseUIScale;
          if (newUIScale * contentSize.x > UIScreenSize.x)
            newUIScale = UIScreenSize.x / contentSize.x;
          if (newUIScale * contentSize.y > UIScreenSize.y)
            newUIScale = UIScreenSize.y / contentSize.y;
          scale = transform.localScale;
          scale.x = newUIScale;
          scale.y = newUIScale;
          transform.localScale = scale;
          break;
        }
      }

    // calc UIRoot position
    float t = (baseUICamSize - transform.position.y) / (baseUICamSize * 2f);
    if (aspectPosCorrect != null)
      for (int i = 0; i < aspectPosCorrect.Length; i++)
      {
        if (screenAspect == aspectPosCorrect[i])
        {
          // Keeps the root's fractional distance from the top, scaled. Example: y 384 gives t
          // 0.25, so with orthographic size 384 and scale 0.889 the root sits about 171 below the
          // camera top. Without a scale match, the scale used is 1.
          var p = workCamera.transform.position.y + workCamera.orthographicSize - workCamera.orthographicSize*2 * t * newUIScale;
          transform.localPosition = new Vector3(transform.localPosition.x, p, transform.localPosition.z);
          break;
        }
      }
  }
}
