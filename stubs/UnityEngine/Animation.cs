// Stand-in for the Unity engine's Animator: a store of parameters the code sets and reads, and the clips
// the host gives it (AnimationClip with its AnimationEvents), which send their events as they play.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object { }

    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
    }

    public struct AnimatorStateInfo
    {
        public int fullPathHash, shortNameHash;
        public float normalizedTime, length;
        public bool IsName(string name) => Animator.StringToHash(name) == shortNameHash;
        public bool IsTag(string tag) => false;
    }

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

    public enum AvatarIKGoal { LeftFoot, RightFoot, LeftHand, RightHand }
    public enum HumanBodyBones { Hips, LeftUpperLeg, RightUpperLeg, LeftLowerLeg, RightLowerLeg, LeftFoot, RightFoot, Spine, Chest, Neck, Head, LeftShoulder, RightShoulder, LeftUpperArm, RightUpperArm, LeftLowerArm, RightLowerArm, LeftHand, RightHand, Jaw = 54 }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> m_parameters = new Dictionary<string, object>();
        readonly List<(string parameter, AnimationClip clip)> m_clips = new List<(string, AnimationClip)>();
        (string parameter, AnimationClip clip) m_playing;
        float m_clipTime;
        public RuntimeAnimatorController runtimeAnimatorController;
        public bool applyRootMotion;
        public float speed = 1f;
        /// <summary>Stand-in API: set by the host as the clip's root motion for this frame.</summary>
        public Vector3 deltaPosition { get; set; }
        /// <summary>Stand-in API: set by the host as the clip's root rotation for this frame.</summary>
        public Quaternion deltaRotation { get; set; } = Quaternion.identity;
        public Avatar avatar { get; set; }
        public bool isHuman => avatar != null;
        public bool isInitialized => true;

        public static int StringToHash(string name) => name.GetHashCode();

        public void SetBool(string name, bool value) => m_parameters[name] = value;
        public bool GetBool(string name) => m_parameters.TryGetValue(name, out object v) && v is bool b && b;
        public void SetFloat(string name, float value) => m_parameters[name] = value;
        public void SetFloat(string name, float value, float dampTime, float deltaTime) => m_parameters[name] = value;
        public float GetFloat(string name) => m_parameters.TryGetValue(name, out object v) && v is float f ? f : 0f;
        public void SetInteger(string name, int value) => m_parameters[name] = value;
        public int GetInteger(string name) => m_parameters.TryGetValue(name, out object v) && v is int i ? i : 0;
        /// <summary>A trigger stays set until the code resets it (no state machine consumes it here).</summary>
        public void SetTrigger(string name) => m_parameters[name] = true;
        public void ResetTrigger(string name) => m_parameters[name] = false;
        public bool IsTriggerSet(string name) => GetBool(name);
        public void Play(string state, int layer = -1, float normalizedTime = 0) => m_parameters["@state"] = state;
        public void CrossFade(string state, float duration, int layer = -1) => Play(state);
        public void Rebind() => m_parameters.Clear();
        public void Update(float deltaTime) { }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) =>
            new AnimatorStateInfo { shortNameHash = m_parameters.TryGetValue("@state", out object s) ? StringToHash((string)s) : 0 };
        public Transform GetBoneTransform(HumanBodyBones bone) => null;
        public void SetLayerWeight(int layer, float weight) { }
        public void SetIKPosition(AvatarIKGoal goal, Vector3 p) { }
        public void SetIKPositionWeight(AvatarIKGoal goal, float w) { }
        public void SetLookAtPosition(Vector3 p) { }
        public void SetLookAtWeight(float w) { }

        /// <summary>
        /// Stand-in API: gives the controller a clip that starts when its parameter (a trigger or a
        /// bool) is set and no clip plays. It plays in game time at the Animator's speed, sends its
        /// events at their times and, at its length, ends and resets the parameter.
        /// </summary>
        public void AddClip(string parameter, AnimationClip clip) => m_clips.Add((parameter, clip));

        /// <summary>Run by the host each frame after Update, as the engine evaluates its animators.</summary>
        internal void PlayClips(float deltaTime)
        {
            if (m_playing.clip == null)
            {
                m_playing = m_clips.FirstOrDefault(c => GetBool(c.parameter));
                m_clipTime = 0f;
            }
            if (m_playing.clip == null) return;
            float from = m_clipTime;
            m_clipTime += deltaTime * speed;
            foreach (AnimationEvent e in m_playing.clip.events.Where(e => e.time >= from && e.time < m_clipTime && e.time < m_playing.clip.length))
            {
                SendMessage(e.functionName, e.stringParameter ?? (e.intParameter != 0 ? (object)e.intParameter : null), SendMessageOptions.DontRequireReceiver);
            }
            if (m_clipTime >= m_playing.clip.length)
            {
                m_parameters[m_playing.parameter] = false;
                m_playing = default;
            }
        }
    }

    public class Avatar : Object { }
}
