/*
 * Drains the shark's health at its hunger rate after a grace period and refills it from food. The
 * rule's float value is the grace period in seconds. Each NewShark message swaps in that shark's
 * health object and hunger rate.
 */
using UnityEngine;

[HasFloat]
[RuleAttribute(IRule.Type.FishFood)]
class RuleFishFood : Rule<RuleFishFood>
{
    float m_hungerRate;
    PlayerHealth m_health;
    PlayerHealth.Health m_healthData;

    float m_gracePeriod;

    public override void Start()
    {
        MessageSystem.Receive<Message.Action>(Message.ID.NewShark, OnNewShark);
        MessageSystem.Receive<Message.Action>(Message.ID.CollectFood, OnCollectFood);
        MessageSystem.Receive<Message.Action>(Message.ID.ReplenishHealth, OnReplenishHealth);

        m_gracePeriod = FloatValue;
    }
    public override void Stop()
    {
        MessageSystem.StopReceiving<Message.Action>(Message.ID.CollectFood, OnCollectFood);
        MessageSystem.StopReceiving<Message.Action>(Message.ID.NewShark, OnNewShark);
        MessageSystem.StopReceiving<Message.Action>(Message.ID.ReplenishHealth, OnReplenishHealth);
    }

    public override void Update()
    {
        if (m_gracePeriod > 0.0f)
        {
            m_gracePeriod -= GameTime.deltaTime;
        }

        // Draining stops at zero health. With a hunger rate of 2 per second at 60 frames per
        // second, each frame removes about 0.033.
        if (m_gracePeriod <= 0.0f && m_health != null && m_health.Data.Value > 0.0f)
        {
            m_health.Subtract(m_hungerRate * GameTime.deltaTime, string.Empty);
        }
    }

    private void OnNewShark(Message.ID message, Message.Payload payload)
    {
        Message.Payload.NewShark newShark = payload as Message.Payload.NewShark;
        if (newShark != null)
        {
            m_health = PlayerHealth.Get(newShark.Shark);
            m_hungerRate = newShark.Shark.HungerRate;
        }
    }

    /// <summary>
    /// There is no null check on m_health, so food and replenish messages rely on a NewShark
    /// message having set it first.
    /// </summary>
    private void OnCollectFood(Message.ID message, Message.Payload payload)
    {
        Message.Payload.CollectValue collectFood = payload as Message.Payload.CollectValue;
        if (collectFood != null)
        {
            m_health.Add(collectFood.Value);
        }
    }

    private void OnReplenishHealth(Message.ID message, Message.Payload payload)
    {
        m_health.Replenish();
    }
}
