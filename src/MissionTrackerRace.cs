/*
 * Runs a timed race through the checkpoints found under the instantiated mission prefab. The
 * countdown starts at the data's initial time, each crossed checkpoint adds time, and reaching
 * zero fails the mission. Crossing the last checkpoint ends the race: it is a success on a first
 * run, and once a best time exists it succeeds only if the elapsed time beats that best. Each
 * checkpoint is given this tracker and its index, and crossing one destroys any earlier
 * checkpoints that were skipped.
 */
using UnityEngine;

public class MissionTrackerRace : MissionTracker
{
    private float m_timer;
    private FishFlock[] m_spawnersFlock;
    private RaceCheckpoint[] m_checkpoints;
    private RaceMissionData m_raceData;

    /// <summary>
    /// index is the checkpoint's position in m_checkpoints, as handed out in InitializeInternal;
    /// calls made while not tracking are ignored.
    /// </summary>
    public void CheckpointCrossed(int index, int timeToAdd)
    {
        if (m_isTracking)
        {
            m_timer += timeToAdd;
            m_checkpoints[index] = null;
            SFXSystem.Send(SFXSystem.AudioCue.RaceCheckpointCrossed);
            
            // For example, with 5 checkpoints crossing index 4 ends the race; in time attack, a
            // converted elapsed time of 62 against a best of 60 stops the mission as failed.
            if (index == m_checkpoints.Length - 1)
            {
                if (IsTimeAttackMission())
                    StopMission(ConvertTimeToInt(m_timeElapsed) < m_bestTimes.raceBestTime);
                else
                    StopMission(true);
            }
                
            // Checkpoints before the crossed one that are still set were skipped, so their objects
            // are destroyed; the crossed one is only nulled here, not destroyed.
            for (int i = 0; i < index; ++i)
            {
                if (m_checkpoints[i] != null)
                {
                    Destroy(m_checkpoints[i].gameObject);
                    m_checkpoints[i] = null;
                }
            }
        }
    }

    #region Virtuals

    protected override void InitializeInternal()
    {
        m_raceData = (RaceMissionData)m_data;

        MissionRaceHelper helper = m_instantiatedPrefab.GetComponent<MissionRaceHelper>();
        m_checkpoints            = helper.m_checkpointsContainer.GetComponentsInChildren<RaceCheckpoint>();
        
        // One pair of particle systems is shared by all checkpoints, and parenting it to the
        // prefab keeps it with the mission object.
        ParticleSystem collectParticles = Instantiate(m_raceData.crossParticlesPrefab).GetComponent<ParticleSystem>();
        collectParticles.transform.SetParent(m_instantiatedPrefab.transform, true);
        
        ParticleSystem destroyParticles = Instantiate(m_raceData.destroyParticlesPrefab).GetComponent<ParticleSystem>();
        destroyParticles.transform.SetParent(m_instantiatedPrefab.transform, true);

        for (int i = 0; i < m_checkpoints.Length; ++i)
            m_checkpoints[i].Initialize(this, i, m_raceData.collectedScale, m_raceData.scaleAnimDuration, collectParticles, destroyParticles);

        m_spawnersFlock = helper.m_spawnersContainer.GetComponentsInChildren<FishFlock>();
    }

    protected override void UpdateInternal()
    {
        // m_timer is the remaining time; completion and best times use m_timeElapsed instead.
        m_timer -= m_dT;

        if (m_timer <= 0)
        {
            // Clamped so the HUD shows zero rather than a negative time.
            m_timer = 0;
            StopMission(false);
        }

        ConvertTimeToMinsAndSecs(m_timer, out m_minutes, out m_seconds);
        GameSingleton<FGOLHUDManager>.Instance.UpdateTimerHUD(m_minutes, m_seconds);
    }

    public override bool IsTimeAttackMission()
    {
        // Time attack applies only after a stored best time below the never-played value exists.
        return m_bestTimes.raceBestTime < MissionBestTimes.NeverPlayedTime;
    }

    protected override void StartInternal()
    {
        m_timer = m_raceData.initialTimeAvailable;
        GameSingleton<FGOLHUDManager>.Instance.InitializeTimerHUD(m_raceData.normalColor, m_raceData.warningColor, m_raceData.criticalColor, m_raceData.maxTimeForWarningColor, m_raceData.maxTimeForCriticalColor);
        GameSingleton<FGOLHUDManager>.Instance.ToggleTimerHUD(true);
        ConvertTimeToMinsAndSecs(m_timer, out m_minutes, out m_seconds);
        GameSingleton<FGOLHUDManager>.Instance.UpdateTimerHUD(m_minutes, m_seconds);
        
        MessageSystem.Send(Message.ID.PlayMusic, new Message.Payload.PlayMusicPayload(MusicManager.Tracks.MissionRace), true);
    }

    protected override void StopInternal()
    {
        GameSingleton<FGOLHUDManager>.Instance.ToggleTimerHUD(false);
    }

    protected override void StopOnSuccess()
    {
        if (IsTimeAttackMission())
            GameSingleton<FGOLHUDManager>.Instance.ShowMessage(HUDMessageData.Types.MissionTimeAttackCompleted);
        else
            GameSingleton<FGOLHUDManager>.Instance.ShowMessage(HUDMessageData.Types.MissionCompleted);

        int completionTime = ConvertTimeToInt(m_timeElapsed);

        // Only an improvement is stored, so the best time can only go down.
        if (completionTime < m_bestTimes.raceBestTime)
            m_bestTimes.raceBestTime = completionTime;
    }

    public override string[] GetDetails(string detailsID, string timeID)
    {
        // The details text is formatted with the checkpoint count, so InitializeInternal must have
        // run before this is called.
        string details  = string.Format(LocalisationSystem.Translate(detailsID), m_checkpoints.Length);
        string bestTime = string.Format(LocalisationSystem.Translate(timeID), IsTimeAttackMission() ? ConvertTimeToString(m_bestTimes.raceBestTime) : LocalisationSystem.Translate("STR_Mission_NoTime"));

        return new string[] { details, bestTime };
    }

    #endregion
}
