/*
 * Keeps a static handle to the main camera with setters for its orthographic size and position,
 * and animates size changes over time. CameraPanObj takes the camera's current size when it is
 * built and joins the static PanningCameras list. Each Pan call moves a 0-to-1 timer forward and
 * sets the size by linear interpolation. Once the timer reaches 1 it snaps to the final size and
 * leaves the list. SetCamera has to run before SetSize or SetPos, because the static field starts
 * out null.
 */
using UnityEngine;
using System.Collections.Generic;


namespace EngineObjects
{
public class CameraObj
{
    public static Camera camera;

    public static void SetCamera()
    {
        camera = Camera.main;
    }

    public static void SetSize(float OrtographicSize)
    {
        camera.orthographicSize = OrtographicSize;
    }

    public static void SetPos(Vector3 pos)
    {
        camera.transform.position = pos;
    }

}


public class CameraPanObj
{
    public float FinalSize;
    private float timer;
    private float TimeScale;
    private float OrigSize;
    private float SizeDiff;
    private Camera camera; 
    
    
    //--------------------------------------------------------------------------
    public static List<CameraPanObj> PanningCameras = new List<CameraPanObj>();


    //--------------------------------------------------------------------------
    public static void SetCameraPanning(float _FinalSize, Camera cam = null, float Interval = 1)
    {
        if (cam == null)
        {
            cam = Camera.main;
        }

        new CameraPanObj(cam, _FinalSize, Interval);
    }

    //------------------------------------
    public CameraPanObj(Camera cam, float _FinalSize, float Interval = 1)
    {
        camera = cam;
        timer = 0;
        TimeScale = Interval;
        FinalSize = _FinalSize;
        OrigSize = camera.orthographicSize;
        SizeDiff = FinalSize - OrigSize;

        PanningCameras.Add(this);
    }


    //------------------------------------
    public void Pan()
    {
        // Interval is how long the change takes: with Interval 2 and a frame delta of 0.5, the
        // timer grows by 0.25 per call and the pan ends on the fourth.
        float TimeDelta = CommonVariables.TimeDelta / TimeScale;

        timer += TimeDelta;
        camera.orthographicSize = OrigSize + timer * SizeDiff;

        if (timer >= 1.0f)
        {
            camera.orthographicSize = FinalSize;

            int idx = PanningCameras.IndexOf(this);
            PanningCameras.RemoveAt(idx);
        }
    }

}






}//------------------------------------
