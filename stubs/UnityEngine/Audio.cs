// Stand-in for the Unity engine's audio: a device is not rebuilt; sources keep what plays, where and how loud.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        /// <summary>A placeholder clip's length in seconds (stand-in API: settable).</summary>
        public float length { get; set; } = 1f;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public float spatialBlend;
        float m_startedAt = -1f;
        /// <summary>Stand-in API: the clip last played once with PlayOneShot.</summary>
        public AudioClip LastOneShot { get; private set; }
        public bool isPlaying => m_startedAt >= 0 && clip != null && (loop || Time.time - m_startedAt < clip.length / System.Math.Max(0.01f, System.Math.Abs(pitch)));
        public void Play() { m_startedAt = Time.time; }
        public void Stop() { m_startedAt = -1f; }
        public void PlayOneShot(AudioClip c) { LastOneShot = c; }
    }
}
