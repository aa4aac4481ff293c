// Stand-in for Unity's colliders and raycasts: no simulation, only rays tested against collider boxes
// (BoxCollider center/size through the transform), nearest hit first.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        internal bool _enabled = true;
        public bool isTrigger;
        public bool enabled { get { return _enabled; } set { _enabled = value; } }

        internal virtual Bounds LocalBox() { return new Bounds(); }
        public Bounds bounds { get { return Renderer.WorldBounds(transform, LocalBox()); } }

        // the box as an oriented box in world space (a flattened box cannot be hit across its zero side);
        // as in Unity, a ray that starts inside the box does not hit it
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            var t = transform;
            Bounds box = LocalBox();
            Vector3 c = t.TransformPoint(box.center), p = c - ray.origin;
            Vector3 half = Vector3.Scale(t.lossyScale, box.extents);
            Quaternion r = t.rotation;
            Vector3[] axes = { r * Vector3.right, r * Vector3.up, r * Vector3.forward };
            double tmin = double.NegativeInfinity, tmax = double.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                double e = Vector3.Dot(axes[i], p), f = Vector3.Dot(axes[i], ray.direction), h = System.Math.Abs(half[i]);
                if (System.Math.Abs(f) > 1e-9)
                {
                    double t1 = (e + h) / f, t2 = (e - h) / f;
                    if (t1 > t2) { double x = t1; t1 = t2; t2 = x; }
                    tmin = System.Math.Max(tmin, t1);
                    tmax = System.Math.Min(tmax, t2);
                    if (tmin > tmax) return false;
                }
                else if (-e - h > 0 || -e + h < 0 || h == 0) return false;
            }
            if (tmin < 0 || tmin > maxDistance) return false;
            hitInfo = new RaycastHit { collider = this, distance = (float)tmin, point = ray.GetPoint((float)tmin) };
            return true;
        }
    }

    public sealed class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;
        internal override Bounds LocalBox() { return new Bounds(center, size); }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;

        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, Mathf.Infinity); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { return Raycast(ray, out hitInfo, maxDistance, DefaultRaycastLayers); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            bool any = false;
            foreach (var h in RaycastAll(ray, maxDistance, layerMask))
                if (!any || h.distance < hitInfo.distance) { hitInfo = h; any = true; }
            return any;
        }
        public static bool Raycast(Ray ray) { RaycastHit h; return Raycast(ray, out h); }
        public static bool Raycast(Ray ray, float maxDistance) { RaycastHit h; return Raycast(ray, out h, maxDistance); }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance) { return Raycast(new Ray(origin, direction), out hitInfo, maxDistance); }

        public static RaycastHit[] RaycastAll(Ray ray) { return RaycastAll(ray, Mathf.Infinity); }
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance) { return RaycastAll(ray, maxDistance, DefaultRaycastLayers); }
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask)
        {
            var l = new List<RaycastHit>();
            foreach (Collider c in Engine.FindObjects(typeof(Collider)))
            {
                RaycastHit h;
                if (c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0 && c.Raycast(ray, out h, maxDistance)) l.Add(h);
            }
            // This stub returns the hits sorted nearest first, while Unity's RaycastAll gives them
            // in no set order.
            l.Sort((a, b) => a.distance.CompareTo(b.distance));
            return l.ToArray();
        }

        // what the engine finds under a screen point: through the cameras, the highest depth first
        internal static GameObject ObjectUnderScreenPoint(Vector3 screen)
        {
            var cams = Camera.allCameras;
            for (int i = cams.Length - 1; i >= 0; i--)
            {
                var cam = cams[i];
                if (!cam.pixelRect.Contains(screen)) continue;
                RaycastHit h;
                if (Raycast(cam.ScreenPointToRay(screen), out h, cam.farClipPlane, cam.cullingMask)) return h.collider.gameObject;
            }
            return null;
        }
    }
}
