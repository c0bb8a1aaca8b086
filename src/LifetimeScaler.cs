/*
 * Scales the object over its lifetime by an animation curve, sampled at elapsed time divided by
 * lifetime and applied relative to the scale the object had at Start. A shared static toggle
 * alternates the phase of each depooled instance, and each instance writes its scale only on every
 * other frame.
 */
using UnityEngine;

[Author("Sam Taylor", Version = "v1.0", Email = "sam.taylor@studio.example")]
public class LifetimeScaler : MonoBehaviour
{
    [SerializeField]
    [Tooltip("The lifetime of the object. Will be overwritten by value from Lifetime class if present")]
    private float m_lifetime = 3.0f;

    [SerializeField]
    [Tooltip("The scale to apply to the object where t[0,1]")]
    private AnimationCurve m_scale = null;

    private Vector3 m_startScale = Vector3.one;

    private static bool s_flipFlop = false;

    private bool m_flipFlop = false;

    private float m_time;

    private void Start()
    {
        Lifetime lifetime = GetComponent<Lifetime>();
        // A Lifetime component on the same object replaces the serialized lifetime.
        if(lifetime) m_lifetime = lifetime.LifeTime;
        m_time = 0.0f;
        m_startScale = transform.localScale;
    }

    private void OnDepooled()
    {
        m_time = 0.0f;
        // Consecutive depools get opposite phases, so about half of the recently depooled
        // instances write their scale on any given frame.
        m_flipFlop = s_flipFlop;
        s_flipFlop = !s_flipFlop;
    }

    private void Update()
    {
        if(m_scale != null) {
            m_time += GameTime.deltaTime;

            if(m_flipFlop) {
                // E.g. 1.5 s into a 3 s lifetime samples the curve at 0.5; after the lifetime
                // ends, the sample point keeps rising past 1.
                transform.localScale = m_startScale * m_scale.Evaluate(m_time / m_lifetime);
            }

            m_flipFlop = !m_flipFlop;
        }
    }
}
