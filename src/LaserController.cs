/*
 * Draws a two-point line from the start transform to the end transform on every LateUpdate, also
 * in edit mode. It exposes the normalized start-to-end vector as direction.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent (typeof(LineRenderer))]
public class LaserController : MonoBehaviour
{
    //References
    [SerializeField] private LineRenderer m_renderer;
    [SerializeField] private Transform m_startTransform;
    [SerializeField] private Transform m_endTransform;

    //Workaround
    private Vector3[] m_positions = new Vector3[2];

    public Vector3 direction
    {
        get { return (m_endTransform.position - m_startTransform.position).normalized; }
    }

    /// <summary>
    /// LateUpdate runs after the other updates, so the line follows transforms moved during this
    /// frame.
    /// </summary>
    private void LateUpdate()
    {
        if (m_renderer.enabled)
        {
            // The two-element buffer is rebuilt if it is missing or resized, so SetPositions
            // always receives exactly two points.
            if (m_positions == null || m_positions.Length != 2)
            {
                m_positions = new Vector3[2];
            }

            m_positions[0] = m_startTransform.position;
            m_positions[1] = m_endTransform.position;
            m_renderer.SetPositions(m_positions);
        }
    }
}
