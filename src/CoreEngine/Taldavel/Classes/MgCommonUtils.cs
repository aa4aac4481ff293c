/*
 * Shared helpers for UI layout, resources and app links. The main camera's aspect ratio is
 * classified once and cached until ResetAspect, while a given camera is classified afresh. The UI
 * helpers size orthographic cameras and planes for a UI laid out at 4:3.
 */
global using MageTools;
using UnityEngine;

namespace MageTools
{
    public static class MgCommonUtils
    {
        // the UI is laid out for a 4:3 screen 2048x1536 units high: half of its height
        public const float baseOrtographicSizeToUI = 768f;
        private const float baseAspectToUI = 4f / 3f;

        /// <summary>
        /// Cached class of the main camera, valid only while _aspectIsKnown is set.
        /// </summary>
        private static MageAppAspectRatio _aspect = MageAppAspectRatio.AspectOthers;
        private static bool _aspectIsKnown;

        public static T CreateFromResources<T>(string subPath, string assetName, string ext) where T : Object
        {
            // Loads subPath plus assetName without an extension, as Resources.Load expects; ext
            // only appears in the error message.
            T asset = Resources.Load<T>(subPath + assetName);
            if (asset == null)
            {
                throw new System.IO.FileNotFoundException("Resources: " + subPath + assetName + ext);
            }
            return asset;
        }

        public static void ResetAspect()
        {
            _aspectIsKnown = false;
            _aspect = MageAppAspectRatio.AspectOthers;
        }

        public static MageAppAspectRatio GetAspectRatio(Camera cam = null)
        {
            if (cam == null)
            {
                if (!_aspectIsKnown)
                {
                    // The first call with no camera needs Camera.main; a later screen change is
                    // only picked up after ResetAspect.
                    _aspect = AspectRatioOf(Camera.main.aspect);
                    _aspectIsKnown = true;
                }
                return _aspect;
            }
            return AspectRatioOf(cam.aspect);
        }

        private static MageAppAspectRatio AspectRatioOf(float aspect)
        {
            // Each ratio matches within 0.03 and the first match wins; e.g. 1024x768 gives 1.333,
            // which is 4:3, while an aspect of 2.0 matches none and is AspectOthers.
            if (Mathf.Abs(aspect - 4f / 3f) < 0.03f) return MageAppAspectRatio.Aspect4by3;
            if (Mathf.Abs(aspect - 3f / 2f) < 0.03f) return MageAppAspectRatio.Aspect3by2;
            if (Mathf.Abs(aspect - 16f / 10f) < 0.03f) return MageAppAspectRatio.Aspect16by10;
            if (Mathf.Abs(aspect - 16f / 9f) < 0.03f) return MageAppAspectRatio.Aspect16by9;
            return MageAppAspectRatio.AspectOthers;
        }

        public static int GetAspectRatioToIndex()
        {
            // The index is the enum value of the class, so it follows the enum's order.
            return (int)GetAspectRatio();
        }

        // the camera size that shows the whole UI view: its height, or its width on screens narrower than 4:3
        public static float CalcCamSizeToUIView(Camera cam)
        {
            float aspect = cam.aspect;
            // e.g. 16:9 (about 1.78) keeps 768, while an aspect of 1.25 gives 768*1.333/1.25 =
            // 819.2, so the full 2048-unit width still fits.
            return aspect >= baseAspectToUI ? baseOrtographicSizeToUI : baseOrtographicSizeToUI * baseAspectToUI / aspect;
        }

        // world units per screen point of the camera
        public static float ScaleUnitToPoint(Camera cam)
        {
            // e.g. a size of 768 on a 1536-pixel-high screen gives 1 unit per pixel.
            return 2f * cam.orthographicSize / Screen.height;
        }

        // covers the (orthographic) camera's view with the plane, z past its near plane (front) or z short of its far plane
        public static void SetObjectPlane(GameObject obj, bool front, Camera cam, float z)
        {
            Transform camTr = cam.transform;
            obj.transform.position = camTr.position + camTr.forward * (front ? cam.nearClipPlane + z : cam.farClipPlane - z);
            Renderer rend = obj.GetComponent<Renderer>();
            if (rend != null)
            {
                Vector3 size = rend.bounds.size;
                Vector3 scl = obj.transform.localScale;
                // The bounds are the world size at the current scale, so multiplying the scale by
                // view size over bounds makes the object fill the view: 2*size*aspect wide and
                // 2*size high, with z left alone.
                obj.transform.localScale = new Vector3(scl.x * 2f * cam.orthographicSize * cam.aspect / size.x, scl.y * 2f * cam.orthographicSize / size.y, scl.z);
            }
        }

        public static string GetAppLocalUri(string appId)
        {
            return appId;
        }

        public static bool IsAppInstalled(string appId)
        {
            return SysUtilsProxy.AppIsInstalled(GetAppLocalUri(appId));
        }

        public static void GetAppInStore(string appId)
        {
            Application.OpenURL(AppSettings.Instance.appInfo.GetUriInStore(appId));
        }

        public static bool IsFullSupportLang(MageAppUILang lang)
        {
            return lang == MageAppUILang.en || lang == MageAppUILang.ru;
        }

        public static string CreateFilePathAsURI(params string[] parts)
        {
            // e.g. ("a","b") gives "/a/b".
            return "/" + string.Join("/", parts);
        }
    }
}
