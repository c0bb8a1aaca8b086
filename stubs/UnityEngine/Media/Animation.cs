// Stand-in for Unity's Animation, AnimationClip, Animator and AnimatorStateInfo (engine not available here): nothing moves; they report what they were told to play.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        /// <summary>Length in seconds (settable here so the host can make placeholder clips).</summary>
        public float length = 1f;
    }

    /// <summary>Legacy animation: holds named clips and the name of the one playing.</summary>
    public class Animation : Behaviour
    {
        public AnimationClip clip;

        private Dictionary<string, AnimationClip> m_clips = new Dictionary<string, AnimationClip>();
        private string m_playing;

        public void AddClip(AnimationClip clip, string newName)
        {
            m_clips[newName] = clip;
        }

        public AnimationClip GetClip(string name)
        {
            AnimationClip c;
            return m_clips.TryGetValue(name, out c) ? c : null;
        }

        public bool Play()
        {
            if (clip == null)
            {
                return false;
            }
            m_playing = clip.name;
            return true;
        }

        public bool Play(string animation)
        {
            if (!m_clips.ContainsKey(animation))
            {
                return false;
            }
            m_playing = animation;
            return true;
        }

        public void CrossFade(string animation, float fadeLength = 0.3f, PlayMode mode = PlayMode.StopSameLayer)
        {
            Play(animation);
        }

        public void Stop()
        {
            m_playing = null;
        }
    }

    public struct AnimatorStateInfo
    {
        internal string m_name;

        /// <summary>Whole part: completed plays; fraction: progress through the state.</summary>
        public float normalizedTime { get; internal set; }

        public bool IsName(string name)
        {
            return m_name == name;
        }
    }

    /// <summary>
    /// Plays named states. The host describes states with AddState (length, the state that follows when it ends,
    /// named events at normalised times sent to the GameObject with SendMessage). The first state added is entered
    /// at once. A state never added lasts 1 s and stays.
    /// </summary>
    public class Animator : Behaviour
    {
        public class State
        {
            public float length = 1f;
            public string next;
            public List<KeyValuePair<float, string>> events = new List<KeyValuePair<float, string>>();

            public State AddEvent(float normalizedTime, string functionName)
            {
                events.Add(new KeyValuePair<float, string>(normalizedTime, functionName));
                return this;
            }
        }

        public float speed = 1f;

        private Dictionary<string, State> m_states = new Dictionary<string, State>();
        private string m_current;
        private float m_time;

        public State AddState(string name, float length, string next = null)
        {
            State s = new State { length = length, next = next };
            m_states[name] = s;
            if (m_current == null)
            {
                Play(name);
            }
            return s;
        }

        public void Play(string stateName)
        {
            if (stateName != m_current)
            {
                m_current = stateName;
                m_time = 0f;
            }
        }

        /// <summary>Plays the state of that name if the host added one.</summary>
        public void SetTrigger(string name)
        {
            if (m_states.ContainsKey(name))
            {
                Play(name);
            }
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { m_name = m_current, normalizedTime = m_time };
        }

        internal override void OnEngineUpdate()
        {
            if (m_current == null)
            {
                return;
            }
            string current = m_current;
            State s;
            if (!m_states.TryGetValue(current, out s))
            {
                s = new State();
            }
            float prev = m_time;
            m_time += Time.deltaTime * speed / Mathf.Max(s.length, 0.0001f);
            bool ends = m_time >= 1f && s.next != null;
            foreach (KeyValuePair<float, string> e in s.events.ToArray())
            {
                if (e.Key >= prev && (e.Key < m_time || ends && e.Key <= 1f))
                {
                    gameObject.SendMessage(e.Value, SendMessageOptions.DontRequireReceiver);
                    if (m_current != current)
                    {
                        return;
                    }
                }
            }
            if (ends)
            {
                m_current = null;
                Play(s.next);
            }
        }
    }
}
