/*
 * Sends Boost on the boost command or a controller click, limited by a cooldown of FloatValue
 * seconds and only while the shark is alive.
 */
using System;
using UnityEngine;

[HasFloat]
[Rule( IRule.Type.Boost )]
class RuleBoost : Rule<RuleBoost>
{
  
  /// <summary>
  /// Starts at float.MinValue so the first request always passes the cooldown.
  /// </summary>
  private float m_lastBoost = float.MinValue;
  private DataRef<Shark> m_shark = new DataRef<Shark>();
  
  public override void Start()
  {
    PlayerInput.RegisterCommand(PlayerInput.Command.Boost, RequestBoost);
  }

  public override void Stop()
  {
     PlayerInput.UnregisterCommand( PlayerInput.Command.Boost, RequestBoost );
  }

  private void RequestBoost()
  {
    // With FloatValue 3 and a boost at 10 s, a request at 12 s is ignored and one at 13.5 s fires;
    // the timer restarts even when no living shark gets the message.
    float elapsed = GameTime.time - m_lastBoost;

    if ( elapsed >= FloatValue )
    {
      m_lastBoost = GameTime.time;
      if( m_shark.IsValid && m_shark.Data.IsAlive )
      {
        MessageSystem.Send( Message.ID.Boost );
      }
    }
  }

  public override void Update()
  {
  
    
    if ( GvrController.ClickButtonDown )
    {
      float elapsed = GameTime.time - m_lastBoost;
      
      if ( elapsed >= FloatValue )
      {
        m_lastBoost = GameTime.time;
        if( m_shark.IsValid && m_shark.Data.IsAlive )
        {
          MessageSystem.Send( Message.ID.Boost );
        }
      }
    }
   
  }
  
  private void CancelBoost()
  {
    MessageSystem.Send( Message.ID.BoostOff );
  }
   
}
