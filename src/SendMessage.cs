/*
 * Sends the configured message once each time m_send is ticked, then clears the flag.
 */
using UnityEngine;

public class SendMessage : MonoBehaviour
{
    [SerializeField]
    Message.ID m_message;
    [SerializeField]
    bool m_send;
    
	void Update ()
    {
        if (m_send)
        {
            m_send = false;
            MessageSystem.Send(m_message);
        }
	}
}
