// Stand-in for the Unity engine's Animator: a store of parameters the code sets and reads, and the clips
// the host gives it (AnimationClip with its AnimationEvents), which send their events as they play.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object { }

    /// <summary>A clip as far as it is played here: its length and its events.</summary>
    public class AnimationClip : Object
    {
        /// <summary>Seconds; stand-in API: set by the host (the clip's curves are not kept).</summary>
        public float length { get; set; }
        public AnimationEvent[] events { get; set; } = new AnimationEvent[0];
        public void AddEvent(AnimationEvent evt) => events = events.Concat(new[] { evt }).ToArray();
    }

    /// <summary>
    /// A message the clip sends to its Animator's object at its time: with the string as argument, else
    /// the int when it is not 0, else none (a receiver's parameter then gets its default, as for the left foot's 0).
    /// </summary>
    public class AnimationEvent
    {
        public float time { get; set; }
        public string functionName { get; set; }
        public string stringParameter { get; set; }
        public int intParameter { get; set; }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> m_parameters = new Dictionary<string, object>();
        List<(string parameter, AnimationClip clip)> m_clips = new List<(string, AnimationClip)>();
        (string parameter, AnimationClip clip) m_playing;
        float m_clipTime;
        public RuntimeAnimatorController runtimeAnimatorController;
        public bool applyRootMotion;
        public float speed = 1f;
        /// <summary>Stand-in API: set by the host as the clip's root motion for this frame.</summary>
        public Vector3 deltaPosition { get; set; }
        /// <summary>Stand-in API: set by the host as the clip's root rotation for this frame.</summary>
        public Quaternion deltaRotation { get; set; } = Quaternion.identity;

        public void SetBool(string name, bool value) => m_parameters[name] = value;
        public bool GetBool(string name) => m_parameters.TryGetValue(name, out object v) && v is bool b && b;
        public void SetFloat(string name, float value) => m_parameters[name] = value;
        public float GetFloat(string name) => m_parameters.TryGetValue(name, out object v) && v is float f ? f : 0f;
        public void SetInteger(string name, int value) => m_parameters[name] = value;
        public int GetInteger(string name) => m_parameters.TryGetValue(name, out object v) && v is int i ? i : 0;
        /// <summary>A trigger stays set until the code resets it (no state machine consumes it here).</summary>
        public void SetTrigger(string name) => m_parameters[name] = true;
        public void ResetTrigger(string name) => m_parameters[name] = false;
        public bool IsTriggerSet(string name) => GetBool(name);

        /// <summary>
        /// Stand-in API: gives the controller a clip that starts when its parameter (a trigger or a
        /// bool) is set and no clip plays. It plays in game time at the Animator's speed, sends its
        /// events at their times and, at its length, ends and resets the parameter.
        /// </summary>
        public void AddClip(string parameter, AnimationClip clip) => m_clips.Add((parameter, clip));

        /// <summary>As the engine does by default: a disabled Animator drops its state and parameters.</summary>
        void OnDisable()
        {
            m_parameters.Clear();
            m_playing = default;
        }

        /// <summary>Run by the host each frame after Update, as the engine evaluates its animators.</summary>
        internal void PlayClips(float deltaTime)
        {
            if (m_playing.clip == null)
            {
                m_playing = m_clips.FirstOrDefault(c => GetBool(c.parameter));
                m_clipTime = 0f;
            }
            if (m_playing.clip == null) return;
            AnimationClip clip = m_playing.clip;
            float from = m_clipTime;
            m_clipTime += deltaTime * speed;
            foreach (AnimationEvent e in clip.events.Where(e => e.time >= from && e.time < m_clipTime && e.time < clip.length).ToList())
            {
                SendMessage(e.functionName, e.stringParameter ?? (e.intParameter != 0 ? (object)e.intParameter : null), SendMessageOptions.DontRequireReceiver);
            }
            // An event may have disabled the Animator, which dropped the clip.
            if (m_playing.clip == clip && m_clipTime >= clip.length)
            {
                m_parameters[m_playing.parameter] = false;
                m_playing = default;
            }
        }
    }
}
