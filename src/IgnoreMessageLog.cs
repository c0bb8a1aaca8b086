/*
 * Registers a do-nothing receiver for each message ID listed in the inspector when the component
 * starts, so sends of those IDs find a recipient.
 */
using UnityEngine;

public class IgnoreMessageLog : MonoBehaviour
{
    [SerializeField]
    [Tooltip("Messages to ignore if no recipient exists")]
    Message.ID[] m_messages;

	// Use this for initialization
	void Start ()
    {
	    foreach (Message.ID messageID in m_messages)
        {
            MessageSystem.Receive<Message.Action>(messageID, (id, payload) => { });
        }
	}
}
