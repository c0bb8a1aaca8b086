/*
 * Tracks a mission that is won by picking up every collectible under the instantiated prefab.
 * Setup links each collectible back to this tracker and tints the shared materials. Each Collected
 * call advances the HUD counter, and the last pickup ends the mission. Once a best time exists,
 * the run becomes a time attack, and finishing counts as a success only if the whole-second time
 * beats that record.
 */
using UnityEngine;

public class MissionTrackerCollect : MissionTracker
{
    [SerializeField]
    private Material[] m_collectibleMaterials;

    /// <summary>
    /// Reset to zero in StartInternal and compared with the number of collectibles.
    /// </summary>
    private int m_collected;
    private MissionCollectible[] m_collectibles;
    private CollectiblesMissionData m_collectiblesData;

    public void Collected(MissionCollectible collectible)
    {
        if (m_isTracking)
        {
            ++m_collected;

            GameSingleton<FGOLHUDManager>.Instance.UpdateCounterHUD(m_collected, m_collectibles.Length);

            if (m_collected == m_collectibles.Length)
            {
                if (IsTimeAttackMission())
                {
                    // Example: with a best time of 40, finishing at 39.8 gives 39 < 40 and
                    // succeeds, while 40.3 gives 40 and fails.
                    StopMission(ConvertTimeToInt(m_timeElapsed) < m_bestTimes.collectBestTime);
                }
                else
                {
                    StopMission(true);
                }
            }
        }
    }   

    protected override void InitializeInternal()
    {
        m_collectiblesData = (CollectiblesMissionData)m_data;
        // Every MissionCollectible at any depth under the prefab counts toward completion.
        m_collectibles = m_instantiatedPrefab.GetComponentsInChildren<MissionCollectible>();

        for (int i = 0; i < m_collectibles.Length; ++i)
        {
            m_collectibles[i].Initialize(this, m_collectiblesData.bobbingSpeed, m_collectiblesData.bobbingAmplitude, m_collectiblesData.rotationSpeed);
        }

        if(m_collectibleMaterials.Length > 0)
        {
            for (int i = 0; i < m_collectibleMaterials.Length; ++i)
            {
                // The colour is set on the material assets, so every renderer that shares them
                // changes together.
                m_collectibleMaterials[i].color = m_collectiblesData.color;
            }           
        }        
    }

    public override bool IsTimeAttackMission()
    {
        // A record below the NeverPlayedTime value means the mission has been finished before.
        return m_bestTimes.collectBestTime < MissionBestTimes.NeverPlayedTime;
    }

    protected override void StartInternal()
    {
        m_collected = 0;

        GameSingleton<FGOLHUDManager>.Instance.InitializeCounterHUD(MissionMarkerDataTypes.Collect, m_collectiblesData.uiTimeOnScreen);
        GameSingleton<FGOLHUDManager>.Instance.ToggleCounterHUD(true);
        GameSingleton<FGOLHUDManager>.Instance.UpdateCounterHUD(m_collected, m_collectibles.Length);

        MessageSystem.Send(Message.ID.PlayMusic, new Message.Payload.PlayMusicPayload(MusicManager.Tracks.MissionTreasureHunt), true);
    }

    protected override void StopInternal()
    {
        GameSingleton<FGOLHUDManager>.Instance.ToggleCounterHUD(false);
    }

    protected override void StopOnSuccess()
    {
        int collectTime = ConvertTimeToInt(m_timeElapsed);
        // Asked before the best time changes, so a first clear is not taken for a time attack.
        bool timeAttack = IsTimeAttackMission();

        // Only a strictly lower whole-second time replaces the record.
        if (collectTime < m_bestTimes.collectBestTime)
        {
            m_bestTimes.collectBestTime = collectTime;
        }

        if (timeAttack)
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
                GameSingleton<FGOLHUDManager>.Instance.ShowMessage(HUDMessageData.Types.MissionCompleted);
            }

            // Sent only on a completion that was not a time attack.
            MessageSystem.Send(Message.ID.LastMissionCompleted);
        }
    }

    public override string[] GetDetails(string detailsID, string timeID)
    { 
        // The first entry is always empty; the second is the best time as "mm:ss" in time attack
        // and empty otherwise.
        return new string[] { string.Empty, IsTimeAttackMission() ? ConvertTimeToString(m_bestTimes.collectBestTime) : string.Empty };
    }
}
