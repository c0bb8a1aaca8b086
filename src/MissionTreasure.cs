/*
 * A hunt treasure that bobs and spins, starts hidden by deactivating its parent object, and on
 * collection plays shared collect particles while scaling toward a target scale. When that scale
 * animation finishes, it plays the destroy particles at the same spot and reports to the hunt
 * tracker. Subclasses hook their setup into the parameterless Initialize, which runs after every
 * field has been set.
 */
using UnityEngine;

[RequireComponent(typeof(RotationAnimation))]
[RequireComponent(typeof(PingPongPositionAnimation))]
public class MissionTreasure : Collectible
{
    [SerializeField] protected GameObject               m_parent;
    [SerializeField] protected PingPongPositionAnimation m_positionAnimation;
    [SerializeField] protected RotationAnimation        m_rotationAnimation;
    [SerializeField] private ScaleAnimation             m_scaleAnimation;

    protected float             m_scaleAnimDuration;
    protected MissionTrackerHunt    m_tracker;
    protected ParticleSystem    m_collectParticles, m_destroyParticles;
    protected Transform         m_transform;
    protected Vector3           m_collectedTargetScale;

    public GameObject parent
    {
        get { return m_parent; }
    }

    #region MonoBehaviour

    protected override void Awake()
    {
        base.Awake();
        // The cached transform is used to place the shared particle systems on this treasure.
        m_transform = transform;
    }

    #endregion

    public void Initialize(MissionTrackerHunt tracker, float bobbingSpeed, Vector3 bobbingAmplitude, Vector3 rotationSpeed, Vector3 collectedScale, float scaleAnimDuration, ParticleSystem collectParticles, ParticleSystem destroyParticles)
    {
        m_tracker               = tracker;
        m_positionAnimation.m_speed             = bobbingSpeed;
        m_positionAnimation.m_amplitudePerAxis  = bobbingAmplitude;
        m_rotationAnimation.m_rotationSpeedPerAxis = rotationSpeed;
        m_scaleAnimDuration     = scaleAnimDuration;
        m_collectParticles      = collectParticles;
        m_destroyParticles      = destroyParticles;

        m_collectedTargetScale  = collectedScale;

        // The treasure starts hidden because its parent object is deactivated.
        parent.SetActive(false);

        Initialize();
    }

    #region Virtuals

    protected virtual void Initialize(){}

    protected override void CollectOnEnter()
    {
        m_collected = true;
        SFXSystem.Send(SFXSystem.AudioCue.TreasureCollected);

        if (m_collectParticles != null)
        {
            Transform particlesTransform = m_collectParticles.transform;
            particlesTransform.position = m_transform.position;
            particlesTransform.rotation = m_transform.rotation;
            // Stopping before Play restarts the shared system from the beginning even if it is
            // still playing for an earlier treasure.
            m_collectParticles.Stop();
            m_collectParticles.Play();
        }

        // Without a ScaleAnimation, OnAnimationDone never runs and the tracker is never told about
        // this collection.
        if (m_scaleAnimation)
            m_scaleAnimation.Animate(transform.localScale, m_collectedTargetScale, m_scaleAnimDuration, OnAnimationDone);
    }

    #endregion

    #region Listeners

    private void OnAnimationDone()
    {
        if (m_destroyParticles != null)
        {
            Transform particlesTransform = m_destroyParticles.transform;
            particlesTransform.position = m_transform.position;
            particlesTransform.rotation = m_transform.rotation;
            m_destroyParticles.Stop();
            m_destroyParticles.Play();
        }

        // The tracker is told only once the scale animation has ended.
        m_tracker.Collected();
    }

    #endregion
}
