// Stand-in for the Unity player loop: the scene's objects, the lifecycle (Awake/OnEnable/Start/Update/
// LateUpdate/OnGUI/OnDisable/OnDestroy), coroutines, Invoke, deferred Destroy, Instantiate (deep copy with
// references inside the copied tree remapped), scene loading, and the OnMouse* messages for the first touch.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        static readonly List<GameObject> _objects = new List<GameObject>();
        static readonly List<Behaviour> _behaviours = new List<Behaviour>();
        static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> _invokes = new List<InvokeEntry>();
        static readonly List<KeyValuePair<Object, float>> _destroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly List<GameObject> _pendingAwake = new List<GameObject>();
        static readonly Dictionary<string, MethodInfo> _methods = new Dictionary<string, MethodInfo>();
        internal static readonly Dictionary<int, Action> SceneBuilders = new Dictionary<int, Action>();
        internal static readonly List<AudioSource> PlayingAudio = new List<AudioSource>();
        internal static readonly List<Exception> Errors = new List<Exception>();
        static int _deferAwake;
        static int _pendingScene = -1;
        internal static bool InFrame;
        static GameObject _mouseTarget, _mouseHover;

        class InvokeEntry { public MonoBehaviour owner; public string method; public float time, repeat; }

        internal static void Reset()
        {
            foreach (var g in _objects.ToArray()) if (g._transform._parent == null) DestroyNow(g);
            _objects.Clear(); _behaviours.Clear(); _coroutines.Clear(); _invokes.Clear(); _destroyQueue.Clear();
            _pendingAwake.Clear(); SceneBuilders.Clear(); PlayingAudio.Clear(); Errors.Clear();
            _deferAwake = 0; _pendingScene = -1; InFrame = false; _mouseTarget = _mouseHover = null;
        }

        internal static void LogException(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            Errors.Add(e);
            Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }

        // ---------- objects ----------
        internal static void Register(GameObject g) { _objects.Add(g); }
        internal static IEnumerable<GameObject> SceneObjects()
        {
            foreach (var g in _objects.ToArray()) if (!g._destroyed) yield return g;
        }
        internal static bool IsAsset(GameObject g) { return g._isAsset; }

        // a name, or a path "a/b" matched upwards from the object ("/a/b": a is a root object); active objects only
        internal static GameObject Find(string name)
        {
            bool rooted = name.StartsWith("/");
            var parts = name.TrimStart('/').Split('/');
            foreach (var g in SceneObjects())
            {
                if (g.name != parts[parts.Length - 1] || !g.activeInHierarchy) continue;
                var t = g._transform;
                int i = parts.Length - 1;
                while (i > 0 && t._parent != null && t._parent.gameObject.name == parts[i - 1]) { t = t._parent; i--; }
                if (i == 0 && (!rooted || t._parent == null)) return g;
            }
            return null;
        }

        internal static IEnumerable<Object> FindObjects(Type type)
        {
            foreach (var g in SceneObjects())
            {
                if (!g.activeInHierarchy) continue;
                if (type.IsInstanceOfType(g)) yield return g;
                foreach (var c in g._components.ToArray()) if (!c._removed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        internal static IEnumerable<Component> ComponentsInChildren(GameObject g, Type type, bool includeInactive)
        {
            if (!includeInactive && !g.activeInHierarchy) yield break;
            foreach (var c in g._components.ToArray()) if (!c._removed && type.IsInstanceOfType(c)) yield return c;
            foreach (var t in g._transform._children.ToArray())
                if (includeInactive || t.gameObject._activeSelf)
                    foreach (var c in ComponentsInChildren(t.gameObject, type, includeInactive)) yield return c;
        }

        internal static IEnumerable<GameObject> Subtree(GameObject g)
        {
            yield return g;
            foreach (var t in g._transform._children.ToArray())
                foreach (var c in Subtree(t.gameObject)) yield return c;
        }

        static bool IsLive(GameObject g) { return !g._isAsset && !g._destroyed; }

        internal static Component AddComponent(GameObject g, Type type)
        {
            if (type == typeof(Transform)) return g._transform;
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var req in new[] { rc.m_Type0, rc.m_Type1 })
                    if (req != null && g.GetComponent(req) == null) AddComponent(g, req);
            var c = (Component)Activator.CreateInstance(type, true);
            if (type.Assembly != EngineAssembly) InitSerializedFields(c, 0);
            c._gameObject = g;
            g._components.Add(c);
            if (c is Behaviour b && !g._isAsset) _behaviours.Add(b);
            if (IsLive(g) && g.activeInHierarchy)
            {
                if (_deferAwake > 0) { if (!_pendingAwake.Contains(g)) _pendingAwake.Add(g); }
                else AwakeComponent(c);
            }
            return c;
        }

        static void AwakeComponent(Component c)
        {
            if (c._removed || c._destroyed || !c.gameObject.activeInHierarchy) return;
            if (c is Behaviour b)
            {
                if (!b._awoken)
                {
                    b._awoken = true;
                    SendMessageTo(b, "Awake", null);
                }
                if (b._enabled && !b._enabledCalled && !b._removed && b.gameObject.activeInHierarchy)
                {
                    b._enabledCalled = true;
                    b.OnEngineEnable();
                    SendMessageTo(b, "OnEnable", null);
                }
            }
            else c.OnEngineEnable();
        }

        static void DisableComponent(Component c)
        {
            if (c is Behaviour b)
            {
                if (!b._enabledCalled) return;
                b._enabledCalled = false;
                b.OnEngineDisable();
                SendMessageTo(b, "OnDisable", null);
            }
            else c.OnEngineDisable();
        }

        static void AwakeTree(GameObject g)
        {
            if (!IsLive(g) || !g.activeInHierarchy) return;
            foreach (var c in g._components.ToArray()) AwakeComponent(c);
            foreach (var t in g._transform._children.ToArray()) AwakeTree(t.gameObject);
        }

        internal static void ActivationChanged(GameObject g, bool wasActive)
        {
            if (!IsLive(g)) return;
            bool now = g.activeInHierarchy;
            if (now == wasActive) return;
            if (now)
            {
                if (_deferAwake > 0) { if (!_pendingAwake.Contains(g)) _pendingAwake.Add(g); }
                else AwakeTree(g);
            }
            else DeactivateTree(g);
        }

        static void DeactivateTree(GameObject g)
        {
            foreach (var c in g._components.ToArray())
            {
                DisableComponent(c);
                if (c is MonoBehaviour m) StopCoroutines(m, x => true);
            }
            foreach (var t in g._transform._children.ToArray())
                if (t.gameObject._activeSelf) DeactivateTree(t.gameObject);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b._removed || b._gameObject == null || !IsLive(b._gameObject) || !b._gameObject.activeInHierarchy || !b._awoken) return;
            if (b._enabled) AwakeComponent(b);
            else DisableComponent(b);
        }

        internal static void BeginDeferAwake() { _deferAwake++; }
        internal static void EndDeferAwake()
        {
            if (--_deferAwake > 0) return;
            var pending = _pendingAwake.ToArray();
            _pendingAwake.Clear();
            foreach (var g in pending) AwakeTree(g);
        }

        // ---------- messages ----------
        internal static MethodInfo FindMethod(Type type, string name, int args)
        {
            string key = type.FullName + "|" + name + "|" + args;
            MethodInfo m;
            if (_methods.TryGetValue(key, out m)) return m;
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (mi.Name == name && mi.GetParameters().Length == args && !mi.ContainsGenericParameters) { m = mi; break; }
                if (m != null) break;
            }
            _methods[key] = m;
            return m;
        }

        internal static bool SendMessageTo(object target, string name, object[] args)
        {
            var m = FindMethod(target.GetType(), name, args == null ? 0 : args.Length);
            if (m == null && args != null) { m = FindMethod(target.GetType(), name, 0); args = null; }
            if (m == null) return false;
            try
            {
                var r = m.Invoke(target, args);
                if (r is IEnumerator e && target is MonoBehaviour mb) StartCoroutine(mb, e, name);
            }
            catch (Exception e) { LogException(e); }
            return true;
        }

        // ---------- coroutines ----------
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (routine == null) return null;
            if (owner._gameObject == null || !owner.gameObject.activeInHierarchy || owner._destroyed)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, root = routine, methodName = name };
            co.stack.Push(routine);
            _coroutines.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            while (!co.done)
            {
                var top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { LogException(e); co.done = true; break; }
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) co.done = true;
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
                co.wait = y;
                co.resumeAt = y is WaitForSeconds w ? Time.time + w.seconds : 0f;
                co.waitFrame = Time.frameCount;
                return;
            }
            _coroutines.Remove(co);
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            object y = co.wait;
            if (y is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (y is WaitForSeconds) return Time.time >= co.resumeAt - 1e-5f;
            if (y is Coroutine other) return other.done;
            if (y is AsyncOperation op) return op.isDone;
            if (y is WWW www) return www.isDone;
            return co.waitFrame < Time.frameCount;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in _coroutines.ToArray())
            {
                if (co.done) continue;
                if (!co.owner || !co.owner.gameObject.activeInHierarchy) { co.done = true; _coroutines.Remove(co); continue; }
                if (Ready(co, endOfFrame)) Step(co);
            }
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (var co in _coroutines.ToArray())
                if (co.owner == (object)owner && match(co)) { co.done = true; _coroutines.Remove(co); }
        }

        // ---------- Invoke ----------
        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            _invokes.Add(new InvokeEntry { owner = owner, method = method, time = Time.time + time, repeat = repeat });
        }
        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            _invokes.RemoveAll(i => i.owner == (object)owner && (method == null || i.method == method));
        }
        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return _invokes.Exists(i => i.owner == (object)owner && i.method == method);
        }
        static void RunInvokes()
        {
            foreach (var i in _invokes.ToArray())
            {
                if (!i.owner) { _invokes.Remove(i); continue; }
                if (Time.time < i.time - 1e-5f || !i.owner.isActiveAndEnabled) continue;
                if (i.repeat > 0) i.time += i.repeat; else _invokes.Remove(i);
                SendMessageTo(i.owner, i.method, null);
            }
        }

        // ---------- destroy ----------
        internal static void ScheduleDestroy(Object obj, float t)
        {
            _destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj._destroyed) return;
            if (obj is GameObject g)
            {
                // Destroying an asset only marks it destroyed here, with no message. Unity refuses
                // and logs that destroying assets is not permitted.
                if (g._isAsset) { obj._destroyed = true; return; }
                var tree = new List<GameObject>(Subtree(g));
                if (g.activeInHierarchy) DeactivateTree(g);
                foreach (var x in tree)
                    foreach (var c in x._components.ToArray())
                    {
                        if (c is Behaviour b && b._awoken) SendMessageTo(b, "OnDestroy", null);
                        RemoveComponent(c);
                    }
                if (g._transform._parent != null) g._transform._parent._children.Remove(g._transform);
                foreach (var x in tree) { x._destroyed = true; _objects.Remove(x); }
                if (_mouseTarget == (object)g) _mouseTarget = null;
            }
            else if (obj is Component c)
            {
                if (c is Transform) { Debug.LogError("Can't destroy Transform component of '" + c.name + "'."); return; }
                if (c._gameObject != null && c.gameObject.activeInHierarchy) DisableComponent(c);
                if (c is Behaviour b && b._awoken) SendMessageTo(b, "OnDestroy", null);
                RemoveComponent(c);
                c._gameObject?._components.Remove(c);
            }
            else obj._destroyed = true;
        }

        static void RemoveComponent(Component c)
        {
            c._removed = true;
            c._destroyed = true;
            if (c is MonoBehaviour m) { StopCoroutines(m, x => true); CancelInvoke(m, null); }
            if (c is Behaviour b) _behaviours.Remove(b);
            if (c is AudioSource a) PlayingAudio.Remove(a);
        }

        static void RunDestroys()
        {
            foreach (var kv in _destroyQueue.ToArray())
            {
                if (Time.time < kv.Value - 1e-5f) continue;
                _destroyQueue.Remove(kv);
                DestroyNow(kv.Key);
            }
        }

        // ---------- scenes ----------
        internal static void RequestScene(int index)
        {
            if (InFrame) _pendingScene = index;
            else LoadSceneNow(index);
        }

        internal static void LoadSceneNow(int index)
        {
            Action build;
            if (!SceneBuilders.TryGetValue(index, out build))
            {
                Debug.LogError("Scene with build index " + index + " couldn't be loaded: no scene builder is registered.");
                return;
            }
            foreach (var g in SceneObjects())
                if (g._transform._parent == null && !g._persistent) DestroyNow(g);
            Application.loadedLevel = index;
            BeginDeferAwake();
            try { build(); }
            finally { EndDeferAwake(); }
        }

        // ---------- the frame ----------
        internal static void Frame(float dt)
        {
            InFrame = true;
            try
            {
                Time.Advance(dt);
                Input.BeginFrame();
                MouseEvents();
                foreach (var b in _behaviours.ToArray())
                    if (b is MonoBehaviour && !b._started && b._awoken && !b._removed && b.isActiveAndEnabled)
                    {
                        b._started = true;
                        SendMessageTo(b, "Start", null);
                    }
                while (Time.fixedTime + Time.fixedDeltaTime <= Time.time + 1e-5f)
                {
                    Time.fixedTime += Time.fixedDeltaTime;
                    CallAll("FixedUpdate");
                }
                CallAll("Update");
                RunInvokes();
                RunCoroutines(false);
                foreach (var b in _behaviours.ToArray()) if (b is Animator an && an._awoken && an.isActiveAndEnabled) an.Tick(dt);
                CallAll("LateUpdate");
                foreach (var a in PlayingAudio.ToArray()) a.Tick(dt);
                // OnGUI runs once per frame here. Unity calls it several times a frame: once for
                // layout and once for each event, such as a repaint or an input event.
                CallAll("OnGUI");
                RunCoroutines(true);
                RunDestroys();
            }
            finally
            {
                InFrame = false;
                Input.EndFrame();
            }
            if (_pendingScene >= 0)
            {
                int s = _pendingScene;
                _pendingScene = -1;
                LoadSceneNow(s);
            }
        }

        static void CallAll(string message)
        {
            foreach (var b in _behaviours.ToArray())
                if (b is MonoBehaviour && b._started && !b._removed && b.isActiveAndEnabled && FindMethod(b.GetType(), message, 0) != null)
                    SendMessageTo(b, message, null);
        }

        internal static void SendToObject(GameObject g, string message)
        {
            foreach (var c in g._components.ToArray())
                if (c is MonoBehaviour m && !m._removed && m.isActiveAndEnabled) SendMessageTo(m, message, null);
        }

        static void MouseEvents()
        {
            bool down = Input.GetMouseButtonDown(0), held = Input.GetMouseButton(0), up = Input.GetMouseButtonUp(0);
            // With a real mouse, Unity sends OnMouseEnter, OnMouseOver and OnMouseExit on hover
            // alone. Here an object counts as under the pointer only while button 0 is held or on
            // the frame it is released, and every release ends the hover with OnMouseExit.
            GameObject over = (held || up) ? Physics.ObjectUnderScreenPoint(Input.mousePosition) : null;
            if (_mouseHover && over != _mouseHover) SendToObject(_mouseHover, "OnMouseExit");
            if (over && over != _mouseHover) SendToObject(over, "OnMouseEnter");
            _mouseHover = over;
            if (over) SendToObject(over, "OnMouseOver");
            if (down)
            {
                _mouseTarget = over;
                if (over) SendToObject(over, "OnMouseDown");
            }
            else if (held && _mouseTarget) SendToObject(_mouseTarget, "OnMouseDrag");
            if (up && _mouseTarget)
            {
                var t = _mouseTarget;
                _mouseTarget = null;
                SendToObject(t, "OnMouseUp");
                if (over == t) SendToObject(t, "OnMouseUpAsButton");
            }
            if (up && _mouseHover) { SendToObject(_mouseHover, "OnMouseExit"); _mouseHover = null; }
        }

        // ---------- Instantiate ----------
        internal static Object Instantiate(Object original, Vector3? pos, Quaternion? rot, Transform parent)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject g) return CloneGameObject(g, pos, rot, parent);
            if (original is Component c)
            {
                var cg = CloneGameObject(c.gameObject, pos, rot, parent);
                int i = c.gameObject._components.IndexOf(c);
                return cg._components[i];
            }
            var copy = original.ShallowCopy();
            copy.name = original.name + "(Clone)";
            return copy;
        }

        static GameObject CloneGameObject(GameObject src, Vector3? pos, Quaternion? rot, Transform parent)
        {
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<KeyValuePair<Component, Component>>();
            BeginDeferAwake();
            try
            {
                var dst = CloneNode(src, null, map, pairs);
                dst.name = src.name + "(Clone)";
                var t = dst._transform;
                if (parent != null)
                {
                    t._parent = parent;
                    parent._children.Add(t);
                }
                else
                {
                    t._localPosition = src._transform.position;
                    t._localRotation = src._transform.rotation;
                }
                if (pos.HasValue) t.position = pos.Value;
                if (rot.HasValue) t.rotation = rot.Value;
                foreach (var kv in pairs) CopyFields(kv.Key, kv.Value, map, true);
                if (dst.activeInHierarchy) _pendingAwake.Add(dst);
                return dst;
            }
            finally { EndDeferAwake(); }
        }

        static GameObject CloneNode(GameObject src, Transform parent, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var dst = new GameObject(src.name, false);
            dst.tag = src.tag; dst.layer = src.layer; dst._activeSelf = src._activeSelf;
            map[src] = dst; map[src._transform] = dst._transform;
            var t = dst._transform;
            t._localPosition = src._transform._localPosition;
            t._localRotation = src._transform._localRotation;
            t._localScale = src._transform._localScale;
            if (parent != null) { t._parent = parent; parent._children.Add(t); }
            foreach (var c in src._components)
            {
                if (c is Transform || c._removed) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc._gameObject = dst;
                dst._components.Add(nc);
                if (nc is Behaviour nb) { nb._enabled = ((Behaviour)c)._enabled; _behaviours.Add(nb); }
                map[c] = nc;
                pairs.Add(new KeyValuePair<Component, Component>(c, nc));
            }
            foreach (var ch in src._transform._children) CloneNode(ch.gameObject, t, map, pairs);
            return dst;
        }

        static readonly Assembly EngineAssembly = typeof(Engine).Assembly;

        internal static void CopyFields(object src, object dst, Dictionary<object, object> map, bool component)
        {
            for (var t = src.GetType(); t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                bool engine = t.Assembly == EngineAssembly;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (!engine && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    if (!engine && f.Name.Contains("k__BackingField")) continue;
                    object v;
                    if (CloneValue(f.GetValue(src), map, out v)) f.SetValue(dst, v);
                }
            }
        }

        // as Unity's serializer leaves them: serialized strings, lists, arrays and [Serializable] objects are never null
        internal static void InitSerializedFields(object o, int depth)
        {
            if (depth > 7) return;
            for (var t = o.GetType(); t != null && t.Assembly != EngineAssembly; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly || (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) || f.GetValue(o) != null) continue;
                    var ft = f.FieldType;
                    object v = null;
                    if (ft == typeof(string)) v = "";
                    else if (ft.IsArray) v = Array.CreateInstance(ft.GetElementType(), 0);
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) v = Activator.CreateInstance(ft);
                    else if (ft.IsClass && !ft.IsAbstract && !ft.IsGenericType && !typeof(Object).IsAssignableFrom(ft) && !typeof(Delegate).IsAssignableFrom(ft)
                        && ft.IsSerializable && ft.GetConstructor(Type.EmptyTypes) != null)
                    {
                        v = Activator.CreateInstance(ft);
                        InitSerializedFields(v, depth + 1);
                    }
                    if (v != null) f.SetValue(o, v);
                }
        }

        static bool CloneValue(object v, Dictionary<object, object> map, out object result)
        {
            result = v;
            if (v == null || v is string || v.GetType().IsValueType) return true;
            if (v is Object o)
            {
                object m;
                if (map.TryGetValue(o, out m)) result = m;
                return true;
            }
            var type = v.GetType();
            if (v is Array arr)
            {
                var na = Array.CreateInstance(type.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) { object e; CloneValue(arr.GetValue(i), map, out e); na.SetValue(e, i); }
                result = na;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)v) { object e; CloneValue(item, map, out e); nl.Add(e); }
                result = nl;
                return true;
            }
            // Unity's serializer skips Dictionary fields, so a Unity clone keeps whatever the
            // field's initializer gave it. Here the dictionary is copied, with the keys shared and
            // each value cloned.
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>))
            {
                var nd = (IDictionary)Activator.CreateInstance(type);
                foreach (DictionaryEntry kv in (IDictionary)v) { object e; CloneValue(kv.Value, map, out e); nd[kv.Key] = e; }
                result = nd;
                return true;
            }
            if (type.IsSerializable)
            {
                object copy;
                // Reusing the mapped copy means two fields that share one [Serializable] object
                // still share one copy in the clone. Unity's serializer stores such plain objects
                // inline, so its clone gets a separate copy for each field.
                if (map.TryGetValue(v, out copy)) { result = copy; return true; }
                copy = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
                var ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                if (ctor != null) ctor.Invoke(copy, null);
                map[v] = copy;
                CopyFields(v, copy, map, false);
                result = copy;
                return true;
            }
            return false;
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal float resumeAt;
        internal int waitFrame;
        internal bool done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
    /// <summary>
    /// Ready has no case for this type, so a coroutine yielding it resumes like a null yield, on
    /// the next frame after Update. In Unity it resumes after the next FixedUpdate.
    /// </summary>
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }
}
