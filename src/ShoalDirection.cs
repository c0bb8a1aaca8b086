/*
 * Steers shoal fish through the base rotation update: the first fish in the group picks random
 * headings, and the others copy its rotation.
 */
using UnityEngine;

[FishBehaviour(IFishBehaviour.BehaviourType.Direction)]
public class ShoalDirection : FishBehaviour<ShoalDirection>
{
	#region Data

	#endregion Data

	#region Creation

	#endregion Creation

	#region Methods

	public override void Update(float dt)
	{
		UpdateStandardRotation(dt);
	}

	protected override Quaternion CalculateDirection()
    {
		// With no group the result is identity.
		var targetRot = Quaternion.identity;

		if (group != null)
		{
			var groupFish = group.Fish;

			bool inGroup = IsInsideGroup();

			if(inGroup)
			{
				
				// if fish is in front of group, then act independently
				if (groupFish[0] == fish)
				{
					targetRot = transform.rotation * CalculateRandomDirection(true, true, false);
					
				}
				// otherwise follow leader
				else
				{
					targetRot = groupFish[0].Transform.rotation;
				}
			}
			else
			{
				// A fish outside the group heads back toward the group position, whether or not it
				// is the leader.
				targetRot = CalculateDirectionToGroup (group.Position);
			}

		}

		return targetRot;
    }

	#endregion Methods
}
