/*
 * On Awake, sets this object's camera, or the main camera if none, to CalcCamSizeToUIView's size.
 */
using UnityEngine;

public class CameraSizeToUIView : MonoBehaviour
{
    private Camera _cam;

    // Use this for initialization
    void Awake()
    {
        _cam = GetComponent<Camera>();

        if (_cam == null)
        {
            _cam = Camera.main;
        }
        _cam.orthographicSize = MgCommonUtils.CalcCamSizeToUIView(_cam);
    }

}
