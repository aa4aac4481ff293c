/*
 * Keeps app-wide camera and screen data in static lookups that are built on first use. The main
 * wrapper is made from Camera.main and cached, and the camera table holds it next to a fixed basic
 * wrapper. ResetCameras drops both, so the next read rebuilds them for the current scene. The
 * device aspect class is worked out once from Camera.main.aspect, and it then sets the interface
 * type. ScreenRect is a rectangle with its origin at the bottom left; it tests and clamps points
 * and can turn itself into a Unity Rect.
 */
using UnityEngine;
using System.Collections.Generic;
using Beldero.Utils;
using MageAppCamera = CyreDorCamera;

public static class CamerasManager
{
	#region CAMERAS DATA
	private static MageAppCamera _main = null;
	public static MageAppCamera basic = new MageAppCamera(768f, 1.3333334f);

	/// <summary>
	/// Unknown means not yet computed. Once these are set, ResetCameras leaves them as they are.
	/// </summary>
	private static DeviceAspectRatio _deviceAspect = DeviceAspectRatio.Unknown;
	private static DeviceInterfaceType _deviceType = DeviceInterfaceType.Unknown;
	#endregion

	#region dictionaries for lookup functions
	public static Dictionary<CameraMessages, string> _messagesDictionary;
	public static Dictionary<CameraMessages, string> MessagesDictionary
	{
		get
		{
			if (_messagesDictionary != null)
				return _messagesDictionary;

			_messagesDictionary = new Dictionary<CameraMessages, string>();
			_messagesDictionary.Add(CameraMessages.CameraIsStabilizied, "CameraIsStabilizied");
			_messagesDictionary.Add(CameraMessages.PlaceFloatingObjects, "PlaceFloatingObjects");
			return _messagesDictionary;
		}
	}

	/// <summary>
	/// Holds whatever main was when the table was built, which is why ResetCameras drops the table
	/// along with _main.
	/// </summary>
	public static Dictionary<CameraType, MageAppCamera> _camerasDictionary;
	public static MageAppCamera main
	{
		get
		{
			if (_main == null)
				_main = new MageAppCamera(Camera.main);
			return _main;
		}
	}
	public static Dictionary<CameraType, MageAppCamera> CamerasDictionary
	{
		get
		{
			if (_camerasDictionary != null)
				return _camerasDictionary;

			_camerasDictionary = new Dictionary<CameraType, MageAppCamera>();
			_camerasDictionary.Add(CameraType.Main, main);
			_camerasDictionary.Add(CameraType.Basic, basic);

			return _camerasDictionary;
		}
	}

	private static Dictionary<DeviceAspectRatio, float> _aspectsMaxValues;
	public static Dictionary<DeviceAspectRatio, float> AspectsMaxValues
	{
		get
		{
			if (_aspectsMaxValues != null)
				return _aspectsMaxValues;

			_aspectsMaxValues = new Dictionary<DeviceAspectRatio, float>();
			_aspectsMaxValues.Add(DeviceAspectRatio.FourToThree, 1.34f);
			_aspectsMaxValues.Add(DeviceAspectRatio.ThreeToTwo, 1.51f);
			_aspectsMaxValues.Add(DeviceAspectRatio.SixteenToTen, 1.61f);
			_aspectsMaxValues.Add(DeviceAspectRatio.SixteenToNine, 1.78f);

			return _aspectsMaxValues;
		}
	}

	private static Dictionary<DeviceAspectRatio, float> _aspectsMinValues;
	public static Dictionary<DeviceAspectRatio, float> AspectsMinValues
	{
		get
		{
			if (_aspectsMinValues != null)
				return _aspectsMinValues;

			_aspectsMinValues = new Dictionary<DeviceAspectRatio, float>();
			_aspectsMinValues.Add(DeviceAspectRatio.FourToThree, 1.28f);
			_aspectsMinValues.Add(DeviceAspectRatio.ThreeToTwo, 1.49f);
			_aspectsMinValues.Add(DeviceAspectRatio.SixteenToTen, 1.59f);
			_aspectsMinValues.Add(DeviceAspectRatio.SixteenToNine, 1.7f);

			return _aspectsMinValues;
		}
	}

	public static DeviceAspectRatio DeviceAspect
	{
		get
		{
			if (_deviceAspect == DeviceAspectRatio.Unknown)
			{
				// This default stays when the aspect is below every minimum, for example an aspect
				// of 1.25.
				_deviceAspect = DeviceAspectRatio.FourToThree;
				// Each entry whose minimum the aspect reaches overwrites the result, so in
				// insertion order the last one that qualifies wins. An aspect of 1.6 passes 1.28,
				// 1.49 and 1.59 but not 1.7, which gives SixteenToTen. Camera.main must exist on
				// the first read.
				foreach (var item in AspectsMinValues)
				{
					if (Camera.main.aspect >= item.Value)
						_deviceAspect = item.Key;
				}
			}
			return _deviceAspect;
		}
	}

	public static DeviceInterfaceType DeviceType
	{
		get
		{
			if (_deviceType == DeviceInterfaceType.Unknown)
			{
				// Four-to-three and three-to-two screens count as big devices, and every wider
				// aspect class counts as small.
				if (DeviceAspect == DeviceAspectRatio.FourToThree || DeviceAspect == DeviceAspectRatio.ThreeToTwo)
					_deviceType = DeviceInterfaceType.BigDevice;
				else
					_deviceType = DeviceInterfaceType.SmallDevice;
			}
			return _deviceType;
		}
	}
	#endregion

	#region HELPERS
	/// <summary>
	/// To be called when change scene or reset game
	/// </summary>
	public static void ResetCameras()
	{
		_main = null;
		// Clearing before dropping the reference also empties the old table for any caller that
		// still holds it.
		if (_camerasDictionary != null)
			_camerasDictionary.Clear();
		_camerasDictionary = null;
	}
	#endregion
}

/// <summary>
/// Rectangle in screen units with its origin at the bottom left. _x and _y are the left and bottom
/// edges, and the constructors and Refresh keep them in step with center. Writing center directly
/// does not move the edges.
/// </summary>
public struct ScreenRect
{
	public Vector2 center;
	private float _x;
	public float width;
	private float _y;
	public float height;

	public ScreenRect(float left, float bottom, float width, float height)
	{
		// For left 10, bottom 20, width 100 and height 40, the center is (60, 40).
		this.center = new Vector2(left + width / 2f, bottom + height / 2f);
		this._x = left;
		this._y = bottom;
		this.width = width;
		this.height = height;
	}

	public ScreenRect(Vector3 center, float width, float height)
	{
		this.center = new Vector2(center.x, center.y);
		// The edges come from half the size on each side, so a center of (60, 40) with size 100 by
		// 40 gives left 10 and bottom 20.
		this._x = center.x - width / 2f;
		this._y = center.y - height / 2f;
		this.width = width;
		this.height = height;
	}

	public ScreenRect(Vector3 center, Vector2 size)
	{
		this.center = new Vector2(center.x, center.y);
		this._x = center.x - size.x / 2f;
		this._y = center.y - size.y / 2f;
		this.width = size.x;
		this.height = size.y;
	}

	// Accessors
	public float xMin { get { return _x; } }
	public float xMax { get { return _x + width; } }
	public float yMin { get { return _y; } }
	public float yMax { get { return _y + height; } }

	#region IMPLEMENTATION
	/// <summary>
	/// Moves the rectangle to a new center and keeps its width and height. The z value is ignored.
	/// </summary>
	public void Refresh(Vector3 center)
	{
		this.center = new Vector2(center.x, center.y);
		this._x = center.x - width / 2f;
		this._y = center.y - height / 2f;
	}

	public bool Contains(Vector2 point)
	{
		// Points that lie exactly on an edge count as inside.
		if (point.x >= _x && point.y >= _y && point.x <= xMax && point.y <= yMax)
			return true;
		return false;
	}

	public bool Contains(Vector3 point)
	{
		if (Contains(new Vector2(point.x, point.y)))
			return true;
		return false;
	}

	public Rect ConvertToUnityRect()
	{
		// Flips y to a top-left origin. With Screen.height 1080, bottom 100 and height 200, yMax
		// is 300 and the Rect's y is 780.
		return new Rect(this._x, Screen.height - yMax, width, height);
	}

	public Vector2 KeepPointIn(Vector2 point)
	{
		// Each axis is clamped on its own, so a point beyond a corner ends up on that corner.
		if (point.x < _x)
			point.x = _x;
		else if (point.x > xMax)
			point.x = xMax;

		if (point.y < _y)
			point.y = _y;
		else if (point.y > yMax)
			point.y = yMax;

		return point;
	}

	public Vector3 KeepPointIn(Vector3 point)
	{
		// The point is clamped in x and y only, and its original z is kept.
		Vector2 p = KeepPointIn( new Vector2(point.x, point.y));
		return new Vector3(p.x, p.y, point.z);
	}
	#endregion

}
