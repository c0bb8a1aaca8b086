using UnityEngine;

/// <summary>
/// Turns only about the vertical axis toward a random heading. Outside the group it turns back
/// toward the group.
/// </summary>
[FishBehaviour(IFishBehaviour.BehaviourType.Direction)]
public class RandomDirectionOnLevel : FishBehaviour<RandomDirectionOnLevel>
{
	#region Data

	#endregion Data

	#region Creation

	#endregion Creation

	#region Methods

	public override void Update(float dt)
	{
		var targRot = m_targetRotation;
		// Checked before the decrement, so the first update picks a heading.
		bool changeDirection = m_timeToChangeDirection <= 0.0f;
        m_timeToChangeDirection -= dt;

        if (changeDirection)
        {
            m_targetRotation = CalculateDirection();
            m_timeToChangeDirection = CalculateTimeToChangeDirection();
			// Restarts the yaw blend for the new target.
			m_rotationLerpTime = 0.0f;
        }

		// The blend runs until lerp time times turn speed reaches 1, e.g. about 0.5 s with a turn
		// speed of 2. After that the target rotation is applied directly.
		if(m_rotationLerpTime * m_turnSpeed <= 1.0f)
		{
			m_rotationLerpTime += dt;
			// Yaw is blended the short way round. Pitch and roll are forced to zero on every
			// update.
			float yaw = transform.rotation.eulerAngles.y;
			targRot = Quaternion.Euler(0f,yaw + Mathf.Lerp(0f,
			                                         Mathf.DeltaAngle(yaw, m_targetRotation.eulerAngles.y),
			                                         m_turnSpeed * m_rotationLerpTime),0f);
		}
		transform.rotation = targRot;
	}

	protected override Quaternion CalculateDirection()
    {
        Quaternion targetRot = transform.rotation;

        bool inGroup = IsInsideGroup();

        if (inGroup)
        {
            // Random turn with the first flag off, which keeps the fish level.
            targetRot = transform.rotation * CalculateRandomDirection(false, true, false);
        }
        else
        {
            targetRot = CalculateDirectionToGroup(group.Position);

			// Need to remove the x rotation so that fish 
			// do not point into the ground or the sky
			var euler = targetRot.eulerAngles;
			euler.x = 0f;
			targetRot = Quaternion.Euler(euler);
        }

        return targetRot;
	}

	#endregion Methods
}
