/*
 * Sets this camera's orthographic size from the device aspect once, in Awake, and then moves the
 * camera toward its anchor edge. It first resets the shared camera registry and clears the
 * fixed-settings flag, which AttachToScreenSide sets back to true once every floating object has
 * been placed. It then picks a size, flags unusually wide 4:3 devices, and shifts the camera by
 * the gap between the basic camera's extent and its own. Finally it marks its registry entry as
 * configured and may broadcast the stabilized message.
 */
using System.Collections.Generic;
using UnityEngine;

public class CameraSizeController : MonoBehaviour
{
	/// <summary>
	/// Key into CamerasManager.CamerasDictionary; that entry's cachedAspect sizes the horizontal
	/// shift, and the entry is marked configured at the end of Awake.
	/// </summary>
	public CameraType cameraType;
	
	/// <summary>
	/// Picks the sign pair for the shift, where -1, 0 or 1 on each axis means left or bottom,
	/// centre, right or top.
	/// </summary>
	public ObjectAnchor anchor;
	
	public bool reportAboutEnding = true;
	
	/// <summary>
	/// Searched in order, and the first entry whose list contains the device aspect wins.
	/// </summary>
	public List<CameraSizeException> exceptionList;
	
	[System.Serializable]
	public class CameraSizeException
	{
		/// <summary>
		/// Device aspects for which orthographicSize replaces the camera component's own size.
		/// </summary>
		public List<DeviceAspectRatio> exceptionProportions;

		public float orthographicSize;
		
		public CameraSizeException()
		{
			exceptionProportions = new List<DeviceAspectRatio>();
		}
	}
	
	#region Unity lifecycle methods
	
	// No necessity to make it in Start due to we have been reinitialized all the cameras
	private void Awake()
	{
		CamerasManager.ResetCameras();
		AppState.fixedCameraSettings = false;
		
		var smallestSize = GetComponent<Camera>().orthographicSize;
		
		// If no entry matches, smallestSize stays at the camera component's inspector value.
		foreach (var exception in exceptionList)
		{
			if (exception.exceptionProportions.Contains(CamerasManager.DeviceAspect))
			{
				smallestSize = exception.orthographicSize;
				break;
			}
		}
		
		// The size is scaled by the aspect table's maximum over the camera's actual aspect and
		// then floored; for example, size 768 with a table value of 1.5 and an aspect of 1.3333
		// gives floor(864) = 864.
		var maximalPossibleSize = Mathf.FloorToInt(
			smallestSize * (CamerasManager.AspectsMaxValues[CamerasManager.DeviceAspect] / GetComponent<Camera>().aspect));
		
		// A difference under 5 units keeps the original size; otherwise the floored maximum is
		// used, so the 768/864 example switches to 864.
		var sizesAreClose = Mathf.Abs(smallestSize - maximalPossibleSize) < 5f;
		
		#region Special case - really wide 4:3 device
		
		AppState.unnormalDevice = false;
		
		// This triggers only on 4:3 devices where the maximum grew past the original by 5 units or
		// more, as in the 768 to 864 case.
		if (CamerasManager.DeviceAspect == DeviceAspectRatio.FourToThree && 
			!sizesAreClose && 
			(smallestSize - maximalPossibleSize) < 0f)
		{
			AppState.unnormalDevice = true;
		}
		
		#endregion
		
		if (Debug.isDebugBuild)
			Debug.Log(string.Format(
				"{0}: L = {1}, J = {2}", 
				GetComponent<Camera>().aspect,
				CamerasManager.DeviceAspect,
				GlobalSingletonBehaviourStd<AppState>.Instance.Aspect));
		
		// Anyway
		smallestSize = sizesAreClose ? smallestSize : maximalPossibleSize;
		
		GetComponent<Camera>().orthographicSize = smallestSize;
		
		// If anchor matches none of the cases, the multipliers stay (0, 0) and the camera is not
		// moved.
		var anchorMultipliers = new Vector2();
		
		// Placement info
		switch (anchor)
		{
		case ObjectAnchor.UpperLeft:
			anchorMultipliers = new Vector2(-1f, 1f);
			break;
		case ObjectAnchor.UpperCenter:
			anchorMultipliers = new Vector2(0f, 1f);
			break;
		case ObjectAnchor.UpperRight:
			anchorMultipliers = new Vector2(1f, 1f);
			break;
		case ObjectAnchor.MiddleLeft:
			anchorMultipliers = new Vector2(-1f, 0f);
			break;
		case ObjectAnchor.MiddleCenter:
			anchorMultipliers = new Vector2(0f, 0f);
			break;
		case ObjectAnchor.MiddleRight:
			anchorMultipliers = new Vector2(1f, 0f);
			break;
		case ObjectAnchor.LowerLeft:
			anchorMultipliers = new Vector2(-1f, -1f);
			break;
		case ObjectAnchor.LowerCenter:
			anchorMultipliers = new Vector2(0f, -1f);
			break;
		case ObjectAnchor.LowerRight:
			anchorMultipliers = new Vector2(1f, -1f);
			break;
		}
		
		var position = transform.position;
		
		// This camera's half-width is size times cachedAspect; the camera moves by how far the
		// basic camera's xMax reaches beyond that, in the anchor's direction.
		position.x += anchorMultipliers.x * (CamerasManager.basic.ScreenRectInUnits.xMax - smallestSize * CamerasManager.CamerasDictionary[cameraType].cachedAspect);
		// Vertically, the half-height is the size itself, compared with the basic camera's yMax.
		position.y += anchorMultipliers.y * (CamerasManager.basic.ScreenRectInUnits.yMax - smallestSize);
		
		transform.position = position;
		
		// Once this is set, the entry's properties snapshot their values on the next read instead
		// of reading live (see CyreDorCamera).
		CamerasManager.CamerasDictionary[cameraType].isConfigured = true;
		
		// The message is broadcast only if the event table already holds that key, and only when
		// reportAboutEnding is on.
		if (reportAboutEnding && Messenger.eventTable.ContainsKey(CamerasManager.MessagesDictionary[CameraMessages.CameraIsStabilizied]))
			
			Messenger.Broadcast(CamerasManager.MessagesDictionary[CameraMessages.CameraIsStabilizied]);
	}
	
	#endregion
}
