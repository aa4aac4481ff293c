/*
 * On Awake, moves this object vertically and stretches its x scale when the current app aspect,
 * read from AppState, appears in the matching list. The position shift is the fixed base UI size
 * minus the camera-computed base size, and the x scale is multiplied by camera aspect over 1.5. A
 * null list is skipped, and each list applies at most once because the loop breaks on the first
 * match.
 */
using UnityEngine;

/// <summary>
/// применяется только для UI_Platform камеры
/// Для разных конфигураций разные камеры
/// изменяет позицию объекта.
/// </summary>
public class MgResizerX : MonoBehaviour
{
    public Camera workCamera;

    public MageAppAspectRatio[] aspectPosCorrect;

    public MageAppAspectRatio[] aspectScaleCorrect;

    /// <summary>
    /// < - basic camSize Ortho Size UI
    /// </summary>
    private float baseUICamSize = MgCommonUtils.baseOrtographicSizeToUI;
    /// <summary>
    /// Divisor for the x stretch: camera aspect 1.8 gives a factor of 1.2.
    /// </summary>
    private float baseUIScale = 1.5f;

    private void GetBaseCamSize()
    {
        if (workCamera == null)
        {
            workCamera = Camera.main;
        }
        // The camera falls back to the main camera before the base size is computed from it.
        baseUICamSize = MgCommonUtils.CalcCamSizeToUIView(workCamera);
    }

    void Awake()
    {
        Vector3 p_pos = this.transform.localPosition;
        MageAppAspectRatio p_aspect = GlobalSingletonBehaviourStd<AppState>.Instance.Aspect;

        GetBaseCamSize();

        int i;
        if (aspectPosCorrect != null)
        {
            for (i = 0; i < aspectPosCorrect.Length; ++i)
            {
                if (p_aspect == aspectPosCorrect[i])
                {
                    // Example: fixed base 5 and computed base 5.5 give y minus (5 minus 5.5), so
                    // the object moves up 0.5.
                    this.transform.localPosition = new Vector3(p_pos.x, p_pos.y - (MgCommonUtils.baseOrtographicSizeToUI - baseUICamSize), p_pos.z);
                    break;
                }
            }
        }
        if (aspectScaleCorrect != null)
        {
            for (i = 0; i < aspectScaleCorrect.Length; ++i)
            {
                if (p_aspect == aspectScaleCorrect[i])
                {
                    float _newScale = (workCamera.aspect / baseUIScale);
                    p_pos = this.transform.localScale;

                    p_pos.x = _newScale * p_pos.x;

                    this.transform.localScale = p_pos;
                    break;
                }
            }
        }
    }
}
