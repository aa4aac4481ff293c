/*
 * Resizes a background sprite on each camera stabilization so it covers the visible area. On 4:3
 * devices flagged unnormalDevice, it scales uniformly by the ratio of the main camera's ortho size
 * to the basic one's. Otherwise it compares a reference rectangle with the renderer bounds and
 * enlarges the sprite uniformly by the larger per-axis shortfall. It can also align the sprite
 * vertically with the main camera.
 */
using UnityEngine;

public class BckgScaler : MonoBehaviour
{
    /// <summary>
    /// When set, the sprite's y is moved to Camera.main's y after scaling.
    /// </summary>
    public bool shiftFromCamera;

    private void OnCameraIsStabilizied()
    {
        if (CamerasManager.DeviceAspect == DeviceAspectRatio.FourToThree && AppState.unnormalDevice)
        {
            // Example: ortho sizes of 400 and 384 give a factor of about 1.04 on x and y; z is
            // unchanged.
            var scaleCoeff = CamerasManager.main.CachedOrthoSize / CamerasManager.basic.CachedOrthoSize;
            transform.localScale = new Vector3(transform.localScale.x * scaleCoeff, transform.localScale.y * scaleCoeff, transform.localScale.z);
        }
        else
        {
            var scaleFactor = Vector2.one;
            var rend = GetComponent<Renderer>();

            // The larger of the two views is the one to cover: the main camera's rectangle when
            // its ortho size is at least the puzzle camera's half height, otherwise the puzzle
            // camera's rectangle.
            if (CamerasManager.main.CachedOrthoSize >= PuzzleStarter.puzzleCam.HalfHeight)
            {
                if (CamerasManager.main.ScreenRectInUnits.width > rend.bounds.size.x)
                {
                    scaleFactor.x = CamerasManager.main.ScreenRectInUnits.width / rend.bounds.size.x;
                }
                if (CamerasManager.main.ScreenRectInUnits.height > rend.bounds.size.y)
                {
                    scaleFactor.y = CamerasManager.main.ScreenRectInUnits.height / rend.bounds.size.y;
                }
            }
            else
            {
                if (PuzzleStarter.puzzleCam.ScreenRect.width > rend.bounds.size.x)
                {
                    scaleFactor.x = PuzzleStarter.puzzleCam.ScreenRect.width / rend.bounds.size.x;
                }
                if (PuzzleStarter.puzzleCam.ScreenRect.height > rend.bounds.size.y)
                {
                    scaleFactor.y = PuzzleStarter.puzzleCam.ScreenRect.height / rend.bounds.size.y;
                }
            }

            // Example: a 1024x768 rectangle and 800x700 bounds give 1.28 and about 1.10, so both
            // axes grow by 1.28 and the aspect is kept. When both factors are equal, neither
            // branch runs and the scale stays.
            if (scaleFactor.x > scaleFactor.y && scaleFactor.x > 1f)
            {
                transform.localScale = new Vector3(transform.localScale.x * scaleFactor.x, transform.localScale.y * scaleFactor.x, transform.localScale.z);
            }
            else if (scaleFactor.y > scaleFactor.x && scaleFactor.y > 1f)
            {
                transform.localScale = new Vector3(transform.localScale.x * scaleFactor.y, transform.localScale.y * scaleFactor.y, transform.localScale.z);
            }
        }

        if (shiftFromCamera) transform.position = new Vector3(transform.position.x, Camera.main.transform.position.y, transform.position.z);
    }

    private void Awake()
    {
        Messenger.AddListener(CamerasManager.MessagesDictionary[CameraMessages.CameraIsStabilizied], OnCameraIsStabilizied);

    }

    private void OnDestroy()
    {

        // The listener is removed only when eventTable still holds the camera message.
        if (Messenger.eventTable.ContainsKey(CamerasManager.MessagesDictionary[CameraMessages.CameraIsStabilizied])) 
            Messenger.RemoveListener(CamerasManager.MessagesDictionary[CameraMessages.CameraIsStabilizied], OnCameraIsStabilizied);
    }
}
