/*
 * Plain serializable holders: one holds atlas textures with a rect per source material, the other
 * a combined material with its sources.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class MB_AtlasesAndRects
{
    public Texture2D[] atlases;
    public Dictionary<Material, Rect> mat2rect_map;
    public string[] texPropertyNames;
}

[System.Serializable]
public class MB_MultiMaterial
{
    public Material combinedMaterial;
    public List<Material> sourceMaterials = new List<Material>();
}
