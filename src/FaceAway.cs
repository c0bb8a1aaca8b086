/*
 * Turns the fish, while a shark is set, to face away from a point beyond the player on the side
 * away from the shark.
 */
using UnityEngine;

[FishBehaviour(IFishBehaviour.BehaviourType.Direction)]
public class FaceAway : FishBehaviour<FaceAway>
{
	#region Data

	[Tooltip("How much fish spread out. Low = more spread, high = less spread")]
	[SerializeField] private float m_spreadAmount = 5f;

	#endregion Data

	#region Creation

	#endregion Creation

	#region Methods

	public override void Update(float dt)
	{
		if (fish != null && fish.CurrentShark)
		{
			var rotation = transform.rotation;
			var playerPos = fish.PlayerCamera.CurrentPosition;
			var attackingShark = fish.CurrentShark.CurrentPosition;

			// calculate a new point to look towards
			var newPos = playerPos + (m_spreadAmount * (playerPos - attackingShark));
			var targetRot = Quaternion.LookRotation(transform.position - newPos, Vector3.up);

			// Each frame closes a fraction m_turnSpeed*dt of the remaining turn, and Slerp clamps
			// that fraction at 1.
			rotation = Quaternion.Slerp(rotation, targetRot, m_turnSpeed * dt);
			transform.rotation = rotation;
		}
	}

	#endregion Methods
}
