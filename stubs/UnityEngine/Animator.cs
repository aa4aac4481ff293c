// Stand-in for Unity's Animator and its controller asset. No clip is played: the controller is only its state
// machine, read from Resources/<path>.controller.json as {"transitions": ["from > to : condition", ...]} where the
// condition is a parameter (true, or a set trigger, which the transition consumes), "!parameter" (false) or
// "@seconds" (that long in the state); the first transition's "from" is the default state.
using System.Collections.Generic;
using System.Text.Json;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
        internal readonly List<string[]> _transitions = new List<string[]>();

        internal static RuntimeAnimatorController Load(string json, string name)
        {
            var c = new RuntimeAnimatorController { name = name };
            using (var doc = JsonDocument.Parse(json))
                foreach (var t in doc.RootElement.GetProperty("transitions").EnumerateArray())
                {
                    string s = t.GetString();
                    int arrow = s.IndexOf('>'), colon = s.IndexOf(':');
                    c._transitions.Add(new[] { s.Substring(0, arrow).Trim(), s.Substring(arrow + 1, colon - arrow - 1).Trim(), s.Substring(colon + 1).Trim() });
                }
            return c;
        }
    }

    public sealed class Animator : Behaviour
    {
        [SerializeField] RuntimeAnimatorController m_Controller;
        [System.NonSerialized] readonly Dictionary<string, bool> _bools = new Dictionary<string, bool>();
        [System.NonSerialized] readonly HashSet<string> _triggers = new HashSet<string>();
        [System.NonSerialized] string _state;
        [System.NonSerialized] float _stateTime;

        public RuntimeAnimatorController runtimeAnimatorController { get { return m_Controller; } set { m_Controller = value; _state = null; } }

        public void SetBool(string name, bool value) { _bools[name] = value; }
        public bool GetBool(string name) { bool v; return _bools.TryGetValue(name, out v) ? v : _triggers.Contains(name); }
        public void SetTrigger(string name) { _triggers.Add(name); }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            State();
            return new AnimatorStateInfo { _name = _state };
        }

        string State()
        {
            if (_state == null && m_Controller != null && m_Controller._transitions.Count > 0) _state = m_Controller._transitions[0][0];
            return _state;
        }

        // run by the engine after the scripts' Update: the time in the state, then every transition that holds
        internal void Tick(float dt)
        {
            if (State() == null) return;
            _stateTime += dt;
            for (int n = 0; n < 16; n++)
            {
                string[] hit = m_Controller._transitions.Find(t => t[0] == _state && Holds(t[2]));
                if (hit == null) return;
                if (hit[2].StartsWith("@")) _stateTime -= float.Parse(hit[2].Substring(1), Mathf.Inv);
                else _stateTime = 0;
                _triggers.Remove(hit[2]);
                _state = hit[1];
            }
        }

        bool Holds(string condition)
        {
            if (condition.StartsWith("@")) return _stateTime >= float.Parse(condition.Substring(1), Mathf.Inv);
            if (condition.StartsWith("!")) return !GetBool(condition.Substring(1));
            return GetBool(condition);
        }
    }
}
