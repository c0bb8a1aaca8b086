/*
 * Plays a one-time level-up effect. A fanfare message starts the listed particle systems and a
 * coroutine that spins this object until m_lifetime has passed, after which the object is
 * deactivated. A switch to explore mode destroys the object instead.
 */
using UnityEngine;
using System.Collections;
using ObneTo.Messaging;

public class ParticleParentSpinner : MonoBehaviour {
	[SerializeField]
	private float m_lifetime;
	[SerializeField]
	private Vector3 m_rotation;
	[SerializeField]
	private float m_speed;
	[SerializeField]
	private ParticleSystem[] m_particles;
	[SerializeField]
	private TrailRenderer[] m_trails;
	private float m_startTime;
	private bool m_enabled;

	private void Awake()
	{
		MessageSystem.Receive<Message.Action>(Message.ID.TriggerLevelUpFanfare, OnTriggerFanfare);
		MessageSystem.Receive<Message.Action>(Message.ID.TriggerExploreMode, OnHUDDisable);
		// Particles start stopped so that they only play once the fanfare arrives.
		if(m_particles.Length > 0)
		{
			foreach (ParticleSystem particle in m_particles)
			{
				particle.Stop();
			}
		}
	}
	private void OnDestroy()
	{
		if (m_particles.Length > 0)
		{
			foreach (ParticleSystem particle in m_particles)
			{
				particle.Stop();
			}
		}
		MessageSystem.StopReceiving<Message.Action>(Message.ID.TriggerLevelUpFanfare, OnTriggerFanfare);
		MessageSystem.StopReceiving<Message.Action>(Message.ID.TriggerExploreMode, OnHUDDisable);
	}
	private IEnumerator UpdateSpinner()
	{
		// Elapsed time is measured on GameTime from the fanfare's start time.
		while(GameTime.time - m_startTime < m_lifetime)
		{
			// Rotation is applied once per frame and is not scaled by frame time, so the spin rate
			// follows the frame rate.
			transform.Rotate(m_rotation * m_speed);
			yield return null;
		}
		gameObject.SetActive(false);
	}
	private void OnTriggerFanfare(Message.ID message, Message.Payload payload)
	{
		// m_enabled is never cleared, so only the first fanfare plays and later ones are ignored.
		if (!m_enabled)
		{
			m_enabled = true;
			m_startTime = GameTime.time;
			if (m_particles.Length > 0)
			{
				foreach (ParticleSystem particle in m_particles)
				{
					particle.Play();
				}
			}
			StartCoroutine(UpdateSpinner());
		}
	}
	private void OnHUDDisable(Message.ID message, Message.Payload payload)
	{
		Destroy(gameObject);
	}
}
