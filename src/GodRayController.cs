/*
 * In each LateUpdate, scales the object on X and Y by a curve of the camera's depth and keeps it
 * above the camera on X and Z.
 */
using UnityEngine;

public class GodRayController : MonoBehaviour
{
    [SerializeField]
    private AnimationCurve m_scaleIncrease;
    [SerializeField]
    private float m_lowestDepth;
    private float m_highestDepth = 50f;

    private float m_depthRange;

    Transform m_cameraTransform;

    Vector3 m_cachedScale;

    void Start()
    {
        m_cameraTransform = GameSingleton<CameraManager>.Instance.GetCurrentCameraTransform();
        m_cachedScale = transform.localScale;
        m_depthRange = Mathf.Abs(m_highestDepth - m_lowestDepth);
    }

    void LateUpdate()
    {
        // Depth is the camera's distance from 50 as a share of the range to m_lowestDepth. With a
        // lowest depth of -50 the range is 100, so a camera at y 0 gives 0.5, and one below the
        // lowest depth gives more than 1.
        float depthPercentage = Mathf.Abs(m_highestDepth - m_cameraTransform.transform.position.y) / m_depthRange;
        transform.localScale = new Vector3(m_cachedScale.x * m_scaleIncrease.Evaluate(depthPercentage), m_cachedScale.y * m_scaleIncrease.Evaluate(depthPercentage), m_cachedScale.z);

        // Follow the camera on the X and Z axes
        Vector3 lightPosition = transform.position;
        lightPosition.x = m_cameraTransform.position.x;
        lightPosition.z = m_cameraTransform.position.z;
        transform.position = lightPosition;
    }
}
