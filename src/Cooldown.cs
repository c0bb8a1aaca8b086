/*
 * Counts down m_timeout seconds from Start and then returns the fish to Idle. A timeout of zero or
 * less returns it on the first Update.
 */
using UnityEngine;

[FishBehaviour(IFishBehaviour.BehaviourType.Transition)]
public class Cooldown : FishBehaviour<Cooldown>
{
	#region Data

	[SerializeField] private float m_timeout;

	private float m_time;

	#endregion Data

	#region Creation

	#endregion Creation

	#region Methods

	public override void Start()
	{
		m_time = m_timeout;
	}

	public override void Update(float dt)
	{
		m_time -= dt;

		if(m_time <= 0f)
		{
			fish.SetState(Fish.State.Idle);
		}
	}

	#endregion Methods
}
