/*
 * Between Awake and OnDestroy it listens for StartGame and EndGame messages. It sets the enabled
 * flag of every listed Behaviour: off when a game starts, on when it ends.
 */
using UnityEngine;

public class InGameComponentToggler : MonoBehaviour
{
    [SerializeField] private Behaviour[] m_components;

    protected void Awake()
    {
        MessageSystem.Receive<Message.Action>(Message.ID.StartGame, OnMessage);
        MessageSystem.Receive<Message.Action>(Message.ID.EndGame, OnMessage);
    }

    protected void OnDestroy()
    {
        // The same handler is removed for both IDs that Awake registered.
        MessageSystem.StopReceiving<Message.Action>(Message.ID.StartGame, OnMessage);
        MessageSystem.StopReceiving<Message.Action>(Message.ID.EndGame, OnMessage);
    }

    private void OnMessage(Message.ID message, Message.Payload payload)
    {
        // Any message ID other than EndGame leaves this false, so the components are disabled.
        bool enable = false;

        switch(message)
        {
            case Message.ID.StartGame:
            {
                enable = false;
                break;
            }
            case Message.ID.EndGame:
            {
                enable = true;
                break;
            }
        }

        for (int i = 0; i < m_components.Length; i++)
        {
            m_components[i].enabled = enable;
        }
    }
}
