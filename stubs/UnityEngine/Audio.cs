// Stand-in for Unity's audio: silent. An AudioSource keeps clip, volume, loop, time and isPlaying (it stops
// at the clip's end), and prints one line for each Play.
namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic, Linear, Custom }

    public sealed class AudioClip : Object
    {
        internal float _length;
        public int frequency = 44100, channels = 1;
        public float length { get { return _length; } }
        public int samples { get { return (int)(_length * frequency); } }

        // reads the length from a RIFF/WAVE header
        internal static AudioClip FromWav(string name, byte[] d)
        {
            var clip = new AudioClip { name = name };
            int i = 12, byteRate = 0;
            while (i + 8 <= d.Length)
            {
                string id = System.Text.Encoding.ASCII.GetString(d, i, 4);
                int size = System.BitConverter.ToInt32(d, i + 4);
                if (id == "fmt ")
                {
                    clip.channels = System.BitConverter.ToInt16(d, i + 10);
                    clip.frequency = System.BitConverter.ToInt32(d, i + 12);
                    byteRate = System.BitConverter.ToInt32(d, i + 16);
                }
                else if (id == "data" && byteRate > 0) clip._length = (float)size / byteRate;
                i += 8 + size + (size & 1);
            }
            return clip;
        }
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f, pitch = 1f, minDistance = 1f, maxDistance = 500f, spatialBlend, panStereo;
        public bool loop, mute, playOnAwake = true, ignoreListenerVolume;
        public int priority = 128;
        public AudioRolloffMode rolloffMode = AudioRolloffMode.Logarithmic;
        [System.NonSerialized] bool _playing, _paused;
        [System.NonSerialized] float _time;

        public bool isPlaying { get { return _playing && !_paused; } }
        public float time { get { return _time; } set { _time = value; } }

        public void Play()
        {
            // The source's enabled state is not checked, so a disabled source still plays and
            // prints. Unity refuses with a "Can not play a disabled audio source" warning.
            if (clip == null) return;
            Debug.Log("[Audio] " + (StandIn.Host.AssetPath(clip) ?? clip.name) + " on '" + name + "' volume " + volume.ToString("0.##", Mathf.Inv) + (loop ? " loop" : ""));
            _playing = true; _paused = false; _time = 0;
            if (!Engine.PlayingAudio.Contains(this)) Engine.PlayingAudio.Add(this);
        }
        public void PlayOneShot(AudioClip c) { PlayOneShot(c, 1f); }
        /// <summary>
        /// A one-shot only prints its line and leaves isPlaying and PlayingAudio untouched. In
        /// Unity, isPlaying is true while a one-shot sounds.
        /// </summary>
        public void PlayOneShot(AudioClip c, float volumeScale)
        {
            if (c != null) Debug.Log("[Audio] " + (StandIn.Host.AssetPath(c) ?? c.name) + " on '" + name + "' volume " + (volume * volumeScale).ToString("0.##", Mathf.Inv) + " one shot");
        }
        public void Stop() { _playing = false; _paused = false; _time = 0; Engine.PlayingAudio.Remove(this); }
        public void Pause() { _paused = true; }
        public void UnPause() { _paused = false; }

        internal void Tick(float dt)
        {
            if (!_playing || _paused || clip == null) return;
            _time += dt * pitch;
            if (_time >= clip.length)
            {
                if (loop && clip.length > 0) _time %= clip.length;
                else Stop();
            }
        }

        internal override void OnEngineEnable() { if (playOnAwake && clip != null) Play(); }
        internal override void OnEngineDisable() { Stop(); }
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume = 1f;
        public static bool pause;
    }
}
