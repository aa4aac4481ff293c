/*
 * Gives each MonoBehaviour type T a single shared instance, set up by an optional attribute on T
 * that is read once. On first access, Instance looks for an existing component in the scene. If
 * none is found, it creates a GameObject named after the type. Unless auto-creation is on and the
 * game is playing, that object is hidden and disabled, and Instance returns null for it. Awake and
 * OnEnable register the component itself as the instance. After OnApplicationQuit, Instance
 * returns null during play.
 */
using System;
using System.Reflection;
using UnityEngine;

namespace Beldero.Utils
{
    /// <summary>
    /// Turns a MonoBehaviour into a Singleton
    /// </summary>
    public abstract class MonoBehaviourSingleton<T> : MonoBehaviour
        where T : MonoBehaviour {

        /// <summary>
        /// These statics exist separately for each T, so every singleton type has its own lock,
        /// instance and settings.
        /// </summary>
        private static object _lock = new object();
        private static T _instance;
        private static MonoBehaviourSingletonAttribute _attr = null;
        private static HideFlags _hideFlags = HideFlags.HideAndDontSave | HideFlags.HideInInspector;
        private static bool is_hidden = false;
        private static bool applicationIsQuitting = false;

        protected MonoBehaviourSingleton() {}

        private static void InitAttr() {
            object[] attrs = typeof(T).GetCustomAttributes(typeof(MonoBehaviourSingletonAttribute), true);
            if (attrs != null && attrs.Length > 0) {
                _attr = attrs[0] as MonoBehaviourSingletonAttribute;
            } else {
                // With no attribute on T, every option is false, so a missing instance is created
                // hidden and Instance reports null.
                _attr = new MonoBehaviourSingletonAttribute();
            }
        }

        private static void InitInstance() {
            // The argument is !OnlyActive, so inactive objects are only searched for when
            // OnlyActive is false.
            _instance = SceneObjects.FirstComponent<T>(!_attr.OnlyActive);
            is_hidden = false;
            if (_instance == null) {
                var game_object = new GameObject(typeof(T).ToString());
                _instance = game_object.AddComponent<T>();
                if (!_attr.AutoCreate || !Application.isPlaying) {
                    // This object is a helper, not for general purpose. So hide it
                    game_object.hideFlags = _hideFlags;
                    game_object.SetActive(false);
                    _instance.hideFlags = _hideFlags;
                    _instance.enabled = false;
                    is_hidden = true;
                } else {
                    if (_attr.DontDestroyOnLoad) DontDestroyOnLoad(game_object);
                }
            }
        }

        public static T Instance {
            get {
                if (applicationIsQuitting) {
                    // In play mode nothing is handed out after quitting. Outside play mode the
                    // flag is cleared so editor use can go on.
                    if (Application.isPlaying)
                        return null;
                    applicationIsQuitting = false;
                }

                lock (_lock) {
                    if (_attr == null) InitAttr();
                    if (_instance == null) InitInstance();
                    // The hidden helper stays in _instance so later reads do not create another
                    // object, but callers still see null.
                    return is_hidden ? null : _instance;
                }
            }
            protected set {
                if (applicationIsQuitting) {
                    if (Application.isPlaying)
                        return;
                    applicationIsQuitting = false;
                }

                lock (_lock) {
                    // Ignores a null assignment while the hidden helper is cached, so that helper
                    // stays in place.
                    if (value == null && is_hidden) return;

                    _instance = value;
                    is_hidden = false;
                }
            }
        }

        void Awake() {
            // Any component of this type that wakes or is enabled replaces the current instance,
            // including a hidden helper.
            Instance = GetComponent<T>();
        }

        void OnEnable() {
            Instance = GetComponent<T>();
        }

        void OnApplicationQuit() {
            applicationIsQuitting = true;
        }
    }

    /// <summary>
    /// Attributes of MonoBehaviour Singleton
    /// </summary>
    [AttributeUsage(System.AttributeTargets.Class)]
    public class MonoBehaviourSingletonAttribute : System.Attribute {

        /* Determine if the only active object can be used as Singleton */
        public bool OnlyActive { get; private set; }

        /* Determine if the Singleton will be auto-created when it is not found */
        public bool AutoCreate { get; private set; }

        /* Determine if the Singleton will be persistent cross scenes */
        public bool DontDestroyOnLoad { get; private set; }

        public MonoBehaviourSingletonAttribute(
            bool only_active = false,
            bool auto_create = false,
            bool dont_destroy_on_load = false
        ) {
            OnlyActive = only_active;
            AutoCreate = auto_create;
            DontDestroyOnLoad = dont_destroy_on_load;

            // The attribute is built when GetCustomAttributes runs. Outside play mode it therefore
            // turns off auto-creation and persistence across scenes for as long as the cached copy
            // is used.
            if (!Application.isPlaying) {
                AutoCreate = false;
                DontDestroyOnLoad = false;
            }
        }
    }
}
