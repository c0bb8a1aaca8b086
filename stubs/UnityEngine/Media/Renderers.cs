// Stand-in for Unity's renderers, MeshFilter, TextMesh and LightProbeGroup (engine not available here): nothing is drawn; they keep what is set.
namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        public int lightmapIndex = -1;
        public int realtimeLightmapIndex = -1;

        private int m_materialOwner;

        /// <summary>Like Unity, the first read gives this renderer its own copy of the shared material (a clone made by Instantiate copies again).</summary>
        public Material material
        {
            get
            {
                if (sharedMaterial == null || m_materialOwner != GetInstanceID())
                {
                    sharedMaterial = sharedMaterial != null ? new Material(sharedMaterial) : new Material(Shader.Find("Standard"));
                    m_materialOwner = GetInstanceID();
                }
                return sharedMaterial;
            }
            set
            {
                sharedMaterial = value;
                m_materialOwner = GetInstanceID();
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Transform[] bones = new Transform[0];
        public Transform rootBone;
        public Bounds localBounds;
        public bool updateWhenOffscreen;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class LineRenderer : Renderer
    {
        private Vector3[] m_positions = new Vector3[0];

        public void SetPositions(Vector3[] positions)
        {
            m_positions = (Vector3[])positions.Clone();
        }
    }

    public class TrailRenderer : Renderer
    {
        public float time = 5f;
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;

        public Mesh mesh
        {
            get { return sharedMesh ?? (sharedMesh = new Mesh()); }
        }
    }

    public class TextMesh : Component
    {
        public string text = "";
    }

    public class LightProbeGroup : Component
    {
        public Vector3[] probePositions = new Vector3[0];
    }
}
