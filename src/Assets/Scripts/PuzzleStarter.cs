/*
 * Builds and tears down the puzzle objects through Messenger events. PreparationEnded instantiates
 * Engine and PuzzleContainer under "Content" and broadcasts PuzzleGameInitialized. This same class
 * handles that message in StartGame: it places the container over the base image and, two frames
 * later, broadcasts StartPuzzleGame. PuzzleGameFinished destroys both objects and asks for unused
 * assets to be unloaded. The callback passed with that request then broadcasts
 * PrepareForPuzzleGaming with false.
 */
using System;
using UnityEngine;

public class PuzzleStarter : MonoBehaviour
{
	private GameObject EngineObj;
	private GameObject PuzzleObj;

	private GameObject Content;

	private bool	_canPuzzling  = false;
	private bool	_startPuzzling = false;

	private Rect	StartBtn_Rect;

	/// <summary>
	/// Static, so the puzzle area is computed once and shared for the whole run.
	/// </summary>
	public static PuzzleCamera puzzleCam = new PuzzleCamera();
	
	public static GameObject MainImageObj = null;

	private static ResourceRequest _asyncPrefabLoader = null;
	private static ResourceRequest _asyncKnifeLoader = null;
	private static ResourceRequest _asyncShadowLoader = null;
	
	/// <summary>
	/// Both textures stay null until their async load has finished with an asset.
	/// </summary>
	public static Texture BckgKnifeTxtr
	{ get { return _asyncKnifeLoader != null && _asyncKnifeLoader.isDone && _asyncKnifeLoader.asset != null ? _asyncKnifeLoader.asset as Texture : null; } }
	
	public static Texture ShadowTxtr
	{ get { return _asyncShadowLoader != null && _asyncShadowLoader.isDone && _asyncShadowLoader.asset != null ? _asyncShadowLoader.asset as Texture : null; } }
	
	/// <summary>
	/// Must run before PreparationEnded arrives, because PrepareEverything reads _asyncPrefabLoader
	/// without a null check.
	/// </summary>
	public static void PreloadResources()
	{
		_asyncPrefabLoader = Resources.LoadAsync("Prefabs/PuzzleContainer");
		_asyncKnifeLoader = Resources.LoadAsync("PuzzleData/BackgroundKnife");
		_asyncShadowLoader = Resources.LoadAsync("PuzzleData/base_back_effect");
	}

	#region Unity lifecycle methods

	void Start()
	{
		Messenger.AddListener(
			"PuzzleGameFinished",
			ClosePuzzleGame);
		Messenger.AddListener<GameObject>(
			"PuzzleGameInitialized",
			StartGame);
		Messenger.AddListener<GameObject>(
			EnumLibrary.Notifications[EnumLibrary.NotificationType.PreparationEnded],
			PrepareEverything);

		Content = GameObject.Find("Content");
	}
	
	#endregion
	
	private void PrepareEverything(GameObject _BaseImage)
	{
		UnityEngine.Object prefab = null;
		// The loader is cleared once its asset is taken, so PreloadResources has to run again
		// before the next PrepareEverything.
		if (_asyncPrefabLoader.isDone && _asyncPrefabLoader.asset != null)
		{
			prefab = _asyncPrefabLoader.asset;
			_asyncPrefabLoader = null;
		}
		if (prefab == null)
		{
			// If the async load is not finished yet, the prefab is loaded synchronously instead.
			prefab = Resources.Load("Prefabs/PuzzleContainer");
			if (prefab == null && Debug.isDebugBuild) {
				Debug.LogWarning("Can not find texture by path: Prefabs/PuzzleContainer");
			}
		}
		
		EngineObj = Instantiate(Resources.Load("Prefabs/Engine")) as GameObject;
		PuzzleObj = Instantiate(prefab) as GameObject;
		PuzzleObj.transform.parent = Content.transform;
		Vector3 localPos = PuzzleObj.transform.localPosition;
		// Only the local y is reset; x and z keep what they were after parenting under Content.
		localPos.y = 0;
		PuzzleObj.transform.localPosition = localPos;
		
		Messenger.Broadcast(
			"PuzzleGameInitialized",
			_BaseImage);
	}
	
	private void StartGame(GameObject _BaseImage)
	{
		MainImageObj = _BaseImage;
		
		// Unity keeps the world position when reparenting; local z is then set to -50 so the
		// container sits in front of the image along z.
		Vector3 worldPos = PuzzleObj.transform.position;
		PuzzleObj.transform.parent = MainImageObj.transform;
		Vector3 localPos = PuzzleObj.transform.localPosition;
		localPos.z = -50;
		PuzzleObj.transform.position = worldPos;
		PuzzleObj.transform.localPosition = localPos;
		
		Vector3 WorldImagePos = MainImageObj.transform.position;
		
		worldPos = MainImageObj.transform.position;
		worldPos.z += 2;
		MainImageObj.transform.position = worldPos;
		MainImageObj.transform.position = WorldImagePos;
		
		// After unparenting, the container keeps its world placement but no longer follows the
		// image.
		PuzzleObj.transform.parent = null;

		// The start message waits two frames after placement.
		StartCoroutine(CoroutineHandler.WaitForANumberOfFrames(2, ()=>Messenger.Broadcast(
			"StartPuzzleGame")));
	}
	
	#region Action handlers

	void ClosePuzzleGame()
	{
		MainImageObj = null;
		Destroy(EngineObj);
		Destroy(PuzzleObj);
		EngineObj = null;
		PuzzleObj = null;
			
		// The PrepareForPuzzleGaming(false) broadcast travels as the callback of the unload
		// request rather than being sent directly.
		Messenger.Broadcast<Action>(
			EnumLibrary.Notifications[EnumLibrary.NotificationType.UnloadUnusedAssets],
			() => {
				Messenger.Broadcast<bool>(
					EnumLibrary.Notifications[EnumLibrary.NotificationType.PrepareForPuzzleGaming],
					false);
			});
	}
	
	#endregion
	
	#region Unity "destructors"
	
	// OnDestroy is invoked to release some entities for engine never makes so.
	void OnDestroy() {
		if (Messenger.eventTable.ContainsKey(
			"PuzzleGameFinished")) {
			Messenger.RemoveListener(
				"PuzzleGameFinished",
				ClosePuzzleGame);
		}
		if (Messenger.eventTable.ContainsKey(
			"PuzzleGameInitialized")) {
			Messenger.RemoveListener<GameObject>(
				"PuzzleGameInitialized",
				StartGame);
		}
		if (Messenger.eventTable.ContainsKey(
			EnumLibrary.Notifications[EnumLibrary.NotificationType.PreparationEnded])) {
			Messenger.RemoveListener<GameObject>(
				EnumLibrary.Notifications[EnumLibrary.NotificationType.PreparationEnded],
				PrepareEverything);
		}
	}

	#endregion
}
