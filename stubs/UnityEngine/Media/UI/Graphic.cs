// Stand-in for Unity's UnityEngine.UI graphics (Graphic, MaskableGraphic, Image, Text; engine not available here): nothing is drawn; they keep what is set.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        private static Material s_defaultMaterial;

        public Color color = Color.white;

        private Material m_material;

        /// <summary>Unless set, the shared default UI material (shader "UI/Default").</summary>
        public Material material
        {
            get
            {
                if (m_material != null)
                {
                    return m_material;
                }
                if (s_defaultMaterial == null)
                {
                    s_defaultMaterial = new Material(Shader.Find("UI/Default")) { name = "Default UI Material" };
                }
                return s_defaultMaterial;
            }
            set { m_material = value; }
        }
    }

    public class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class Text : MaskableGraphic
    {
        public string text = "";
    }
}
