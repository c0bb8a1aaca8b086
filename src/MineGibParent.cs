/*
 * Groups the pieces of a pooled mine debris effect, holds the tuning values the pieces read, and
 * returns the whole object to the pool once every piece has despawned. Awake initialises each
 * piece once, and each enable resets all pieces and starts a per-frame check of their IsDead
 * flags.
 */
using UnityEngine;
using System.Collections;


public class MineGibParent : MonoBehaviour
{
  
  [SerializeField]
  [Tooltip("A List of the child objects for the gibs.")]
  private MineGib[] m_gibChildren;
  
  [Tooltip("The Max multiplier that we'll increase all the velocity points by.")]
  [SerializeField]
  private float m_minVelocity;
  
  [SerializeField]
  [Tooltip("The Max multiplier that we'll increase all the velocity points by.")]
  private float m_maxVelocity = 1.0f;

  [SerializeField]
  [Tooltip("The Curve that the multiplier will follow.")]
  private AnimationCurve m_velocityCurve;
  

  [SerializeField]
  [Tooltip("The max amount of rotation the mine can start at")]
  private Vector3 m_maxRotation;
  
  [Tooltip("The min amount of rotation the mine can start at")]
  [SerializeField]
  private Vector3 m_minRotation;
  
  [SerializeField]
  [Tooltip("The Dampening curve that the gibs will deccelrate on")]
  private AnimationCurve m_dampeningCurve;
  
  [Tooltip("The Amount of time the dampening takes")]
  [SerializeField]
  private float m_dampeningDuration;
  
  [Tooltip("The angle that the gibs will despawn if the player is not looking at them")]
  [SerializeField]
  private float m_despawnAngle;
  
  [Tooltip("The distance that the gibs will despawn at if the player is too far away.")]
  [SerializeField]
  private float m_despawnDistance;
  
  /// <summary>
  /// Loop flag for CheckToDestroy; it is set back to true on each enable so that a reused object
  /// checks again.
  /// </summary>
  private bool m_checkToDestroy = true;
  public float MaxVelocity { get { return m_maxVelocity;} }
  public float MinVelocity { get { return m_minVelocity;} }
  public AnimationCurve VelocityCurve { get { return m_velocityCurve;} }
  public Vector3 MaxRotation { get { return m_maxRotation;} }
  public Vector3 MinRotation { get { return m_minRotation;} }
  public AnimationCurve DampeningCurve { get { return m_dampeningCurve;} }
  public float DampeningDuration { get { return m_dampeningDuration;} }
  public float DespawnAngle { get { return m_despawnAngle;} }
  public float DespawnDistance { get { return m_despawnDistance;} }
  
  /// <summary>
  /// Runs before the first OnEnable, so each piece has its cached pose and scaled velocity before
  /// Reset uses them.
  /// </summary>
  void Awake()
  {
    for ( int i = 0; i < m_gibChildren.Length; i++ )
    {
      m_gibChildren[i].Init();
    }
  }
  
  void OnEnable()
  {
    m_checkToDestroy = true;
    
    for ( int i = 0; i < m_gibChildren.Length; i++ )
    {
      m_gibChildren[i].Reset();
    }

    StartCoroutine( CheckToDestroy() );
  }
  
  /// <summary>
  /// Once all pieces are dead the flag clears, the loop yields one more frame and exits, and the
  /// object goes back to the pool. An empty piece array counts as all dead, so such an object is
  /// returned after its first frame.
  /// </summary>
  private IEnumerator CheckToDestroy()
  {
    while ( m_checkToDestroy)
    {
      bool killMe = true;

      for ( int i = 0; i < m_gibChildren.Length; i++ )
      {
        if ( !m_gibChildren[i].IsDead )
        {
          killMe = false;
          break;
        }
      }

      if ( killMe )
      {
        m_checkToDestroy = false;
      }

      yield return null;
    }

    ObjectPool.Destroy( gameObject );
  }
}
