// Stand-in for the Unity engine's ParticleSystem: it draws nothing; playing is state a check can read.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public float duration = 1f;
        public bool loop;
        bool m_playing;
        public bool isPlaying => m_playing;
        public bool isStopped => !m_playing;
        public bool IsAlive() => m_playing;
        public void Play() { m_playing = true; }
        public void Play(bool withChildren) => Play();
        public void Stop() { m_playing = false; }
        public void Stop(bool withChildren) => Stop();
        public void Clear() { }
        public void Emit(int count) { }
        public void Simulate(float t) { }
    }
}
