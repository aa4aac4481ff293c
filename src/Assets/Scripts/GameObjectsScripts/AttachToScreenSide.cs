/*
 * Moves an object by the difference between where its anchor lies on the basic camera and where it
 * lies on its connected camera. The move can be scaled by percents and animated with HOTween. With
 * waitForMessage set, the object waits for PlaceFloatingObjects, joins the camera's
 * floatingObjects while moving, and leaves the list afterwards. When the list empties, it sets
 * fixedCameraSettings and broadcasts EverythingIsReadyToPlay. Without waitForMessage, it places
 * itself one frame after Awake and takes no part in that count.
 */
using Holoville.HOTween;
using UnityEngine;

public class AttachToScreenSide : MonoBehaviour
{
	#region Inspector
	
	public CameraType connectedCamera;
	
	public bool waitForMessage = true;
	
	public ObjectAnchor anchor = ObjectAnchor.MiddleCenter;
	
	public bool stretchShift = false;
	
	/// <summary>
	/// Per-axis fraction of the anchor difference to apply when stretchShift is on; it is
	/// overwritten when autoStretching is on.
	/// </summary>
	public Vector2 percents;
	
	public bool autoStretching = true;
	
	public bool animateMovement = false;
	
	#endregion
	
	#region Private fields
	
	private Vector2 _baseScrPosMultiplier;
	
	private CyreDorCamera _connectedCamera;
	
	/// <summary>
	/// Recorded in Awake, before any move, so percents are derived from the authored position.
	/// </summary>
	private Vector2 _fixedStartPosition;
	
	#endregion

	#region Unity lifecycle methods
	
	void Awake()
	{
		if (stretchShift)
			_fixedStartPosition = new Vector2(transform.position.x, transform.position.y);
		
		// Placement info
		switch (anchor)
		{
		case ObjectAnchor.UpperLeft:
			_baseScrPosMultiplier = new Vector2(-1f, 1f);
			break;
		case ObjectAnchor.UpperCenter:
			_baseScrPosMultiplier = new Vector2(0f, 1f);
			break;
		case ObjectAnchor.UpperRight:
			_baseScrPosMultiplier = new Vector2(1f, 1f);
			break;
		case ObjectAnchor.MiddleLeft:
			_baseScrPosMultiplier = new Vector2(-1f, 0f);
			break;
		case ObjectAnchor.MiddleCenter:
			_baseScrPosMultiplier = new Vector2(0f, 0f);
			break;
		case ObjectAnchor.MiddleRight:
			_baseScrPosMultiplier = new Vector2(1f, 0f);
			break;
		case ObjectAnchor.LowerLeft:
			_baseScrPosMultiplier = new Vector2(-1f, -1f);
			break;
		case ObjectAnchor.LowerCenter:
			_baseScrPosMultiplier = new Vector2(0f, -1f);
			break;
		case ObjectAnchor.LowerRight:
			_baseScrPosMultiplier = new Vector2(1f, -1f);
			break;
		}
		
		if (waitForMessage)
		{
			// The listener removes itself in ApplyPositionChanges, so each object is placed only
			// once.
			Messenger.AddListener(
				CamerasManager.MessagesDictionary[CameraMessages.PlaceFloatingObjects],
				ApplyPositionChanges);
		}
		else
			StartCoroutine(CoroutineHandler.WaitForANumberOfFrames(1, () => ApplyPositionChanges()));
	}
	
	#endregion
	
	#region Actions
	
	private void ApplyPositionChanges()
	{
		_connectedCamera = CamerasManager.CamerasDictionary[connectedCamera];
		
		// Commenced, see what's inside
		if (waitForMessage)
		{
			// The object joins the list before moving, so the count stays above zero until its
			// move completes.
			_connectedCamera.floatingObjects.Add(gameObject);
			
			if (Messenger.eventTable.ContainsKey(CamerasManager.MessagesDictionary[CameraMessages.PlaceFloatingObjects]))
			{
				Messenger.RemoveListener(
					CamerasManager.MessagesDictionary[CameraMessages.PlaceFloatingObjects],
					ApplyPositionChanges);
			}
		}
		
		// Coordinates of the anchor at basic camera
		var anchorAtBasicCamera = new Vector2(
			_baseScrPosMultiplier.x * CamerasManager.basic.ScreenRectInUnits.xMax,
			_baseScrPosMultiplier.y * CamerasManager.basic.ScreenRectInUnits.yMax);
		
		// Coordinates of the anchor at connected camera
		var anchorAtConnectedCamera = new Vector2(
			_baseScrPosMultiplier.x * _connectedCamera.ScreenRectInUnits.xMax,
			_baseScrPosMultiplier.y * _connectedCamera.ScreenRectInUnits.yMax);
		
		// Original shift
		var originalShift = new Vector2(
			anchorAtBasicCamera.x - anchorAtConnectedCamera.x,
			anchorAtBasicCamera.y - anchorAtConnectedCamera.y);
		
		// If we should stretch it still
		if (stretchShift)
		{
			var shift = new Vector2(
				anchorAtBasicCamera.x - _fixedStartPosition.x, 
				anchorAtBasicCamera.y - _fixedStartPosition.y);
			
			if (autoStretching)
			{
				// For example, with UpperRight, a basic xMax of 1152 and a start x of 576, shift.x
				// is 576, so percents.x = 576 × 1 / 1152 = 0.5 and half the anchor difference is
				// applied. Axes whose multiplier is 0 get 0.
				percents = new Vector2(
					shift.x * _baseScrPosMultiplier.x / CamerasManager.basic.ScreenRectInUnits.xMax,
					shift.y * _baseScrPosMultiplier.y / CamerasManager.basic.ScreenRectInUnits.yMax);
			}
			
			originalShift = Vector2.Scale(originalShift, percents);
		}
		
		// Apply shifts
		var futurePos = new Vector3(
			transform.position.x - originalShift.x,
			transform.position.y - originalShift.y,
			transform.position.z);
		
		// Move corresponding to camera size
		if (animateMovement)
		{
			var sequence = new Sequence(new SequenceParms().OnComplete(OnCompleteMoving));
			// A horizontal jump over 10 units always takes 1 second; smaller moves last the
			// largest axis distance divided by 50, so 8 units take 0.16 s.
			if (Mathf.Abs(futurePos.x - transform.position.x) > 10f)
			{
				sequence.Append(HOTween.To(
					transform, 
					1f, 
					new TweenParms().Prop("position", futurePos).Ease(EaseType.EaseInCubic)));
			}
			else
			{
				var maxDelta = Mathf.Max(
					Mathf.Abs((futurePos - transform.position).x), 
					Mathf.Abs((futurePos - transform.position).y));
				
				sequence.Append(HOTween.To(
					transform, 
					maxDelta / 50, 
					new TweenParms().Prop("position", futurePos).Ease(EaseType.EaseInCubic)));
			}
			
			sequence.Play();
		}
		else
		{
			transform.position = futurePos;
			
			// Running the completion a frame later means every object handling the same broadcast
			// has already joined the list before any leaves it, so the count reaches zero only
			// after the last one.
			StartCoroutine(CoroutineHandler.WaitForANumberOfFrames(1, () => OnCompleteMoving()));
		}
	}
	
	private void OnCompleteMoving()
	{
		// One of the "blocks"
		if (!waitForMessage)
			return;
		
		_connectedCamera.floatingObjects.Remove(gameObject);
		
		if (_connectedCamera.floatingObjects.Count == 0)
		{
			AppState.fixedCameraSettings = true;
			
			Messenger.Broadcast(
				EnumLibrary.Notifications[EnumLibrary.NotificationType.EverythingIsReadyToPlay]);
		}
	}
	
	#endregion
}
