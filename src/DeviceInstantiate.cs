using UnityEngine;

/// <summary>
/// Given a supported platform, instantiate a different prefab.
/// </summary>
[Author("Sam Placeholder", Version = "v1.0", Email = "sam.placeholder@studio.example")]
public class DeviceInstantiate : MonoBehaviour
{
    [Tooltip("Prefab to instantiate for Samsung GearVR builds")]
    [SerializeField]
    GameObject m_gearVRPrefab;

    [SerializeField]
    [Tooltip("Prefab to instantiate for Google Daydream builds")]
    GameObject m_daydreamPrefab;

    [Tooltip("Whether the instantiated object should be a child of this object, or in the root of the scene")]
    [SerializeField]
    bool m_thisIsParent = true;

    void Awake()
    {
        Transform instanceTransform = null;
#if GEARVR_BUILD
        if (m_gearVRPrefab)
        {
            instanceTransform = Object.Instantiate(m_gearVRPrefab).transform;
        }
#elif DAYDREAM_BUILD
        if (m_daydreamPrefab)
        {
            instanceTransform = Object.Instantiate(m_daydreamPrefab).transform;
        }
#endif
        if (instanceTransform)
        {
            if (m_thisIsParent)
            {
                instanceTransform.SetParent(transform, false);
            }
            instanceTransform.rotation = transform.rotation;
        }
    }
}
