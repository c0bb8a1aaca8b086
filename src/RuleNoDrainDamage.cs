/*
 * Adds collected food values to the player's health, read through a data reference. Data is used
 * without an IsValid check, so a PlayerHealth must be provided before any CollectFood message.
 */
using UnityEngine;

[RuleAttribute(IRule.Type.RuleNoDrainDamage)]
class RuleNoDrainDamage : Rule<RuleNoDrainDamage>
{
    DataRef<PlayerHealth> m_playerHealth = new DataRef<PlayerHealth>();

    public override void Start()
    {
        MessageSystem.Receive<Message.Action>(Message.ID.CollectFood, OnCollectFood);
    }

    public override void Stop()
    {
        MessageSystem.StopReceiving<Message.Action>(Message.ID.CollectFood, OnCollectFood);
    }

    private void OnCollectFood(Message.ID message, Message.Payload payload)
    {
        Message.Payload.CollectValue collectFood = payload as Message.Payload.CollectValue;
        if (collectFood != null)
        {
            m_playerHealth.Data.Add(collectFood.Value);
        }
    }
}
