using UnityEngine;


namespace EngineObjects
{
public class SoundObject
{
    public class SoundInfo
    {
        public AudioSource source;
    }

    // plays a sound from Resources once, on an object of its own that goes when the sound ends
    public static AudioClip PlaySound(string PathToSound)
    {
        AudioClip aClip = Resources.Load(PathToSound) as AudioClip;
        if (aClip == null)
            return null;

        GameObject gObj = new GameObject(aClip.name);
        SoundInfo SndInfo = new SoundInfo();
        SndInfo.source = gObj.AddComponent<AudioSource>();
        SndInfo.source.clip = aClip;
        SndInfo.source.Play();

        Object.Destroy(gObj, aClip.length);
        return aClip;
    }
}
}
