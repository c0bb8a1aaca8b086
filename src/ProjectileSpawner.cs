/*
 * Fire spawns a pooled projectile at this object's position and rotation; nothing happens without
 * a prefab or if the pool returns null.
 */
using UnityEngine;

public class ProjectileSpawner : MonoBehaviour
{

  [SerializeField]
  private GameObject m_projectilePrefab;
  
  public void Fire()
  {
    if ( m_projectilePrefab != null )
    {
      var instance = ObjectPool.Instantiate( m_projectilePrefab );
      
      if ( instance != null )
      {
        instance.transform.position = transform.position;
        instance.transform.rotation = transform.rotation;
      }
    }
    
  }
    
}
