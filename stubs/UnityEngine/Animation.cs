// Stand-in for the Unity engine (not the real engine): Animation keeps its named clips' states and which one
// plays; a state's time and the playing check follow the game clock (Time.time). Nothing moves.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Animation : Behaviour, IEnumerable
    {
        List<AnimationState> m_states = new List<AnimationState>();

        public AnimationCullingType cullingType { get; set; } = AnimationCullingType.BasedOnRenderers;

        // The state of the clip of that name, or null when the animation has no such clip.
        public AnimationState this[string name]
        {
            get
            {
                foreach (AnimationState s in m_states)
                    if (s.name == name) return s;
                return null;
            }
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            AnimationState s = this[newName];
            if (s == null) m_states.Add(s = new AnimationState(newName));
            s.clip = clip;
        }

        public bool Play(string animation)
        {
            AnimationState target = this[animation];
            if (target == null) return false;
            foreach (AnimationState s in m_states) s.enabled = s == target;
            target.time = 0f;
            return true;
        }

        // Blending is drawing work; the named clip simply becomes the playing one.
        public void CrossFade(string animation) { Play(animation); }

        public bool IsPlaying(string name)
        {
            AnimationState s = this[name];
            return s != null && s.IsRunning;
        }

        public void Stop()
        {
            foreach (AnimationState s in m_states) s.enabled = false;
        }

        internal override void OnCloned()
        {
            for (int i = 0; i < m_states.Count; i++) m_states[i] = (AnimationState)m_states[i].MemberwiseCopy();
        }

        public IEnumerator GetEnumerator() { return new List<AnimationState>(m_states).GetEnumerator(); }
    }

    public sealed class AnimationState
    {
        float m_startTime;
        float m_speed = 1f;
        float m_time;

        internal AnimationState(string name) { this.name = name; }

        internal object MemberwiseCopy() { return MemberwiseClone(); }

        public string name { get; private set; }
        public AnimationClip clip { get; internal set; }
        public bool enabled { get; set; }
        public WrapMode wrapMode { get; set; } = WrapMode.Default;
        public float length { get { return clip != null ? clip.length : 0f; } }

        // The clip's time: set from the game clock while it plays.
        public float time
        {
            get { return enabled ? m_time + (Time.time - m_startTime) * m_speed : m_time; }
            set { m_time = value; m_startTime = Time.time; }
        }

        public float speed
        {
            get { return m_speed; }
            set { m_time = time; m_startTime = Time.time; m_speed = value; }
        }

        internal bool IsRunning
        {
            get { return enabled && (wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong || time < length); }
        }
    }

    public sealed class AnimationClip : Object
    {
        public float length { get; set; }
        public WrapMode wrapMode { get; set; }
    }

    public enum AnimationCullingType
    {
        AlwaysAnimate = 0,
        BasedOnRenderers = 1,
    }

    public enum WrapMode
    {
        Default = 0,
        Once = 1,
        Clamp = 1,
        Loop = 2,
        PingPong = 4,
        ClampForever = 8,
    }
}
