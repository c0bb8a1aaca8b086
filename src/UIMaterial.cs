/*
 * Gives each UI graphic a copy of its material. The copy uses the shader named after the original
 * shader plus "NoZ" when such a shader exists. The static cache is keyed by source material, so
 * every graphic that shares one material also shares one copy.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UIMaterial : MonoBehaviour
{
    private const string NoZShaderNameFormat = "{0}NoZ";
    static Dictionary<Material, Material> s_materials = new Dictionary<Material,Material>();

    void Start()
    {
        MaskableGraphic graphic = GetComponent<MaskableGraphic>();
        if (graphic)
        {
            Material oldMat = graphic.material;
            if (s_materials.ContainsKey(oldMat))
                graphic.material = s_materials[oldMat];
            else
            {
                Material newMat = new Material(oldMat);

                string shaderName = newMat.shader.name;
                Shader newShader = Shader.Find(string.Format(NoZShaderNameFormat, shaderName));

                if (newShader != null)
                {
                    Debug.Log(string.Format("Replacing shader {0} with {1}", shaderName, newShader.name));

                    newMat.shader = newShader;
                }

                graphic.material = newMat;
                // The copy is cached even when no NoZ shader was found, so each source material is
                // copied only once.
                s_materials.Add(oldMat, newMat);
            }
        }
    }

}
