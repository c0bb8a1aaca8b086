/*
 * While a shark is set, turns the fish so that its local up axis points directly away from the
 * shark.
 */
using UnityEngine;

[FishBehaviour(IFishBehaviour.BehaviourType.Direction)]
public class UpFaceAway : FishBehaviour<UpFaceAway>
{
	#region Data

	#endregion Data

	#region Creation

	#endregion Creation

	#region Methods

	public override void Update(float dt)
	{
		if (fish != null && fish.CurrentShark)
		{
			var rotation = transform.rotation;
			
			// calculate a new point to look towards
			var sharkPos = fish.CurrentShark.CurrentPosition;
			var selfPos = transform.position;
			var targetRot = Quaternion.LookRotation(selfPos - sharkPos, Vector3.up);

			// Point fish up
			targetRot = targetRot * Quaternion.FromToRotation(Vector3.up, Vector3.forward);

			// The extra rotation maps up onto forward, so after composing, the fish's up axis lies
			// along the away direction.
			rotation = Quaternion.Slerp(rotation, targetRot, m_turnSpeed * dt);
			transform.rotation = rotation;
		}
	}

	#endregion Methods
}
