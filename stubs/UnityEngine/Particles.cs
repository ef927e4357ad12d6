// Stand-in for the Unity engine's ParticleSystem: it draws nothing; playing is state a check can read.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        bool m_playing;
        public bool isPlaying => m_playing;
        public void Play() { m_playing = true; }
        public void Stop() { m_playing = false; }
    }
}
