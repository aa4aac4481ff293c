// Stand-in for JSONTemplates (Matt Schoen's JSONObject package): Vector3 <-> {"x":..,"y":..,"z":..}.
using UnityEngine;

public static class JSONTemplates
{
    public static JSONObject FromVector3(Vector3 v)
    {
        JSONObject o = JSONObject.obj;
        o.AddField("x", JSONObject.Number(v.x));
        o.AddField("y", JSONObject.Number(v.y));
        o.AddField("z", JSONObject.Number(v.z));
        return o;
    }

    public static Vector3 ToVector3(JSONObject o)
    {
        return new Vector3(Axis(o, "x"), Axis(o, "y"), Axis(o, "z"));
    }

    static float Axis(JSONObject o, string name)
    {
        JSONObject c = o == null ? null : o.GetField(name);
        return c != null && c.type == JSONObject.Type.NUMBER ? (float)c.n : 0f;
    }
}
