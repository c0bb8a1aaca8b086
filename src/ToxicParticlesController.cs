/*
 * Stops the particle system when the main camera comes within m_lowestRange and plays it again
 * once the camera is outside that range. The comparison uses squared distances, e.g. a range of 5
 * compares against 25. m_turnedOff makes Play and Stop run only on transitions, and a camera
 * exactly at the range triggers neither.
 */
using UnityEngine;

public class ToxicParticlesController : MonoBehaviour
{
    [SerializeField]
    [Tooltip("The range at which the toxic barrels fade out.")]
    private float m_lowestRange;

    private ParticleSystem m_particleSystem = null;

    private bool m_turnedOff = false;

    private void Start()
    {
        m_particleSystem = GetComponent<ParticleSystem>();
    }

    private void Update()
    {
        if(m_particleSystem)
        {
            float sqrDistance = (Camera.main.transform.position - transform.position).sqrMagnitude;
            if(m_turnedOff)
            {
                if(sqrDistance > (m_lowestRange * m_lowestRange))
                {
                    m_particleSystem.Play();
                    m_turnedOff = false;
                }
            }
            else if(sqrDistance < (m_lowestRange * m_lowestRange))
            {
                m_particleSystem.Stop();
                m_turnedOff = true;
            }
        }
    }
}
