/*
 * Destroys its object after m_lifetime seconds: directly in Start for objects that are not pooled,
 * and through ObjectPool.Destroy each time OnDepooled is called for a pooled one.
 */
using UnityEngine;

public class Lifetime : MonoBehaviour
{
    [SerializeField]
    private float m_lifetime = 1.0f;

    public float LifeTime
    {
        get
        {
            return m_lifetime; 
        }
    }

    private void Start()
    {
        // Destroy after lifetime in seconds has passed
        if( !ObjectPool.IsPooled( gameObject ) )
        {
            Destroy( gameObject, m_lifetime );
        }
    }

    private void OnDepooled()
    {
        ObjectPool.Destroy(gameObject, m_lifetime );
    }
}
