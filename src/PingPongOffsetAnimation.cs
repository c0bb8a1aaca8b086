using UnityEngine;

// Bobs a Vector3 of the transform around where it is, up to the amplitude on each axis; the base
// of PingPongPositionAnimation and PingPongScaleAnimation.
public abstract class PingPongOffsetAnimation : PingPongAnimation
{
    public Vector3 m_amplitudePerAxis;

    private Vector3 m_offset;

    // A ping is the upper half of a sine wave and a pong the lower half, so the bob starts at the
    // start value and moves smoothly.
    protected override void DoPing()
    {
        SetOffset(m_amplitudePerAxis * Mathf.Sin(m_timeFactor * Mathf.PI));
    }

    protected override void DoPong()
    {
        SetOffset(m_amplitudePerAxis * -Mathf.Sin(m_timeFactor * Mathf.PI));
    }

    /// <summary>
    /// Only the change is applied, so the object can still be moved or reparented while it bobs.
    /// </summary>
    private void SetOffset(Vector3 offset)
    {
        ApplyChange(offset - m_offset);
        m_offset = offset;
    }

    protected abstract void ApplyChange(Vector3 change);
}
