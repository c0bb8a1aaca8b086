using UnityEngine;

// Spins the object each frame.
public class RotationAnimation : MonoBehaviour
{
    /// <summary>
    /// Degrees per second around each local axis.
    /// </summary>
    public Vector3 m_rotationSpeedPerAxis;

    protected void Update()
    {
        transform.Rotate(m_rotationSpeedPerAxis * GameTime.deltaTime);
    }
}
