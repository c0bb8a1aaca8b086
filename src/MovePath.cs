using UnityEngine;

/// <summary>
/// A component to handle movement along a loop path.
/// </summary>
public class MovePath : MonoBehaviour
{
  /// <summary>
  /// The speed of travel
  /// </summary>
  [Tooltip( "The speed at which to move around the world" )]
  [SerializeField]
  private float m_speed;
  
  private float m_position = 0.0f;
  private LoopPath m_path = null;
  
  void Awake()
  {
    m_path = GetComponent<LoopPath>();
  }

  void Update()
  {
    if ( m_path )
    {
      // MoveForwards advances m_position by reference, so the stored position carries over between
      // frames.
      transform.position = m_path.MoveForwards( ref m_position, m_speed );
    }
  }
  
  public void Reset()
  {
    m_position = 0.0f;
  }
}
