// Stand-in for Unity's camera and rendering objects. Nothing is drawn: Camera does the exact screen<->world
// maths, Renderer.bounds comes from the MeshFilter's mesh and the transform, Material keeps its properties,
// Texture2D reads its size from PNG/JPEG data, Graphics.Blit draws no pixels; AnimationEvent carries an animation
// clip's event parameters.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public sealed class Camera : Behaviour
    {
        public bool orthographic;
        float _orthographicSize = 5f;
        [NonSerialized] float? _aspect;
        public float nearClipPlane = 0.3f, farClipPlane = 1000f, depth, fieldOfView = 60f;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0);
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public int cullingMask = -1;
        public Rect rect = new Rect(0, 0, 1, 1);

        public float orthographicSize { get { return _orthographicSize; } set { _orthographicSize = value; } }
        public float aspect
        {
            get { return _aspect ?? (pixelHeight > 0 ? pixelWidth / pixelHeight : 1f); }
            set { _aspect = value; }
        }
        public void ResetAspect() { _aspect = null; }
        public Rect pixelRect { get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); } }
        public float pixelWidth { get { return pixelRect.width; } }
        public float pixelHeight { get { return pixelRect.height; } }

        public static Camera main
        {
            get
            {
                foreach (Camera c in Engine.FindObjects(typeof(Camera))) if (c.enabled && c.gameObject.tag == "MainCamera") return c;
                return null;
            }
        }
        /// <summary>
        /// This stub always gives Camera.main. In Unity, current is the camera that is rendering at
        /// that moment.
        /// </summary>
        public static Camera current { get { return main; } }
        public static Camera[] allCameras
        {
            get
            {
                var l = new List<Camera>();
                foreach (Camera c in Engine.FindObjects(typeof(Camera))) if (c.enabled) l.Add(c);
                l.Sort((a, b) => a.depth.CompareTo(b.depth));
                return l.ToArray();
            }
        }
        public static int allCamerasCount { get { return allCameras.Length; } }

        float HalfHeight(float dist) { return orthographic ? _orthographicSize : (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2) * dist; }

        // camera space: x right, y up, z forward (the view ignores the transform's scale, as Unity's does)
        Vector3 ToWorld(Vector3 local) { return transform.position + transform.rotation * local; }
        Vector3 ToLocal(Vector3 world) { return Quaternion.Inverse(transform.rotation) * (world - transform.position); }

        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            float hh = HalfHeight(v.z);
            return ToWorld(new Vector3((v.x * 2 - 1) * hh * aspect, (v.y * 2 - 1) * hh, v.z));
        }
        public Vector3 WorldToViewportPoint(Vector3 w)
        {
            Vector3 l = ToLocal(w);
            float hh = HalfHeight(l.z);
            if (hh == 0) hh = 1e-6f;
            return new Vector3((l.x / (hh * aspect) + 1) / 2, (l.y / hh + 1) / 2, l.z);
        }
        public Vector3 ScreenToViewportPoint(Vector3 s) { Rect r = pixelRect; return new Vector3((s.x - r.x) / r.width, (s.y - r.y) / r.height, s.z); }
        public Vector3 ViewportToScreenPoint(Vector3 v) { Rect r = pixelRect; return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z); }
        public Vector3 ScreenToWorldPoint(Vector3 s) { return ViewportToWorldPoint(ScreenToViewportPoint(s)); }
        public Vector3 WorldToScreenPoint(Vector3 w) { return ViewportToScreenPoint(WorldToViewportPoint(w)); }
        public Ray ScreenPointToRay(Vector3 s)
        {
            Vector3 near = ScreenToWorldPoint(new Vector3(s.x, s.y, nearClipPlane));
            Vector3 dir = orthographic ? transform.forward : near - transform.position;
            return new Ray(near, dir);
        }
        public Ray ViewportPointToRay(Vector3 v) { return ScreenPointToRay(ViewportToScreenPoint(v)); }
    }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> _all = new Dictionary<string, Shader>();
        internal static void ResetAll() { _all.Clear(); }
        public static Shader Find(string name)
        {
            Shader s;
            // Here any name yields a shader, created and cached on first request. Unity's
            // Shader.Find returns null for a shader it does not know.
            if (!_all.TryGetValue(name, out s)) _all[name] = s = new Shader { name = name };
            return s;
        }
        /// <summary>
        /// In this stub only _Color and _MainTex count as shader properties, whatever the shader.
        /// In Unity each shader declares its own.
        /// </summary>
        internal bool HasProperty(string p) { return p == "_Color" || p == "_MainTex"; }
    }

    public class Material : Object
    {
        Shader _shader;
        Dictionary<string, object> _props = new Dictionary<string, object>();
        public int renderQueue = -1;

        public Material(Shader shader) { _shader = shader; name = "New Material"; }
        public Material(Material source) { _shader = source._shader; _props = new Dictionary<string, object>(source._props); name = source.name; }
        internal Material Instance() { return new Material(this) { name = name.EndsWith(" (Instance)") ? name : name + " (Instance)" }; }
        internal override Object ShallowCopy() { return new Material(this); }

        public Shader shader { get { return _shader; } set { _shader = value; } }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
        public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }

        public bool HasProperty(string p) { return _props.ContainsKey(p) || (_shader != null && _shader.HasProperty(p)); }
        T Get<T>(string p, T def) { object v; return _props.TryGetValue(p, out v) && v is T t ? t : def; }
        public void SetColor(string p, Color c) { _props[p] = c; }
        public Color GetColor(string p) { return Get(p, Color.white); }
        public void SetFloat(string p, float f) { _props[p] = f; }
        public float GetFloat(string p) { return Get(p, 0f); }
        public void SetInt(string p, int i) { _props[p] = (float)i; }
        public int GetInt(string p) { return (int)GetFloat(p); }
        public void SetVector(string p, Vector4 v) { _props[p] = v; }
        public Vector4 GetVector(string p) { return Get(p, new Vector4()); }
        public void SetTexture(string p, Texture t) { _props[p] = t; }
        public Texture GetTexture(string p) { return Get<Texture>(p, null); }
        public void SetTextureOffset(string p, Vector2 v) { _props[p + "_ST_offset"] = v; }
        public Vector2 GetTextureOffset(string p) { return Get(p + "_ST_offset", Vector2.zero); }
        public void SetTextureScale(string p, Vector2 v) { _props[p + "_ST_scale"] = v; }
        public Vector2 GetTextureScale(string p) { return Get(p + "_ST_scale", Vector2.one); }
    }

    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, PVRTC_RGB2 = 30, PVRTC_RGBA2 = 31, PVRTC_RGB4 = 32, PVRTC_RGBA4 = 33, ETC_RGB4 = 34 }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum FilterMode { Point, Bilinear, Trilinear }

    public class Texture : Object
    {
        internal int _width, _height;
        public virtual int width { get { return _width; } set { _width = value; } }
        public virtual int height { get { return _height; } set { _height = value; } }
        public TextureWrapMode wrapMode;
        public FilterMode filterMode = FilterMode.Bilinear;
        public int anisoLevel = 1;
    }

    public sealed class Texture2D : Texture
    {
        static Texture2D _black, _white;
        internal static void ResetAll() { _black = _white = null; }
        public TextureFormat format = TextureFormat.RGBA32;

        public Texture2D(int width, int height) { _width = width; _height = height; }
        /// <summary>
        /// The mipmap flag is ignored here. Unity uses it to decide whether the texture gets a
        /// mipmap chain.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) { _width = width; _height = height; this.format = format; }

        public static Texture2D blackTexture { get { return _black ?? (_black = new Texture2D(4, 4) { name = "UnityBlack" }); } }
        public static Texture2D whiteTexture { get { return _white ?? (_white = new Texture2D(4, 4) { name = "UnityWhite" }); } }

        // reads the image size from PNG or JPEG data, as Unity decodes it
        public bool LoadImage(byte[] data)
        {
            int w, h;
            if (!ImageSize(data, out w, out h)) { _width = _height = 8; return false; }
            _width = w; _height = h;
            return true;
        }
        /// <summary>
        /// markNonReadable is ignored here. In Unity, passing true frees the CPU copy so the pixels
        /// can no longer be read.
        /// </summary>
        public bool LoadImage(byte[] data, bool markNonReadable) { return LoadImage(data); }

        internal static bool ImageSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d == null) return false;
            if (d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
            {
                w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
                h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
                return true;
            }
            if (d.Length > 4 && d[0] == 0xFF && d[1] == 0xD8)
            {
                int i = 2;
                while (i + 9 < d.Length)
                {
                    if (d[i] != 0xFF) { i++; continue; }
                    byte m = d[i + 1];
                    int len = (d[i + 2] << 8) | d[i + 3];
                    if (m >= 0xC0 && m <= 0xC3) { h = (d[i + 5] << 8) | d[i + 6]; w = (d[i + 7] << 8) | d[i + 8]; return true; }
                    i += 2 + len;
                }
            }
            return false;
        }

        /// <summary>
        /// Apply does nothing in this stub. In Unity it uploads the changed pixels to the GPU.
        /// </summary>
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
        /// <summary>
        /// No pixel data is kept here, unlike Unity, which fills the texture from the raw bytes.
        /// </summary>
        public void LoadRawTextureData(byte[] data) { }
    }

    public sealed class RenderTexture : Texture
    {
        public int depth;
        public static RenderTexture active;
        public RenderTexture(int width, int height, int depth) { _width = width; _height = height; this.depth = depth; }
        /// <summary>
        /// No GPU surface is made in this stub: Create always reports success, IsCreated is always
        /// true and Release does nothing.
        /// </summary>
        public bool Create() { return true; }
        public void Release() { }
        public bool IsCreated() { return true; }
    }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
    }

    public sealed class Mesh : Object
    {
        Vector3[] _vertices = new Vector3[0];
        public Vector2[] uv = new Vector2[0], uv2 = new Vector2[0];
        public int[] triangles = new int[0];
        public Vector3[] normals = new Vector3[0];
        public Color[] colors = new Color[0];
        Bounds _bounds;

        public Vector3[] vertices { get { return (Vector3[])_vertices.Clone(); } set { _vertices = (Vector3[])value.Clone(); RecalculateBounds(); } }
        public int vertexCount { get { return _vertices.Length; } }
        public Bounds bounds { get { return _bounds; } set { _bounds = value; } }
        public void RecalculateBounds()
        {
            if (_vertices.Length == 0) { _bounds = new Bounds(); return; }
            var b = new Bounds(_vertices[0], Vector3.zero);
            foreach (var v in _vertices) b.Encapsulate(v);
            _bounds = b;
        }
        /// <summary>
        /// Here every normal is set to Vector3.back, whatever the triangles. Unity computes each
        /// normal from the faces around the vertex.
        /// </summary>
        public void RecalculateNormals() { normals = new Vector3[_vertices.Length]; for (int i = 0; i < normals.Length; i++) normals[i] = Vector3.back; }
        /// <summary>
        /// Normals, colors and uv2 survive Clear in this stub, whereas Unity's Clear removes all
        /// vertex data.
        /// </summary>
        public void Clear() { _vertices = new Vector3[0]; uv = new Vector2[0]; triangles = new int[0]; _bounds = new Bounds(); }
        internal Mesh Copy()
        {
            // The copy carries no normals or colors. The mesh copy Unity makes for MeshFilter.mesh
            // keeps all vertex data.
            return new Mesh { name = name, _vertices = (Vector3[])_vertices.Clone(), uv = (Vector2[])uv.Clone(), uv2 = (Vector2[])uv2.Clone(), triangles = (int[])triangles.Clone(), _bounds = _bounds };
        }
        internal override Object ShallowCopy() { return Copy(); }

        // Unity's built-in "Quad" (1x1 in the XY plane, facing -Z), or a w x h one
        internal static Mesh Quad(float w = 1, float h = 1)
        {
            return new Mesh
            {
                name = "Quad",
                vertices = new[] { new Vector3(-w / 2, -h / 2, 0), new Vector3(w / 2, -h / 2, 0), new Vector3(-w / 2, h / 2, 0), new Vector3(w / 2, h / 2, 0) },
                uv = new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, 1), new Vector2(1, 1) },
                triangles = new[] { 0, 3, 1, 3, 0, 2 },
            };
        }
    }

    public sealed class MeshFilter : Component
    {
        public Mesh _sharedMesh;
        [NonSerialized] bool _owned;
        public Mesh sharedMesh { get { return _sharedMesh; } set { _sharedMesh = value; _owned = false; } }
        public Mesh mesh
        {
            get
            {
                if (!_owned && _sharedMesh != null) { _sharedMesh = _sharedMesh.Copy(); _owned = true; }
                return _sharedMesh;
            }
            set { _sharedMesh = value; _owned = true; }
        }
    }

    public class Renderer : Component
    {
        internal bool _enabled = true;
        internal Material _sharedMaterial;
        [NonSerialized] internal bool _owned;
        public int sortingOrder;
        public string sortingLayerName = "Default";

        public bool enabled { get { return _enabled; } set { _enabled = value; } }
        /// <summary>
        /// Here visibility means only that the renderer is enabled and active in the hierarchy.
        /// Unity's isVisible is true only when some camera is rendering the object.
        /// </summary>
        public bool isVisible { get { return _enabled && gameObject.activeInHierarchy; } }
        public Material sharedMaterial { get { return _sharedMaterial; } set { _sharedMaterial = value; _owned = false; } }
        public Material material
        {
            get
            {
                if (!_owned)
                {
                    _sharedMaterial = _sharedMaterial != null ? _sharedMaterial.Instance() : new Material(Shader.Find("Standard"));
                    _owned = true;
                }
                return _sharedMaterial;
            }
            set { _sharedMaterial = value; _owned = true; }
        }
        /// <summary>
        /// This stub has only one material slot: the getters return a one-element array, and the
        /// setters keep only the first element (or null for an empty array). Unity keeps every
        /// slot.
        /// </summary>
        public Material[] materials { get { return new[] { material }; } set { material = value.Length > 0 ? value[0] : null; } }
        public Material[] sharedMaterials { get { return new[] { _sharedMaterial }; } set { sharedMaterial = value.Length > 0 ? value[0] : null; } }

        public Bounds bounds
        {
            get
            {
                var mf = GetComponent<MeshFilter>();
                Bounds local;
                if (mf != null && mf.sharedMesh != null) local = mf.sharedMesh.bounds;
                else
                {
                    var tm = GetComponent<TextMesh>();
                    if (tm == null) return new Bounds(transform.position, Vector3.zero);
                    local = tm.LocalBounds();
                }
                return WorldBounds(transform, local);
            }
        }

        internal static Bounds WorldBounds(Transform t, Bounds local)
        {
            Vector3 mn = local.min, mx = local.max;
            Bounds b = new Bounds(t.TransformPoint(mn), Vector3.zero);
            for (int i = 1; i < 8; i++)
                b.Encapsulate(t.TransformPoint(new Vector3((i & 1) != 0 ? mx.x : mn.x, (i & 2) != 0 ? mx.y : mn.y, (i & 4) != 0 ? mx.z : mn.z)));
            return b;
        }
    }

    public sealed class MeshRenderer : Renderer { }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum TextAlignment { Left, Center, Right }

    public sealed class Font : Object { }

    public sealed class TextMesh : Component
    {
        public string text = "Hello World";
        public Color color = Color.white;
        public int fontSize;
        public float characterSize = 1f, lineSpacing = 1f, offsetZ, tabSize = 4;
        public TextAnchor anchor = TextAnchor.UpperLeft;
        public TextAlignment alignment = TextAlignment.Left;
        public bool richText = true;
        public Font font;

        // a monospaced estimate of the text block: 0.5 x 1 units per character at size 10, times characterSize
        internal Bounds LocalBounds()
        {
            string[] lines = (text ?? "").Split('\n');
            int cols = 0;
            foreach (var l in lines) cols = Math.Max(cols, l.Length);
            float k = characterSize * (fontSize > 0 ? fontSize : 10) / 10f;
            float w = cols * 0.5f * k, h = lines.Length * lineSpacing * k;
            int ax = (int)anchor % 3, ay = (int)anchor / 3;
            float cx = ax == 0 ? w / 2 : ax == 1 ? 0 : -w / 2;
            float cy = ay == 0 ? -h / 2 : ay == 1 ? 0 : h / 2;
            return new Bounds(new Vector3(cx, cy, 0), new Vector3(w, h, 0));
        }
    }

    public sealed class GUITexture : Behaviour
    {
        public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
        public Texture texture;
        public Rect pixelInset;
    }

    public struct AnimatorStateInfo
    {
        internal string _name;
        internal float _normalizedTime;
        public bool IsName(string name) { return _name == name || (_name != null && _name.EndsWith("." + name)); }
        public float normalizedTime { get { return _normalizedTime; } }
    }

    // the event an animation clip sends to its object's scripts
    public sealed class AnimationEvent
    {
        public string stringParameter { get; set; }
        public float floatParameter { get; set; }
        public int intParameter { get; set; }
    }
}
