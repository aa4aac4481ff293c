// Stand-in for Holoville HOTween: HOTween.To/Kill/IsTweening, TweenParms, Tweener, Sequence/SequenceParms and
// TweenDelegate, tweening fields/properties by reflection, driven each frame by a hidden persistent GameObject.
using System;
using System.Collections.Generic;
using System.Reflection;
using Holoville.HOTween.Core;
using UnityEngine;

namespace Holoville.HOTween.Core
{
    public static class TweenDelegate
    {
        public delegate void TweenCallback();
    }
}

namespace Holoville.HOTween.Plugins
{
    internal static class PluginsNamespace { }
}

namespace Holoville.HOTween
{
    internal interface ITween
    {
        bool Killed { get; }
        bool Playing { get; }
        int Frame { get; }
        double Step(double dt); // time left over once finished (>= 0), or -1 while still running
        void Kill();
        int KillTarget(object target);
        bool Tweens(object target);
    }

    internal sealed class HOTweenDriver : MonoBehaviour
    {
        void Update() { HOTween.Update(Time.deltaTime); }
    }

    public static class HOTween
    {
        static List<ITween> _tweens = new List<ITween>();
        static List<ITween> Active { get { return _tweens ?? (_tweens = new List<ITween>()); } }
        static HOTweenDriver _driver;

        public static Tweener To(object target, float duration, TweenParms parms)
        {
            var t = new Tweener(target, duration, parms);
            if (!t.killed) Add(t);
            return t;
        }

        public static bool IsTweening(object target)
        {
            foreach (var t in Active) if (!t.Killed && t.Tweens(target)) return true;
            return false;
        }

        public static int Kill(object target)
        {
            int n = 0;
            foreach (var t in Active.ToArray()) n += t.KillTarget(target);
            Active.RemoveAll(t => t.Killed);
            return n;
        }

        public static int Kill()
        {
            var all = Active.ToArray();
            Active.Clear();
            foreach (var t in all) t.Kill();
            return all.Length;
        }

        internal static void Add(ITween t)
        {
            Active.Add(t);
            if (_driver == null)
            {
                var go = new GameObject("HOTween");
                go.hideFlags = HideFlags.HideAndDontSave;
                UnityEngine.Object.DontDestroyOnLoad(go);
                _driver = go.AddComponent<HOTweenDriver>();
            }
        }

        internal static void Remove(ITween t) { Active.Remove(t); }

        // tweens started during the current frame begin advancing on the next one
        internal static void Update(float dt)
        {
            int frame = Time.frameCount;
            foreach (var t in Active.ToArray())
            {
                if (t.Killed || !t.Playing || t.Frame == frame) continue;
                double left;
                try { left = t.Step(dt); }
                catch (Exception e) { Debug.LogException(e); t.Kill(); left = 0; }
                if (left >= 0) Active.Remove(t);
            }
            Active.RemoveAll(t => t.Killed);
        }

        internal static void Invoke(TweenDelegate.TweenCallback callback)
        {
            if (callback == null) return;
            try { callback(); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }

    public class TweenParms
    {
        internal readonly List<KeyValuePair<string, object>> props = new List<KeyValuePair<string, object>>();
        internal float delay;
        internal EaseType ease = EaseType.EaseOutQuad;
        internal TweenDelegate.TweenCallback onComplete;

        public TweenParms Prop(string propName, object endValue) { props.Add(new KeyValuePair<string, object>(propName, endValue)); return this; }
        public TweenParms Ease(EaseType easeType) { ease = easeType; return this; }
        public TweenParms Delay(float delay) { this.delay = delay; return this; }
        public TweenParms OnComplete(TweenDelegate.TweenCallback function) { onComplete = function; return this; }
    }

    public class SequenceParms
    {
        internal TweenDelegate.TweenCallback onComplete;

        public SequenceParms OnComplete(TweenDelegate.TweenCallback function) { onComplete = function; return this; }
    }

    public class Tweener : ITween
    {
        sealed class Prop
        {
            internal MemberInfo member;
            internal object from, to;
            internal object Get(object o) { return member is PropertyInfo p ? p.GetValue(o) : ((FieldInfo)member).GetValue(o); }
            internal void Set(object o, object v) { if (member is PropertyInfo p) p.SetValue(o, v); else ((FieldInfo)member).SetValue(o, v); }
        }

        readonly object _target;
        readonly double _duration;
        readonly EaseType _ease;
        readonly TweenDelegate.TweenCallback _onComplete;
        readonly List<Prop> _props = new List<Prop>();
        readonly int _frame = Time.frameCount;
        double _delayLeft, _elapsed;
        bool _started, _done;
        internal bool killed, dropped;

        internal Tweener(object target, float duration, TweenParms parms)
        {
            _target = target;
            _duration = duration;
            if (parms != null) { _delayLeft = parms.delay; _ease = parms.ease; _onComplete = parms.onComplete; }
            if (target == null || Gone) { killed = true; return; }
            if (parms == null) return;
            foreach (var kv in parms.props)
            {
                var m = Find(target.GetType(), kv.Key);
                Type type = m is PropertyInfo pi ? pi.PropertyType : (m as FieldInfo)?.FieldType;
                object end = kv.Value;
                if (type == typeof(float) && end is IConvertible) end = Convert.ToSingle(end);
                // Only float, Vector3 and Color members are tweened here. Other member types that
                // HOTween's plugins handle, such as int, Vector2, Quaternion or Rect, are skipped
                // with a warning. So is an end value whose type still differs from the member's
                // after convertibles are turned into float.
                if (m == null || end == null || end.GetType() != type || (type != typeof(float) && type != typeof(Vector3) && type != typeof(Color)))
                {
                    Debug.LogWarning("HOTween: can't tween \"" + kv.Key + "\" of " + target.GetType().Name + " to " + (end ?? "null"));
                    continue;
                }
                _props.Add(new Prop { member = m, to = end });
            }
        }

        // an interval (callback == null) or a callback (duration 0) inside a sequence
        internal Tweener(double duration, TweenDelegate.TweenCallback callback) { _duration = duration; _onComplete = callback; _ease = EaseType.Linear; }

        internal double TotalDuration { get { return Math.Max(0, _delayLeft) + Math.Max(0, _duration); } }
        bool Gone { get { return _target is UnityEngine.Object o && o == null; } }

        internal double Step(double dt)
        {
            if (killed) return dt;
            if (Gone) { killed = dropped = true; return -1; }
            if (_delayLeft > 0)
            {
                if (dt < _delayLeft) { _delayLeft -= dt; return -1; }
                dt -= _delayLeft;
                _delayLeft = 0;
            }
            if (!_started)
            {
                _started = true;
                foreach (var p in _props) p.from = p.Get(_target);
            }
            _elapsed += dt;
            if (_elapsed < _duration)
            {
                float e = Easing.Eval(_ease, _elapsed / _duration);
                foreach (var p in _props) p.Set(_target, Lerp(p.from, p.to, e));
                return -1;
            }
            foreach (var p in _props) p.Set(_target, p.to);
            _done = true;
            HOTween.Invoke(_onComplete);
            return _elapsed - Math.Max(0, _duration);
        }

        static object Lerp(object a, object b, float t)
        {
            if (a is float f) return f + ((float)b - f) * t;
            if (a is Vector3 v)
            {
                var w = (Vector3)b;
                return new Vector3(v.x + (w.x - v.x) * t, v.y + (w.y - v.y) * t, v.z + (w.z - v.z) * t);
            }
            Color c = (Color)a, d = (Color)b;
            return new Color(c.r + (d.r - c.r) * t, c.g + (d.g - c.g) * t, c.b + (d.b - c.b) * t, c.a + (d.a - c.a) * t);
        }

        static MemberInfo Find(Type t, string name)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (; t != null; t = t.BaseType)
            {
                foreach (var p in t.GetProperties(flags))
                    if (p.Name == name && p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0) return p;
                var f = t.GetField(name, flags);
                if (f != null) return f;
            }
            return null;
        }

        internal bool TweensTarget(object target) { return !killed && !_done && _target != null && ReferenceEquals(_target, target); }

        bool ITween.Killed { get { return killed; } }
        bool ITween.Playing { get { return true; } }
        int ITween.Frame { get { return _frame; } }
        double ITween.Step(double dt) { return Step(dt); }
        void ITween.Kill() { killed = true; }
        int ITween.KillTarget(object target) { if (!TweensTarget(target)) return 0; killed = true; return 1; }
        bool ITween.Tweens(object target) { return TweensTarget(target); }
    }

    public class Sequence : ITween
    {
        readonly List<Tweener> _items = new List<Tweener>();
        readonly TweenDelegate.TweenCallback _onComplete;
        int _index, _frame;
        bool _playing, _done, _killed;

        public Sequence() : this(null) { }
        public Sequence(SequenceParms parms)
        {
            if (parms != null) _onComplete = parms.onComplete;
            HOTween.Add(this);
        }

        public float Append(Tweener tween) { HOTween.Remove(tween); return Add(tween); }
        public float AppendInterval(float duration) { return Add(new Tweener(duration, null)); }
        public float AppendCallback(TweenDelegate.TweenCallback callback) { return Add(new Tweener(0, callback)); }

        public void Play()
        {
            if (_playing) return;
            _playing = true;
            _frame = Time.frameCount;
        }

        float Add(Tweener t)
        {
            _items.Add(t);
            double d = 0;
            foreach (var i in _items) d += i.TotalDuration;
            return (float)d;
        }

        double ITween.Step(double dt)
        {
            for (; _index < _items.Count; _index++)
            {
                var t = _items[_index];
                if (t.killed) continue;
                dt = t.Step(dt);
                if (t.dropped) { _killed = true; return -1; } // a target was destroyed: the whole sequence is dropped
                if (dt < 0) return -1;
            }
            _done = true;
            HOTween.Invoke(_onComplete);
            return dt;
        }

        bool ITween.Killed { get { return _killed; } }
        bool ITween.Playing { get { return _playing; } }
        int ITween.Frame { get { return _frame; } }
        void ITween.Kill() { _killed = true; }

        int ITween.KillTarget(object target)
        {
            int n = 0;
            foreach (var t in _items) if (t.TweensTarget(target)) { t.killed = true; n++; }
            return n;
        }

        bool ITween.Tweens(object target)
        {
            if (!_playing || _done) return false;
            for (int i = _index; i < _items.Count; i++) if (_items[i].TweensTarget(target)) return true;
            return false;
        }
    }
}
