/*
 * Sends Finished180Animation whenever its Turn180FadeStart method is invoked.
 */
using UnityEngine;

public class SharkAnimationEvents : MonoBehaviour
{
    void Turn180FadeStart()
    {
        MessageSystem.Send(Message.ID.Finished180Animation);
    }
}
