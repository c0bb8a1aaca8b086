/*
 * Reacts to fish bites and explosions with the damage display and the damage sound, but never
 * changes health. Bites always trigger the display, while explosions also need a valid shark link.
 * The sound plays only when a bite's damage is positive or the shark lies inside the blast radius.
 * Shark data updates keep m_health pointing at the current shark's health object, or clear it.
 */
using UnityEngine;
using System;

[RuleAttribute(IRule.Type.FakeFishDamage)]
class RuleFakeFishDamage : Rule<RuleFakeFishDamage>
{
    private DataRef<Shark> m_shark = new DataRef<Shark>();
    private PlayerHealth m_health;

    public override void Start()
    {
        MessageSystem.Receive<Message.Action>(Message.ID.FishBite, OnFishBite);
        MessageSystem.Receive<Message.Action>(Message.ID.Explosion, OnFishBite);

        DataProvider.RegisterInterest(typeof(Shark), OnSharkData);
    }

    public override void Stop()
    {
        DataProvider.UnregisterInterest(typeof(Shark), OnSharkData);

        MessageSystem.StopReceiving<Message.Action>(Message.ID.Explosion, OnFishBite);
        MessageSystem.StopReceiving<Message.Action>(Message.ID.FishBite, OnFishBite);
    }

    private void OnFishBite(Message.ID message, Message.Payload payload)
    {
        float damageTaken = 0.0f;

        if (message == Message.ID.FishBite)
        {
            var damageFish = payload as Message.Payload.FishBite;
            if (damageFish != null)
            {
                damageTaken = damageFish.Damage;
            }

            MessageSystem.Send(Message.ID.DisplayDamage);
        }
        else if (message == Message.ID.Explosion)
        {
            var explosion = payload as Message.Payload.Explosion;
            if (explosion != null && m_shark.IsValid)
            {
                Vector3 sharkToExplosion = explosion.Location - m_shark.Data.CurrentPosition;
                // Comparing squared distance with squared radius avoids a square root: a shark 3
                // units from a blast of radius 5 compares 9 with 25 and counts as hit.
                float blastRadius = explosion.Distance * explosion.Distance;

                if (sharkToExplosion.sqrMagnitude <= blastRadius)
                {
                    damageTaken = explosion.Damage;
                }

                MessageSystem.Send(Message.ID.DisplayDamage);
            }
        }

        if (damageTaken > 0.0f)
        {
            SFXSystem.Send(SFXSystem.AudioCue.TakeDamage);
        }
    }

    private void OnSharkData(object data)
    {
        var shark = data as Shark;
        if (shark)
        {
            m_health = PlayerHealth.Get(shark);
        }
        else
        {
            m_health = null;
        }
    }
}
