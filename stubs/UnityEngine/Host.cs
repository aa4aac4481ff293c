// The host side of the engine stand-in (what the Unity player does around the scripts): screen size,
// persistent data path, scene builders, frames, touches and keys, pause/quit, and a full reset between tests.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;

namespace UnityEngine.StandIn
{
    public static class Host
    {
        /// <summary>
        /// Each Step advances by this fixed time, where a Unity player's frame time varies from
        /// frame to frame.
        /// </summary>
        public static float FrameTime = 1f / 60f;
        public static bool DebugBuild = true;
        public static TextWriter Out = Console.Out;
        public static readonly List<string> Log = new List<string>();
        public static IReadOnlyList<Exception> Exceptions { get { return Engine.Errors; } }

        internal static void Print(string line)
        {
            Log.Add(line);
            if (Out != null) Out.WriteLine(line);
        }

        public static void SetScreen(int width, int height) { Screen._width = width; Screen._height = height; }
        /// <summary>
        /// Unity's persistentDataPath is read-only and set by the platform; setting it here also
        /// resets PlayerPrefs.
        /// </summary>
        public static string PersistentDataPath { get { return Application._persistentDataPath; } set { Application._persistentDataPath = value; PlayerPrefs.Reset(); } }
        public static string ResourcesPath { get { return Resources.Root; } set { Resources.Root = value; Resources.Reset(); } }
        public static SystemLanguage SystemLanguage { get { return Application.systemLanguage; } set { Application.systemLanguage = value; } }
        public static bool QuitRequested { get { return Application._quit; } }
        // the proxy WWW goes through (the content server stands in for the maker's hosts); kept by Reset
        public static string HttpProxy = Environment.GetEnvironmentVariable("http_proxy") ?? Environment.GetEnvironmentVariable("HTTP_PROXY");

        // the Resources path an asset was loaded from (null for objects made at run time)
        public static string AssetPath(Object asset)
        {
            string path;
            return asset != null && Resources.Paths.TryGetValue(asset, out path) ? path : null;
        }

        public static void RegisterScene(int buildIndex, Action builder) { Engine.SceneBuilders[buildIndex] = builder; }
        public static void LoadScene(int buildIndex) { Engine.LoadSceneNow(buildIndex); }

        public static void Step(int frames = 1) { for (int i = 0; i < frames; i++) Engine.Frame(FrameTime); }
        public static void RunFor(float seconds) { Step(Math.Max(1, (int)Math.Ceiling(seconds / FrameTime - 1e-4))); }

        // touches: each queued event is seen in a frame of its own (per finger)
        public static void TouchDown(float x, float y, int finger = 0) { Queue(finger, TouchPhase.Began, x, y); }
        public static void TouchMove(float x, float y, int finger = 0) { Queue(finger, TouchPhase.Moved, x, y); }
        public static void TouchUp(float x, float y, int finger = 0) { Queue(finger, TouchPhase.Ended, x, y); }
        static void Queue(int finger, TouchPhase phase, float x, float y)
        {
            Input.TouchQueue.Add(new Input.TouchEvent { finger = finger, phase = phase, pos = new Vector2(x, y) });
        }

        // a key press: down in one frame, up in the next
        public static void Key(KeyCode key) { KeyDown(key); KeyUp(key); }
        public static void KeyDown(KeyCode key) { Input.KeyQueue.Add(new KeyValuePair<KeyCode, bool>(key, true)); }
        public static void KeyUp(KeyCode key) { Input.KeyQueue.Add(new KeyValuePair<KeyCode, bool>(key, false)); }

        /// <summary>
        /// A Unity player sends OnApplicationPause itself when the app is paused or resumed; here
        /// only this call sends it.
        /// </summary>
        public static void Pause(bool paused)
        {
            foreach (MonoBehaviour m in Engine.FindObjects(typeof(MonoBehaviour)))
                Engine.SendMessageTo(m, "OnApplicationPause", new object[] { paused });
        }

        /// <summary>
        /// Unlike Application.Quit in a player, nothing stops or is destroyed: scripts get
        /// OnApplicationQuit and PlayerPrefs are saved.
        /// </summary>
        public static void Quit()
        {
            foreach (MonoBehaviour m in Engine.FindObjects(typeof(MonoBehaviour)))
                Engine.SendMessageTo(m, "OnApplicationQuit", null);
            PlayerPrefs.Save();
        }

        // destroys every object and clears the engine's state and the static state of the scripts' assemblies
        public static void Reset()
        {
            Engine.Reset();
            Time.Reset(); Input.Reset(); PlayerPrefs.Reset(); Resources.Reset(); Shader.ResetAll(); Texture2D.ResetAll();
            Application._quit = false; Application.loadedLevel = 0; Application.targetFrameRate = -1;
            Screen._sleepTimeout = SleepTimeout.SystemSetting;
            AudioListener.volume = 1f;
            Random.seed = 0;
            Log.Clear();
            var engine = typeof(Host).Assembly;
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (a == engine || a.IsDynamic) continue;
                bool usesEngine = false, isTest = false;
                foreach (var r in a.GetReferencedAssemblies())
                {
                    if (r.Name == engine.GetName().Name) usesEngine = true;
                    if (r.Name.StartsWith("xunit", StringComparison.Ordinal)) isTest = true;
                }
                // Only assemblies that reference the engine and no xunit assembly are reset, so
                // the tests' own statics keep their values.
                if (usesEngine && !isTest) ResetStatics(a);
            }
        }

        static void ResetStatics(Assembly a)
        {
            var types = new HashSet<Type>();
            foreach (var t in a.GetTypes())
            {
                if (t.IsEnum || t.IsInterface) continue;
                if (!t.ContainsGenericParameters) types.Add(t);
                for (var b = t.BaseType; b != null; b = b.BaseType)
                    if (b.IsGenericType && !b.ContainsGenericParameters) types.Add(b);
            }
            foreach (var t in types)
            {
                foreach (var f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
                try { RerunTypeInitializer(t); }
                catch (Exception e) { Print("Warning: static reset of " + t.FullName + ": " + e.Message); }
            }
        }

        // .NET runs a static constructor once per process; to give each test fresh statics, its IL is copied into a
        // dynamic method and run again (stores to readonly fields are skipped: those keep their first values)
        static Dictionary<short, OpCode> _opcodes;

        static void RerunTypeInitializer(Type t)
        {
            var cctor = t.TypeInitializer;
            var body = cctor?.GetMethodBody();
            // An initializer with exception handlers is not rerun, leaving its type's writable
            // statics at the defaults set above.
            if (body == null || body.ExceptionHandlingClauses.Count > 0) return;
            if (_opcodes == null)
            {
                _opcodes = new Dictionary<short, OpCode>();
                foreach (var fi in typeof(OpCodes).GetFields(BindingFlags.Public | BindingFlags.Static))
                    if (fi.GetValue(null) is OpCode op) _opcodes[op.Value] = op;
            }
            byte[] il = body.GetILAsByteArray();
            var module = cctor.Module;
            Type[] targs = t.IsGenericType ? t.GetGenericArguments() : null;
            var dm = new DynamicMethod("reset_" + t.Name, null, Type.EmptyTypes, module, true);
            var g = dm.GetILGenerator();
            foreach (var lv in body.LocalVariables) g.DeclareLocal(lv.LocalType, lv.IsPinned);
            var labels = new Dictionary<int, Label>();
            Func<int, Label> label = off => { Label l; if (!labels.TryGetValue(off, out l)) labels[off] = l = g.DefineLabel(); return l; };
            // Pass 0 only reads operands to make a label for each branch target, so that pass 1
            // can mark it on reaching that offset.
            for (int pass = 0; pass < 2; pass++)
            {
                int i = 0;
                while (i < il.Length)
                {
                    if (pass == 1 && labels.ContainsKey(i)) g.MarkLabel(labels[i]);
                    short code = il[i] == 0xFE ? (short)(0xFE00 | il[i + 1]) : il[i];
                    i += il[i] == 0xFE ? 2 : 1;
                    var op = _opcodes[code];
                    bool emit = pass == 1;
                    switch (op.OperandType)
                    {
                        case OperandType.InlineNone: if (emit) g.Emit(op); break;
                        case OperandType.ShortInlineBrTarget:
                        case OperandType.InlineBrTarget:
                            {
                                int size = op.OperandType == OperandType.ShortInlineBrTarget ? 1 : 4;
                                int rel = size == 1 ? (sbyte)il[i] : BitConverter.ToInt32(il, i);
                                i += size;
                                var target = label(i + rel);
                                // Short branches are emitted in long form because the emitted
                                // offsets can differ from those read.
                                if (emit) g.Emit(size == 1 ? LongForm(op) : op, target);
                                break;
                            }
                        case OperandType.InlineSwitch:
                            {
                                int n = BitConverter.ToInt32(il, i), start = i + 4 + 4 * n;
                                var ls = new Label[n];
                                for (int k = 0; k < n; k++) ls[k] = label(start + BitConverter.ToInt32(il, i + 4 + 4 * k));
                                i = start;
                                if (emit) g.Emit(op, ls);
                                break;
                            }
                        case OperandType.ShortInlineI: if (emit) g.Emit(op, (sbyte)il[i]); i += 1; break;
                        case OperandType.ShortInlineVar: if (emit) g.Emit(op, il[i]); i += 1; break;
                        case OperandType.InlineVar: if (emit) g.Emit(op, BitConverter.ToInt16(il, i)); i += 2; break;
                        case OperandType.InlineI: if (emit) g.Emit(op, BitConverter.ToInt32(il, i)); i += 4; break;
                        case OperandType.InlineI8: if (emit) g.Emit(op, BitConverter.ToInt64(il, i)); i += 8; break;
                        case OperandType.ShortInlineR: if (emit) g.Emit(op, BitConverter.ToSingle(il, i)); i += 4; break;
                        case OperandType.InlineR: if (emit) g.Emit(op, BitConverter.ToDouble(il, i)); i += 8; break;
                        default:
                            {
                                int token = BitConverter.ToInt32(il, i);
                                i += 4;
                                if (!emit) break;
                                if (op.OperandType == OperandType.InlineString) g.Emit(op, module.ResolveString(token));
                                else if (op.OperandType == OperandType.InlineSig) return;
                                else
                                {
                                    var m = module.ResolveMember(token, targs, null);
                                    if (m is FieldInfo f)
                                    {
                                        // A store to a readonly static becomes a pop, which drops
                                        // the computed value and keeps the field's first value.
                                        if (op == OpCodes.Stsfld && f.IsInitOnly) g.Emit(OpCodes.Pop);
                                        else g.Emit(op, f);
                                    }
                                    else if (m is ConstructorInfo c) g.Emit(op, c);
                                    else if (m is MethodInfo mi) g.Emit(op, mi);
                                    else g.Emit(op, (Type)m);
                                }
                                break;
                            }
                    }
                }
            }
            dm.Invoke(null, null);
        }

        static OpCode LongForm(OpCode op)
        {
            if (op == OpCodes.Br_S) return OpCodes.Br;
            if (op == OpCodes.Brfalse_S) return OpCodes.Brfalse;
            if (op == OpCodes.Brtrue_S) return OpCodes.Brtrue;
            if (op == OpCodes.Beq_S) return OpCodes.Beq;
            if (op == OpCodes.Bge_S) return OpCodes.Bge;
            if (op == OpCodes.Bgt_S) return OpCodes.Bgt;
            if (op == OpCodes.Ble_S) return OpCodes.Ble;
            if (op == OpCodes.Blt_S) return OpCodes.Blt;
            if (op == OpCodes.Bne_Un_S) return OpCodes.Bne_Un;
            if (op == OpCodes.Bge_Un_S) return OpCodes.Bge_Un;
            if (op == OpCodes.Bgt_Un_S) return OpCodes.Bgt_Un;
            if (op == OpCodes.Ble_Un_S) return OpCodes.Ble_Un;
            if (op == OpCodes.Blt_Un_S) return OpCodes.Blt_Un;
            if (op == OpCodes.Leave_S) return OpCodes.Leave;
            return op;
        }
    }
}
