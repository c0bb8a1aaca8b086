/*
 * Holds the inspector settings for a performance point cloud, such as sample counts, source data,
 * point mesh, and the materials, framerate limits and scales that PerformanceDisplayPoint reads to
 * style each point. When a frame is assigned, it draws that frame's camera as a gizmo frustum.
 */
using UnityEngine;

[Author("Jane Doe", Version = "v1.0", Email = "jane.doe@studio.example")]
public class PerformanceDisplay : MonoBehaviour
{
    [SerializeField]
    [Tooltip("The amount of sample points in each axis to generate")]
    public Vector3 m_sampleCount = new Vector3(10, 5, 10);

    [SerializeField]
    [Tooltip("The performance data to generate point cloud from")]
    public TextAsset m_performanceData;

    [SerializeField]
    [Tooltip("The mesh to use for each performance sample point. Should probably just be a sphere")]
    public Mesh m_mesh;

    [SerializeField]
    [Tooltip("The materials to use for the sample points. index 0 will be no data, subsequent ones will depend on framerate")]
    public Material[] m_materials;

    /// <summary>
    /// PerformanceDisplayPoint indexes m_materials and m_scales at 1 + i for limit i, so both
    /// arrays need one more element than this one.
    /// </summary>
    [SerializeField]
    [Tooltip("The framerate limits for each material, after the first (no data) material")]
    public float[] m_framerateLimits;

    [SerializeField]
    [Tooltip("Size of the sample points. Index 0 will be no data, subsequent ones will depend on framerate")]
    public float[] m_scales;
    
    [SerializeField]
    [Tooltip("Amount of frames to process for each time the display gets updated. This will not effect the sample points")]
    public int m_displayFrameskip;

    [HideInInspector]
    public object m_editorContext;

    public PerformanceLog.Frame frame;

    void OnDrawGizmos()
    {
        if (frame != null)
        {
            Matrix4x4 mat = Gizmos.matrix;
            // Places the gizmo space at the logged camera position, facing its forward direction.
            Gizmos.matrix = Matrix4x4.TRS(frame.Position, Quaternion.LookRotation(frame.Forwards, Vector3.up), Vector3.one);
            // Near plane 0.1 and a fixed 16:9 aspect are used, not values from the log.
            Gizmos.DrawFrustum(Vector3.zero, frame.FOV, frame.FarClip, 0.1f, 16.0f/9.0f);
            // Restores the previous gizmo matrix so later gizmos are not drawn in camera space.
            Gizmos.matrix = mat;
        }
    }
}
