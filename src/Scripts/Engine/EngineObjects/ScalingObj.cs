/*
 * Scales objects toward a target localScale over time. The target is given as a vector or as one
 * uniform value. Each instance registers a GeneralGameObject and joins ScalingObjects. Each Scale
 * call adds a time-scaled share of the scale difference to the current localScale, then sets
 * FinalScale once the timer reaches 1. Unlike moving and rotating, no message is broadcast on
 * finishing. The entry leaves the list only when bDeleteWhenFinish is set or Stop is called.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


namespace EngineObjects{

	
	
public class ScalingObj
{
	public static bool bNullObjMet;
	
	public static float TimeDelta;
	public static bool bScalingObjects;

	public GameObject gObj;
	public Vector3 FinalScale;
	public Vector3 OrigScale;
    public float timer;
    public Vector3 shift;
	public bool bScaling;

	private bool bBadObject;

	public string name;

	public float TimeScale = 1;
	private bool bDeleteWhenFinish = true;


    public ScalingObj(GameObject _gObj, Vector3 _FinalScale, bool _bDeleteWhenFinish = false, float _TimeScale = 1f)
    {
        if (_gObj == null)
            return;

        if (ScalingObjects == null)
			ScalingObjects = new List<ScalingObj>();

		name = _gObj.name;
		OrigScale = _gObj.transform.localScale;
        TimeScale = _TimeScale;
        FinalScale = _FinalScale;

        gObj = _gObj;
        bDeleteWhenFinish = _bDeleteWhenFinish;

		TimeDelta = 0;

		bScaling = true;
		timer = 0;
		shift = FinalScale - OrigScale;

		new GeneralGameObject(this);
		ScalingObjects.Add(this);
    }

    public ScalingObj(GameObject _gObj, float _FinalScale, bool _bDeleteWhenFinish = false, float _TimeScale = 1f)
    {
        if (_gObj == null)
            return;

        if (ScalingObjects == null)
            ScalingObjects = new List<ScalingObj>();

        name = _gObj.name;
        OrigScale = _gObj.transform.localScale;
        TimeScale = _TimeScale;
        // A uniform value sets all three axes, z included: 2 becomes (2, 2, 2).
        FinalScale = new Vector3(_FinalScale, _FinalScale, _FinalScale);

        gObj = _gObj;
        bDeleteWhenFinish = _bDeleteWhenFinish;

        TimeDelta = 0;

        bScaling = true;
        timer = 0;
        shift = FinalScale - OrigScale;

        new GeneralGameObject(this);
        ScalingObjects.Add(this);
    }

	public static List<ScalingObj> ScalingObjects = null;

	//----------------------------------------
	public static void ClearList()
	{
        if (ScalingObjects != null)
		    ScalingObjects.Clear();
    }


    //---------------------------
    public static void CreateScalingObj(GameObject _gObj, Vector3 _FinalScale, bool _bDeleteWhenFinish = false, float _TimeScale = 1f)
    {
        new ScalingObj(_gObj, _FinalScale, _bDeleteWhenFinish, _TimeScale);
    }


	//-----------------------------------
	public static void Scale()
	{

        if (ScalingObjects == null)
            return;
		
		TimeDelta = CommonVariables.TimeDelta;

		// Walks backward so that a Stop on the current entry does not skip the next one.
		for (int k = ScalingObjects.Count - 1; k >= 0; k--)
		{
			ScalingObj ScObj = ScalingObjects[k];
			
			
			if (ScObj.gObj == null)
			{
				bNullObjMet = true;
				
				int t = ScalingObjects.IndexOf(ScObj);
				ScalingObjects.RemoveAt(t);
			}
			else
			{
				
				if (!ScObj.bBadObject)
				{
                    float td = TimeDelta / ScObj.TimeScale;

                    ScObj.timer += td;
					Vector3 tscale = ScObj.gObj.transform.localScale;
                    // From (1,1,1) to 2 with TimeScale 0.5 and delta 0.02, td is 0.04, so each
                    // axis grows by 0.04 per call and finishes after 25 calls.
                    tscale += td * ScObj.shift;
					
					ScObj.gObj.transform.localScale = tscale;

				}
				
				
				if (ScObj.timer >= 1)
				{
					ScObj.gObj.transform.localScale = ScObj.FinalScale;
					
					ScObj.bScaling = false;


					// Without bDeleteWhenFinish the entry stays in the list. Every later call then
					// adds another step and snaps back to FinalScale, which holds the object there
					// until Stop or ClearList.
					if (ScObj.bDeleteWhenFinish)
					{
						Stop(ScObj);
                        GeneralGameObject.CheckAndDelete(ScObj.gObj);
					}
				}

			}
			
			
		}
		
		
		
	}



	//---------------------------------------
	public static void Stop(ScalingObj ScObj)
	{
		// Does nothing when ScObj is not in the list.
		int idx = ScalingObjects.IndexOf(ScObj);
        if (idx >= 0)
		    ScalingObjects.RemoveAt(idx);
	}



}
}//---------------------------
