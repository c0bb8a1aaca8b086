/*
 * Stores two offsets relative to this transform and exposes them read-only. In the editor it draws
 * the upper offset as a red line and the lower one as a green line from the object's position.
 */
using UnityEngine;

public class CameraResetPosition : MonoBehaviour
{
    [SerializeField]
    private Vector3 m_upperReset;

    [SerializeField]
    private Vector3 m_lowerReset;

    public Vector3 UpperReset
    {
        get { return m_upperReset; }
    }

    public Vector3 LowerReset
    {
        get { return m_lowerReset; }
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawLine(transform.position, transform.position + m_upperReset);
        Gizmos.color = Color.green;
        Gizmos.DrawLine(transform.position, transform.position + m_lowerReset);
    }
}
