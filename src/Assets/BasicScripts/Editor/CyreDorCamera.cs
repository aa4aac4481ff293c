/*
 * Wraps a Unity camera, or a throwaway one built from a size and an aspect, and exposes its
 * orthographic size, vertical position, world rectangle and world/screen scale factors. While
 * isConfigured is false, every property reads live from the camera. Once it is true, each value is
 * computed on its first read and then held, each with its own assigned flag, so later camera
 * changes are not seen until Refresh clears the flags. ScreenRectInUnits is built from
 * CachedOrthoSize and VerticalShift, and both multipliers are built from the rectangle, so all of
 * them snapshot together. AttachToScreenSide fills and empties floatingObjects to learn when every
 * object has been placed.
 */
using System.Collections.Generic;
using UnityEngine;

public class CyreDorCamera
{
	#region Fields
	
	private Camera _camComponent;
	
	/// <summary>Snapshot (option) for setting positions and scales of floating game objects; never changed after in layout.</summary>
	public bool isConfigured;
	
	/// <summary>Transform component of configured camera (or fictional description; rel. used for vertical shifts compensation).</summary>
	public Transform cachedTransform;
	
	/// <summary>Aspect ratio of configured camera (or fictional description).</summary>
	public float cachedAspect;
	
	/// <summary>
	/// Each cached value has its own flag, so a snapshot of 0 is still treated as assigned.
	/// </summary>
	private bool _cachedOrthoSizeIsAssigned;
	
	// Basically equal to component value (if we are not ready for a snapshot), but we really need to store it anyway
	private float _cachedOrthoSize;
	
	private bool _verticalShiftIsAssigned;
	
	private float _verticalShift;
	
	private bool _worldToScreenMultiplierIsAssigned;

	private float _worldToScreenMultiplier;
	
	private bool _screenToWorldMultiplierIsAssigned;
	
	private float _screenToWorldMultiplier;
	
	/// <summary>
	/// The null state acts as the rectangle's own assigned flag.
	/// </summary>
	private ScreenRect? _screenRectInUnits;
	
	/// <summary>List of objects that still must be instantiated when layout applied.</summary>
	public List<GameObject> floatingObjects;
	
	#endregion
	
	#region Constructors
	
	/// <summary>
	/// cachedAspect is read only here; Refresh does not update it, so a later change to the
	/// camera's aspect is not reflected.
	/// </summary>
	public CyreDorCamera(Camera cam)
	{
		_camComponent = cam;
		
		cachedTransform = _camComponent.transform;
		
		cachedAspect = _camComponent.aspect;
		
		floatingObjects = new List<GameObject>();
	}

	/// <summary>
	/// This builds a camera on a new GameObject, which sits at the origin, reads its size, aspect
	/// and y, and marks the snapshot as configured right away. The GameObject is then destroyed;
	/// once that takes effect, Unity's null comparison makes Refresh return early, so the snapshot
	/// is kept.
	/// </summary>
	public CyreDorCamera(float orthoSize, float aspect)
	{
		var helpContainer = new GameObject();
		
		_camComponent = helpContainer.AddComponent(typeof(Camera)) as Camera;
		
		cachedTransform = _camComponent.transform;
		
		_camComponent.orthographic = true;
		
		_camComponent.orthographicSize = orthoSize;
		
		_camComponent.aspect = aspect;
		
		cachedAspect = _camComponent.aspect;
		
		isConfigured = true;
		
		_cachedOrthoSize = _camComponent.orthographicSize;
		
		_cachedOrthoSizeIsAssigned = true;
		
		_verticalShift = cachedTransform.position.y;
		
		_verticalShiftIsAssigned = true;
		
		Object.Destroy(helpContainer);
		
		helpContainer = null;
		
		floatingObjects = new List<GameObject>();
	}
	
	#endregion
	
	#region Properties
	
	public float CachedOrthoSize
	{
		get
		{
			if (!isConfigured)
				return _camComponent.orthographicSize;
			
			if (!_cachedOrthoSizeIsAssigned)
			{
				_cachedOrthoSize = _camComponent.orthographicSize;
				
				_cachedOrthoSizeIsAssigned = true;
			}
			
			return _cachedOrthoSize;
		}
	}
	
	public float VerticalShift
	{
		get
		{
			if (!isConfigured)
				return cachedTransform.position.y;
			
			if (!_verticalShiftIsAssigned)
			{
				_verticalShift = cachedTransform.position.y;
				
				_verticalShiftIsAssigned = true;
			}
			
			return _verticalShift;
		}
	}
	
	/// <summary>
	/// This is pixels per world unit; for example, a screen height of 1536 over a rectangle height
	/// of 768 (size 384) gives 2.
	/// </summary>
	public float WorldToScreenMultiplier
	{
		get
		{
			if (!isConfigured)
				return Screen.height / ScreenRectInUnits.height;
			
			if (!_worldToScreenMultiplierIsAssigned)
			{
				_worldToScreenMultiplier = Screen.height / ScreenRectInUnits.height;
				
				_worldToScreenMultiplierIsAssigned = true;
			}

			return _worldToScreenMultiplier;
		}
	}
	
	public float ScreenToWorldMultiplier
	{
		get
		{
			if (!isConfigured)
				return ScreenRectInUnits.height / Screen.height;
			
			if (!_screenToWorldMultiplierIsAssigned)
			{
				_screenToWorldMultiplier = ScreenRectInUnits.height / Screen.height;
				
				_screenToWorldMultiplierIsAssigned = true;
			}
			
			return _screenToWorldMultiplier;
		}
	}
	
	/// <summary>
	/// The rectangle is centred horizontally on x = 0, whatever the camera's x, and vertically on
	/// the camera's y; for example, size 768, aspect 1.5 and y 0 give (-1152, -768, 2304, 1536).
	/// </summary>
	public ScreenRect ScreenRectInUnits
	{
		get
		{
			if (!isConfigured)
				return new ScreenRect(
					-_camComponent.orthographicSize * _camComponent.aspect,
					-_camComponent.orthographicSize + cachedTransform.position.y,
					_camComponent.orthographicSize * _camComponent.aspect * 2f,
					_camComponent.orthographicSize * 2f);
			
			if (_screenRectInUnits == null)
				_screenRectInUnits = new ScreenRect(
					-CachedOrthoSize * cachedAspect,
					-CachedOrthoSize + VerticalShift,
					CachedOrthoSize * cachedAspect * 2f,
					CachedOrthoSize * 2f);
			
			return _screenRectInUnits.Value;
		}
	}
	
	#endregion
	
	#region Methods
	
	/// <summary>
	/// This returns the wrapper to live reads; the next read after isConfigured is set true again
	/// takes a new snapshot.
	/// </summary>
	public void Refresh()
	{
		if (_camComponent == null)
			return;
		
		isConfigured = false;
		
		_cachedOrthoSizeIsAssigned = false;
		
		_verticalShiftIsAssigned = false;
		
		_worldToScreenMultiplierIsAssigned = false;
		
		_screenToWorldMultiplierIsAssigned = false;
		
		_screenRectInUnits = null;
	}
	
	#endregion
}
