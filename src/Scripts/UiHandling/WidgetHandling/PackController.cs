/*
 * Drives one pack widget: its headlight texture marks whether it is the active pack, and its cover
 * slides 235 units down when it activates and back when another pack activates. Each instance
 * listens for ActivateNewPack, waits a configured number of frames, then runs ShowingEffect or
 * HidingEffect depending on whether the chosen name matches its own packName. Both effects tween
 * the cover with HOTween while CutTexture clips the cover mesh to the title's height every frame.
 * A tap marks the pack active and broadcasts ActivateNewPack and LockMessage(true). Touches stay
 * blocked until ShowingEffect's completion broadcasts LockMessage(false).
 */
using System;
using FullInspector;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;
using Holoville.HOTween.Core;
using UnityEngine;

public class PackController : ButtonWidget
{
	[InspectorHeader("Имя пака")]
	[InspectorCategory("Action")]
	public PacksManager.NamesEnum packName;

	private AppSettings.ThisAppSettings _wocSettings;

	private Material _headlightMaterial;

	private Transform _coverTransform;
	/// <summary>
	/// Index 0 is the cover's resting position and index 1 is 235 units lower.
	/// </summary>
	private Vector3[] _coverPositions;
	private Mesh _coverMesh;
	private float _coverHeight;
	private Vector3 _titlePosition;

	private bool _isActive;

	private bool _onMouseUpLock;

	private string _productId;

	#region Our methods
	private Vector3[] CoverPositions
	{
		get
		{
			// Filled on first access, which happens inside an effect before its tween starts, so
			// the position at that moment becomes the resting position; with no cover the result
			// is null after logging.
			if(_coverTransform != null)
			{
				if(_coverPositions == null)
				{
					_coverPositions = new Vector3[2];
					_coverPositions[0] = _coverTransform.position;
					Vector3 position = new Vector3(_coverTransform.position.x,
													_coverTransform.position.y - 235f,
													_coverTransform.position.z);
					_coverPositions[1] = position;
				}
			}
			else
			{
				LogMessage.Generate(LogMessageType.Error, "No cover gameobject has been found!", GetType().Name, gameObject.name);
			}
			return _coverPositions;
		}
	}
		
	/// <summary>
	/// For changingPackTime, every frame moves vertices 2 and 3 to the title's height in cover
	/// space and sets their UV y to match. The copied arrays are edited in place and reassigned,
	/// because Mesh.vertices and Mesh.uv return copies.
	/// </summary>
	private void CutTexture()
	{
		var vertices = _coverMesh.vertices;
		var uvs = _coverMesh.uv;

		float edgeYCoord = 0f;
		float edgePercentYCoord = 0f;

		StartCoroutine(CoroutineHandler.DoSmthEveryFrame(_wocSettings.changingPackTime,
		() =>
		{
			// The cover moves under the tween while _titlePosition stays fixed from DoAwake, so
			// the edge is recomputed in cover-local space every frame.
			edgeYCoord = _coverTransform.InverseTransformPoint(_titlePosition).y;
			vertices[2].y = edgeYCoord;
			vertices[3].y = edgeYCoord;

			// Maps local y onto 0..1 of the cover height; with _coverHeight 10 and edgeYCoord 3
			// this gives 1 - (5 - 3) / 10 = 0.8.
			edgePercentYCoord = 1f - (_coverHeight / 2f - edgeYCoord) / _coverHeight;
			uvs[2].y = edgePercentYCoord;
			uvs[3].y = edgePercentYCoord;

			_coverMesh.vertices = vertices;
			_coverMesh.uv = uvs;
		}));
	}

	protected virtual void HidingEffect(PacksManager.NamesEnum packName, TouchManager.TouchType touchType)
	{
		TweenParms tParm;
		tParm = new TweenParms().Prop("position", CoverPositions[0]);
		HOTween.To(_coverTransform, _wocSettings.changingPackTime, tParm);
		CutTexture();
	}

	protected virtual void ShowingEffect(PacksManager.NamesEnum packName, TouchManager.TouchType touchType)
	{
		TweenParms tParm;
		tParm = new TweenParms().Prop("position", CoverPositions[1])
				.OnComplete((TweenDelegate.TweenCallback) delegate
						{
							// The lock is released only when fixedCameraSettings is true;
							// otherwise LockMessage stays at true after this tween.
							if(AppState.fixedCameraSettings == true)
							{
								Messenger.Broadcast(EnumLibrary.Notifications[EnumLibrary.NotificationType.LockMessage], false);
								// The widget lock is cleared only if PacksSwipeController recorded
								// that it set it.
								if(PacksSwipeController.setWidgetLock == true)
								{
									GlobalSingletonBehaviourStd<AppState>.Instance.lockWidgets = false;
									PacksSwipeController.setWidgetLock = false;
								}
							}
						});
		HOTween.To(_coverTransform, _wocSettings.changingPackTime, tParm);
		CutTexture();
	}

	/// <summary>
	/// A pack that is not the target reacts only if it was active, so inactive packs skip the
	/// hiding animation. The target always reruns the showing effect, even when DoTouch has already
	/// marked it active.
	/// </summary>
	private void ChangePackState(PacksManager.NamesEnum targetPackName, TouchManager.TouchType touchType)
	{
		if(targetPackName != packName)
		{
			if(_isActive == true)
			{
				// Headlight texture 0 is used for inactive packs and texture 1 for the active one.
				_headlightMaterial.mainTexture = TextureLoader.HeadlightTextures[0];
				HidingEffect(targetPackName, touchType);
				_isActive = false;
				widgetSettings.canExecute = true;
			}
		}
		else
		{
			_isActive = true;
			widgetSettings.canExecute = false;
			_headlightMaterial.mainTexture = TextureLoader.HeadlightTextures[1];
			ShowingEffect(targetPackName, touchType);
		}
	}

	/// <summary>
	/// Hook that subclasses can override; it runs at once, before the frame delay.
	/// </summary>
	protected virtual void DoActivateNewPack(PacksManager.NamesEnum chosenPackName)
	{ }

	private void OnActivateNewPack(PacksManager.NamesEnum chosenPackName, TouchManager.TouchType touchType)
	{
		DoActivateNewPack(chosenPackName);

		// ChangePackState runs only after loadingPreviewsFramesNumber frames have passed.
		StartCoroutine(CoroutineHandler.WaitForANumberOfFrames(_wocSettings.loadingPreviewsFramesNumber,
												() =>  ChangePackState(chosenPackName, touchType)));
	}

	private void OnLockMessage(bool isLocking)
	{ 
		_onMouseUpLock = isLocking;
	}
	#endregion



	#region Backend
	/// <summary>
	/// Touches are refused while a lock message is active or while this pack is already the active
	/// one.
	/// </summary>
	protected override bool DoBreakTouch()
	{ return _onMouseUpLock || _isActive; }

	/// <summary>
	/// Each early return skips the listener registration at the end, so a widget missing a child
	/// never reacts to messages.
	/// </summary>
	protected override void DoAwake()
	{
		_wocSettings = AppSettings.Instance.thisApp;

		Transform tempTransform = transform.Find("headlight");
		if(tempTransform == null)
		{
			LogMessage.Generate(LogMessageType.Error, "No headlight gameobject was found!", GetType().Name, gameObject.name);
			return;
		}
		// Renderer.material gives this renderer its own material instance, so texture swaps affect
		// only this headlight.
		_headlightMaterial = tempTransform.gameObject.GetComponent<Renderer>().material;
		if(_headlightMaterial == null)
		{
			LogMessage.Generate(LogMessageType.Error, "Headlight gameobject does not have a renderer or material!", GetType().Name, gameObject.name);
		}

		tempTransform = transform.Find("cover");
		if(tempTransform == null)
		{
			LogMessage.Generate(LogMessageType.Error, "No cover gameobject was found!", GetType().Name, gameObject.name);
			return;
		}
		_coverTransform = tempTransform;
		_coverHeight = _coverTransform.GetComponent<Renderer>().bounds.size.y;
		// MeshFilter.mesh returns an instance owned by this filter, so CutTexture edits only this
		// cover.
		_coverMesh = _coverTransform.GetComponent<MeshFilter>().mesh;
		if(_coverMesh == null)
		{
			LogMessage.Generate(LogMessageType.Error, "No cover mesh was found!", GetType().Name, gameObject.name);
			return;
		}

		tempTransform = transform.Find("Title");
		if(tempTransform == null)
		{
			LogMessage.Generate(LogMessageType.Error, "No Title mesh was found!", GetType().Name, gameObject.name);
			return;
		}
		_titlePosition = tempTransform.position;
		tempTransform = null;

		Messenger.AddListener<PacksManager.NamesEnum, TouchManager.TouchType>(EnumLibrary.Notifications[EnumLibrary.NotificationType.ActivateNewPack], OnActivateNewPack);
		Messenger.AddListener<bool>(EnumLibrary.Notifications[EnumLibrary.NotificationType.LockMessage], OnLockMessage);
	}

	/// <summary>
	/// _isActive is set before broadcasting; the broadcast also reaches this widget's own
	/// OnActivateNewPack, which shows the cover.
	/// </summary>
	protected override void DoTouch()
	{
		_isActive = true;
		widgetSettings.canExecute = false;
		Messenger.Broadcast<PacksManager.NamesEnum, TouchManager.TouchType>(EnumLibrary.Notifications[EnumLibrary.NotificationType.ActivateNewPack], packName, TouchManager.TouchType.Tap);
		Messenger.Broadcast(EnumLibrary.Notifications[EnumLibrary.NotificationType.LockMessage], true);
	}

	protected override void DoDestroy()
	{
		if(Messenger.eventTable.ContainsKey(EnumLibrary.Notifications[EnumLibrary.NotificationType.LockMessage]))
		{
			Messenger.RemoveListener<bool>(EnumLibrary.Notifications[EnumLibrary.NotificationType.LockMessage], OnLockMessage);
		}

		if(Messenger.eventTable.ContainsKey(EnumLibrary.Notifications[EnumLibrary.NotificationType.ActivateNewPack]))
		{
			Messenger.RemoveListener<PacksManager.NamesEnum, TouchManager.TouchType>(EnumLibrary.Notifications[EnumLibrary.NotificationType.ActivateNewPack], OnActivateNewPack);
		}
	}
	#endregion
}
