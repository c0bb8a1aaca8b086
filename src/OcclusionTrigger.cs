/*
 * Attached by OcclusionManager.Awake to each grid cell's trigger box. It reports its cell as
 * wanted when a collider on the TerrainCollider layer enters or stays inside, and as unwanted when
 * one exits. Index is the cell number the manager assigns.
 */
using UnityEngine;

public class OcclusionTrigger : MonoBehaviour 
{
    public int Index
    {
        get; set;
    }

    void OnTriggerEnter(Collider col)
    {
        if(col.gameObject.layer == LayerMask.NameToLayer("TerrainCollider"))
        {
            OcclusionManager.Instance.EnableOcclusionZone(Index, true);   
        }
    }

    void OnTriggerStay(Collider col)
    {
        if (col.gameObject.layer == LayerMask.NameToLayer("TerrainCollider"))
        {
            OcclusionManager.Instance.EnableOcclusionZone(Index, true);
        }
    }

    void OnTriggerExit(Collider col)
    {
        if (col.gameObject.layer == LayerMask.NameToLayer("TerrainCollider"))
        {
            OcclusionManager.Instance.EnableOcclusionZone(Index, false);
        }
    }
}
