/*
 * Rotates the object each frame, in the editor too, so it points the same way as m_Camera, with
 * optional per-axis locks that keep the Euler angles it had before the update.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CameraFacingBillboard : MonoBehaviour
{
    public Transform m_Camera;

    [Tooltip("Don't update the X axis. (Will still set in start).")]
    [SerializeField]
    private bool m_noX;
    [Tooltip("Don't update the Y axis. (Will still set in start).")]
    [SerializeField]
    private bool m_noY;
    [Tooltip("Don't update the Z axis. (Will still set in start).")]
    [SerializeField]
    private bool m_noZ;

    private Transform m_transform;

    [Tooltip("Set the X, Y, and Z axis in start still (but don't update).")]
    private bool setInStart = true;

    void Awake()
    {
        m_transform = transform;
    }

    void Start()
    {
        if (setInStart && m_Camera != null)
        {
            // Looking at a point one unit along the camera's forward, with the camera's up, copies
            // the camera's rotation.
            m_transform.LookAt(m_transform.position + m_Camera.rotation * Vector3.forward, m_Camera.rotation * Vector3.up);
        }
    }

    // Orients the object to face the camera at all times
    void Update()
    {
        if (m_Camera != null)
        {
            Vector3 startAngles = m_transform.rotation.eulerAngles;

            m_transform.LookAt(m_transform.position + m_Camera.rotation * Vector3.forward, m_Camera.rotation * Vector3.up);

            Vector3 endAngles = m_transform.rotation.eulerAngles;

            // Locked axes take their value from the Euler angles read before LookAt, so a locked
            // axis stays at whatever Start or earlier code set.
            if (m_noZ || m_noX || m_noY)
                m_transform.rotation = Quaternion.Euler(m_noX ? startAngles.x : endAngles.x, m_noY ? startAngles.y : endAngles.y, m_noZ ? startAngles.z : endAngles.z);
        }
	}

    public void SetUpdateXYZ(bool noX, bool noY, bool noZ, bool setInStart = true)
    {
        m_noX = noX;
        m_noY = noY;
        m_noZ = noZ;
    }
}
