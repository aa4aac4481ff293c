/*
 * Static helpers for short sounds. Click plays a shared source kept in a static field; the first
 * time, that source is found on, or created with, a persistent "_auto_AudioClick" object whose
 * clip is loaded from the Resources path in the UI settings. Play puts any clip on a given object
 * or on a new child of the main camera, sets pitch and loop, and can destroy the object once the
 * clip's length has passed.
 */
using UnityEngine;

public static class MgAudioHelper {
    #region AudioClick

    /// <summary>
    /// Click re-initialises whenever this is null, and Unity's null check also counts a destroyed
    /// source as null.
    /// </summary>
    private static AudioSource _audioSourceClick = null;

    private const string defAudioObjectName = "_auto_AudioClick";
    /// <summary>
    /// An empty clip path falls back to the UI settings' UriClick. An existing object with this
    /// name is reused as it is, keeping its clip and settings. A new one gets linear rolloff over
    /// 1,000,000 units so distance barely lowers the volume.
    /// </summary>
    private static bool _InitAudioClick(string audioObjectName = defAudioObjectName, string audioClip = "") {
        if(string.IsNullOrEmpty(audioClip)) {
            audioClip = AppSettings.Instance.UI.UriClick;
        }

        GameObject prefab = GameObject.Find(audioObjectName);
        if(prefab == null) {
            prefab = new GameObject(audioObjectName, typeof(AudioSource));
            Object.DontDestroyOnLoad(prefab);

            _audioSourceClick = prefab.GetComponent<AudioSource>();
            _audioSourceClick.playOnAwake = false;
            _audioSourceClick.rolloffMode = AudioRolloffMode.Linear;
            _audioSourceClick.maxDistance = 1000000;
            
            _audioSourceClick.clip = Resources.Load(audioClip) as AudioClip;
        } else {
            _audioSourceClick = prefab.GetComponent<AudioSource>();
        }
        return _audioSourceClick != null;
    }

    /// <summary>
    /// A passed object supplies the source, which is null, and the result false, if it has no
    /// AudioSource; otherwise the default click object is used.
    /// </summary>
    public static bool InitAudioClick(GameObject audioObject) {
        if(audioObject) {
            _audioSourceClick = audioObject.GetComponent<AudioSource>();
        } else {
            _InitAudioClick(defAudioObjectName, string.Empty);
        }
        return _audioSourceClick != null;
    }

    public static void ResetAudioClick() {
        _audioSourceClick = null;
    }

    /// <summary>
    /// Sets volume on the shared source every call, so the last volume given persists; nothing
    /// plays if initialisation found no source.
    /// </summary>
    public static void Click(float volume = 1, GameObject audioObject = null) {
        bool isDone = true;
        if(!_audioSourceClick) {
            isDone = MgAudioHelper.InitAudioClick(audioObject);
        }
        if(isDone) {
            _audioSourceClick.volume = volume;
            _audioSourceClick.Play();
        }
    }
    #endregion

    /// <summary>
    /// Returns null for a null clip, or when no object was given and there is no main camera.
    /// </summary>
    public static AudioSource Play(AudioClip clip, float volume = 1, bool loop = false, float speed = 1, bool autoDestroy = true, GameObject audioObject = null, float maxDistance = 1000000) {
        if(clip == null) {
            return null;
        }
        
        if(!audioObject) {
            Camera _cameraMain = Camera.main;
            if(_cameraMain == null) {
                return null;
            }

            audioObject = new GameObject("_auto__audio_" + clip.name);
            audioObject.transform.parent = _cameraMain.transform;
            audioObject.transform.localPosition = Vector3.zero;
            audioObject.transform.localScale = Vector3.one;
            audioObject.transform.localRotation = Quaternion.identity;
        }

        AudioSource audioSource = audioObject.GetComponent<AudioSource>();
        if(audioSource == null) {
            // Rolloff and maxDistance are set only on a newly added source, so an existing source
            // ignores the maxDistance argument.
            audioObject.AddComponent<AudioSource>();
            audioSource = audioObject.GetComponent<AudioSource>();
            
            audioSource.playOnAwake = false;
            audioSource.rolloffMode = AudioRolloffMode.Linear;
            audioSource.maxDistance = maxDistance;
        }

        audioSource.clip = clip;
        audioSource.volume = volume;
        // Playback length scales inversely with pitch. For example, a 2 s clip at speed 2 lasts 1
        // s, and the object is destroyed after 1.2 s.
        float time = clip.length/speed;

        audioSource.loop = loop;
        audioSource.pitch = speed;

        // Destroys the whole audioObject, including one the caller passed in. It is timed to a
        // single clip length, so a looping sound is also cut off then.
        if(autoDestroy) {
            Object.Destroy(audioObject, time + 0.2f);
        }
        audioSource.Play();

        return audioSource;
    }
}
