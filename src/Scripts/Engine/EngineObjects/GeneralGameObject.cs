/*
 * Maps each GameObject to one wrapper that holds whichever moving, scaling, rotating, button,
 * alpha or bouncing behaviour targets it. Each constructor fills one slot and registers the
 * wrapper. The per-type behaviour classes create these wrappers, and the z stack and drag code
 * look them up by GameObject. Delete removes an entry unconditionally. CheckAndDelete removes it
 * only once the behaviour slots it checks are empty.
 */
using UnityEngine;
using System.Collections.Generic;


namespace EngineObjects{
public class GeneralGameObject
{
	public MovingObj mObj;
	public ScalingObj sObj;
	public RotatingObj rObj;
	public ButtonObjParams btnObj;
	public GameObject gObj;
	public AlphaObj aObj;
	public BouncingObj bncObj;

	public int zStackIdx;

	public Vector3 OrigPos;
	public Vector3 FinalPos;
	public Vector3 OrigScale;

	public GeneralGameObject(GameObject _gObj)
	{
		gObj = _gObj;
		AddToList();
	}

	public GeneralGameObject(AlphaObj _aObj)
	{
		aObj = _aObj;
		gObj = aObj.gObj;

		AddToList();
	}

    public GeneralGameObject(MovingObj _mObj)
    {
        mObj = _mObj;
        gObj = mObj.gObj;

        AddToList();
    }

    public GeneralGameObject(ScalingObj _sObj)
    {
        sObj = _sObj;
        gObj = sObj.gObj;

        AddToList();
    }

    public GeneralGameObject(RotatingObj _rObj)
    {
        rObj = _rObj;
        gObj = rObj.gObj;

        AddToList();
    }

    public GeneralGameObject(ButtonObjParams _bObj)
    {
        btnObj = _bObj;
        gObj = btnObj.gObj;

        AddToList();
    }


    public GeneralGameObject(BouncingObj _bncObj)
    {
        bncObj = _bncObj;
        gObj = bncObj.gObj;

        AddToList();
    }

    
    public static Dictionary <GameObject, GeneralGameObject> GeneralObjectsList = new Dictionary<GameObject, GeneralGameObject>();

    public static void ClearObjectsList()
    {
        ScalingObj.ClearList();
        RotatingObj.ClearList();
        ButtonObj.ClearLists();
        MovingObj.ClearList();

        if (GeneralObjectsList != null)
			GeneralObjectsList.Clear();
    }

    void AddToList(){
		if (GeneralObjectsList == null)
			GeneralObjectsList = new Dictionary<GameObject, GeneralGameObject>();

        // If the GameObject is already registered the earlier wrapper stays, so a behaviour passed
        // to a second constructor cannot be reached through GeneralObjectsList.
        if (!GeneralObjectsList.ContainsKey(gObj))
		    GeneralObjectsList.Add(gObj, this);
		// -1 marks a wrapper that has not been placed on the z stack.
		zStackIdx = -1;
    }

    public static void Delete(GeneralGameObject GO)
    {
        GeneralObjectsList.Remove(GO.gObj);
        GO = null;
    }

    public static void Delete(GameObject gObj)
    {
        // Throws KeyNotFoundException when gObj is not registered; CheckAndDelete is the variant
        // that tolerates absence.
        GeneralGameObject GO = GeneralObjectsList[gObj];

        zStackManager.RemoveFrom_zStack(GO);

        GeneralObjectsList.Remove(gObj);
        GO = null;
    }

    public static void CheckAndDelete(GameObject gObj)
    {
        if (!GeneralObjectsList.ContainsKey(gObj))
            return;

        if (GeneralObjectsList[gObj] == null)
            return;

        GeneralGameObject GO = GeneralObjectsList[gObj];


        // The entry survives while any of these five slots is set; aObj is not part of the check.
        if (GO.bncObj == null &&
            GO.btnObj == null &&
            GO.mObj == null &&
            GO.rObj == null &&
            GO.sObj == null)

        {
            GeneralObjectsList.Remove(gObj);
            GO = null;
        }
    }


}

}//---------------------------------------
