/*
 * Creates one child instance of a prefab at Awake, at Start, or only when Spawn is called,
 * depending on the spawn mode.
 */
using UnityEngine;

public class PrefabSpawner : MonoBehaviour
{
  [SerializeField]
  private GameObject m_prefabToSpawn;
  
  [SerializeField]
  private SpawnMode m_spawnMode = SpawnMode.OnAwake;
  
  public enum SpawnMode
  {
    OnAwake,
    OnStart,
    OnManual
  }
  
  
  private GameObject m_instance = null;
  
  void Awake()
  {
    if ( m_spawnMode == SpawnMode.OnAwake ) Spawn();
  }
  
  void Start()
  {
    if ( m_spawnMode == SpawnMode.OnStart ) Spawn();
  }
  
  /// <summary>
  /// A second call fails the Expect check and spawns nothing. The instance is parented to this
  /// object and given identity local position and rotation and unit scale.
  /// </summary>
  public void Spawn()
  {
    if ( OBROFEN.Assert.Expect( m_instance == null, "PrefabSpawner in object " + gameObject.name + " has already spawned once! Something looks fishy...", null ) )
    {
      m_instance = GameObject.Instantiate( m_prefabToSpawn );
      m_instance.transform.parent = transform;
      m_instance.transform.localPosition = Vector3.zero;
      m_instance.transform.localRotation = Quaternion.identity;
      m_instance.transform.localScale = Vector3.one;
    }
  }
  
}
