/*
 * A HUD item that turns itself back on whenever a TriggerHUDOn message arrives, such as the one
 * StarvingIndicator sends, and calls DeActivateCollectiveList on SharkDeath. The subscriptions
 * made in Start are removed in OnDestroy.
 */
using UnityEngine;

public class TriggerOnWithHUD : HUDItem
{
    public override void Start()
    {
        MessageSystem.Receive(Message.ID.TriggerHUDOn, OnTriggerActive);
        MessageSystem.Receive(Message.ID.SharkDeath,   OnSharkDeath);
        base.Start();
    }

    void OnDestroy()
    {
        MessageSystem.StopReceiving(Message.ID.TriggerHUDOn, OnTriggerActive);
        MessageSystem.StopReceiving(Message.ID.SharkDeath,   OnSharkDeath);
    }

    void OnTriggerActive(Message.ID message, Message.Payload payload)
    {
        TriggerItemBackOn();
    }

    void OnSharkDeath(Message.ID message, Message.Payload payload)
    {
        DeActivateCollectiveList();
    }
}
