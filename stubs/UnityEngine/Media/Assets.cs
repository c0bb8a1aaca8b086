// Stand-in for Unity's Material, Shader, Texture, Texture2D, Sprite, Font and Mesh (engine not available here): blank placeholders that keep what is set.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();
        private static readonly Dictionary<string, object> s_globals = new Dictionary<string, object>();

        /// <summary>Every name finds a placeholder shader (one per name).</summary>
        public static Shader Find(string name)
        {
            Shader s;
            // Unity's Shader.Find returns null for a name with no shader.
            if (!s_shaders.TryGetValue(name, out s))
            {
                s = new Shader { name = name };
                s_shaders[name] = s;
            }
            return s;
        }

        public static void SetGlobalFloat(string name, float value)
        {
            s_globals[name] = value;
        }

        public static void SetGlobalVector(string name, Vector4 value)
        {
            s_globals[name] = value;
        }

        public static void SetGlobalTexture(string name, Texture value)
        {
            s_globals[name] = value;
        }
    }

    public class Material : Object
    {
        public Shader shader;

        private Dictionary<string, object> m_properties = new Dictionary<string, object>();

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            m_properties = new Dictionary<string, object>(source.m_properties);
        }

        /// <summary>The "_Color" property, white until set.</summary>
        public Color color
        {
            get
            {
                object c;
                return m_properties.TryGetValue("_Color", out c) ? (Color)c : Color.white;
            }
            set { m_properties["_Color"] = value; }
        }

        public void SetColor(string name, Color value)
        {
            m_properties[name] = value;
        }

        public void SetFloat(string name, float value)
        {
            m_properties[name] = value;
        }

        public void SetTextureOffset(string name, Vector2 value)
        {
            m_properties[name + "_ST offset"] = value;
        }

        public bool SetPass(int pass)
        {
            // Always true and activates nothing, while Unity's SetPass readies that pass for
            // drawing and can return false.
            return true;
        }
    }

    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
    }

    public class Sprite : Object
    {
    }

    public class Font : Object
    {
    }

    public enum MeshTopology
    {
        Triangles = 0
    }

    public class Mesh : Object
    {
        /// <summary>
        /// Plain fields here, so edits to the array change the mesh, while Unity's vertices and uv
        /// return copies.
        /// </summary>
        public Vector3[] vertices = new Vector3[0];
        public Vector2[] uv = new Vector2[0];

        private int[] m_indices = new int[0];
        private MeshTopology m_topology;

        public void SetIndices(int[] indices, MeshTopology topology, int submesh)
        {
            // The submesh argument is ignored and each call replaces the one index list, while
            // Unity sets the indices of that submesh.
            m_indices = (int[])indices.Clone();
            m_topology = topology;
        }
    }
}
