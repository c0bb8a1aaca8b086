/*
 * A race checkpoint that two child triggers, a box and a sphere, report to. It counts as crossed
 * only when an exit happens after both triggers have been entered. Crossing then tells the race
 * tracker its index and bonus value once, plays the shared cross particles at its position and
 * shrinks the checkpoint. When the shrink finishes, it plays the destroy particles and destroys
 * the checkpoint's game object.
 */
using UnityEngine;

[RequireComponent(typeof(ScaleAnimation))]
public class RaceCheckpoint : MonoBehaviour
{
    [SerializeField]
    private ScaleAnimation m_scaleAnimation;

    [Header("Gameplay Settings")]
    [SerializeField]
    private int m_timeToAdd;

    /// <summary>
    /// Makes crossing fire only once; Initialize resets it.
    /// </summary>
    private bool m_crossed;    
    /// <summary>
    /// Set on entry and never cleared on exit, so the two triggers can be entered in either order
    /// and at different times.
    /// </summary>
    private bool m_boxIn;
    private bool m_sphereIn;
    private int m_index;
    private float m_animationDuration = 0.2f;
    private Vector3 m_collectedTargetScale = new Vector3(0.05f, 0.05f, 0.05f);
    
    private MissionTrackerRace m_tracker;
    private ParticleSystem m_crossParticles;
    private ParticleSystem m_destroyParticles;
    private Transform m_transform;

    public int index
    {
        get{ return m_index; }
    }

    protected void Awake()
    {
        m_transform = transform;
    }

    public void Initialize(MissionTrackerRace tracker, int index, Vector3 collectedTargetScale, float animDuration, ParticleSystem crossParticles, ParticleSystem destroyParticles)
    {
        m_tracker = tracker;
        m_index = index;
        m_animationDuration = animDuration;
        m_crossParticles = crossParticles;
        m_destroyParticles = destroyParticles;
        m_collectedTargetScale = collectedTargetScale;
        m_crossed = m_boxIn = m_sphereIn = false;
    }  

    public void Entered(RaceCheckpointTrigger.Types type)
    {
        switch (type)
        {
            case RaceCheckpointTrigger.Types.Box:
                m_boxIn = true;
                break;
            case RaceCheckpointTrigger.Types.Sphere:
                m_sphereIn = true;
                break;
        }
    }

    public void Exited(RaceCheckpointTrigger.Types type)
    {
        // Example: entering the box, then the sphere, then exiting either one crosses; entering
        // the box and then leaving it does nothing.
        if (!m_crossed &&
            m_boxIn &&
            m_sphereIn)
        {
            m_crossed = true;

            if(m_tracker != null)
            {
                m_tracker.CheckpointCrossed(index, m_timeToAdd);
            }     
            
            if(m_crossParticles != null)
            {
                var particlesTransform = m_crossParticles.transform;

                particlesTransform.position = m_transform.position;
                particlesTransform.rotation = m_transform.rotation;
                
                // Stopping before playing restarts a shared system that may still be running from
                // the previous checkpoint.
                m_crossParticles.Stop();
                m_crossParticles.Play();
            }

            // Shrinks from the current scale to the target, and the destroy step follows in the
            // callback.
            m_scaleAnimation.Animate(m_transform.localScale, m_collectedTargetScale, m_animationDuration, OnAnimationDone);
        }
    }

    private void OnAnimationDone()
    {
        if (m_destroyParticles != null)
        {
            var particlesTransform = m_destroyParticles.transform;

            particlesTransform.position = m_transform.position;
            particlesTransform.rotation = m_transform.rotation;

            m_destroyParticles.Stop();
            m_destroyParticles.Play();
        }

        // The particles are separate objects, so they keep playing after this checkpoint is
        // destroyed.
        Destroy(gameObject);
    }
}
