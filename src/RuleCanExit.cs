using System;
using UnityEngine;

[Rule( IRule.Type.CanExit )]
public class RuleCanExit : Rule<RuleCanExit>
{
  private float m_cancelTimer;

  public override void Update()
  {
    // The exit fires only after Cancel or the app button is held for over one second.
    if ( Input.GetButton( "Cancel" ) || GvrController.AppButton )
    {
      m_cancelTimer += GameTime.deltaTime;

      // The timer restarts after firing, so holding the button longer does not send the exit
      // messages again every frame.
      if ( m_cancelTimer > 1.0f )
      {
        m_cancelTimer = 0.0f;
        MessageSystem.Send( Message.ID.EndGame );
        MessageSystem.Send( Message.ID.EndSession );
        MessageSystem.Send( Message.ID.StopMusic );
        GameSingleton<MainGame>.Instance.SetState( MainGame.GameState.Frontend );
      }
    }
    else
    {
      m_cancelTimer = 0.0f;
    }
  }
}
