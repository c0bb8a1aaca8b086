using UnityEngine;

// The settings shared by every mine (EntityData).
[System.Serializable]
public class MineData
{
    public GameObject explosionPrefab;
    public float damageRadius;
    public float damageToApply;
}
