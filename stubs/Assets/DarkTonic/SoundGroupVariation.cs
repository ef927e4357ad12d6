// Stand-in for Master Audio's variation (DarkTonic): one voice of a sound group. Its AudioSource holds
// what plays, where and how loud; the sound ends after the clip's length in game time.
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    /// <summary>
    /// A voice of its parent MasterAudioGroup, named after its GameObject. The AudioSource's clip,
    /// volume and pitch as the scene sets them are the voice's own.
    /// </summary>
    [RequireComponent(typeof(AudioSource))]
    public class SoundGroupVariation : MonoBehaviour
    {
        private AudioSource m_audio;
        private bool m_hasBase;
        private float m_baseVolume;
        private float m_basePitch;
        private float m_volumePercentage = 1f;
        private float m_fade = 1f;
        private float m_fadeSpeed;
        private float m_startTime;
        private bool m_waiting;
        private bool m_busy;
        private Transform m_follow;

        /// <summary>
        /// Raised once when the current sound ends, on its own or stopped; its listeners are then dropped.
        /// </summary>
        public event System.Action SoundFinished;

        public AudioSource VarAudio
        {
            get
            {
                if (m_audio == null)
                {
                    m_audio = GetComponent<AudioSource>();
                }
                return m_audio;
            }
        }

        public bool AudioLoops
        {
            get { return VarAudio.loop; }
        }

        /// <summary>
        /// True from the play until the sound ends, delay included.
        /// </summary>
        internal bool IsBusy
        {
            get { return m_busy; }
        }

        /// <summary>
        /// Starts a sound after the delay: 2D without a position, else at the position, following the
        /// transform when one is given.
        /// </summary>
        internal void Play(float volumePercentage, float? pitch, float delay, Vector3? position, Transform follow)
        {
            if (!m_hasBase)
            {
                m_baseVolume = VarAudio.volume;
                m_basePitch = VarAudio.pitch;
                m_hasBase = true;
            }
            m_busy = true;
            m_volumePercentage = volumePercentage;
            m_fade = 1f;
            m_fadeSpeed = 0f;
            m_follow = follow;
            VarAudio.pitch = pitch ?? m_basePitch;
            VarAudio.spatialBlend = position.HasValue ? 1f : 0f;
            if (position.HasValue)
            {
                transform.position = position.Value;
            }
            RefreshVolume();
            m_startTime = Time.time + delay;
            m_waiting = delay > 0f;
            if (!m_waiting)
            {
                VarAudio.Play();
            }
        }

        /// <summary>
        /// Stops the sound now. SoundFinished is raised unless skipFinishedEvent (the meaning of the
        /// flag is a guess; the caller passes false).
        /// </summary>
        public void Stop(bool skipFinishedEvent)
        {
            if (m_busy)
            {
                End(!skipFinishedEvent);
            }
        }

        /// <summary>
        /// Fades the sound out evenly over the given game time, then stops it.
        /// </summary>
        public void FadeOutNow(float fadeTime)
        {
            if (!m_busy)
            {
                return;
            }
            if (fadeTime > 0f)
            {
                m_fadeSpeed = m_fade / fadeTime;
            }
            else
            {
                End(true);
            }
        }

        /// <summary>
        /// Volume = the voice's own × the play's percentage × the group's × its bus's × the fade.
        /// </summary>
        internal void RefreshVolume()
        {
            if (m_busy)
            {
                MasterAudioGroup group = GetComponentInParent<MasterAudioGroup>();
                VarAudio.volume = m_baseVolume * m_volumePercentage * group.groupVolume * MasterAudio.BusVolume(group.busName) * m_fade;
            }
        }

        private void Update()
        {
            if (!m_busy)
            {
                return;
            }
            if (m_follow != null)
            {
                transform.position = m_follow.position;
            }
            if (m_waiting)
            {
                if (Time.time >= m_startTime)
                {
                    m_waiting = false;
                    VarAudio.Play();
                }
                return;
            }
            if (m_fadeSpeed > 0f)
            {
                m_fade = Mathf.Max(0f, m_fade - m_fadeSpeed * Time.deltaTime);
                RefreshVolume();
                if (m_fade <= 0f)
                {
                    End(true);
                    return;
                }
            }
            if (!VarAudio.isPlaying)
            {
                End(true);
            }
        }

        private void End(bool raiseFinished)
        {
            VarAudio.Stop();
            m_busy = false;
            m_waiting = false;
            m_follow = null;
            m_fadeSpeed = 0f;
            System.Action finished = SoundFinished;
            SoundFinished = null;
            if (raiseFinished && finished != null)
            {
                finished();
            }
        }
    }
}
