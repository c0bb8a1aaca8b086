/*
 * Bobs the object up and down on a sine wave around its position at Start, and restores that
 * position on Stop.
 */
using UnityEngine;

[FishBehaviour(IFishBehaviour.BehaviourType.Motion)]
public class Float : FishBehaviour<Float>
{
	#region Data
	[Tooltip("Speed at which the object bobs around")]
	[SerializeField] private float m_speed = 3.0f;
	[Tooltip("How far the object should move around")]
	[SerializeField] private float m_scale = 0.2f;

	private float m_angle;
	private Vector3 m_originalPosition;

	#endregion Data

	#region Creation

	#endregion Creation

	#region Methods

	public override void Start()
	{
		m_originalPosition = transform.position;
	}

	public override void Update(float dt)
	{
		m_angle += dt * m_speed;

		// Wrapping keeps the angle within one cycle so it does not grow without limit.
		if(m_angle > (Mathf.PI * 2f))
		{
			m_angle -= (Mathf.PI * 2f);
		}

		float distance = Mathf.Sin(m_angle) * m_scale;
		// X and z are held at their start values every frame, and only y moves, by up to ±m_scale.
		transform.position = new Vector3(m_originalPosition.x, m_originalPosition.y + distance, m_originalPosition.z);
	}

	public override void Stop()
	{
		transform.position = m_originalPosition;
	}

	#endregion Methods
}
