/*
 * A mission pickup that bobs and spins at speeds its tracker sets, and on collection reports
 * itself to that tracker and destroys its own object.
 */
using UnityEngine;

[RequireComponent(typeof(RotationAnimation))]
[RequireComponent(typeof(PingPongPositionAnimation))]
public class MissionCollectible : Collectible
{
    [SerializeField] private PingPongPositionAnimation  m_positionAnimation;
    [SerializeField] private RotationAnimation          m_rotationAnimation;

    private MissionTrackerCollect m_tracker;

    public void Initialize(MissionTrackerCollect tracker, float bobbingSpeed, Vector3 bobbingAmplitude, Vector3 rotationSpeed)
    {
        m_tracker                               = tracker;
        m_positionAnimation.m_speed             = bobbingSpeed;
        m_positionAnimation.m_amplitudePerAxis  = bobbingAmplitude;
        m_rotationAnimation.m_rotationSpeedPerAxis = rotationSpeed;
    }

    #region Virtuals

    protected override void CollectOnEnter()
    {
        // Marked collected before the tracker is told; Initialize must have run first, since
        // m_tracker is only assigned there.
        m_collected = true;
        m_tracker.Collected(this);
        Destroy(gameObject);
    }

    #endregion
}
