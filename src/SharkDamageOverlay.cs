/*
 * Damage overlay that reacts to DisplayDamage by resetting its loop count when OneShot is set and
 * fading back in when FadeOnInactivity is set. Unlike the glows, it does not check Enabled first,
 * and all its other behaviour comes from HUDItem.
 */
using ObneTo.Gameplay.Data;
using ObneTo.Action.Sharks;
using ObneTo.Messaging;
using UnityEngine;

public class SharkDamageOverlay : HUDItem
{
	public override void Start()
	{
		base.Start();
		MessageSystem.Receive<Message.Action>(Message.ID.DisplayDamage, OnDisplayDamage);
	}
	private void OnDestroy()
	{
		MessageSystem.StopReceiving<Message.Action>(Message.ID.DisplayDamage, OnDisplayDamage);
	}
	public override void UpdateItem()
	{
		base.UpdateItem();
	}
	private void TriggerDisplayDamage()
	{
		if (OneShot)
		{
			ResetLoopCount();
		}
		if (FadeOnInactivity)
		{
			TriggerItemBackOn();
		}
	}
	private void OnDisplayDamage(Message.ID message, Message.Payload payload)
	{
		TriggerDisplayDamage();
	}
}
