/*
 * Shows a promo banner and button, and spins a shining object, while the promo pack is on screen.
 * ShowingEffect and HidingEffect, overrides of PackController, each first derive a direction from
 * the previous and the chosen pack, then record the chosen pack. The banner content is either an
 * inspector-assigned object, pooled under its original parent, or a prefab loaded asynchronously
 * at show time and destroyed on hide. The banner's arrival can release the preview tap lock set
 * elsewhere through LockMessage.
 */
using FullInspector;
using Holoville.HOTween;
using UnityEngine;
using System.Collections;

public class PromoPackController : PackController {
    [InspectorCategory("Action")]
    public Transform parentTr;

    private AppSettings.ThisAppSettings _thisAppSettings;
    [InspectorCategory("Action")]
    public GameObject shiningObj;
    [InspectorCategory("Action")]
    public bool useExistingObject;
    [InspectorCategory("Action")]
    public GameObject existingObject;
    [InspectorCategory("Action")]
    public float shiningSpeed = 100f;

    /// <summary>
    /// Pack used as the starting side when a movement direction is detected.
    /// </summary>
    private PacksManager.NamesEnum _activePack;
    private Transform _topObjTr, _bannerTr, _btnTr, _shiningTr;
    private string _lang;
    private bool _activeEffect;
    private ResourceRequest _asyncLoader;
    /// <summary>
    /// Original parent of existingObject, where it goes back after hiding.
    /// </summary>
    private Transform _poolTr;

    /// <summary>
    /// Starts after half of changingPackTime. The banner begins 1000 units past one screen edge and
    /// the button 1000 past the other and 100 higher, both at zero scale. Both then tween to their
    /// prefab positions over the second half.
    /// </summary>
    private IEnumerator WaitForEffect(bool leftToRight) {
        yield return new WaitForSeconds(_thisAppSettings.changingPackTime * 0.5f);
        Vector3 startPosition = parentTr.position;
        startPosition.z = 1000f;
        if (useExistingObject) {
            existingObject.transform.position = startPosition;
            existingObject.SetActive(true);
        } else {
            Object prefab = null;
            // Falls back to a synchronous load of the same prefab while the async request is
            // unfinished.
            if (!_asyncLoader.isDone) {
                prefab = Resources.Load("Content/07_Promo/07_Promo");
                if (prefab == null && Debug.isDebugBuild) Debug.LogWarning("Can not load prefab by path: Content/07_Promo/07_Promo");
            } else {
                if (_asyncLoader.asset != null) {
                    prefab = _asyncLoader.asset;
                    _asyncLoader = null;
                }
            }
            if (prefab != null) existingObject = (GameObject)Instantiate(prefab, startPosition, Quaternion.identity);
        }
        if (existingObject != null) {
            _topObjTr = existingObject.transform;
            _topObjTr.parent = parentTr;
            _topObjTr.localScale = Vector3.one;
            _bannerTr = _topObjTr.Find("Banner");
            Vector3 bannerPos = _bannerTr.position;
            startPosition = bannerPos;
            startPosition.x = leftToRight ? CamerasManager.main.ScreenRectInUnits.xMax + 1000f : CamerasManager.main.ScreenRectInUnits.xMin - 1000f;
            _bannerTr.position = startPosition;
            _btnTr = _topObjTr.Find("Btn");
            Vector3 btnPos = _btnTr.position;
            startPosition = btnPos;
            startPosition.x = !leftToRight ? CamerasManager.main.ScreenRectInUnits.xMax + 1000f : CamerasManager.main.ScreenRectInUnits.xMin - 1000f;
            startPosition.y += 100f;
            _btnTr.position = startPosition;
            // Moving the root to local zero keeps the captured x and y targets valid, since local
            // zero is parentTr's position and the spawn point differed only in z. The z targets
            // are re-read afterwards.
            _topObjTr.localPosition = Vector3.zero;
            bannerPos.z = _bannerTr.position.z;
            btnPos.z = _btnTr.position.z;
            _bannerTr.localScale = new Vector3(0f, 0f, 1f);
            _btnTr.localScale = new Vector3(0f, 0f, 1f);
            HOTween.To(
                _bannerTr,
                _thisAppSettings.changingPackTime * 0.5f,
                new TweenParms().Prop("position", bannerPos).Prop("localScale", Vector3.one).OnComplete(() => {
                    // With fixed camera settings, the arrived banner releases the preview tap
                    // lock, and also the widget lock if PacksSwipeController had set it.
                    if (AppState.fixedCameraSettings) {
                        Messenger.Broadcast(EnumLibrary.Notifications[EnumLibrary.NotificationType.LockMessage], false);
                        if (PacksSwipeController.setWidgetLock) {
                            AppState.Instance.lockWidgets = false;
                            PacksSwipeController.setWidgetLock = false;
                        }
                    }
                }));
            HOTween.To(
                _btnTr,
                _thisAppSettings.changingPackTime * 0.5f,
                new TweenParms().Prop("position", btnPos).Prop("localScale", Vector3.one));
        }
    }

    /// <summary>
    /// Sends the banner and button off past opposite edges at zero scale. The button tween takes
    /// 0.51 of changingPackTime against the banner's 0.49, so its completion, which does the
    /// cleanup, comes after the banner has stopped. A pooled object gets the positions saved here
    /// and returns to its pool parent, and a loaded one is destroyed. With no button, nothing is
    /// cleaned up.
    /// </summary>
    private void HidePrefabs(bool leftToRight) {
        Vector3 btnPos = Vector3.zero, bannerPos = Vector3.zero;
        if (_bannerTr != null) {
            bannerPos = _bannerTr.position;
            Vector3 leftPosition = bannerPos;
            leftPosition.x = leftToRight ? CamerasManager.main.ScreenRectInUnits.xMin - 1000f : CamerasManager.main.ScreenRectInUnits.xMax + 1000f;
            HOTween.To(
                _bannerTr,
                _thisAppSettings.changingPackTime * 0.49f,
                new TweenParms().Prop("position", leftPosition).Prop("localScale", new Vector3(0f, 0f, 1f)));
        }
        if (_btnTr != null) {
            btnPos = _btnTr.position;
            Vector3 rightPosition = btnPos;
            rightPosition.x = leftToRight ? CamerasManager.main.ScreenRectInUnits.xMax + 1000f : CamerasManager.main.ScreenRectInUnits.xMin - 1000f;
            rightPosition.y += 100f;
            HOTween.To(
                _btnTr,
                _thisAppSettings.changingPackTime * 0.51f,
                new TweenParms().Prop("position", rightPosition).Prop("localScale", new Vector3(0f, 0f, 1f)).OnComplete(() => {
                    if (useExistingObject) {
                        existingObject.SetActive(false);
                        _bannerTr.localScale = Vector3.one;
                        _btnTr.localScale = Vector3.one;
                        _bannerTr.position = bannerPos;
                        _btnTr.position = btnPos;
                        _topObjTr.parent = _poolTr;
                        _topObjTr.localPosition = Vector3.zero;
                    } else {
                        Destroy(_topObjTr.gameObject);
                    }
                    _topObjTr = null;
                    _bannerTr = null;
                    _btnTr = null;
                }));
        }
    }

    /// <summary>
    /// Returns true when moving to a higher pack index. A swipe between the first and last pack is
    /// reversed, so swiping from the last pack to the first also returns true.
    /// </summary>
    private bool MovementDirectionDetector(PacksManager.NamesEnum packName, TouchManager.TouchType touchType) {
        int activePackIndex = PacksManager.NamesDictionary[_activePack].index;
        int chosenPackIndex = PacksManager.NamesDictionary[packName].index;
        if ((activePackIndex == 1 && chosenPackIndex == PacksManager.PacksNumber) || (chosenPackIndex == 1 && activePackIndex == PacksManager.PacksNumber)) {
            if (touchType == TouchManager.TouchType.Swipe) {
                return activePackIndex > chosenPackIndex;
            }
        }
        return activePackIndex < chosenPackIndex;
    }

    protected override void HidingEffect(PacksManager.NamesEnum packName, TouchManager.TouchType touchType) {
        // Direction uses the previous pack, so _activePack is updated only afterwards.
        // ShowingEffect follows the same order.
        HidePrefabs(MovementDirectionDetector(packName, touchType));
        _activePack = packName;
        _activeEffect = false;
        shiningObj.SetActive(false);
    }

    protected override void ShowingEffect(PacksManager.NamesEnum packName, TouchManager.TouchType touchType) {
        if (!useExistingObject) _asyncLoader = Resources.LoadAsync("Content/07_Promo/07_Promo");
        shiningObj.SetActive(true);
        _activeEffect = true;
        StartCoroutine(WaitForEffect(MovementDirectionDetector(packName, touchType)));
        _activePack = packName;
    }

    /// <summary>
    /// Only changes between two non-promo packs are recorded here. Entering and leaving the promo
    /// pack are recorded by ShowingEffect and HidingEffect.
    /// </summary>
    protected override void DoActivateNewPack(PacksManager.NamesEnum chosenPackName) {
        if (_activePack != PacksManager.NamesEnum._07_Promo && chosenPackName != PacksManager.NamesEnum._07_Promo) _activePack = chosenPackName;
    }

    protected override void DoAwake() {
        base.DoAwake();
        shiningObj.SetActive(false);
        _shiningTr = shiningObj.transform;
        _thisAppSettings = AppSettings.Instance.thisApp;
        _activePack = PacksManager.defaultPack;
    }

    /// <summary>
    /// Without an assigned object the controller falls back to loading the prefab. An assigned one
    /// starts hidden, and its parent becomes the pool.
    /// </summary>
    private void Start() {
        if (useExistingObject && existingObject == null) useExistingObject = false;
        if (useExistingObject) {
            existingObject.SetActive(false);
            _poolTr = existingObject.transform.parent;
        }
    }

    private void Update() {
        // Spins about −z at shiningSpeed degrees per second while the effect is active.
        if (_activeEffect) _shiningTr.Rotate(Vector3.back * Time.deltaTime * shiningSpeed);
    }
}
//------------------------------------------------------
