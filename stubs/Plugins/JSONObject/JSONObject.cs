// Stand-in for JSONObject (Matt Schoen): a JSON tree node with a real parser (a parse failure gives a NULL
// node instead of throwing) and a compact printer. Strings are stored unescaped and re-escaped on output.
// keys exists on OBJECT nodes only, list on OBJECT and ARRAY nodes only (as in the original).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

public class JSONObject
{
    public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL, BAKED }

    const int MaxNesting = 512;

    public Type type = Type.NULL;
    public List<JSONObject> list;
    public List<string> keys;
    public string str;
    public double n;
    public long i;
    public bool b;
    bool _isInt;

    public static JSONObject obj { get { return new JSONObject(Type.OBJECT); } }
    public static JSONObject arr { get { return new JSONObject(Type.ARRAY); } }
    public static JSONObject StringObject(string val) { return new JSONObject(Type.STRING) { str = val }; }
    internal static JSONObject Number(float val)
    {
        double d = double.Parse(val.ToString("R", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
        return new JSONObject(Type.NUMBER) { n = d, i = (long)d };
    }

    JSONObject(Type t)
    {
        type = t;
        if (t == Type.OBJECT || t == Type.ARRAY) list = new List<JSONObject>();
        if (t == Type.OBJECT) keys = new List<string>();
    }

    // maxDepth < -1: unlimited; otherwise levels deeper than maxDepth are dropped (or kept as BAKED raw text)
    public JSONObject(string str, int maxDepth = -2, bool storeExcessLevels = false, bool strict = false)
    {
        var p = new Parser { s = str ?? "", storeExcess = storeExcessLevels };
        p.SkipWs();
        if (strict && (p.pos >= p.s.Length || (p.s[p.pos] != '{' && p.s[p.pos] != '['))) return;
        if (!p.Value(this, maxDepth, 0)) { Clear(); return; }
        p.SkipWs();
        if (strict && p.pos < p.s.Length) Clear();
    }

    public bool IsNull { get { return type == Type.NULL; } }
    public bool IsObject { get { return type == Type.OBJECT; } }

    public JSONObject this[string name] { get { return GetField(name); } }

    public JSONObject GetField(string name)
    {
        if (IsObject)
            for (int k = 0; k < keys.Count; k++)
                if (keys[k] == name) return list[k];
        return null;
    }

    public bool HasField(string name) { return IsObject && keys.Contains(name); }

    public void AddField(string name, string val) { AddField(name, StringObject(val)); }
    public void AddField(string name, bool val) { AddField(name, new JSONObject(Type.BOOL) { b = val }); }
    public void AddField(string name, JSONObject val)
    {
        if (val == null) return;
        if (type != Type.OBJECT)
        {
            keys = new List<string>();
            if (type == Type.ARRAY) for (int k = 0; k < list.Count; k++) keys.Add(k.ToString(CultureInfo.InvariantCulture));
            else list = new List<JSONObject>();
            type = Type.OBJECT;
        }
        keys.Add(name);
        list.Add(val);
    }

    /// <summary>
    /// An existing key keeps its place and takes the new value, and a null value removes the key;
    /// the library's JSONObject instead removes an existing field and adds the value again at the
    /// end, so the field order differs.
    /// </summary>
    public void SetField(string name, JSONObject val)
    {
        int k = IsObject ? keys.IndexOf(name) : -1;
        if (k < 0) AddField(name, val);
        else if (val == null) { keys.RemoveAt(k); list.RemoveAt(k); }
        else list[k] = val;
    }

    public void Clear()
    {
        type = Type.NULL;
        if (list != null) list.Clear();
        if (keys != null) keys.Clear();
        str = "";
        n = 0; i = 0; b = false; _isInt = false;
    }

    public override string ToString()
    {
        var sb = new StringBuilder();
        Print(sb);
        return sb.ToString();
    }

    void Print(StringBuilder sb)
    {
        switch (type)
        {
            case Type.STRING: if (str == null) sb.Append("null"); else Quote(sb, str); break;
            case Type.NUMBER:
                if (_isInt) sb.Append(i.ToString(CultureInfo.InvariantCulture));
                else if (double.IsNaN(n) || double.IsInfinity(n)) sb.Append("null");
                else sb.Append(n.ToString("R", CultureInfo.InvariantCulture));
                break;
            case Type.BOOL: sb.Append(b ? "true" : "false"); break;
            case Type.BAKED: sb.Append(str); break;
            case Type.OBJECT:
                sb.Append('{');
                for (int k = 0; k < list.Count; k++)
                {
                    if (k > 0) sb.Append(',');
                    Quote(sb, keys[k]);
                    sb.Append(':');
                    list[k].Print(sb);
                }
                sb.Append('}');
                break;
            case Type.ARRAY:
                sb.Append('[');
                for (int k = 0; k < list.Count; k++)
                {
                    if (k > 0) sb.Append(',');
                    list[k].Print(sb);
                }
                sb.Append(']');
                break;
            default: sb.Append("null"); break;
        }
    }

    static void Quote(StringBuilder sb, string s)
    {
        sb.Append('"');
        foreach (char c in s)
        {
            switch (c)
            {
                case '"': sb.Append("\\\""); break;
                case '\\': sb.Append("\\\\"); break;
                case '\n': sb.Append("\\n"); break;
                case '\r': sb.Append("\\r"); break;
                case '\t': sb.Append("\\t"); break;
                case '\b': sb.Append("\\b"); break;
                case '\f': sb.Append("\\f"); break;
                default:
                    if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
                    else sb.Append(c);
                    break;
            }
        }
        sb.Append('"');
    }

    class Parser
    {
        public string s;
        public int pos;
        public bool storeExcess;

        public void SkipWs()
        {
            while (pos < s.Length && (char.IsWhiteSpace(s[pos]) || s[pos] == '\uFEFF' || s[pos] == '\0')) pos++;
        }

        bool Eat(char c)
        {
            SkipWs();
            if (pos < s.Length && s[pos] == c) { pos++; return true; }
            return false;
        }

        bool Word(string w)
        {
            if (string.CompareOrdinal(s, pos, w, 0, w.Length) != 0) return false;
            pos += w.Length;
            return true;
        }

        // parses one value into target; a child of a node at depth -1 is skipped (or baked)
        public bool Value(JSONObject target, int depth, int nesting)
        {
            SkipWs();
            if (pos >= s.Length || nesting > MaxNesting) return false;
            char c = s[pos];
            if (c == '{' || c == '[')
            {
                bool isObj = c == '{';
                pos++;
                target.type = isObj ? Type.OBJECT : Type.ARRAY;
                target.list = new List<JSONObject>();
                if (isObj) target.keys = new List<string>();
                if (Eat(isObj ? '}' : ']')) return true;
                do
                {
                    string key = null;
                    if (isObj)
                    {
                        SkipWs();
                        if (!String(out key) || !Eat(':')) return false;
                    }
                    var child = new JSONObject(Type.NULL);
                    SkipWs();
                    int start = pos;
                    if (!Value(child, depth < -1 ? -2 : depth - 1, nesting + 1)) return false;
                    if (depth == -1)
                    {
                        if (!storeExcess) continue;
                        child = new JSONObject(Type.BAKED) { str = s.Substring(start, pos - start) };
                    }
                    if (isObj) target.keys.Add(key);
                    target.list.Add(child);
                } while (Eat(','));
                return Eat(isObj ? '}' : ']');
            }
            if (c == '"')
            {
                string v;
                if (!String(out v)) return false;
                target.type = Type.STRING;
                target.str = v;
                return true;
            }
            if (Word("true")) { target.type = Type.BOOL; target.b = true; return true; }
            if (Word("false")) { target.type = Type.BOOL; target.b = false; return true; }
            if (Word("null")) { target.type = Type.NULL; return true; }
            return Number(target);
        }

        bool Digits()
        {
            int start = pos;
            while (pos < s.Length && s[pos] >= '0' && s[pos] <= '9') pos++;
            return pos > start;
        }

        bool Number(JSONObject target)
        {
            int start = pos;
            bool isInt = true;
            if (pos < s.Length && s[pos] == '-') pos++;
            if (pos < s.Length && s[pos] == '0') pos++;
            else if (!Digits()) return false;
            if (pos < s.Length && s[pos] == '.') { pos++; isInt = false; if (!Digits()) return false; }
            if (pos < s.Length && (s[pos] == 'e' || s[pos] == 'E'))
            {
                pos++; isInt = false;
                if (pos < s.Length && (s[pos] == '+' || s[pos] == '-')) pos++;
                if (!Digits()) return false;
            }
            string text = s.Substring(start, pos - start);
            target.type = Type.NUMBER;
            target.n = double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
            long l = 0;
            target._isInt = isInt && long.TryParse(text, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out l);
            target.i = target._isInt ? l : (long)target.n;
            return true;
        }

        bool String(out string value)
        {
            value = null;
            if (pos >= s.Length || s[pos] != '"') return false;
            pos++;
            var sb = new StringBuilder();
            while (pos < s.Length)
            {
                char c = s[pos++];
                if (c == '"') { value = sb.ToString(); return true; }
                if (c != '\\') { sb.Append(c); continue; }
                if (pos >= s.Length) return false;
                char e = s[pos++];
                switch (e)
                {
                    case '"': case '\\': case '/': sb.Append(e); break;
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'n': sb.Append('\n'); break;
                    case 'r': sb.Append('\r'); break;
                    case 't': sb.Append('\t'); break;
                    case 'u':
                        int code;
                        if (pos + 4 > s.Length || !int.TryParse(s.AsSpan(pos, 4), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out code)) return false;
                        sb.Append((char)code);
                        pos += 4;
                        break;
                    default: return false;
                }
            }
            return false;
        }
    }
}
