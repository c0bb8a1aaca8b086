/*
 * Each late update, turns the particle system's up axis toward the assigned camera and copies the
 * live particles out of the system and back in. Gizmos draw a line from each live particle to the
 * camera, plus a green line along the system's up axis.
 */
using UnityEngine;
 
public class ParticleBillboard : MonoBehaviour
{
    [SerializeField]
    private Transform m_cameraTransform;
   
	private ParticleSystem m_particleSystem;
	private ParticleSystem.Particle[] m_particles;
   
    private void Start()
    {
		m_particleSystem = GetComponent<ParticleSystem>();
		// The buffer is sized once from maxParticles, and GetParticles fills at most that many
		// entries.
		m_particles = new ParticleSystem.Particle[m_particleSystem.maxParticles];
    }
 
    private void LateUpdate()
    {
		// Only the direction from the system to the camera matters here; its length does not.
		m_particleSystem.transform.up = (m_cameraTransform.position - m_particleSystem.transform.position);
		int amount = m_particleSystem.GetParticles(m_particles);

		// Only the returned count is written back, so unused slots in the buffer are ignored.
		m_particleSystem.SetParticles(m_particles, amount);
    }

    private void OnDestroy()
    {
        StopAllCoroutines();
    }

    private void OnDrawGizmos()
    {
		// Draws a red line from each live particle to the camera for scene-view checking; before
		// Start there is no particle system to read.
		if (m_particleSystem == null)
			return;
		int amount = m_particleSystem.GetParticles(m_particles);
		for(int i = 0; i < amount; ++i)
		{
            Gizmos.color = Color.red;
            Gizmos.DrawLine(m_particles[i].position, m_cameraTransform.position);
            Gizmos.color = Color.blue;
        }

        Gizmos.color = Color.green;
        Gizmos.DrawLine(m_particleSystem.transform.position, m_particleSystem.transform.position + m_particleSystem.transform.up * 3);
    }
}
