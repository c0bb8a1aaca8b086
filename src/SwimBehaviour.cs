/*
 * Swings a bone back and forth on a sine wave whose phase advances with time, speed and how far
 * the shark moved this frame.
 */
using UnityEngine;

public class SwimBehaviour : AnimationBehaviour<SwimBehaviour>
{
    private Quaternion m_startRotation;
    private DataRef<Shark> m_shark = new DataRef<Shark>();
    private float m_pendulumMotionTimer;
    private Vector3 m_rotationAxis;

    private float m_pendulumSpeed = 10;
    private float m_halfAmplitude = 15;

    public override void Init(Transform boneTransform, Quaternion startRotation, Vector3 rotationAxis, float halfAmplitude, float pendulumSpeed, float pendulumStartOffset)
    {
        m_pendulumSpeed = pendulumSpeed;
        m_startRotation = startRotation;
        m_rotationAxis = rotationAxis;
        m_halfAmplitude = halfAmplitude;
        m_pendulumMotionTimer = pendulumStartOffset;
    }

    public override Quaternion GetRotation(Vector3 rotationAxis, float halfAmplitude, float pendulumSpeed, Vector3 bendRigidity, Quaternion rotationListItem)
    {
        //Conserve speed, animation will slow down if distance per frame is very low, as if the shark is slowing itself so it can turn very quickly
        float distancePerFrame = 1.0f; 
        // Without valid shark data the factor stays 1, so the swing runs at its base rate.
        if(m_shark.IsValid && distancePerFrame > 0.0f)
        {
            distancePerFrame = m_shark.Data.DistanceOverFrame;
        }

        // Uses the pendulumSpeed and halfAmplitude passed in each call, not those stored by Init;
        // e.g. speed 10, a 0.02 s frame and distance 1 advance the phase 0.2 radians, and at phase
        // π/2 a half amplitude of 15 gives a 15 degree swing.
        m_pendulumMotionTimer += GameTime.deltaTime * pendulumSpeed * distancePerFrame;
        if (m_pendulumMotionTimer > (2.0f * Mathf.PI))
        {
            m_pendulumMotionTimer -= (2.0f * Mathf.PI);
        }

        return (Quaternion.AngleAxis(Mathf.Sin(m_pendulumMotionTimer) * halfAmplitude, rotationAxis.normalized));
    }

}
