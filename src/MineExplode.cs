/*
 * Counts up from Start and, once m_fuseTime has passed, sends one Explosion message with this
 * position, radius, context, damage and fish.
 */
using UnityEngine;

[FishBehaviour(IFishBehaviour.BehaviourType.Action)]
public class MineExplode : FishBehaviour<MineExplode>
{
	#region Data

	[SerializeField] private float m_fuseTime;
	[SerializeField] private float m_distance = 100.0f;
	[SerializeField] private float m_damage;

	private float m_time;

	#endregion Data

	#region Creation

	#endregion Creation

	#region Methods

	public override void Start()
	{
		m_time = 0.0f;
	}

	public override void Update(float dt)
	{
		if (m_time >= 0.0f)
		{
			m_time += dt;
			if (m_time >= m_fuseTime)
			{
				MessageSystem.Send(Message.ID.Explosion, new Message.Payload.Explosion(
					transform.position, m_distance, fish.Context, m_damage, fish));
				// A negative time stops all further counting, so the message goes out only once
				// per Start.
				m_time = -1.0f;
			}
		}
	}

	#endregion Methods
}
