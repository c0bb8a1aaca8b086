/*
 * Animates one piece of a destroyed mine. After each reset it flies in a fixed world direction at
 * a speed shaped by the parent's velocity curve and spins at a random rate that a dampening curve
 * scales down over time. All tuning comes from the MineGibParent, which calls Init once and Reset
 * on every enable and polls IsDead. A piece marks itself dead, hides its renderer and stops
 * updating once it is farther from the camera than the despawn distance or outside the despawn
 * angle.
 */
using UnityEngine;

public class MineGib : MonoBehaviour
{
  [Tooltip("The GameObject with the Minegib Parent script attached to it.")]
  [SerializeField]
  private MineGibParent m_parent;

  [Tooltip("The Liftime script attached to the parent")]
  [SerializeField]
  private Lifetime m_lifetime;
  
  /// <summary>
  /// Game time of the latest Reset; both curves are evaluated against the time since this moment.
  /// </summary>
  private float m_startTime;
  
  
  [Tooltip("Velocity that the part will move at")]
  [SerializeField]
  private Vector3 m_velocity = Vector3.zero;
  
  [Tooltip("Direction the part will rotate")]
  [SerializeField]
  private Vector3 m_angularVelocity = Vector3.zero;
  
  private DataRef<CameraFollow> m_cameraFollow = new DataRef<CameraFollow>();
  private Vector3 m_rotationSpeed;
  private Vector3 m_cachedVelocity = Vector3.zero;
  private Vector3 m_cachedStartRotationSpeed;
  private Quaternion m_cachedRotation = Quaternion.identity;
  
  public bool IsDead { get; set; }
  

  private Renderer m_cachedRenderer;
  private Vector3 m_cachedOriginalPosition;
  
  /// <summary>
  /// Caches the pose that Reset returns to. m_velocity is scaled in place by a random multiplier
  /// between the parent's minimum and maximum, so this must run only once: (0, 2, 0) with a pick of
  /// 0.75 becomes (0, 1.5, 0).
  /// </summary>
  public void Init()
  {
    m_cachedRenderer = gameObject.GetComponent<Renderer>();
    m_cachedOriginalPosition = transform.position;
    m_cachedRotation = transform.rotation;
    m_velocity = m_velocity * Random.Range( m_parent.MinVelocity, m_parent.MaxVelocity );
  }

  public void Reset()
  {
    IsDead = false;
    m_cachedRenderer.enabled = true;
    enabled = true;
    transform.position = m_cachedOriginalPosition;
    transform.rotation = m_cachedRotation;
    
    m_rotationSpeed = Vector3.zero;
    
    Vector3 maxRotation = m_parent.MaxRotation;
    Vector3 minRotation = m_parent.MinRotation;
    
    // Each axis gets its own random start speed, in degrees per second, between the parent's
    // per-axis minimum and maximum.
    m_rotationSpeed = new Vector3( Random.Range( minRotation.x, maxRotation.x), Random.Range( minRotation.y, maxRotation.y ), Random.Range( minRotation.z, maxRotation.z ) );
    
    m_cachedStartRotationSpeed = m_rotationSpeed;
    m_startTime = GameTime.time;
  }

  private void Update()
  {
    float velocityMultiplier = m_parent.VelocityCurve.Evaluate( GameTime.time - m_startTime );
    
    // Rotating by the cached start rotation rather than the current one keeps the flight direction
    // fixed while the piece spins.
    m_cachedVelocity = m_cachedRotation * m_velocity * velocityMultiplier;
    
    transform.Translate( m_cachedVelocity * GameTime.deltaTime , Space.World );
    
    transform.Rotate( m_rotationSpeed * GameTime.deltaTime );
    
    float timeElapsed = GameTime.time - m_startTime;
    // Normalised curve time: with a duration of 2 s and 1 s elapsed this is 0.5, and a curve value
    // of 0.5 there turns a start speed of 90 into 45 degrees per second.
    float currentCurveTimePosition = timeElapsed / m_parent.DampeningDuration;
    
    m_rotationSpeed.x = m_cachedStartRotationSpeed.x * m_parent.DampeningCurve.Evaluate( currentCurveTimePosition );
    m_rotationSpeed.y = m_cachedStartRotationSpeed.y * m_parent.DampeningCurve.Evaluate( currentCurveTimePosition );
    m_rotationSpeed.z = m_cachedStartRotationSpeed.z * m_parent.DampeningCurve.Evaluate( currentCurveTimePosition );
    
    
    // check to kill myself
    
    if ( GameSingleton<CameraManager>.Instance != null )
    {
      Transform cameraTransform = GameSingleton<CameraManager>.Instance.GetCurrentCameraTransform();
      Vector3 vectorToGib = transform.position - cameraTransform.position;

      // Either test alone kills the piece; disabling the component stops further Update calls
      // until Reset enables it again.
      if ( vectorToGib.magnitude > m_parent.DespawnDistance )
      {
        IsDead = true;
        m_cachedRenderer.enabled = false;
        enabled = false;
      }

      
      // Angle in degrees between the camera's forward and the direction to the piece; a piece
      // directly behind the camera gives 180.
      float angleToGib = Vector3.Angle( vectorToGib, cameraTransform.forward );
      
      if( angleToGib > m_parent.DespawnAngle )
      {
        IsDead = true;
        m_cachedRenderer.enabled = false;
        enabled = false;
      }

    }
    
  }
  
  private void OnDrawGizmos()
  {
    Color originalColor = Gizmos.color;
    Gizmos.color = Color.white;
    
    Vector3 finalVelocity = m_velocity;
    
    // Uses the current rotation, unlike Update, so the drawn line turns as the piece spins.
    finalVelocity = transform.rotation * finalVelocity;
    
    Gizmos.DrawLine( transform.position, transform.position + finalVelocity );
    
    Gizmos.color = Color.red;
    
    if ( IsDead )
    {
      Gizmos.DrawSphere( transform.position, 1.0f );
    }
    
    
    Gizmos.color = originalColor;
  }
}
