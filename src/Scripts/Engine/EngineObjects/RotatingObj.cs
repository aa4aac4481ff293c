/*
 * Rotates objects toward target Euler angles over time. Each instance registers a
 * GeneralGameObject and joins RotatingObjects. Each Rotate call adds a time-scaled share of the
 * angle difference to the current angles. Once the timer reaches 1, Rotate snaps to FinalAngle,
 * broadcasts RotationFinished, optionally drops the registry entry and removes the entry from the
 * list.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace EngineObjects
{


public class RotatingObj
{
	public static bool bNullObjMet;
	
	public static float TimeDelta;
	public static bool bRotatingObjects;


	public GameObject gObj;
	public Vector3 FinalAngle;
	public Vector3 OrigAngle;
	public float timer;
	public bool bRotating;
	public bool bWaypointFollowing;
	public int WaypointCntr;
	public Vector3 shift;
	public bool bBadObject;
	public string name;


	
	public Vector3[] Trajectory;
	public int nPointsInTrajectory; 
	
	public float TimeScale = 1;
	public bool bDeleteWhenFinish = true;
		

    public RotatingObj(GameObject _gObj, Vector3 _FinalAngle, bool _bDeleteWhenFinish = false, float _TimeScale = 1f)
    {
        if (_gObj == null)
            return;

		TimeDelta = CommonVariables.TimeDelta;

        if (RotatingObjects == null)
			RotatingObjects = new List<RotatingObj>();

        gObj = _gObj;
		name = _gObj.name;
		OrigAngle = _gObj.transform.rotation.eulerAngles;
        TimeScale = _TimeScale;
        FinalAngle = _FinalAngle;


        bDeleteWhenFinish = _bDeleteWhenFinish;

		bRotating = true;
		timer = 0;

		// eulerAngles reports each axis in 0 to 360. Going from 350 to a FinalAngle of 10
		// therefore gives a shift of -340, and the object turns the long way round.
		shift = FinalAngle - OrigAngle; 

		new GeneralGameObject(this);
		RotatingObjects.Add(this);
    }


	public static List<RotatingObj> RotatingObjects = null;

	//---------------------------
	public static void ClearList()
	{
        if (RotatingObjects != null)
		    RotatingObjects.Clear();
	}

	//---------------------------
	public static void Rotate()
	{

        if (RotatingObjects == null)
            return;

		TimeDelta = CommonVariables.TimeDelta;

		// Walks backward so that removing the current entry does not skip the next one.
		for (int k = RotatingObjects.Count - 1; k >= 0; k--)
		{
			RotatingObj rObj = RotatingObjects[k];


			// Only the list entry is removed; unlike in MovingObj, the z stack is left alone.
			if (rObj.gObj == null)
			{
				bNullObjMet = true;

				int t = RotatingObjects.IndexOf(rObj);
				RotatingObjects.RemoveAt(t);
			}
			
			else
			{
				
				if (!rObj.bBadObject)
				{
                    float td = TimeDelta / rObj.TimeScale;

                    rObj.timer += td;
					Vector3 tang = rObj.gObj.transform.rotation.eulerAngles;
                    // Steps from the current angles, not from OrigAngle, so the final snap below
                    // absorbs any overshoot.
                    tang += td * rObj.shift;
					
					rObj.gObj.transform.eulerAngles = tang;

				}
				
                
				
                if (rObj.timer >= 1)
				{
                    rObj.gObj.transform.eulerAngles = rObj.FinalAngle;

                    rObj.bRotating = false;

                    Messenger.Broadcast<RotatingObj>("RotationFinished", rObj);

					if (rObj.bDeleteWhenFinish)
					{
                        GeneralGameObject.CheckAndDelete(rObj.gObj);
					}

                    int t = RotatingObjects.IndexOf(rObj);
                    RotatingObjects.RemoveAt(t);

					rObj = null;
				}
				
			}


		}



	}


}
}//---------------------------
