/*
 * Tilts a bone about the rotation axis in proportion to how far it rose or fell in world height
 * since the previous frame.
 */
using UnityEngine;

public class VerticalSwimBehaviour : AnimationBehaviour<VerticalSwimBehaviour>
{
    private Transform m_transform;
    private float m_previousHeight;
    private float m_currentHeight;
    private float m_tiltMultiplier = 10.0f;

    public override void Init(Transform boneTransform, Quaternion startRotation, Vector3 rotationAxis, float halfAmplitude, float pendulumSpeed, float pendulumStartOffset)
    {
        m_transform = boneTransform;
    }

    public override Quaternion GetRotation(Vector3 rotationAxis, float halfAmplitude, float pendulumSpeed, Vector3 bendRigidity, Quaternion rotationListItem)
    {
        m_currentHeight = m_transform.position.y;
        float diff = m_currentHeight - m_previousHeight;
        // Each unit of height becomes 10 degrees, e.g. rising 0.5 gives 5; the first call compares
        // against a previous height of 0.
        diff *= m_tiltMultiplier;
        Quaternion final = Quaternion.AngleAxis(diff, rotationAxis);

        return (final);
    }

    public override void PostUpdate()
    {
        m_previousHeight = m_transform.position.y;
    }
}
