/*
 * Keeps a fade state for the camera, together with the Collider that Start takes from the parent
 * of the current camera transform.
 */
using System;
using UnityEngine;

[Rule( IRule.Type.CameraThroughObject )]
public class RuleCameraThroughObject : Rule<RuleCameraThroughObject>
{
  private enum FadeState
  {
    idle,
    fadeOut,
    active,
    fadeIn,
  }

  private FadeState m_fadeState = FadeState.idle;

  private Collider m_camCollider;

  public override void Start()
  {
    var parent = GameSingleton<CameraManager>.Instance.GetCurrentCameraTransform().parent;
    var trans = parent.transform;

    if ( trans )
    {
      m_camCollider = trans.GetComponent<Collider>();
    }
  }

  public override void Update()
  {
    switch ( m_fadeState )
    {
      case FadeState.idle:
        break;
      case FadeState.fadeOut:
        break;
      case FadeState.active:
        break;
      case FadeState.fadeIn:
        break;
    }
  }

  public override void Stop() {}

  /// <summary>
  /// The outgoing state is cleaned up before the field changes, then the incoming state is
  /// initialised, so each handler receives the state it belongs to.
  /// </summary>
  private void SwitchFadeState( FadeState newState )
  {
    CleanUpFadeState( m_fadeState );
    m_fadeState = newState;
    InitFadeState( m_fadeState );
  }

  private void InitFadeState( FadeState state )
  {
    switch ( state )
    {
      case FadeState.idle:
        break;
      case FadeState.fadeOut:
        break;
      case FadeState.active:
        break;
      case FadeState.fadeIn:
        break;
    }
  }

  private void CleanUpFadeState( FadeState state )
  {
    switch ( state )
    {
      case FadeState.idle:
        break;
      case FadeState.fadeOut:
        break;
      case FadeState.active:
        break;
      case FadeState.fadeIn:
        break;
    }
  }


  /// <summary>
  /// Any trigger contact moves the state to fadeOut through SwitchFadeState.
  /// </summary>
  private void OnTriggerEnter( Collider collider )
  {
    SwitchFadeState( FadeState.fadeOut );
  }
}
