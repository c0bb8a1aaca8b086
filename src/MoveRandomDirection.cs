/*
 * Moves the fish through a randomly chosen heading that is renewed on a timer from the base class.
 * The fish's rotation is never set here: only its position moves, along the stored heading.
 */
using UnityEngine;

[FishBehaviour(IFishBehaviour.BehaviourType.Direction)]
public class MoveRandomDirection : FishBehaviour<MoveRandomDirection>
{
    #region Data

    [SerializeField] protected float m_speed = 1.0f;

    private float m_timeToChangeDirection;
    Quaternion m_direction = Quaternion.identity;

    #endregion Data

    #region Creation

    #endregion Creation

    #region Methods

    public override void Update(float dt)
	{
        // The timer starts at zero, so the first Update picks a direction at once. The test comes
        // before the decrement.
        bool changeDirection = m_timeToChangeDirection <= 0.0f;
        m_timeToChangeDirection -= dt;

        if (changeDirection)
        {
            m_direction = CalculateDirection();
            m_timeToChangeDirection = CalculateTimeToChangeDirection();
        }

		Vector3 forward = m_direction * Vector3.forward;

		// The vector is only renormalised when float error makes it drift from unit length.
		if (forward.sqrMagnitude != 1.0f)
		{
			forward.Normalize();
		}

		transform.position += forward * GetSpeed(dt);
    }

    /// <summary>
    /// Returns the distance to move this frame, not a rate.
    /// </summary>
    protected virtual float GetSpeed(float dt)
    {
        return m_speed * dt;
    }

    protected override Quaternion CalculateDirection()
    {
        Quaternion targetRot = transform.rotation;

        bool inGroup = IsInsideGroup();

        if (inGroup)
        {
            // Inside the group the new heading is a random turn relative to the current facing.
            // Outside it, the heading points back toward the group position.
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
