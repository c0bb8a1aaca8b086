/*
 * Tracks the shark's health as a value and a maximum and reacts to changes. Add, Replenish and
 * Subtract update the value only while the shark is valid and alive, send the new health bar
 * fraction, then run CheckHealthLimits. That check raises at most one of two flags, critical or
 * starving, from limits cached in Start, shows or hides HUD messages, and sends SharkDeath once
 * the value reaches zero or below. Update turns the raised flag into a repeating audio cue on its
 * own timer. A static god-mode switch blocks damage and clears both flags, and Get finds or adds
 * the component on a shark.
 */
using System;
using UnityEngine;

public class PlayerHealth : MonoBehaviour
{
    [SerializeField] private float m_heartbeatPeriod = 2.575f; // seconds
    [SerializeField] private float m_growlPeriod = 2f;

    [Range(0,1)]
    [SerializeField] private float m_criticalHealthTreshold = 0.15f; // percent of total health
    [Range(0,1)]
    [SerializeField] private float m_starvingHealthTreshold = 0.3f; // percent of total health

    private DataRef<Shark> m_shark = new DataRef<Shark>();

    private HealthInternal m_health = new HealthInternal();
    private bool m_needsStarving = false;
    private bool m_needsCritical = false;
    /// <summary>
    /// Starts negative, so the first Update after a flag is raised plays its cue at once; the
    /// timers are not reset when flags clear, so a later alert may first wait out the time left.
    /// </summary>
    private float m_timeToNextHeartBeat = -1f;
    private float m_timeToNextGrowl = -1f;
    private float m_starvingUpperLimit;
    private float m_criticalUpperLimit;

    public Health Data { get { return m_health; } }

    public abstract class Health
    {
        protected Health() { }
        public abstract float Value { get; }
        public abstract float Max { get; }
        /// <summary>
        /// Divides by Max, so a Max of zero yields infinity or NaN instead of an error.
        /// </summary>
        public float Fraction { get { return Value / Max; } }
        public float Percentage { get { return 100f * Fraction; } }
    }

    /// <summary>
    /// Only this class can write m_value and m_max; other code sees the read-only Health view.
    /// </summary>
    private class HealthInternal : Health
    {
        public HealthInternal() { }
        public float m_value = 0;
        public float m_max = 0;
        public override float Value { get { return m_value; } }
        public override float Max { get { return m_max; } }
    }

    private void Start()
    {
        // Registers both the Health view and the component itself, so other code can look them up
        // by type.
        DataProvider.Provide(typeof(Health), m_health);
        DataProvider.Provide<PlayerHealth>(this);

        CheatMenu.AddOption(ToggleGodMode, "Godmode");

        // Max is read only once, so it must be set before Start runs; Get sets it right after
        // AddComponent, which is before Start.
        m_criticalUpperLimit = m_health.Max * m_criticalHealthTreshold;
        m_starvingUpperLimit = m_health.Max * m_starvingHealthTreshold;
    }

    private void OnDestroy()
    {
        CheatMenu.RemoveOption("Godmode");
    }

    private static bool s_cheatGodMode = false;
    public void ToggleGodMode() { } // this is only here to effect the debug menu, just in case it is ever added before Godmode.

    // use this function instead of ToggleGodMode in code
    // Note: bypassing critical and starving until godmode is disabled.
    public void ToggleGodMode(bool enabled)
    {
        // Static, so the setting applies to every PlayerHealth instance, including those on sharks
        // spawned later.
        s_cheatGodMode = enabled;
        if (enabled)
        {
            m_needsCritical = m_needsStarving = false;
        }
    }

    private void Update()
    {
        // Critical takes priority over starving; each cue plays when its timer is at or below zero
        // and then counts down by GameTime.deltaTime.
        if (m_needsCritical)
        {
            if (m_timeToNextHeartBeat <= 0f)
            {
                SFXSystem.Send(SFXSystem.AudioCue.HealthCritical);
                m_timeToNextHeartBeat = m_heartbeatPeriod;
            }
            else
            {
                m_timeToNextHeartBeat -= GameTime.deltaTime;
            }
        }
        else if (m_needsStarving)
        {
            if (m_timeToNextGrowl <= 0f)
            {
                SFXSystem.Send(SFXSystem.AudioCue.HealthStarving);
                m_timeToNextGrowl = m_growlPeriod;
            }
            else
            {
                m_timeToNextGrowl -= GameTime.deltaTime;
            }
        }
    }

    public void Add(float amount)
    {
        if (m_shark.IsValid && m_shark.Data.IsAlive)
        {
            // Clamped at Max, but a negative amount has no floor and can reach the death branch in
            // CheckHealthLimits.
            m_health.m_value = Mathf.Min(m_health.Value + amount, m_health.Max);
            MessageSystem.Send(Message.ID.UpdateHealthBar, new Message.Payload.ReceiveFloatParams(m_health.Fraction), false);
            CheckHealthLimits();
        }
    }

    public void Replenish()
    {
        if (m_shark.IsValid && m_shark.Data.IsAlive)
        {
            m_health.m_value = m_health.m_max;
            MessageSystem.Send(Message.ID.UpdateHealthBar, new Message.Payload.ReceiveFloatParams(m_health.Fraction), false);
            CheckHealthLimits();
        }        
    }

    public void Subtract(float amount, string attackerName = "")
    {
        // God mode blocks only damage; Add and Replenish still work.
        if (m_shark.IsValid && !s_cheatGodMode && m_shark.Data.IsAlive)
        {
            // No lower clamp: the value can go below zero, and any value at or below zero counts
            // as death.
            m_health.m_value -= amount;
            MessageSystem.Send(Message.ID.UpdateHealthBar, new Message.Payload.ReceiveFloatParams(m_health.Fraction), false);
            CheckHealthLimits(attackerName);
        }
    }

    /// <summary>
    /// The limits are checked from low to high, so critical wins over starving. With limits 30 and
    /// 60, a value of 45 sets starving, 20 switches to critical and 80 clears both. HUD messages
    /// are shown only on the change into a state, not on every call.
    /// </summary>
    private void CheckHealthLimits(string attackerName = "")
    {
        if (m_health.m_value > 0)
        {
            if (m_health.m_value <= m_criticalUpperLimit)
            {
                if (!m_needsCritical)
                {
                    m_needsCritical = true;
                    m_needsStarving = false;
                    GameSingleton<FGOLHUDManager>.Instance.ShowMessage(HUDMessageData.Types.Critical);
                }
            }
            else if (m_health.m_value <= m_starvingUpperLimit)
            {
                if (!m_needsStarving)
                {
                    m_needsCritical = false;
                    m_needsStarving = true;
                    GameSingleton<FGOLHUDManager>.Instance.ShowMessage(HUDMessageData.Types.Starving);
                }
            }
            else if (m_needsCritical || m_needsStarving)
            {
                m_needsCritical = m_needsStarving = false;
                GameSingleton<FGOLHUDManager>.Instance.HideMessage(HUDMessageData.Types.Critical);
            }
        }
        else
        {
            // Sends SharkDeath on every call that finds the value at or below zero; Add, Replenish
            // and Subtract only get here while the shark reports IsAlive.
            m_needsCritical = m_needsStarving = false;
            MessageSystem.Send(Message.ID.SharkDeath, new Message.Payload.SharkDeath(attackerName));
            GameSingleton<FGOLHUDManager>.Instance.ForceHideMessage(HUDMessageData.Types.Critical);
        }
    }

    /// <summary>
    /// Reuses any PlayerHealth found under the shark; only a newly added one is filled from
    /// StomachSize, and that happens before its Start caches the limits.
    /// </summary>
    public static PlayerHealth Get(Shark shark)
    {
        PlayerHealth health = shark.GetComponentInChildren<PlayerHealth>();
        if (health == null)
        {
            health = shark.gameObject.AddComponent<PlayerHealth>();
            health.m_health.m_max = shark.StomachSize;
            health.m_health.m_value = shark.StomachSize;
        }

        return health;
    }
}
