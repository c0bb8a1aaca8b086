/*
 * Shows live Daydream controller acceleration as bars while the controller reports Connected. Each
 * assigned transform is stretched along one axis to match that axis of the acceleration vector.
 * Unassigned transforms are skipped.
 */
using UnityEngine;

public class DaydreamAccelerometerDebugger : MonoBehaviour
{
    [SerializeField]
    private Transform m_xAxis;

    [SerializeField]
    private Transform m_yAxis;

    [SerializeField]
    private Transform m_zAxis;

    void Update()
    {
        if (GvrController.State == GvrConnectionState.Connected)
        {
            if (m_xAxis)
            {
                // localScale is a struct, so only the one component is changed on a copy, which is
                // then written back. This leaves the bar's other two axes untouched.
                Vector3 scale = m_xAxis.localScale;
                scale.x = GvrController.Accel.x;
                m_xAxis.localScale = scale;
            }
            if (m_yAxis)
            {
                Vector3 scale = m_yAxis.localScale;
                scale.y = GvrController.Accel.y;
                m_yAxis.localScale = scale;
            }
            if (m_zAxis)
            {
                Vector3 scale = m_zAxis.localScale;
                scale.z = GvrController.Accel.z;
                m_zAxis.localScale = scale;
            }
        }
    }
}
