/*
 * Builds and drives the scrollable list of promoted apps. Awake collects ignore-bound colliders,
 * refreshes the hot-app banner and tiles background copies. It also clones appItemFirst once per
 * app, filling each clone through UpdateItemInfo. Start unlocks taps after a delay and, after
 * waitFrameByResize frames, sets the scroll limits and registers the TouchKit pan and tap
 * recognizers. Pans move appItemController vertically, and Update eases it toward a target after
 * release. Taps open the store link, through the parental gate if enabled. OnDestroy removes the
 * recognizers and resets updates if any item reported a negative status.
 */
using System;
using UnityEngine;
using UnityEngine.Analytics;
using System.Collections;
using System.Collections.Generic;
using FullInspector;
using MageAppInfo;

[DisallowMultipleComponent]
public class CPUIViewManager : BaseBehavior {
	/// <summary>
	/// Reference item count used when one item fills a tile, to widen the scroll range.
	/// </summary>
	private const int baseMinAppItem = 4;
    [InspectorOrder(0.1)]
    public bool parentalGate;
    public Action<MonoBehaviour> parentalGateReject;
    
    [InspectorOrder(1)]
    public Camera workCamera;
    [InspectorOrder(2)]
    public GameObject appItemController;
    [InspectorOrder(2.1)]
    public GameObject appItemFirst;
    [InspectorOrder(2.2)]
    public GameObject appHotController;
    [InspectorOrder(3)]
    public GameObject[] tkIgnoreBounds;

	[InspectorOrder(3.2)]
	public float startYAppItem = 0;
	[InspectorOrder(3.3)]
	public int countAppItemInPanelTile = 2;

    [InspectorOrder(4)]
    public float delayTimeToStartTouch = 1.2f;
    [InspectorOrder(4.1)]
    public int waitFrameByResize = 1;
    
    [InspectorOrder(5)]
    public float scrollDeltaBound = 96f;
    [InspectorOrder(5.1)]
    public float smoothSensivity = 60f;
    [InspectorOrder(5.2)]
    public float smoothSpeed = 10f;
    
    /// <summary>
    /// Ray length for collider tests; Awake adds the camera's far clip plane to it.
    /// </summary>
    private float _colliderDistance = 10000f;
    /// <summary>
    /// Height of one app row; Awake replaces it with the tile height divided by
    /// countAppItemInPanelTile.
    /// </summary>
    private float _appItemH = 244f;
    private int  _minAppItem = baseMinAppItem;
    /// <summary>
    /// The _minY0/_maxY0 drag limits sit scrollDeltaBound beyond the _minY/_maxY easing limits, so
    /// a drag can overshoot and the list then eases back inside.
    /// </summary>
    private float _minY0, _maxY0;
    private float _minY, _maxY;
    private Vector3 _smoothDelta;
    private bool _smoothIsMoving;
    private List<GameObject> _cpAppItemList = new List<GameObject>(CP31AppDataHolder.capacityAppItem);
 	private List<GameObject> _appItemList = new List<GameObject>(CP31AppDataHolder.capacityAppItem);
	private Transform _itemControllerTfm;

    /// <summary>
    /// True while taps are still locked after start, while the view is closing, or while any
    /// ButtonWidget touch is in progress; it blocks both panning and tapping.
    /// </summary>
    private bool lockAppItemController
    {
        get
        {
            if (_lockTap)
                return true;
            if (CPStateController.Instance.IsClosingUIView)
                return true;
            if (ButtonWidget.countTouchInProcess > 0)
                return true;
            return false;
        }
    }

    private List<Collider> __tkIgnoreBoundsCollider = new List<Collider>();
    private Vector3 __touchLocation = Vector3.zero;
    /// <summary>
    /// Casts a ray from the screen point through workCamera and reports a hit on any ignore-bound
    /// collider.
    /// </summary>
    private bool TouchInLockArea(Vector2 touchLocation)
    {
        if (tkIgnoreBounds == null)
            return false;

        __touchLocation.x = touchLocation.x;
        __touchLocation.y = touchLocation.y;
        __touchLocation.z = 0;

        RaycastHit hit;
        Ray ray = workCamera.ScreenPointToRay(__touchLocation);
        for (int i = 0; i < __tkIgnoreBoundsCollider.Count; i++)
        {
            if (__tkIgnoreBoundsCollider[i].Raycast(ray, out hit, _colliderDistance))
            {
                return true;
            }
        }

        return false;
    }

    private List<Collider> __appItemListCollider = new List<Collider>();
    /// <summary>
    /// Off-screen sentinel meaning "no current pan touch location".
    /// </summary>
    private Vector2 __blackPinch = new Vector2(-8192, -8192);

    /// <summary>
    /// Ignores the tap when the list is locked or an ignore bound is hit first. Otherwise the first
    /// app collider hit that carries CPAppItemInfo plays a click, logs "touch", and defers opening
    /// the store link to the end of the frame.
    /// </summary>
    private void DoClickAppLabel(Vector3 mousePos)
    {
        if (lockAppItemController)
            return;

        RaycastHit hit;
        var ray = workCamera.ScreenPointToRay(mousePos);
        
        for (int i = 0; i < __tkIgnoreBoundsCollider.Count; i++)
        {
            if (__tkIgnoreBoundsCollider[i].Raycast(ray, out hit, _colliderDistance))
            {
                return;
            }
        }
        
        foreach (var item in __appItemListCollider)
        {
            if (item.Raycast(ray, out hit, _colliderDistance))
            {
                var uriContainer = item.gameObject.GetComponent<CPAppItemInfo>();
                if (uriContainer != null)
                {
                    MgAudioHelper.Click();

                    var touchActionName = GetType().Name;
                    var touchData = new System.Collections.Generic.Dictionary<string, object>();
                    touchData.Add("action", "touch");
                    touchData.Add("bundleId", uriContainer.shortBundleId);
                    Analytics.CustomEvent(touchActionName, touchData);

                    // Used only with the parental gate: when the gate is accepted, this logs
                    // "open" and then opens the item's store URI.
                    Action<MonoBehaviour> onParentalGateAccept = delegate {
                        var actionName = GetType().Name;
                        var analyticsData = new System.Collections.Generic.Dictionary<string, object>();
                        analyticsData.Add("action", "open");
                        analyticsData.Add("bundleId", uriContainer.shortBundleId);
                        Analytics.CustomEvent(actionName, analyticsData);
                        
                        Application.OpenURL(uriContainer.uriInStore);
                    };
                    StartCoroutine(MgCoroutineHelper.WaitEndOfFrameThenCallback(() => {
                        if (parentalGate) {
                            // A gate is created only if one is not already shown, so repeated taps
                            // do not stack gates; a rejection goes to parentalGateReject.
                            if ((AppState.Instance.UIViewMode & MageAppUIViewMode.ParentalGateView) !=
                                MageAppUIViewMode.ParentalGateView) {
                                AppState.Instance.parentalGateSvc.CreateUIView(onParentalGateAccept,
	                                parentalGateReject);
                            }
                        } else {
                            var actionName = GetType().Name;
                            var analyticsData = new System.Collections.Generic.Dictionary<string, object>();
                            analyticsData.Add("action", "open");
                            analyticsData.Add("bundleId", uriContainer.shortBundleId);
                            Analytics.CustomEvent(actionName, analyticsData);

                            Application.OpenURL(uriContainer.uriInStore);
                        }
                    }));
                    // Stops at the first hit, so overlapping items open only one link.
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Pushes the view back by twice the far clip distance so it is hidden while waiting, resizes,
    /// and then restores the saved position.
    /// </summary>
    private IEnumerator AsyncResizeUIWidgets()
    {
        var position = transform.position;
        var hide_plane = 2f * workCamera.farClipPlane;
        position.z += hide_plane;
        transform.position = position;
        for (var i = 0; i < waitFrameByResize; i++)
            yield return null;

        ResizeUIWidgets();
        position.z -= hide_plane;
        transform.position = position;
    }

    private void ResizeUIWidgets()
    {
	    // Scroll range in rows: the items beyond _minAppItem, for example 10 items with
	    // _minAppItem 4 gives 6. With one item per tile, _minAppItem - 4 + 2 is added. The result
	    // is never below 1.
	    int clickAppItemCount = _appItemList.Count - _minAppItem;
	    if (countAppItemInPanelTile == 1 && _appItemList != null) {
		    clickAppItemCount += _minAppItem - baseMinAppItem + 2;
	    }
	    if (clickAppItemCount < 1) {
		    clickAppItemCount = 1;
	    }
	    
        _minY = _itemControllerTfm.localPosition.y;
        // For example, with _minY 0, a row height of 244 and 6 rows, _maxY is 1464, and the drag
        // limits become -96 and 1560 with the default bound.
        _maxY = _minY + _appItemH * clickAppItemCount;
        _minY0 = _minY - scrollDeltaBound;
        _maxY0 = _maxY + scrollDeltaBound;

        // Removes earlier recognizers so a repeated resize cannot register duplicate handlers.
        RemoveRecognizers();
        Vector2 touchLocation = __blackPinch;
        _recognizer = new TKPanRecognizer(0.5f);
        _recognizer.boundaryFrame = new TKRect(0, 0, Screen.width, Screen.height);
        _recognizer.gestureRecognizedEvent += (r) =>
        {
            // Stored in the shared local so the completion handler can test the same point.
            touchLocation = r.touchLocation();
            if (lockAppItemController || TouchInLockArea(touchLocation))
                return;
            _smoothIsMoving = false;
            var start = _itemControllerTfm.localPosition;
            // Each pan step adds its delta within the wider drag limits and cancels any easing in
            // progress.
            _itemControllerTfm.localPosition = new Vector3(start.x, Mathf.Clamp(start.y + r.deltaTranslation.y, _minY0, _maxY0), start.z);
        };
        _recognizer.gestureCompleteEvent += (r) =>
        {
            if (lockAppItemController || TouchInLockArea(touchLocation)) {
                touchLocation = __blackPinch;
                return;
            }
			// Marks the end of a pan so the tap handler skips the next recognized tap.
			__isPanComplete = true;
			
            _smoothDelta = _itemControllerTfm.localPosition;
            // The easing target is the release position plus the last delta, pushed a further
            // smoothSensivity in the direction of motion and clamped to the tight limits. For
            // example, y 500 with delta +10 gives 570 at the default 60.
            _smoothDelta.y = r.deltaTranslation.y > 0f
                ? Mathf.Clamp(_smoothDelta.y + r.deltaTranslation.y + smoothSensivity, _minY, _maxY)
                : Mathf.Clamp(_smoothDelta.y + r.deltaTranslation.y - smoothSensivity, _minY, _maxY);
            _smoothIsMoving = true;
            touchLocation = __blackPinch;
        };

        _recognizerTap = new TKTapRecognizer(0.7f, 6);
		_recognizerTap.boundaryFrame = new TKRect(0, 0, Screen.width, Screen.height);
		_recognizerTap.gestureRecognizedEvent += ((r) =>
		{
		    // One tap after a pan is swallowed, so a flick that also reads as a tap does not open
		    // a store link.
		    if (__isPanComplete)
		    {
		        __isPanComplete = false;
		        return;
            }
            // Only fully recognized taps reach the item hit test.
            if (r.state == TKGestureRecognizerState.Recognized)
            {
                var loc = r.touchLocation();
                _smoothIsMoving = false;
                DoClickAppLabel(new Vector3(loc.x, loc.y, 0f));
            }
		});

		TouchKit.addGestureRecognizer(_recognizer);
		TouchKit.addGestureRecognizer(_recognizerTap);
    }

    private TKPanRecognizer _recognizer;
    private TKTapRecognizer _recognizerTap;

    private void RemoveRecognizers()
    {
        if (_recognizer != null)
        {
            TouchKit.removeGestureRecognizer(_recognizer);
            _recognizer = null;
        }
		if (_recognizerTap != null)
		{
			TouchKit.removeGestureRecognizer(_recognizerTap);
			_recognizerTap = null;
		}
    }

    private bool _lockTap = true;
    private bool __resetActiveUpdate;
    private bool __isPanComplete;
    private AppState _appState;

    protected override void Awake() {
        base.Awake();

        _appState = AppState.Instance;
        if (!workCamera) {
            workCamera = Camera.main;
        }

        if (tkIgnoreBounds == null) {
            tkIgnoreBounds = new GameObject[0];
        }
        // Falls back to objects tagged "TKIgnoreBound" when the list is empty or its first slot is
        // unassigned.
        if (tkIgnoreBounds.Length == 0) {
			tkIgnoreBounds = GameObject.FindGameObjectsWithTag("TKIgnoreBound");
		} else if (tkIgnoreBounds.Length >= 1 && tkIgnoreBounds[0] == null) {
			tkIgnoreBounds = GameObject.FindGameObjectsWithTag("TKIgnoreBound");
		}
        for (int i = 0; i < tkIgnoreBounds.Length; i++)
        {
            if (tkIgnoreBounds[i] != null)
            {
                var tkCollider = tkIgnoreBounds[i].GetComponent<Collider>();
                if (tkCollider != null)
                {
                    __tkIgnoreBoundsCollider.Add(tkCollider);
                }
            }
        }

        if (appHotController == null) {
	        appHotController = gameObject.FindChild("AppHotController");
        }
        if (appHotController != null) {
            var hotAppInfo = appHotController.FindChild(CP31AppInfo.bannerName).GetComponent<CPAppHotInfo>();
			// A negative banner status marks the view to reset updates on destroy.
			if (hotAppInfo != null && hotAppInfo.UpdateAppInfo() < 0) {
				__resetActiveUpdate = true;
			}
        }

	    if (appItemController == null) {
		    appItemController = gameObject.FindChild("AppItemController");
	    }
        _itemControllerTfm = appItemController.transform;
        
        if (appItemFirst == null) {
	        appItemFirst = gameObject.FindChild(CP31AppInfo.appItemName);
        }
        // Extends rays past the far clip plane so every visible collider is reachable.
        _colliderDistance += workCamera.farClipPlane;

        // Background tiling: one copy goes a tile above the original, and the rest stack downward
        // starting a tile below it. The copies are named by suffix, and the original takes suffix
        // 1.
        var itemFirstChild = appItemController.FindChild("bgItem");
        if (itemFirstChild != null) {
            var itemParent = itemFirstChild.transform.parent;
            var itemFirstSize = itemFirstChild.GetComponent<Renderer>().bounds.size;
			
			// Row height is tile height divided by rows per tile, so a 488-tall tile with 2 rows
			// gives 244.
			_appItemH = itemFirstSize.y / countAppItemInPanelTile;
            var itemLocalPositionCopy = itemFirstChild.transform.localPosition;
            itemLocalPositionCopy.y += itemFirstSize.y;
            GameObject goNew = Instantiate(itemFirstChild, Vector3.zero, Quaternion.identity) as GameObject;
            goNew.name = itemFirstChild.name + 0;
            goNew.transform.parent = itemParent.transform;
            goNew.transform.localPosition = itemLocalPositionCopy;
            itemLocalPositionCopy.y -= 2f * itemFirstSize.y;
			
			// Tiles needed to cover the base UI height, rounded to nearest: 1.6 tiles becomes 2.
			_minAppItem = (int)(0.5f + MgCommonUtils.baseOrtographicSizeToUI / itemFirstSize.y);
			
			// Tiles equal apps per tile, plus tiles covered by the start offset, plus 2. With 9
			// apps, 2 per tile and offset 0, that is 4 + 0 + 2 = 6. A result of _minAppItem or
			// fewer is replaced by _minAppItem plus the offset tiles plus 2.
			int appPanelAtartCount = CPStateController.Instance.appDataHolder.Apps.Count / countAppItemInPanelTile + (int)(Mathf.Abs(startYAppItem) / itemFirstSize.y) + 2;
			if (appPanelAtartCount <= _minAppItem) {
				appPanelAtartCount = _minAppItem + (int)(Mathf.Abs(startYAppItem) / itemFirstSize.y) + 2;
			}
            for (var i = 0; i < appPanelAtartCount; i++)
            {
                goNew = Instantiate(itemFirstChild, Vector3.zero, Quaternion.identity) as GameObject;
                goNew.name = itemFirstChild.name + (i + 2);
                goNew.transform.parent = itemParent.transform;
                goNew.transform.localPosition = itemLocalPositionCopy;
                itemLocalPositionCopy.y -= itemFirstSize.y;
            }
            itemFirstChild.name += 1;
        } else if (Debug.isDebugBuild) {
            Debug.LogError("CPUIViewManager: not detected appItem texture!");
        }

        var cpAppsCount = CPStateController.Instance.appDataHolder.Apps.Count;
		Vector3 itemFirstPos = appItemFirst.transform.position;
		itemFirstPos.y += startYAppItem;
		// Clone i is filled from app i and placed startYAppItem from the template, each row one
		// _appItemH lower.
		for (var i = 0; i < cpAppsCount; i++)
        {
            var newItem = Instantiate(appItemFirst, Vector3.zero, Quaternion.identity) as GameObject;
            newItem.name = appItemFirst.name + i;
            _cpAppItemList.Add(newItem);

            var itemChild = newItem.FindChild("AppItem");
            if (itemChild) {
                var cpAppItem = itemChild.GetComponent<CPAppItemInfo>();
                // A negative item status marks the view to reset updates on destroy.
                if (cpAppItem && cpAppItem.UpdateItemInfo(i) < 0) {
                    __resetActiveUpdate = true;
                }
            }

            // The parent is set first and the world position afterwards, so the clone keeps the
            // computed position.
            newItem.transform.parent = appItemController.transform;
            newItem.transform.position = itemFirstPos;
			itemFirstPos.y -= _appItemH;
        }

        // Only "AppItem" children are counted for the scroll range, and only their colliders take
        // part in tap hit tests.
        foreach (var item in _cpAppItemList) {
            var itemChild = item.FindChild("AppItem");
            if (itemChild != null)
            {
                _appItemList.Add(itemChild);
                var tkCollider = itemChild.GetComponent<Collider>();
                if (tkCollider != null)
                {
                    __appItemListCollider.Add(tkCollider);
                }
            }
        }
        
        // The template is destroyed after cloning, and appItemFirst then refers to the first clone
        // when there is one.
        Destroy(appItemFirst);
        if (_cpAppItemList.Count > 0) {
            appItemFirst = _cpAppItemList[0];
        }
    }

    void Start()
    {
        StartCoroutine(MgCoroutineHelper.WaitThenCallback(delayTimeToStartTouch, delegate {
            // Taps stay locked until the delay passes, which blocks touches that arrive while the
            // view is opening.
            _lockTap = false;
        }));
        StartCoroutine(AsyncResizeUIWidgets());
    }
    
    void Update ()
    {
        if (_smoothIsMoving)
        {
            // Eases toward the target each frame and stops once y approximately matches it, which
            // also stops swallowing the next tap.
            _itemControllerTfm.localPosition = Vector3.Lerp(_itemControllerTfm.localPosition, _smoothDelta, smoothSpeed * Time.smoothDeltaTime);
            if (Mathf.Approximately(_itemControllerTfm.localPosition.y, _smoothDelta.y))
            {
                _smoothIsMoving = false;
                __isPanComplete = false;
            }
        }
    }

    void OnDestroy()
    {
        RemoveRecognizers();
        // Set in Awake when the banner or any item returned a negative status.
        if (__resetActiveUpdate) {
            CPStateController.Instance.ResetUpdates();
        }
    }

}
