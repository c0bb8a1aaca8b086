/*
 * Moves a pooled projectile along its local velocity each frame, sends ProjectileHit with its
 * damage when a Shark comes within range, and returns itself to the pool on a hit or once its time
 * to live runs out.
 */
using UnityEngine;

public class Projectile : MonoBehaviour
{
  [SerializeField]
  private Vector3 m_velocity;
  
  [SerializeField]
  private float m_distance;
  
  [SerializeField]
  private float m_timeToLive = 5.0f;
  
  [SerializeField]
  private float m_damage;
  
  private float m_sqrDistance;
  private float m_timeAlive;
  private Transform m_transform;
  private DataRef<Shark> m_shark = new DataRef<Shark>();

  protected void Awake()
  {
    m_transform = transform;
  }
  
  void OnEnable()
  {
    m_timeAlive = 0.0f;
  }
  
  void Start()
  {
    // The range is compared squared to skip a square root: a range of 2 gives 4, so a shark 1.5
    // away (2.25) counts as a hit.
    m_sqrDistance = m_distance * m_distance;
  }

  void Update()
  {
    m_transform.Translate( m_velocity * GameTime.deltaTime, Space.Self );

    if ( m_shark.IsValid )
    {
      if ( ( m_shark.Data.transform.position - transform.position ).sqrMagnitude < m_sqrDistance )
      {
        MessageSystem.Send( Message.ID.ProjectileHit, new Message.Payload.ProjectileHit( m_damage ) );
        ObjectPool.Destroy( gameObject );
      }
    }

    m_timeAlive += GameTime.deltaTime;
    if ( m_timeAlive > m_timeToLive )
    {
      ObjectPool.Destroy( gameObject );
    }

  }
}
