/*
 * Fits the top cross-promotion panel to the current screen aspect once, in Awake. It measures the
 * UI camera size from workCamera, falling back to the main camera. When the app aspect is listed
 * in aspectPosCorrect, the panel is moved down by the gap between the base UI size and that
 * measured size. For 16:9 and 16:10 it is also widened along x.
 */
using UnityEngine;
using MageAppInfo;

[DisallowMultipleComponent]
public class CPTopPanelResizer : MonoBehaviour 
{
    public Camera workCamera;
    public MageAppAspectRatio[] aspectPosCorrect;
    
    private float baseUICamSize = MgCommonUtils.baseOrtographicSizeToUI;

    private void GetBaseCamSize()
    {
        if (!workCamera)
            workCamera = Camera.main;
        baseUICamSize = MgCommonUtils.CalcCamSizeToUIView(workCamera);
    }
    
    void Awake()
    {
        var cameraOffsetPosition = transform.localPosition;
        var appAspect = AppState.Instance.Aspect;
        GetBaseCamSize();
        
        // A missing or empty list falls back to the three aspects 3:2, 16:10 and 16:9.
        if (aspectPosCorrect == null || aspectPosCorrect.Length < 1) {
            aspectPosCorrect = new MageAppAspectRatio[]
            {
                MageAppAspectRatio.Aspect3by2,
                MageAppAspectRatio.Aspect16by10,
                MageAppAspectRatio.Aspect16by9,
            };
        }
        foreach (var aspect in aspectPosCorrect) {
            if (appAspect == aspect) {
                // The panel drops by the gap between sizes: if the base size is 20 units above the
                // measured size, y falls by 20.
                transform.localPosition = new Vector3(cameraOffsetPosition.x, cameraOffsetPosition.y - (MgCommonUtils.baseOrtographicSizeToUI - baseUICamSize),
                    cameraOffsetPosition.z);
                break;
            }
        }
        
        var scaleFactor = 1f;
        if (appAspect == MageAppAspectRatio.Aspect16by9) {
            // 320/270 is about 1.185, and 360/337.5 is about 1.067; any other aspect keeps 1 and
            // returns before touching the scale.
            scaleFactor = 320f / 270f;
        } else if (appAspect == MageAppAspectRatio.Aspect16by10) {
            scaleFactor = 360f / 337.5f;
        }
        if (Mathf.Approximately(scaleFactor, 1f))
            return;

        // The variable is reused to hold the scale, and only its x component is stretched.
        cameraOffsetPosition = transform.localScale;
        cameraOffsetPosition.x = scaleFactor * cameraOffsetPosition.x;
        transform.localScale = cameraOffsetPosition;
    }

}
