/*
 * Reapplies the stored baked and realtime lightmap indices to this object's Renderer at Start, in
 * edit mode as well, and does nothing when there is no Renderer.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LightmapIndexSaver : MonoBehaviour {
    public int lightmapIndex = -1;
    public int realtimeLightmapIndex = -1;

    private void Start()
    {
        Renderer renderer = GetComponent<Renderer>();
        if(!renderer)
        {
            return;
        }

        renderer.lightmapIndex = lightmapIndex;
        renderer.realtimeLightmapIndex = realtimeLightmapIndex;
    }
}
