/*
 * Blends a value of type T from its current value toward a new target over a given time, using
 * equality and lerp delegates that Setup must install before Set or Update is called. Set starts a
 * blend only when the target changes. Each Update advances the blend by game delta time and passes
 * the result to the given callback, or to SetValueCB when none is given.
 */
using System;
using UnityEngine;

public class ZoneBlendable<T>
{
    /// <summary>
    /// A negative time marks that no blend is running.
    /// </summary>
    private const float sk_sentinel = -1.0f;
    private T m_start;
    private T m_target;

    private float m_time = sk_sentinel;

    private T m_current;

    private Delegates.RetAction<T, T, bool> m_equals;
    private Delegates.RetAction<T, T, float, T> m_lerp;

    public Action<T> SetValueCB;

    public void Setup(Delegates.RetAction<T, T, bool> equals, Delegates.RetAction<T, T, float, T> lerp)
    {
        m_equals = equals;
        m_lerp = lerp;
    }
    
    public void Set(T value, Delegates.RetAction<T> current)
    {
        // The comparison is against the target, so repeating the same target mid-blend does not
        // restart it; the first comparison is against default(T).
        if (m_equals(value, m_target) == false)
        {
            m_target = value;
            m_current = current();
            m_start = m_current;
            m_time = 0;
        }
    }

    public void Update(float blendTime, Action<T> apply)
    {
        if(object.ReferenceEquals(apply, null)) {
            apply = SetValueCB;
        }

        if (m_time >= 0)
        {
            m_time += GameTime.deltaTime;
            // E.g. a blendTime of 2 with 0.5 s frames passes 0.25, 0.5, 0.75, then 1 and stops;
            // with uneven frames the last fraction can exceed 1.
            m_current = m_lerp(m_start, m_target, m_time / blendTime);
            apply(m_current);

            if(m_time >= blendTime) {
                m_time = sk_sentinel;
            }
        }
    }

    public void Update(float blendTime)
    {
        Update(blendTime, null);
    }
}
