// Stand-in for the Unity engine's audio: a device is not rebuilt; sources keep what plays, where and how loud.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        /// <summary>A placeholder clip's length in seconds (stand-in API: settable).</summary>
        public float length { get; set; } = 1f;
        public int samples => (int)(length * frequency);
        public int frequency => 44100;
        public int channels => 1;
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool playOnAwake = true;
        public bool mute;
        public float spatialBlend;
        public float minDistance = 1f, maxDistance = 500f;
        public float time { get; set; }
        float m_startedAt = -1f;
        /// <summary>Stand-in API: the clip last played once with PlayOneShot.</summary>
        public AudioClip LastOneShot { get; private set; }
        public bool isPlaying => m_startedAt >= 0 && clip != null && (loop || Time.time - m_startedAt < clip.length / System.Math.Max(0.01f, System.Math.Abs(pitch)));
        public void Play() { m_startedAt = Time.time; }
        public void Play(ulong delay) => Play();
        public void PlayDelayed(float delay) => Play();
        public void Stop() { m_startedAt = -1f; }
        public void Pause() { }
        public void UnPause() { }
        public void PlayOneShot(AudioClip c) { LastOneShot = c; }
        public void PlayOneShot(AudioClip c, float volumeScale) { LastOneShot = c; }
        public static void PlayClipAtPoint(AudioClip c, Vector3 position, float volume = 1f) { }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }
}
