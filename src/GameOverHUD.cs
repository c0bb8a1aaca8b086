/*
 * Keeps a HUD item two units along the main camera's forward direction on each UpdateItem, and
 * triggers it back on 1.75 seconds after a shark-death message.
 */
using UnityEngine;

public class GameOverHUD : HUDItem
{
    public override void Start()
    {
        MessageSystem.Receive<Message.Action>(Message.ID.SharkDeath, OnSharkDeath);
        base.Start();
    }

    private void OnDestroy()
    {
        MessageSystem.StopReceiving<Message.Action>(Message.ID.SharkDeath, OnSharkDeath);
    }

    public override void UpdateItem()
    {
        transform.position = Camera.main.transform.position + Camera.main.transform.forward * 2f;
        base.UpdateItem();
    }

    private void OnSharkDeath(Message.ID message, Message.Payload payload)
    {
        TriggerItemBackOnDelayed(1.75f);
    }
}
