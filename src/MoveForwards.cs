/*
 * Moves the fish along its local forward axis at m_speed units per second until OnCollisionDetect
 * is called. Start clears the collision flag.
 */
using UnityEngine;

[FishBehaviour(IFishBehaviour.BehaviourType.Motion)]
public class MoveForwards : FishBehaviour<MoveForwards>
{
	#region Data

	[SerializeField] private float m_speed = 2f;

	private bool m_haveCollided;

	#endregion Data

	#region Creation

	#endregion Creation

	#region Methods

	public override void Start()
	{
		m_haveCollided = false;
	}

	public override void OnCollisionDetect()
	{
		m_haveCollided = true;
	}

	public override void Update(float dt)
	{
		if (m_haveCollided)
		{
			return;	
		}

		Vector3 pos     = transform.position;
		var     forward = Vector3.forward;
		// Rotating world forward by the fish's rotation gives its current facing.
		forward = transform.rotation * forward;
		var move = forward * (m_speed * dt);
		transform.position = pos + move;
	}

	#endregion Methods
}
