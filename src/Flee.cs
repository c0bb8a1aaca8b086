using UnityEngine;

/// <summary>
/// Switches to Attacking (or else Fleeing) when a shark whose type level meets the fish's attack
/// (or flee) level comes within m_distance.
/// </summary>
[FishBehaviour(IFishBehaviour.BehaviourType.Transition)]
public class Flee : FishBehaviour<Flee>
{
	#region Data

	[SerializeField] private float m_distance;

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
		var shark = fish.CurrentShark;
		if (fish != null && shark)
		{
			var fishPos  = transform.position;
			var sharkPos = shark.CurrentPosition;
			var offset   = fishPos - sharkPos;

			// The range test and the level test must both pass. The level is the shark type cast
			// to int. A fish that should attack that level turns on the shark instead of fleeing.
			if (m_sqrDistance > offset.sqrMagnitude && fish.Data.ShouldAttack((int)fish.CurrentShark.Type))
			{
				fish.SetState(Fish.State.Attacking);
			}
			else if (m_sqrDistance > offset.sqrMagnitude && fish.Data.ShouldFlee((int)fish.CurrentShark.Type))
			{
				fish.SetState(Fish.State.Fleeing);
			}
		}
	}

	#endregion Methods
}
