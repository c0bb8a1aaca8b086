/*
 * Applies damage from fish bites, explosions, harpoon projectiles and poison to the current
 * shark's health object. One handler sorts the four messages by ID, works out an immediate amount
 * and a cause label, and subtracts the amount with the damage sound when a health object is known.
 * Poison also starts or extends a damage-over-time drain that Update applies every frame. Shark
 * data notifications keep m_health current; until one arrives no damage is applied, although the
 * damage display may still be sent.
 */
using UnityEngine;
using System;

[RuleAttribute(IRule.Type.FishDamage)]
class RuleFishDamage : Rule<RuleFishDamage>
{
    DataRef<Shark> m_shark = new DataRef<Shark>();
    PlayerHealth m_health;

    /// <summary>
    /// Poison state: whether a drain is active, its rate per second, how long it lasts, and the
    /// GameTime at which it started.
    /// </summary>
    bool m_damageOverTime;
    float m_damagePerSecond;
    float m_damageDuration;
    float m_damageOverTimeStart;

    /// <summary>
    /// Running sum of poison damage, covering both the first-frame hit and the per-frame drain.
    /// </summary>
    private float m_totalDamageTaken = 0.0f;

    public override void Start()
    {
        MessageSystem.Receive<Message.Action>(Message.ID.FishBite, OnFishBite);
        MessageSystem.Receive<Message.Action>(Message.ID.Explosion, OnFishBite);
        MessageSystem.Receive<Message.Action>(Message.ID.ProjectileHit, OnFishBite);
        MessageSystem.Receive<Message.Action>(Message.ID.Poison, OnFishBite);

        DataProvider.RegisterInterest(typeof(Shark), OnSharkData);
    }

    public override void Stop()
    {
        DataProvider.UnregisterInterest(typeof(Shark), OnSharkData);

        MessageSystem.StopReceiving<Message.Action>(Message.ID.ProjectileHit, OnFishBite);
        MessageSystem.StopReceiving<Message.Action>(Message.ID.Explosion, OnFishBite);
        MessageSystem.StopReceiving<Message.Action>(Message.ID.FishBite, OnFishBite);
        MessageSystem.StopReceiving<Message.Action>(Message.ID.Poison, OnFishBite);
    }

    public override void Update()
    {
        // Pressing Z subtracts 100 health once shark data has supplied a health object.
        if (Input.GetKeyDown(KeyCode.Z) && m_health != null)
        {
            m_health.Subtract(100, string.Empty);
        }

        if (m_damageOverTime && m_health != null)
        {
            // Poison drains per frame until its duration passes; the next poison after it ends
            // starts a fresh rate.
            if (GameTime.time - m_damageOverTimeStart < m_damageDuration)
            {
                // The drain is rate times frame time: 2 per second at 0.016 s per frame takes
                // 0.032.
                m_health.Subtract(m_damagePerSecond * GameTime.deltaTime, string.Empty);
                m_totalDamageTaken += m_damagePerSecond * GameTime.deltaTime;
                MessageSystem.Send(Message.ID.DisplayPoison);
            }
            else
            {
                m_damageOverTime = false;
            }
        }
    }

    private void OnFishBite(Message.ID message, Message.Payload payload)
    {
        float damageTaken = 0.0f;
        string debugCauseOfDamage = string.Empty;

        switch (message)
        {
            case Message.ID.FishBite:
                var damageFish = payload as Message.Payload.FishBite;
                if (damageFish != null)
                {
                    if (damageFish.Fish != null)
                    {
                        SFXSystem.Send(damageFish.Fish.AttackAudio);
                        debugCauseOfDamage = damageFish.Fish.DisplayName;
                    }
                    damageTaken = damageFish.Damage;
                    MessageSystem.Send(Message.ID.DisplayDamage);
                }
                break;

            case Message.ID.Explosion:
                var explosion = payload as Message.Payload.Explosion;
                debugCauseOfDamage = "Mine";

                if (explosion != null && m_shark.IsValid)
                {
                    Vector3 sharkToExplosion = explosion.Location - m_shark.Data.CurrentPosition;
                    // Compares squared lengths so no square root is needed: 3 units from a blast
                    // of radius 5 gives 9 against 25, which is a hit.
                    float blastRadius = explosion.Distance * explosion.Distance;

                    if (sharkToExplosion.sqrMagnitude <= blastRadius)
                    {
                        damageTaken = explosion.Damage;
                        MessageSystem.Send(Message.ID.DisplayDamage);
                    }
                }
                break;

            case Message.ID.ProjectileHit:
                debugCauseOfDamage = "Harpoon";

                var projectileHit = payload as Message.Payload.ProjectileHit;
                if (projectileHit != null)
                {
                    damageTaken = projectileHit.Damage;
                    MessageSystem.Send(Message.ID.DisplayDamage);
                }
                break;

            case Message.ID.Poison:
                debugCauseOfDamage = "Poison";

                var poison = payload as Message.Payload.PoisonHit;
                if (poison != null)
                {
                    // The hit itself deals one frame's share of the poison at its own rate, on top
                    // of the drain started below.
                    damageTaken = (poison.TotalDamage / poison.DamageDuration) * GameTime.deltaTime;
                    m_totalDamageTaken += damageTaken;
                    
                    if (m_damageOverTime)
                    {
                        // Stacking spreads the undelivered part of the active poison over the new
                        // duration and adds it to the new rate. A drain of 2 per second for 5 s
                        // begun 3 s ago has 4 left; a new poison of 10 over 5 s then gives 4/5 +
                        // 10/5 = 2.8 per second for 5 s from now.
                        float damageTimeRemaining = 
                            m_damageDuration - (GameTime.time - m_damageOverTimeStart);

                        float remainingDamageOverTime = m_damagePerSecond * damageTimeRemaining;

                        m_damagePerSecond = remainingDamageOverTime / poison.DamageDuration;
                        m_damagePerSecond += poison.TotalDamage / poison.DamageDuration;
                        m_damageDuration = poison.DamageDuration;
                        m_damageOverTimeStart = GameTime.time;
                    }
                    else
                    {
                        m_damageOverTime= true;
                        m_damagePerSecond = poison.TotalDamage / poison.DamageDuration;
                        m_damageDuration = poison.DamageDuration;
                        m_damageOverTimeStart = GameTime.time;
                    }
                }
                break;

            default:
                break;
        }

        // A null health object skips both the sound and the subtraction.
        if (damageTaken > 0.0f && m_health != null)
        {
            SFXSystem.Send(SFXSystem.AudioCue.TakeDamage);
            m_health.Subtract(damageTaken, debugCauseOfDamage);
        }
    }

    /// <summary>
    /// A non-Shark object or a destroyed Shark clears m_health, which stops all damage until new
    /// data arrives.
    /// </summary>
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
