// Part of the engine's stand-in (UnityEngine): the legacy Animation component and the Animator, as
// bookkeeping of clips, states and parameters; nothing is animated.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
    }

    [System.Serializable]
    public class AnimationState
    {
        internal AnimationState() { speed = 1f; }

        public string name { get; set; }
        public AnimationClip clip { get; internal set; }
        public float speed { get; set; }
        public bool enabled { get; set; }
    }

    public class Animation : Behaviour, IEnumerable
    {
        [SerializeField] List<AnimationState> m_States = new List<AnimationState>();

        public AnimationState this[string name]
        {
            get
            {
                foreach (AnimationState s in m_States) if (s.name == name) return s;
                return null;
            }
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            AnimationState s = this[newName];
            if (s != null) m_States.Remove(s);
            m_States.Add(new AnimationState { name = newName, clip = clip });
        }

        public int GetClipCount() { return m_States.Count; }

        public IEnumerator GetEnumerator() { return new List<AnimationState>(m_States).GetEnumerator(); }

        /// <summary>
        /// Stays true until another Play, as nothing advances; in Unity a non-looping clip stops at
        /// its end.
        /// </summary>
        public bool isPlaying
        {
            get
            {
                foreach (AnimationState s in m_States) if (s.enabled) return true;
                return false;
            }
        }

        // Playing a state makes it the only one that runs; an unknown name plays nothing.
        public bool Play(string animation)
        {
            AnimationState target = this[animation];
            if (target == null) return false;
            foreach (AnimationState s in m_States) s.enabled = false;
            target.enabled = true;
            return true;
        }

        /// <summary>
        /// Switches at once; Unity fades over 0.3 seconds by default.
        /// </summary>
        public void CrossFade(string animation) { Play(animation); }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        readonly Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();
        readonly HashSet<string> m_Triggers = new HashSet<string>();

        // There are no states to move between.
        public void Play(string stateName) { }
        public void CrossFade(string stateName, float transitionDuration) { }

        public void SetFloat(string name, float value) { m_Floats[name] = value; }
        public float GetFloat(string name) { float v; return m_Floats.TryGetValue(name, out v) ? v : 0f; }
        public void SetBool(string name, bool value) { m_Bools[name] = value; }
        public bool GetBool(string name) { bool v; return m_Bools.TryGetValue(name, out v) && v; }
        /// <summary>
        /// Never consumed here; Unity clears a trigger once a transition uses it.
        /// </summary>
        public void SetTrigger(string name) { m_Triggers.Add(name); }
    }
}
