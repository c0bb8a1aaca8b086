/*
 * While a shark is set, the fish turns toward it by a Slerp step of m_turnSpeed*dt each frame,
 * with world up kept as up.
 */
using UnityEngine;

[FishBehaviour(IFishBehaviour.BehaviourType.Direction)]
public class FaceTowards : FishBehaviour<FaceTowards>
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
			var targetRot = Quaternion.LookRotation(fish.CurrentShark.CurrentPosition - transform.position, Vector3.up);

			rotation = Quaternion.Slerp(rotation, targetRot, m_turnSpeed * dt);
			transform.rotation = rotation;
		}
	}

	#endregion Methods
}
