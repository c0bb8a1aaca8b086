using UnityEngine;
/// <summary>
/// <para>Utility class that spins an object.</para>
/// </summary>
public class Spinner : MonoBehaviour
{
    [SerializeField]
    private Vector3 m_rotation;

    /// <summary>
    /// m_rotation is in Euler degrees per second, applied in local space.
    /// </summary>
    void Update()
    {
        transform.Rotate(m_rotation * GameTime.deltaTime);
    }
}
