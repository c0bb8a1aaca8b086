/*
 * Keeps this mesh hidden except while its trigger overlaps a collider on the "TerrainCollider"
 * layer. Enter and stay both show it, and exit hides it. When one such collider leaves while
 * another still overlaps, the mesh is hidden until the next stay callback shows it again.
 */
using UnityEngine;

public class TerrainSlice : MonoBehaviour
{
    private MeshRenderer mesh;

    // Use this for initialization
    void Start()
    {
        mesh = GetComponent<MeshRenderer>();
        mesh.enabled = false;
    }

    // Update is called once per frame
    void Update()
    {
    }

    void OnTriggerEnter(Collider col)
    {
        if(col.gameObject.layer == LayerMask.NameToLayer("TerrainCollider"))
        {
            mesh.enabled = true;
        }
    }

    void OnTriggerStay(Collider col)
    {
        if(col.gameObject.layer == LayerMask.NameToLayer("TerrainCollider"))
        {
            mesh.enabled = true;
        }
    }

    void OnTriggerExit(Collider col)
    {
        if(col.gameObject.layer == LayerMask.NameToLayer("TerrainCollider"))
        {
            mesh.enabled = false;
        }
    }
}
