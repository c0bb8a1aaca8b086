// Stand-in for Unity's Component, Behaviour, MonoBehaviour and coroutine types (engine not available here).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_gameObject;
        internal bool m_awoken;

        public GameObject gameObject { get { return m_gameObject; } }
        public Transform transform { get { return m_gameObject.transform; } }
        public string tag { get { return m_gameObject.tag; } }
        public override string name { get { return m_gameObject.name; } set { m_gameObject.name = value; } }

        public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() { return m_gameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return m_gameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return m_gameObject.GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_gameObject.GetComponentsInChildren<T>(includeInactive); }

        // Hooks for the other engine stand-ins (no reflection needed there).
        internal virtual void OnEngineAwake() { }
        internal virtual void OnEngineUpdate() { }
        internal virtual void OnEngineDestroy() { }

        internal virtual bool EngineEnabled { get { return true; } }
    }

    public class Behaviour : Component
    {
        internal bool m_enabled = true;
        internal bool m_enableSent;

        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (m_enabled == value) return;
                m_enabled = value;
                Engine.EnabledChanged(this);
            }
        }

        internal override bool EngineEnabled { get { return m_enabled; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(this, routine);
            Engine.s_coroutines.Add(c);
            c.Step();
            return c;
        }

        /// <summary>
        /// Only a Coroutine handle is accepted here. Unity's MonoBehaviour also has StopCoroutine
        /// overloads that take the IEnumerator or the method name.
        /// </summary>
        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.m_owner == this) routine.Stop();
        }


        public void StopAllCoroutines()
        {
            foreach (Coroutine c in Engine.s_coroutines)
            {
                if (c.m_owner == this) c.Stop();
            }
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_seconds;
        public WaitForSeconds(float seconds) { m_seconds = seconds; }
    }

    public class WaitForSecondsRealtime : YieldInstruction
    {
        internal float m_seconds;
        public WaitForSecondsRealtime(float time) { m_seconds = time; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_owner;
        internal List<IEnumerator> m_stack = new List<IEnumerator>();
        internal bool m_done;
        internal object m_wait;
        internal float m_until;
        internal int m_frame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_owner = owner;
            m_stack.Add(routine);
        }

        internal void Stop() { m_done = true; }

        // Can this coroutine go on now? endOfFrame: we are at the end-of-frame point.
        internal bool Ready(bool endOfFrame)
        {
            if (m_done) return false;
            if (m_wait is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame || Time.frameCount <= m_frame) return false;
            if (m_wait == null) return true;
            if (m_wait is WaitForSeconds) return Time.time >= m_until;
            if (m_wait is WaitForSecondsRealtime) return Time.realtimeSinceStartup >= m_until;
            if (m_wait is Coroutine) return ((Coroutine)m_wait).m_done;
            if (m_wait is AsyncOperation) return ((AsyncOperation)m_wait).isDone;
            return true;
        }

        internal void Step()
        {
            m_frame = Time.frameCount;
            while (!m_done)
            {
                IEnumerator top = m_stack[m_stack.Count - 1];
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    m_done = true;
                    return;
                }
                if (m_done) return;
                if (!more)
                {
                    m_stack.RemoveAt(m_stack.Count - 1);
                    if (m_stack.Count == 0) m_done = true;
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator)
                {
                    m_stack.Add((IEnumerator)y);
                    continue;
                }
                m_wait = y;
                if (y is WaitForSeconds) m_until = Time.time + ((WaitForSeconds)y).m_seconds;
                if (y is WaitForSecondsRealtime) m_until = Time.realtimeSinceStartup + ((WaitForSecondsRealtime)y).m_seconds;
                return;
            }
        }
    }
}
