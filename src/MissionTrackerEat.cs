/*
 * Tracks a mission that is won by eating a set number of edibles before a countdown runs out.
 * StartInternal sets the countdown from the best time in time attack, or from the mission's limit
 * otherwise. It then subscribes to EdibleEaten and shows the timer and counter HUDs, which
 * StopInternal hides again after unsubscribing. Each matching edible raises the count, and
 * reaching the amount succeeds, while the countdown going below zero fails. On success the elapsed
 * whole seconds become the new best time if they are lower.
 */
using UnityEngine;

public class MissionTrackerEat : MissionTracker
{
    private int m_eaten;
    private EatMissionData m_eatData;
    private FishFlock[] m_spawnersFlock;
    /// <summary>
    /// Seconds left; lowered by m_dT on each tracked frame.
    /// </summary>
    private float m_countdown;
       
    private void OnEdibleEaten(Message.ID message, Message.Payload payload)
    {
        if (m_isTracking)
        {
            var matches = false;

            var edibleEaten = ((Message.Payload.EdibleEaten)payload).edible;

            // All counts any edible, and SpecificEdible counts only the configured target; any
            // other type leaves matches false.
            switch (m_eatData.type)
            {
                case EatMissionData.MissionTypes.All:
                    matches = true;
                    break;
                case EatMissionData.MissionTypes.SpecificEdible:
                    if(edibleEaten == m_eatData.target)
                    {
                        matches = true;
                    }
                    
                    break;
            }

            if(matches)
            {
                ++m_eaten;

                GameSingleton<FGOLHUDManager>.Instance.UpdateCounterHUD(m_eaten, m_eatData.amount);

                // Uses an equality test, so the win fires exactly at the amount; once tracking
                // clears, later events are ignored.
                if (m_eaten == m_eatData.amount)
                {
                    StopMission(true);
                }
            }
        }
    }

    protected override void InitializeInternal()
    {
        m_eatData = (EatMissionData)m_data;
        // Searches this component's own children, not the instantiated prefab.
        m_spawnersFlock = GetComponentsInChildren<FishFlock>();
    }

    protected override void UpdateInternal()
    {
        m_countdown -= m_dT;

        // Example: with 0.01 left and a 0.02 frame, the countdown reaches -0.01, is clamped to 0,
        // and the mission fails.
        if (m_countdown < 0)
        {
            m_countdown = 0;

            StopMission(false);
        }

        // Still runs on the frame that fails, so the HUD is left showing 00:00.
        ConvertTimeToMinsAndSecs(m_countdown, out m_minutes, out m_seconds);

        GameSingleton<FGOLHUDManager>.Instance.UpdateTimerHUD(m_minutes, m_seconds);
    }    

    public override bool IsTimeAttackMission()
    {
        return m_bestTimes.eatBestTime < MissionBestTimes.NeverPlayedTime;
    }

    protected override void StartInternal()
    {
        m_eaten = 0;
        
        if(IsTimeAttackMission())
        {
            // In time attack the countdown starts at the record itself, so the target must be met
            // in less time than the record.
            m_countdown = m_bestTimes.eatBestTime;
        }
        else
        {
             m_countdown = m_eatData.timeLimit;
        }       

        // This subscription lasts only from start to StopInternal, unlike the base class
        // subscriptions made in Awake.
        MessageSystem.Receive<Message.Action>(Message.ID.EdibleEaten, OnEdibleEaten);

        GameSingleton<FGOLHUDManager>.Instance.InitializeTimerHUD(
            m_eatData.normalColor,
            m_eatData.warningColor,
            m_eatData.criticalColor,
            m_eatData.maxTimeForWarningColor,
            m_eatData.maxTimeForCriticalColor);
        GameSingleton<FGOLHUDManager>.Instance.ToggleTimerHUD(true);
        // The casts truncate, which matches flooring for a non-negative countdown, e.g. 95 shows 1
        // and 35.
        GameSingleton<FGOLHUDManager>.Instance.UpdateTimerHUD((int)(m_countdown / 60), (int)(m_countdown % 60));

        GameSingleton<FGOLHUDManager>.Instance.InitializeCounterHUD(MissionMarkerDataTypes.Eat, m_eatData.uiCounterTimeOnScreen);
        GameSingleton<FGOLHUDManager>.Instance.ToggleCounterHUD(true);
        GameSingleton<FGOLHUDManager>.Instance.UpdateCounterHUD(m_eaten, m_eatData.amount);

        MessageSystem.Send(Message.ID.PlayMusic, new Message.Payload.PlayMusicPayload(MusicManager.Tracks.MissionEat), true);
    }

    protected override void StopInternal()
    {
        MessageSystem.StopReceiving<Message.Action>(Message.ID.EdibleEaten, OnEdibleEaten);

        GameSingleton<FGOLHUDManager>.Instance.ToggleCounterHUD(false);
        GameSingleton<FGOLHUDManager>.Instance.ToggleTimerHUD(false);
    }

    protected override void StopOnSuccess()
    {
        if (IsTimeAttackMission())
        {
            GameSingleton<FGOLHUDManager>.Instance.ShowMessage(HUDMessageData.Types.MissionTimeAttackCompleted);
        }
        else
        {
            GameSingleton<FGOLHUDManager>.Instance.ShowMessage(HUDMessageData.Types.MissionCompleted);
        }

        // Uses total elapsed time, not the countdown, so time attack and normal runs are recorded
        // the same way.
        int eatTime = ConvertTimeToInt(m_timeElapsed);

        if (eatTime < m_bestTimes.eatBestTime)
        {
            m_bestTimes.eatBestTime = eatTime;
        }
    }

    public override string[] GetDetails(string detailsID, string timeID)
    {
        var details = LocalisationSystem.Translate(detailsID);
        string target = string.Empty;

        switch (m_eatData.type)
        {
            case EatMissionData.MissionTypes.All:
                target = LocalisationSystem.Translate("STR_Edible_All");
                break;

            case EatMissionData.MissionTypes.SpecificEdible:
                // The localisation key is built from the target's enum name.
                target = LocalisationSystem.Translate("STR_Edible_" + m_eatData.target.ToString());
                break;
        }

        // The translated text receives the amount as {0} and the target name as {1}.
        details = string.Format(details, m_eatData.amount, target);

        // Shows the best time in time attack and the mission's time limit otherwise.
        var time = string.Format(LocalisationSystem.Translate(timeID), IsTimeAttackMission() ? ConvertTimeToString(m_bestTimes.eatBestTime) : ConvertTimeToString(m_eatData.timeLimit));

        return new string[] { details, time };
    }
}
