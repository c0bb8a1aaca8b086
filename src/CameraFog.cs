using UnityEngine;

// The game's own fog settings on the camera (Unity's RenderSettings fog is not used); the
// renderer reads them from here.
public class CameraFog : MonoBehaviour
{
    [SerializeField] private Color m_color;
    [SerializeField] private float m_density;
    [SerializeField] private float m_startDistance;
    [SerializeField] private float m_endDistance;
    [SerializeField] private bool m_enabled = true;

    public Color Color { get { return m_color; } set { m_color = value; } }
    public float Density { get { return m_density; } set { m_density = value; } }
    public float StartDistance { get { return m_startDistance; } set { m_startDistance = value; } }
    public float EndDistance { get { return m_endDistance; } set { m_endDistance = value; } }
    public bool Enabled { get { return m_enabled; } set { m_enabled = value; } }

    /// <summary>
    /// Copies every setting of another fog.
    /// </summary>
    public void Configure(CameraFog source)
    {
        m_color = source.m_color;
        m_density = source.m_density;
        m_startDistance = source.m_startDistance;
        m_endDistance = source.m_endDistance;
        m_enabled = source.m_enabled;
    }
}
