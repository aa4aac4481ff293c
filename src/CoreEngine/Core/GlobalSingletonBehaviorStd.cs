/*
 * Provides the same single-instance pattern as GlobalSingletonBehavior, built on a plain
 * MonoBehaviour. Instance finds or creates the object and forces Awake, which registers the first
 * instance, marks it DontDestroyOnLoad and calls DoAwake once, while destroying later duplicates'
 * GameObjects. Unlike the FullInspector version, Run can re-activate an inactive instance, Awake
 * is private and calls no base Awake, and OnDestroy returns at once while a teardown is already
 * under way. _destroyed is set only during DoDestroy, so Instance returns the current object then
 * instead of loading another.
 */
using UnityEngine;
using FullInspector;

public class GlobalSingletonBehaviourStd<T>: UnityEngine.MonoBehaviour where T : GlobalSingletonBehaviourStd<T> {
    protected static T _instance;
    protected static HideFlags _objectHideFlags = HideFlags.None;
    [System.NonSerialized]
    private bool _awaken = false;

    protected static bool _destroyed = false;
    public static T Instance {
        get {
            return (_instance != null) || _destroyed ? (_instance) : (Load());
        }
        set {
            _instance = value;
        }
    }

    public static bool Run(bool forceActivateObject = false) {
        T instance = Instance; // Create instance if it doesn"t exist
        // With forceActivateObject, a registered instance on an inactive GameObject is switched
        // on; activeSelf checks only its own flag, not its parents'.
        if(forceActivateObject && !instance.gameObject.activeSelf) {
            instance.gameObject.SetActive(true);
        }
        return instance != null;
    }

    public static void Release(bool justComponent = false) {
        if(_instance != null && !_destroyed) {
            if(justComponent) {
                Object.Destroy(_instance);
            } else {
                Object.Destroy(_instance.gameObject);
            }
        }
    }

    private static T Load() {
        T instance = Object.FindObjectOfType<T>();
        if(instance == null) {
            var container = new GameObject("_auto_" + typeof(T).Name);
            instance = container.AddComponent<T>();
            if(_objectHideFlags != HideFlags.None) {
                container.hideFlags = _objectHideFlags;
            }
        }

        // Forces registration now; the _awaken flag makes it harmless if Unity has already called
        // Awake.
        instance.Awake();
        return instance;
    }

    protected virtual void DoAwake() {}
    protected virtual void DoDestroy() {}

    private void Awake() {
        if(_awaken) {
            return;
        }
        _awaken = true;
        if((_instance != null) && (_instance != this)) {
            Destroy(gameObject);
            return;
        }
        _instance = this as T;
        DontDestroyOnLoad(gameObject);
        DoAwake();
    }

    void OnDestroy() {
        // Ignores OnDestroy calls that arrive while a DoDestroy is already running for this type.
        if(_destroyed) { return; }
        if(_instance == this) {
            _destroyed = true;
            DoDestroy();
            _instance = null;
            _destroyed = false;
        }
    }
}
