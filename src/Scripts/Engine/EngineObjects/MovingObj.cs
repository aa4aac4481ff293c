/*
 * Moves objects over time. Each instance registers a GeneralGameObject and joins MovObjects, and
 * Move, called per frame, advances every entry. World mode shifts the transform, local mode only
 * feeds an offset to the dragged object, and waypoint mode steps through a trajectory. On
 * finishing, an entry broadcasts MovementFinished, may lock its button or drop its registry entry,
 * and leaves the list.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


namespace EngineObjects
{



public class MovingObj
{
	public static float TimeDelta;
	public static bool bMovingObjects;
	public static bool bNullObjMet;

	public GameObject gObj;
	public Vector3 FinalPos;
    public float timer;
    public Vector3 shift;
  
	public bool bMoving;
	public bool bItIsLocalShift;

	public bool bWaypointFollowing; 
	public bool bLockWhenFinish;
	public int WaypointCntr;

	public bool bBadObject;

	public string name;

	public Vector3[] Trajectory;
	public int nPointsInTrajectory; 

	public float TimeScale = 1;

	public bool bDeleteWhenFinish = true;


    public MovingObj(GameObject _gObj, Vector3 _FinalPos, bool _bItIsLocalShift, bool _bDeleteWhenFinish = false, float _TimeScale = 1f, bool _bLockWhenFinish = false)
    {
        // A null GameObject leaves an empty instance that is neither registered nor listed.
        if (_gObj == null)
            return;

		if (MovObjects == null)
			MovObjects = new List<MovingObj>();
		name = _gObj.name;
        TimeScale = _TimeScale;

        FinalPos = _FinalPos;
        gObj = _gObj;
        bLockWhenFinish = _bLockWhenFinish;

        bDeleteWhenFinish = _bDeleteWhenFinish;
        bItIsLocalShift = _bItIsLocalShift;

		Vector3 OrigPos;
		if (!bItIsLocalShift)
			OrigPos = gObj.transform.position;
		else
			OrigPos = gObj.transform.localPosition;

        bMoving = true;
        timer = 0;

		shift = FinalPos - OrigPos;
        if (bItIsLocalShift)
        {
            // In local mode FinalPos is itself the offset, so the subtraction above is discarded.
            shift = FinalPos;
        }

		new GeneralGameObject(this);
		MovObjects.Add(this);

	}


	public static List<MovingObj> MovObjects = null;

	//------------------------------------------------
	public static void CreateMovingObject(GameObject _gObj, Vector3 _FinalPos, bool _bItIsLocalShift = false, bool _bDeleteWhenFinish = false,
		                                  float _TimeScale = 1f, bool _bLockWhenFinish = false)
	{

		new MovingObj(_gObj, _FinalPos, _bItIsLocalShift,
		                              _bDeleteWhenFinish, _TimeScale, _bLockWhenFinish);

    }



	//
	public static void ClearList()
	{
        if (MovObjects != null)
		    MovObjects.Clear();
	}

	//--
	public static void Move()
	{
        if (MovObjects == null)
            return;

		if (MovObjects.Count == 0)
			return;

		TimeDelta = CommonVariables.TimeDelta;


		// Walks backward so that removing the current entry does not skip the next one. Movers
		// added by a MovementFinished listener are first processed on the next call.
		for (int k = MovObjects.Count - 1; k >= 0; k--)
		{
			MovingObj mObj = MovObjects[k];


			// Unity's == also reports destroyed objects as null, so a target destroyed mid-move is
			// dropped from the list and from the z stack.
			if (mObj.gObj == null)
			{
				bNullObjMet = true;
				
				int t = MovObjects.IndexOf(mObj);				
				MovObjects.RemoveAt(t);


				GeneralGameObject GO = null;
				GeneralGameObject.GeneralObjectsList.TryGetValue(mObj.gObj, out GO);
				zStackManager.RemoveFrom_zStack(GO);
				
				
				continue;
			}


			if (!mObj.bBadObject)
			{
				if (!mObj.bWaypointFollowing)
				{
                    float td = TimeDelta / mObj.TimeScale;

                    mObj.timer += td;
					Vector3 tp;

					if (!mObj.bItIsLocalShift)
					{
						tp = mObj.gObj.transform.position;
                        // Adds a share of the shift rather than interpolating from the start.
                        // Moving (0,0,0) to (10,0,0) with TimeScale 2 and delta 0.5 adds 2.5 in x
                        // per call, reaching 10 after four calls.
                        tp += td * mObj.shift;
					}
					else
					{
                        // Local mode never moves gObj; it hands the progress-scaled offset, with z
                        // cleared, to the dragged object.
                        tp = mObj.timer * mObj.shift;
					}
					if (!mObj.bItIsLocalShift)					
					    mObj.gObj.transform.position = tp;
					else					
                    {
                        tp.z = 0;
                        if (DraggedObj.CurrentDraggedObj != null)
                        {
                            DraggedObj.CurrentDraggedObj.AdditionalShift = tp;
                        }
                    }

				}
				else
				{
					// Waypoint mode ignores time and steps one point per call. Trajectory and
					// nPointsInTrajectory are set on the public fields after construction.
					if (!mObj.bItIsLocalShift)
						mObj.gObj.transform.position = mObj.Trajectory[mObj.WaypointCntr];
					else
						mObj.gObj.transform.localPosition = mObj.Trajectory[mObj.WaypointCntr];

					mObj.WaypointCntr++;

					if (mObj.WaypointCntr >= mObj.nPointsInTrajectory)
					{
						mObj.bWaypointFollowing = false;
						// Forcing timer to 1 lets the finish block run on the same call as the
						// last waypoint.
						mObj.timer = 1;
					}
				}
			}

			if (mObj.timer >= 1)
			{
				if (!mObj.bItIsLocalShift)
                {
					// Snapping absorbs any overshoot from a last step that pushed the timer past
					// 1.
					mObj.gObj.transform.position = mObj.FinalPos;
                }
                else
                {
                    if (DraggedObj.CurrentDraggedObj != null)
                        DraggedObj.CurrentDraggedObj.AdditionalShift = mObj.shift;
                }

				mObj.bMoving = false;
				Messenger.Broadcast<MovingObj>("MovementFinished", mObj );

				// Needs the registry entry to carry a button; that entry is then removed from the
				// registry.
				if (mObj.bLockWhenFinish && mObj != null && GeneralGameObject.GeneralObjectsList.ContainsKey(mObj.gObj))
				{
					GeneralGameObject GObj = GeneralGameObject.GeneralObjectsList[mObj.gObj];
					GObj.btnObj.bLocked = true;
					GeneralGameObject.Delete(GObj);
				}

				if (mObj.bDeleteWhenFinish)
				{
                    GeneralGameObject.CheckAndDelete(mObj.gObj);
				}
				Stop(mObj);
				

			}



		}



	}


	//---------------------------
	public static void Stop(MovingObj mObj)
	{
        if (mObj != null)
        {
            // mObj must be in MovObjects: IndexOf returns -1 otherwise, and RemoveAt throws.
            int idx = MovObjects.IndexOf(mObj);
            MovObjects.RemoveAt(idx);
            mObj = null;
        }
	}

}//---------------------------



}
