/*
 * Sets per-layer camera culling distances from an inspector list, measured spherically around the
 * camera, on Awake. Layers without an entry keep zero, which Unity treats as using the far clip
 * plane.
 */
using UnityEngine;

public class CameraLayerDistances : MonoBehaviour
{
    [System.Serializable]
    struct LayerDataStruct
    {
        public int layerIndex;
        public float CameraDistance;
    }

    [SerializeField]
    private LayerDataStruct[] LayerData;

    void Awake()
    {
        Camera cam = GetComponent<Camera>();
        cam.layerCullSpherical = true;

        // One slot for each of Unity's 32 layers; an index outside 0..31 throws, and a repeated
        // index keeps the later entry's distance.
        float[] distances = new float[32];

        for (int i = 0; i < LayerData.Length; i++)
        {
            distances[LayerData[i].layerIndex] = LayerData[i].CameraDistance;
        }

        cam.layerCullDistances = distances;
    }
}
