/*
 * Gives a fish a repeating sting attack. Whenever the cooldown has expired and the shark is within
 * m_distance, it sends a FishBite message and records debug damage, then waits m_timeout seconds
 * before it can sting again. Unlike Bite, it never changes the fish's state.
 */
using UnityEngine;

[FishBehaviour(IFishBehaviour.BehaviourType.Action)]
public class Sting : FishBehaviour<Sting>
{
	#region Data

	[SerializeField] private float m_distance;
	[SerializeField] private float m_damage;

	private float m_sqrDistance;

    private float m_attackTimer;

	[SerializeField] private float m_timeout = 1.0f;

	#endregion Data

	#region Creation

	#endregion Creation

	#region Methods

	public override void Start()
	{
		m_sqrDistance = m_distance * m_distance;
        // Starting at zero lets the first sting land on the first in-range Update.
        m_attackTimer = 0.0f;
	}

	public override void Stop()
	{
		if(DebugDamageDisplay.Instance)
		{
			DebugDamageDisplay.Instance.UnregisterAttacker(fish);
		}
	}

	public override void Update(float dt)
	{
		// The debug attacker is only registered while the cooldown has expired.
		if (fish != null && fish.CurrentShark && m_attackTimer <= 0.0f)
		{
			if(DebugDamageDisplay.Instance)
			{
				DebugDamageDisplay.Instance.RegisterAttacker(fish, transform.position);
			}

			var strikePos = transform.position;
			var sharkPos = fish.CurrentShark.CurrentPosition;
			var offset = strikePos - sharkPos;

			if (m_sqrDistance > offset.sqrMagnitude)
			{
				MessageSystem.Send(Message.ID.FishBite, 
					new Message.Payload.FishBite(fish.CurrentShark, fish.Data, m_damage));

				if(DebugDamageDisplay.Instance)
				{
					DebugDamageDisplay.Instance.RegisterDamage(transform.position, m_damage, fish.Data.DisplayName);
				}

                m_attackTimer = m_timeout;
			}
		}

        // Example: with m_timeout 1, the timer falls to zero or below after about 1 s of frames,
        // and stinging then resumes.
        if(m_attackTimer > 0.0f)
        {
            m_attackTimer -= dt;
        }
	}

    #endregion Methods
}
