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

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            var t = transform;
            // the ray in the collider's local space; a unit world step maps to a local step, so distances agree
            Vector3 o = t.InverseTransformPoint(ray.origin);
            Vector3 d = t.InverseTransformVector(ray.direction);
            float dist, m = d.magnitude;
            if (m == 0 || !LocalBox().IntersectRay(new Ray(o, d), out dist)) return false;
            dist /= m;
            if (dist > maxDistance) return false;
            hitInfo = new RaycastHit { collider = this, distance = dist, point = ray.GetPoint(dist) };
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
