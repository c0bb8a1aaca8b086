/*
 * Moves the object back and forth in local space between two offsets from its starting position,
 * using the ping-pong base class. DoPing and DoPong compute m_newPosition from m_timeFactor, and
 * Update applies it after the base update has run.
 */
using UnityEngine;
using UnityEngine.UI;

public class MinePositionAnimator : PingPongAnimation
{
    public Vector3 m_firstDestinationOffset;
    public Vector3 m_secondDestinationOffset;

    private Transform m_transform;

    private Vector3 m_firstDestinationPosition;
    private Vector3 m_newPosition;
    private Vector3 m_originalPosition;
    private Vector3 m_secondDestinationPosition;

    private bool m_firstIteration = true;

    protected void Awake()
    {
        m_transform = transform;
        // The destinations are fixed from the position at Awake, so moving the object afterwards
        // does not move its path.
        m_originalPosition = m_transform.localPosition;
        m_firstDestinationPosition = m_originalPosition + m_firstDestinationOffset;
        m_secondDestinationPosition = m_originalPosition + m_secondDestinationOffset;
    }

    protected override void Update()
    {
        base.Update();
        m_transform.localPosition = m_newPosition;
    }

    protected override void DoPing()
    {
        // On the first ping, m_timeFactor is set so that the lerp below lands on the original
        // position along the first axis where the two destinations differ. For example, with x
        // offsets -1 and +1: 1 / 2 = 0.5, and Lerp(1, -1, 0.5) = 0. If all axes are equal, the
        // factor is left unchanged.
        if (m_firstIteration)
        {
            Vector3 firstDistance = m_secondDestinationPosition - m_firstDestinationPosition;
            Vector3 secondDistance = m_secondDestinationPosition - m_originalPosition;

            if (firstDistance.x != 0)
            {
                m_timeFactor = secondDistance.x / firstDistance.x;
            }
            else if (firstDistance.y != 0)
            {
                m_timeFactor = secondDistance.y / firstDistance.y;
            }
            else if (firstDistance.z != 0)
            {
                m_timeFactor = secondDistance.z / firstDistance.z;
            }

            m_firstIteration = false;
        }

        // Ping travels from the second destination toward the first, and pong travels the opposite
        // way.
        m_newPosition = Vector3.Lerp(m_secondDestinationPosition, m_firstDestinationPosition, m_timeFactor);
    }

    protected override void DoPong()
    {
        m_newPosition = Vector3.Lerp(m_firstDestinationPosition, m_secondDestinationPosition, m_timeFactor);
    }
}
