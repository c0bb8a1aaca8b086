using System;
using UnityEngine;

/// <summary>
/// Swims directly away from the shark. If that heading lies outside the shark's eat cone, it is
/// pulled toward a point ahead of the shark instead.
/// </summary>
[FishBehaviour(IFishBehaviour.BehaviourType.Motion)]
public class MoveAwayFromPlayer : FishBehaviour<MoveAwayFromPlayer>
{
	#region Data
	[Tooltip("Influences how much the fish swims in the same direction as the shark")]
	[SerializeField] private float m_moveTowardsShark = 0.25f;
	[SerializeField] private float m_speedMin = 2.0f;
	[SerializeField] private float m_speedMax = 5.0f;
	private float m_speed = 2.0f;

	System.Random rand;

	private bool m_haveCollided;
	#endregion Data

	#region Creation
	#endregion Creation

	#region Methods

	public override void Start()
	{
		rand = new System.Random(DateTime.Now.Millisecond);
		// Integer pick in the min/max range, so fractional limits are truncated first, e.g. 2.0
		// and 5.0 give a whole-number speed.
		m_speed = rand.Next((int)m_speedMin, (int)m_speedMax);
		m_haveCollided = false;
	}

	public override void OnCollisionDetect()
	{
		m_haveCollided = true;
	}

	public override void Update(float dt)
	{
		// After any collision the fish stops moving and turning until Start runs again.
		if (m_haveCollided)
		{
			return;
		}

		if (fish != null && fish.CurrentShark)
		{
			var oldPos = transform.position;

			var oldRot = transform.rotation;
			var newRot = oldRot;

			var currentShark = fish.CurrentShark;
			var sharkPos     = currentShark.CurrentPosition;

			// Unit vector from the shark to the fish, so the step length depends only on speed.
			var normal = (oldPos - sharkPos).normalized;

			var newPos = oldPos + (normal * m_speed * dt);

			var eatRadius = currentShark.EatRadius;
			var eatAngle  = currentShark.EatAngle;
			// Angle between the shark's facing and the escape heading, measured against the
			// shark's eat angle.
			var angle     = Vector3.Angle(currentShark.Forward, normal);

			// if direction is outside the eat angle, move towards a point ahead of the shark
			if (angle > eatAngle) 
			{
				// Select a point some distance in front of the shark and move towards that
				// Used to stop conflicting shark and fish movements
				var dest		= sharkPos + (currentShark.Forward * 10.0f);
				// Moves at most m_moveTowardsShark units per update, regardless of dt.
				newPos			= Vector3.MoveTowards(newPos, dest, m_moveTowardsShark);
				newRot			= Quaternion.LookRotation((newPos - oldPos).normalized);
			}
			else
			{
				// set the direction to face away from the boat 
				newRot = Quaternion.LookRotation(normal);
			}

			transform.position = newPos;
			
			// Position is applied at once, while rotation only eases toward the new heading.
			oldRot = Quaternion.Slerp(oldRot, newRot, m_turnSpeed * dt);
			transform.rotation = oldRot;
		}
	}

	#endregion Methods
}
