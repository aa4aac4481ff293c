/*
 * Loads the star prefab named after the given size, for example Stars/Prefabs/Medium, and places
 * it at the target's x and y, 100 units past the main camera's z.
 */
using UnityEngine;

public static class EffectsObj
{

    public enum EffectType
    {
        Stars = 0

    }

    public enum StarSize
    {
        Small = 0,
        Medium = 1,
        Large = 2
    }


    public static GameObject StarsObj(StarSize Size, GameObject gObj)
    {
        GameObject StarsObj = Resources.Load("Stars/Prefabs/" + Size.ToString()) as GameObject;


        Vector3 pos = Camera.main.transform.position;
        pos.z += 100;
        pos.x = gObj.transform.position.x;
        pos.y = gObj.transform.position.y;
        StarsObj.transform.position = pos;

        return StarsObj;
    }


}//---------------------------------
