/*
 * Sends a Poison message carrying the total damage and duration when anything enters the trigger,
 * at most once per duration window. With a 3 s duration and a hit at t = 1, the next entry counts
 * only after t = 4. Because the last hit time starts at 0, entries during the first 3 s of game
 * time send nothing.
 */
using UnityEngine;

public class ToxicArea : MonoBehaviour
{
    private float m_lastPoisonedTime = 0.0f;

    [SerializeField]
    [Tooltip("The total amount of damage that is done over the time of the poison.")]
    private float m_totalDamage = 30.0f;

    [Tooltip("The amount of time that the poison will stay on for.")]
    [SerializeField]
    private float m_damageDuration = 3.0f;

    private void OnTriggerEnter()
    {
        if(GameTime.time - m_lastPoisonedTime > m_damageDuration)
        {
            m_lastPoisonedTime = GameTime.time;
            MessageSystem.Send(Message.ID.Poison, new Message.Payload.PoisonHit(m_totalDamage, m_damageDuration), true);
        }
    }
}
