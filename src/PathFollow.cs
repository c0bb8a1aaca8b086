/*
 * Steers the fish along the LoopPath on its group's object toward a point m_lookahead ahead of the
 * closest path position, using a Slerp step of m_turnSpeed*dt. Start must run first to fetch the
 * path.
 */
using UnityEngine;

[FishBehaviour(IFishBehaviour.BehaviourType.Direction)]
public class PathFollow : FishBehaviour<PathFollow>
{
	#region Data

	[SerializeField] private float m_turnSpeed;
	[SerializeField] private float m_lookahead = 1.0f;

	private float m_position;
	private LoopPath m_path;

	#endregion Data

	#region Creation

	#endregion Creation

	#region Methods

	public override void Start()
	{
		m_path = group.GetComponent<LoopPath>();
	}

	public override void Update(float dt)
	{
		// Without a path, or with an invalid one, the rotation is left alone.
		if (!ReferenceEquals(m_path, null) && m_path.IsValid)
		{
			float closestPoint = m_path.GetClosestPosition(transform.position);

			Vector3 target = m_path.MoveForwards(ref closestPoint, m_lookahead);

			Quaternion targetRot = Quaternion.LookRotation(target - transform.position, Vector3.up);

			transform.rotation = Quaternion.Slerp(transform.rotation, targetRot, m_turnSpeed * dt);
		}
	}

	#endregion Methods
}
