/*
 * Plays the attached particle system when a Boost message arrives and stops it on BoostFinished.
 * One handler is subscribed to both messages in Start, and both subscriptions are removed in
 * OnDestroy.
 */
using UnityEngine;

/// <summary>
/// <para>FX for speed boost.</para>
/// </summary>
public class SpeedBubbleController : MonoBehaviour
{
    private ParticleSystem m_particleSystem;
    DataRef<Shark> m_shark = new DataRef<Shark>();
    
    void Start()
    {
        MessageSystem.Receive<Message.Action>(Message.ID.Boost, OnBoost);
        MessageSystem.Receive<Message.Action>(Message.ID.BoostFinished, OnBoost);

        if (GetComponent<ParticleSystem>() != null)
        {
            m_particleSystem = GetComponent<ParticleSystem>();
        }
    }

    void OnDestroy()
    {
        MessageSystem.StopReceiving<Message.Action>(Message.ID.Boost, OnBoost);
        MessageSystem.StopReceiving<Message.Action>(Message.ID.BoostFinished, OnBoost);
    }

    void OnBoost(Message.ID message, Message.Payload payload)
    {
        // One handler serves both subscriptions, so the message ID decides between starting and
        // stopping the particles.
        if(message == Message.ID.Boost) 
            m_particleSystem.Play();
        else if(message == Message.ID.BoostFinished) 
            m_particleSystem.Stop();
    }
}
