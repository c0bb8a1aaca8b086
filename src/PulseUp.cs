/*
 * Pushes the fish along its local up axis in sine-shaped pulses.
 */
using UnityEngine;

[FishBehaviour(IFishBehaviour.BehaviourType.Motion)]
public class PulseUp : FishBehaviour<PulseUp>
{
    const float TwoPi = 2f * Mathf.PI;

    #region Data

    [SerializeField] protected float m_speed = 1.0f;

    Quaternion m_direction = Quaternion.identity;

    private float angle = 0f;

    #endregion Data

    #region Creation
    #endregion Creation

    #region Methods

    public override void Update(float dt)
    {

        // m_speed sets both the pulse rate in rad/s and the peak speed.
        angle += dt * m_speed;

        if (angle > TwoPi)
        {
            angle -= TwoPi;
        }

        // The pulse ranges from 0 to 1. Example: at sin = -1 there is no movement, and at sin = 1
        // the full m_speed*dt is applied.
        float pulse = (1f + Mathf.Sin(angle)) * 0.5f;

        float moveAmount = m_speed * dt * pulse;

        Vector3 forward = transform.rotation * Vector3.up;

        transform.position += forward * moveAmount;
    }

    #endregion Methods
}
