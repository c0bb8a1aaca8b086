/*
 * Registers itself with TeleportMenu on Start and unregisters on destroy. Teleport runs a
 * coroutine that fades out, waits a frame at a time until fading finishes, sends a DebugTeleport
 * message carrying this transform, then fades back in.
 */
using UnityEngine;
using System.Collections;

public class TeleportPoint : MonoBehaviour
{
	
	void Start ()
    {
        TeleportMenu.AddPoint(this);
	}

    void OnDestroy()
    {
        TeleportMenu.RemovePoint(this);
    }

    public void Teleport()
    {
        StartCoroutine(HandleTeleport());
    }

    IEnumerator HandleTeleport()
    {
        FadeManager.Instance.FadeOut();
        while (!FadeManager.Instance.FinishedFading())
        {
            yield return null;
        }
        MessageSystem.Send(Message.ID.DebugTeleport, new Message.Payload.DebugTeleport(this.transform), true);
        FadeManager.Instance.FadeIn();
    }
}
