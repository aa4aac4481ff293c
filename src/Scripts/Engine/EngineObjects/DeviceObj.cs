/*
 * Sets a 60 fps target, stores the screen's height-to-width ratio and picks a ScreenType from the
 * aspect reported by CamerasManager. Four-to-three gives iPad, three-to-two gives iPod4 and any
 * other aspect gives iPod5, so FreeAspect is never chosen here.
 */
using UnityEngine;


namespace EngineObjects{
public class DeviceObj{

    
    public enum ScreenType 
    {
        iPad = 0,
        iPod4 = 1,
        iPod5 = 2,
        FreeAspect = 3
    }
    
    public static ScreenType DeviceScreen;    

    public static float ScreenRatio = 0f;

    public static bool bLowLevelDevice;
    public static bool b3G_Device;
    public static void Initialize()
    {
        Application.targetFrameRate = 60;
        ScreenRatio = (float)Screen.height / (float)Screen.width;
        if (CamerasManager.DeviceAspect == DeviceAspectRatio.FourToThree)
        {
            DeviceScreen = ScreenType.iPad;
        }
        else if (CamerasManager.DeviceAspect == DeviceAspectRatio.ThreeToTwo)
        {
            DeviceScreen = ScreenType.iPod4;
        }
        else
        {
            DeviceScreen = ScreenType.iPod5;
        }
        bLowLevelDevice = false;
    }
    

}



}//---------------------------------------------
