/*
 * While running, adds up the distances from TravelDistance messages and, when the results manager
 * gathers results, adds the total to them.
 */
using System;
using UnityEngine;

[Rule(IRule.Type.CountDistance)]
class RuleCountDistance : Rule<RuleCountDistance>
{
  /// <summary>
  /// Each rule from Create is a new object, so the total starts at zero for each instance; Stop
  /// does not reset it.
  /// </summary>
  private float m_distance = 0.0f;

  public override void Start()
  {
    ResultsManager.Instance.UpdateResults += OnResultsUpdate;
    MessageSystem.Receive<Message.Action>(Message.ID.TravelDistance, OnUpdateTravel);
  }

  public override void Stop()
  {
    MessageSystem.StopReceiving<Message.Action>(Message.ID.TravelDistance, OnUpdateTravel);
    ResultsManager.Instance.UpdateResults -= OnResultsUpdate;
  }
  
  void OnUpdateTravel( Message.ID message, Message.Payload payload )
  {
    Message.Payload.TravelDistance travelDistance = payload as Message.Payload.TravelDistance;
    // Payloads of any other type are ignored.
    if ( travelDistance != null )
    {
      m_distance += travelDistance.Distance;
    }

  }

  void OnResultsUpdate( ref ResultsManager.ResultsInfo info )
  {
    info.AddDistance( m_distance );
  }
}
