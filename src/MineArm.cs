/*
 * Sends the fish back to Idle once the shark moves farther than m_distance, compared as squared
 * lengths cached in Start.
 */
using UnityEngine;

[FishBehaviour(IFishBehaviour.BehaviourType.Transition)]
public class MineArm : FishBehaviour<MineArm>
{
	#region Data

	[Tooltip("Distance the shark has to stay within for the mine to stay armed")]
	[SerializeField] private float m_distance = 15.0f;

	private float m_sqrDistance;

	#endregion Data

	#region Creation

	#endregion Creation

	#region Methods

	public override void Start()
	{
		m_sqrDistance = m_distance * m_distance;
	}

	public override void Update(float dt)
	{
		if (fish != null && fish.CurrentShark)
		{
			var minePos  = transform.position;
			var sharkPos = fish.CurrentShark.CurrentPosition;
			var offset   = minePos - sharkPos;

			// Exactly at the limit, the mine stays armed.
			if (m_sqrDistance < offset.sqrMagnitude)
			{
				fish.SetState(Fish.State.Idle);
			}
		}
	}

	#endregion Methods
}
