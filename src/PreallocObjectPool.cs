using UnityEngine;

////////////////////////////////////////
// Prealloc all the object pools you need for a game on a per 
// scene basis, just drop this script in your scene and fill
// out the list in the inspector.
////////////////////////////////////////
public class PreallocObjectPool : MonoBehaviour
{
    // A single object to pool
    [System.Serializable]
    class PoolObject
    {
        // The prefab to pool
        [Tooltip("The prefab or gameobject to pool")]
        [SerializeField] private GameObject m_prefab;
        // The size to make the pool
        [Tooltip("The size of the pool to create")]
        [SerializeField] private int m_size;
        // Whether to lock the size of the pool initially
        [Tooltip("Whether to lock the size of the pool after preallocating it")]
        [SerializeField] private bool m_lockSize;
        // Whether to reuse currently active instances
        [Tooltip("Whether the pool is allowed to reuse currently active instances without them first being returned to the pool"), SerializeField]
        private bool m_reuseLive;

        /// <summary>
        /// Read-only accessors; the values are set in the inspector only.
        /// </summary>
        public GameObject Prefab { get { return m_prefab; } }
        public int Size { get { return m_size; } }
        public bool LockSize { get { return m_lockSize; } }
        public bool ReUseLive { get { return m_reuseLive; } }
    }

    [SerializeField]
    private PoolObject[] m_poolObjects;

    // Preallocates all the pooled objects
    void Start()
    {
        // Prealloc all the required objects
        foreach (PoolObject t in m_poolObjects)
        {
            // A null m_poolObjects throws here; an empty array preallocates nothing.
            ObjectPool.Prealloc(t.Prefab, t.Size, t.LockSize, t.ReUseLive);
        }
    }
}
