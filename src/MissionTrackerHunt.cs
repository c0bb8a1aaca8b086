/*
 * Tracks a treasure hunt whose treasures are found under the mission prefab and collected one at a
 * time, with the last array entry acting as a cage. Only the current treasure's parent is active.
 * Each Collected call hides that parent, counts it and reveals the next one, until every treasure
 * except the cage is taken. At that point the counter hides and the cage message and arrows
 * appear, and collecting the cage ends the mission. In time attack, a countdown from the best time
 * runs until CageReached is called, and the recorded time is the elapsed time frozen at that
 * moment.
 */
using UnityEngine;

public class MissionTrackerHunt : MissionTracker
{
    private CollectiblesMissionData m_collectiblesData;
    private float m_timer;
    private float m_missionTime;

    private const string CageArrowsContainerTag = "CageArrowsContainer";

    private GameObject m_cageArrowsContainer;

    private int m_collected;
    /// <summary>
    /// The order returned by GetComponentsInChildren sets the collection order, and the final
    /// element is treated as the cage.
    /// </summary>
    private MissionTreasure[] m_collectibles;

    /// <summary>
    /// While true, UpdateInternal keeps copying the elapsed time and counting down; CageReached
    /// sets it false.
    /// </summary>
    private bool m_sharkTrapped = true;

    public bool isCageUnlocked
    {
        get 
        {
            // True once every treasure except the cage has been collected, e.g. 4 collected out of
            // 5 entries.
            return m_collected == m_collectibles.Length - 1; 
        }
    }
    
    public void Collected()
    {
        if (m_isTracking)
        {
            // Index m_collected is the treasure just taken, because treasures are revealed in
            // array order.
            m_collectibles[m_collected].parent.SetActive(false);

            ++m_collected;

            GameSingleton<FGOLHUDManager>.Instance.UpdateCounterHUD(m_collected, m_collectibles.Length - 1);

            // Example with 5 entries: the first 3 pickups reveal the next treasure, the 4th shows
            // the cage prompt, and the 5th (the cage) ends the mission.
            if (m_collected == m_collectibles.Length - 1)
            {
                GameSingleton<FGOLHUDManager>.Instance.ToggleCounterHUD(false);
                GameSingleton<FGOLHUDManager>.Instance.ToggleCageMessageHUD(true);
                m_cageArrowsContainer.SetActive(true);
            }
            else if(m_collected == m_collectibles.Length)
            {
                if (IsTimeAttackMission())
                {
                    // Compares the total elapsed time, whereas StopOnSuccess records the time
                    // frozen at the cage.
                    StopMission(ConvertTimeToInt(m_timeElapsed) < m_bestTimes.collectBestTime);
                }
                else
                {
                    StopMission(true);
                }
            }
            else
            {
                m_collectibles[m_collected].parent.SetActive(true);
            }
        }
    }

    public void CageReached()
    {
        // Freezes the recorded time and stops the countdown; tracking continues until the cage is
        // collected.
        m_sharkTrapped = false;
    }

    protected override void InitializeInternal()
    {
        m_collectiblesData = (CollectiblesMissionData)m_data;

        // One particle system each for collecting and destroying is shared by all treasures and
        // parented to the prefab.
        var collectParticles = Instantiate(m_collectiblesData.collectParticlesPrefab).GetComponent<ParticleSystem>();
        collectParticles.transform.SetParent(m_instantiatedPrefab.transform, true);

        var destroyParticles = Instantiate(m_collectiblesData.destroyParticlesPrefab).GetComponent<ParticleSystem>();
        destroyParticles.transform.SetParent(m_instantiatedPrefab.transform, true);

        m_collectibles = m_instantiatedPrefab.GetComponentsInChildren<MissionTreasure>();

        if(m_collectibles.Length <= 0)
        {
            Debug.LogError("No treasures found in the " + gameObject.name + " mission.");
        }

        // Looked up by tag across the whole scene, not under the prefab.
        m_cageArrowsContainer = GameObject.FindGameObjectWithTag(CageArrowsContainerTag);

        // Stops one short of the end, so the cage below is initialised without particles.
        for (int i = 0; i < m_collectibles.Length - 1; ++i)
        {
            m_collectibles[i].Initialize(this, m_collectiblesData.bobbingSpeed, m_collectiblesData.bobbingAmplitude, m_collectiblesData.rotationSpeed, m_collectiblesData.collectedScale, m_collectiblesData.scaleAnimDuration, collectParticles, destroyParticles);
        }

        // Cage
        m_collectibles[m_collectibles.Length - 1].Initialize(this, m_collectiblesData.bobbingSpeed, m_collectiblesData.bobbingAmplitude, m_collectiblesData.rotationSpeed, m_collectiblesData.collectedScale, m_collectiblesData.scaleAnimDuration, null, null);

        // The hunt starts with the first treasure's parent and the cage object itself active.
        m_collectibles[0].parent.SetActive(true);
        m_collectibles[m_collectibles.Length - 1].gameObject.SetActive(true);
    }

    protected override void UpdateInternal()
    {
        if (m_sharkTrapped)
        {
            m_missionTime = m_timeElapsed;

            if (IsTimeAttackMission())
            {
                m_timer -= m_dT;

                // Uses <= where the eat mission uses <, so reaching exactly zero also fails.
                if (m_timer <= 0)
                {
                    m_timer = 0;
                    
                    StopMission(false);
                }

                ConvertTimeToMinsAndSecs(m_timer, out m_minutes, out m_seconds);

                GameSingleton<FGOLHUDManager>.Instance.UpdateTimerHUD(m_minutes, m_seconds);
            }            
        }
    }

    public override bool IsTimeAttackMission()
    {
        return m_bestTimes.collectBestTime < MissionBestTimes.NeverPlayedTime;
    }

    protected override void StartInternal()
    {
        m_collected = 0;
        m_sharkTrapped = true;

        if (IsTimeAttackMission())
        {
            // The countdown starts at the record, so the cage must be reached before the previous
            // best time runs out.
            m_timer = m_bestTimes.collectBestTime;

            GameSingleton<FGOLHUDManager>.Instance.InitializeTimerHUD(
                m_collectiblesData.normalColor,
                m_collectiblesData.warningColor,
                m_collectiblesData.criticalColor,
                m_collectiblesData.maxTimeForWarningColor,
                m_collectiblesData.maxTimeForCriticalColor);
            GameSingleton<FGOLHUDManager>.Instance.ToggleTimerHUD(true);

            ConvertTimeToMinsAndSecs(m_timer, out m_minutes, out m_seconds);
            GameSingleton<FGOLHUDManager>.Instance.UpdateTimerHUD(m_minutes, m_seconds);
        }        

        GameSingleton<FGOLHUDManager>.Instance.ToggleCageMessageHUD(false);

        GameSingleton<FGOLHUDManager>.Instance.InitializeCounterHUD(MissionMarkerDataTypes.Collect, m_collectiblesData.uiTimeOnScreen);
        GameSingleton<FGOLHUDManager>.Instance.ToggleCounterHUD(true);
        // The target is Length - 1, so the cage is not counted.
        GameSingleton<FGOLHUDManager>.Instance.UpdateCounterHUD(m_collected, m_collectibles.Length - 1);

        MessageSystem.Send(Message.ID.PlayMusic, new Message.Payload.PlayMusicPayload(MusicManager.Tracks.MissionTreasureHunt), true);
    }

    protected override void StopInternal()
    {
        GameSingleton<FGOLHUDManager>.Instance.ToggleCounterHUD(false);
        GameSingleton<FGOLHUDManager>.Instance.ToggleCageMessageHUD(false);

        // The timer HUD is hidden only in the mode that showed it in StartInternal.
        if (IsTimeAttackMission())
        {
            GameSingleton<FGOLHUDManager>.Instance.ToggleTimerHUD(false);
        }        
    }

    protected override void StopOnSuccess()
    {
        if (IsTimeAttackMission())
        {
            GameSingleton<FGOLHUDManager>.Instance.ShowMessage(HUDMessageData.Types.MissionTimeAttackCompleted);
        }
        else
        {
            if (m_currentShark == Shark.SharkType.GreatWhite)
            {
                GameSingleton<FGOLHUDManager>.Instance.ShowMessage(HUDMessageData.Types.MissionExplorationModeUnlocked);
            }
            else
            {
                GameSingleton<FGOLHUDManager>.Instance.ShowMessage(HUDMessageData.Types.MissionNewSharkUnlocked);
            }

            MessageSystem.Send(Message.ID.LastMissionCompleted);
        }

        // Uses the time frozen when the cage was reached, not the time of the final pickup.
        int collectTime = ConvertTimeToInt(m_missionTime);

        if (collectTime < m_bestTimes.collectBestTime)
        {
            m_bestTimes.collectBestTime = collectTime;
        }
    }

    public override string[] GetDetails(string detailsID, string timeID)
    {
        // {0} receives the number of treasures, not counting the cage.
        var treasure = string.Format(LocalisationSystem.Translate(detailsID), m_collectibles.Length - 1);
        var time = string.Format(LocalisationSystem.Translate(timeID), IsTimeAttackMission() ? ConvertTimeToString(m_bestTimes.collectBestTime) : LocalisationSystem.Translate("STR_Mission_NoTime"));

        return new string[] { treasure, time };
    }
}
