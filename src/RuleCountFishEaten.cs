/*
 * Counts CollectExperience messages as fish eaten, publishes the live count through DataProvider
 * and adds it to the results when they are gathered.
 */
using System;
using UnityEngine;

[Rule(IRule.Type.CountFishEaten)]
class RuleCountFishEaten : Rule<RuleCountFishEaten>
{
  private FishCount m_fishEaten = new FishCount();

  public override void Start()
  {
    // FishCount is a class, so the object handed to DataProvider is the same one the message
    // handler increments.
    DataProvider.Provide<FishCount>( m_fishEaten );
    MessageSystem.Receive<Message.Action>(Message.ID.CollectExperience, OnFishEaten);
    ResultsManager.Instance.UpdateResults += OnUpdateResults;
  }

  public override void Stop()
  {
    ResultsManager.Instance.UpdateResults -= OnUpdateResults;
    MessageSystem.StopReceiving<Message.Action>(Message.ID.CollectExperience, OnFishEaten);
  }

  void OnFishEaten( Message.ID message, Message.Payload payload )
  {
    // Every message counts as one fish, whatever its payload.
    m_fishEaten.Value++;
  }

  void OnUpdateResults( ref ResultsManager.ResultsInfo info )
  {
    info.AddEaten( m_fishEaten.Value );
  }
}

public class FishCount
{
  public int Value;
}
