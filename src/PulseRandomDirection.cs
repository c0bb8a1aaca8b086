/*
 * Moves the fish along a random heading, renewed on a timer, with speed pulsed between zero and
 * m_speed by a sine wave. At the end of each sine cycle the pulse rate is reset from the time left
 * before the next direction change, so later pulses are paced to fit the heading's lifetime.
 */
using UnityEngine;

[FishBehaviour(IFishBehaviour.BehaviourType.Motion)]
public class PulseRandomDirection : FishBehaviour<PulseRandomDirection>
{
    const float TwoPi = 2f * Mathf.PI;

    #region Data

    [SerializeField] protected float m_speed = 1.0f;

    private float m_timeToChangeDirection;
    Quaternion m_direction = Quaternion.identity;

    private float angle = 0f;
    private float m_pulseSpeed = 1f;

    #endregion Data

    #region Creation

    #endregion Creation

    #region Methods

    public override void Update(float dt)
    {
        bool changeDirection = m_timeToChangeDirection <= 0.0f;
        m_timeToChangeDirection -= dt;

        if (changeDirection)
        {
            m_direction = CalculateDirection();
            m_timeToChangeDirection = CalculateTimeToChangeDirection();
        }

        Vector3 forward = m_direction * Vector3.forward;

        if (forward.sqrMagnitude != 1.0f)
        {
            forward.Normalize();
        }

        // The angle starts at 0 with a rate of 1 rad/s, so the first cycle lasts about 6.28 s.
        angle += dt * m_pulseSpeed;

        if (angle > TwoPi)
        {
            angle -= TwoPi;
            // Example: with 2 s left, the rate becomes 2π/2 ≈ 3.14 rad/s, so one cycle spans those
            // 2 s.
            m_pulseSpeed = Mathf.Abs(TwoPi / m_timeToChangeDirection);
        }

        // The sine is mapped from -1..1 to 0..1, so the fish slows to a stop but never moves
        // backward.
        float pulse = (1f + Mathf.Sin(angle)) * 0.5f;

        float moveAmount = m_speed * dt * pulse;

        transform.position += forward * moveAmount;
    }

    protected override Quaternion CalculateDirection()
    {
        Quaternion targetRot = transform.rotation;

        bool inGroup = IsInsideGroup();

        if (inGroup)
        {
            targetRot = transform.rotation * CalculateRandomDirection(true, true, false);

        }
        else
        {
            targetRot = CalculateDirectionToGroup(group.Position);
        }

        return targetRot;
    }

    #endregion Methods
}
