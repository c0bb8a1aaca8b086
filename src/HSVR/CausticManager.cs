/*
 * Publishes the caustic textures, tiling and blend factors as global shader values once at Start.
 * Each frame it then accumulates a scrolling offset from CausticSpeed and pushes it as
 * _CausticDeltas. The static CausticBlendFactor properties read or write the fields of the last
 * instance to run Start; they return 0 or ignore writes when there is none. Field changes made
 * after Start, including through those setters, are not resent to shaders by this class.
 */
using UnityEngine;

namespace HSVR
{
    public class CausticManager : MonoBehaviour
    {
        public Texture2D CausticMap;
        public Texture2D CausticMap2;
        public Vector2 CausticTiling;
        public Vector2 CausticTiling2;
        public float BlendFactor = 0.5f;
        public float BlendFactor2 = 0.5f;

        /// <summary>
        /// Assigned in Start rather than Awake, so the static accessors return 0 until the first
        /// Start has run.
        /// </summary>
        private static CausticManager s_instance;

        public Vector4 CausticSpeed;
        private Vector4 m_causticDeltas;
        
        private void Awake()
        {
        }

        // Use this for initialization
        void Start()
        {
            s_instance = this;

            Shader.SetGlobalTexture("_CausticMap", CausticMap);
            Shader.SetGlobalTexture("_CausticMap2", CausticMap2);
            Shader.SetGlobalFloat("_CausticTiling2U", CausticTiling2.x);
            Shader.SetGlobalFloat("_CausticTiling2V", CausticTiling2.y);
            Shader.SetGlobalFloat("_CausticTilingU", CausticTiling.x);
            Shader.SetGlobalFloat("_CausticTilingV", CausticTiling.y);
            Shader.SetGlobalFloat("_BlendFactor", BlendFactor);
            Shader.SetGlobalFloat("_BlendFactor2", BlendFactor2);
        }

        // Update is called once per frame
        void Update()
        {
            // Each of the four components grows on its own without wrapping; e.g. a speed x of 0.1
            // reaches 1.0 after 10 s of game time.
            m_causticDeltas += GameTime.deltaTime * CausticSpeed;
            Shader.SetGlobalVector("_CausticDeltas", m_causticDeltas);
        }

        public static float CausticBlendFactor {
            get { return s_instance ? s_instance.BlendFactor : 0; }
            set { if (s_instance) s_instance.BlendFactor = value; }
        }

        public static float CausticBlendFactor2
        {
            get { return s_instance ? s_instance.BlendFactor2 : 0; }
            set { if (s_instance) s_instance.BlendFactor2 = value; }
        }

    }
}
