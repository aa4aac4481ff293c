// Stand-in for ClockStone Audio Toolkit's AudioController: named categories with a live Volume, audio items
// (an id bound to a clip), and playing/stopping (with fade-out) by id on a hidden persistent GameObject.
using System.Collections.Generic;
using UnityEngine;

public class AudioCategory
{
    internal readonly string name;
    float _volume = 1f;
    internal AudioCategory(string name) { this.name = name; }

    // changing it changes the volume of the category's playing sounds at once (HOTween tweens it by name)
    public float Volume
    {
        get { return _volume; }
        set { _volume = value; AudioController.ApplyVolumes(this); }
    }
}

public class AudioItem
{
    internal readonly string audioID;
    internal AudioClip clip;
    internal AudioCategory category;
    internal float volume = 1f;
    internal AudioItem(string audioID) { this.audioID = audioID; }
}

// one playing sound: a child of the controller's object named after the audio id, with an AudioSource
public class AudioObject : MonoBehaviour
{
    internal AudioItem item;
    internal AudioSource source;
    float _fade = 1f, _fadeRate;

    internal bool playing { get { return source != null && source.isPlaying; } }

    internal void StartPlaying(AudioItem it)
    {
        item = it;
        _fade = 1f; _fadeRate = 0f;
        source.clip = it.clip;
        source.loop = false;
        source.pitch = 1f;
        ApplyVolume();
        source.Play();
    }

    internal void ApplyVolume()
    {
        float cat = item.category != null ? item.category.Volume : 1f;
        source.volume = Mathf.Clamp01(item.volume * cat * _fade);
    }

    internal void Stop(float fadeOut)
    {
        if (fadeOut <= 0f) { StopNow(); return; }
        _fadeRate = Mathf.Max(_fadeRate, _fade / fadeOut);
    }

    void StopNow()
    {
        _fade = 1f; _fadeRate = 0f;
        if (source != null) source.Stop();
    }

    void Update()
    {
        if (_fadeRate <= 0f) return;
        if (!playing) { _fade = 1f; _fadeRate = 0f; return; }
        _fade -= _fadeRate * Time.deltaTime;
        if (_fade <= 0f) StopNow();
        else ApplyVolume();
    }
}

public class AudioController : MonoBehaviour
{
    static AudioController _instance;
    static Dictionary<string, AudioCategory> _categories = new Dictionary<string, AudioCategory>();
    static Dictionary<string, AudioItem> _items = new Dictionary<string, AudioItem>();
    static List<AudioObject> _objects = new List<AudioObject>();
    static Dictionary<string, AudioCategory> Categories { get { return _categories ?? (_categories = new Dictionary<string, AudioCategory>()); } }
    static Dictionary<string, AudioItem> Items { get { return _items ?? (_items = new Dictionary<string, AudioItem>()); } }
    static List<AudioObject> Objects { get { return _objects ?? (_objects = new List<AudioObject>()); } }

    static AudioController Instance
    {
        get
        {
            if (_instance == null)
            {
                var go = new GameObject("_AudioController");
                go.hideFlags = HideFlags.HideInHierarchy;
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<AudioController>();
            }
            return _instance;
        }
    }

    // the live sounds of an id (objects destroyed with the controller's object are dropped)
    static List<AudioObject> Live(string audioID)
    {
        Objects.RemoveAll(o => o == null);
        return Objects.FindAll(o => o.item.audioID == audioID);
    }

    // a category name is created once; asking again returns the same category (with its items and Volume)
    public static AudioCategory NewCategory(string categoryName)
    {
        AudioCategory c;
        if (categoryName == null) categoryName = "";
        if (!Categories.TryGetValue(categoryName, out c)) Categories[categoryName] = c = new AudioCategory(categoryName);
        return c;
    }

    // registers audioID with the clip in the category; an id already registered gets the new clip and category
    public static AudioItem AddToCategory(AudioCategory category, AudioClip audioClip, string audioID)
    {
        if (audioID == null) { Debug.LogWarning("AudioController.AddToCategory: audioID is null"); return null; }
        AudioItem item;
        if (!Items.TryGetValue(audioID, out item)) Items[audioID] = item = new AudioItem(audioID);
        item.clip = audioClip;
        item.category = category;
        return item;
    }

    public static AudioItem GetAudioItem(string audioID)
    {
        AudioItem item;
        return audioID != null && Items.TryGetValue(audioID, out item) ? item : null;
    }

    public static AudioObject Play(string audioID)
    {
        var item = GetAudioItem(audioID);
        if (item == null) { Debug.LogWarning("Audio item with name '" + audioID + "' does not exist"); return null; }
        AudioObject obj = null;
        foreach (var o in Live(audioID)) if (!o.playing) { obj = o; break; }
        if (obj == null)
        {
            var go = new GameObject(audioID);
            go.transform.parent = Instance.transform;
            var src = go.AddComponent<AudioSource>();
            src.playOnAwake = false;
            obj = go.AddComponent<AudioObject>();
            obj.source = src;
            Objects.Add(obj);
        }
        obj.StartPlaying(item);
        return obj;
    }

    public static bool IsPlaying(string audioID)
    {
        foreach (var o in Live(audioID)) if (o.playing) return true;
        return false;
    }

    // stops every playing sound of the id: at once when fadeOutLength <= 0, else after fading to silence
    public static bool Stop(string audioID, float fadeOutLength)
    {
        bool any = false;
        foreach (var o in Live(audioID)) if (o.playing) { any = true; o.Stop(fadeOutLength); }
        return any;
    }

    internal static void ApplyVolumes(AudioCategory category)
    {
        Objects.RemoveAll(o => o == null);
        foreach (var o in Objects) if (o.item.category == category && o.playing) o.ApplyVolume();
    }
}
