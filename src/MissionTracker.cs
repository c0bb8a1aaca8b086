/*
 * Times one mission and ends it, as a base that each mission type extends. Initialize stores the
 * manager, data and shark, loads that shark's best times and instantiates the mission prefab, then
 * calls the subclass hook. StartMission resets the clock, refills health and boost and starts the
 * subclass, and Update adds frame time only while tracking. StopMission and GoToMainMenu both
 * clear the tracking flag first, so each stop takes effect once per start. A success saves best
 * times and removes the prefab after a delay, a failure shows a HUD message and removes it at
 * once, and both report back to the manager.
 */
using UnityEngine;
using System.Collections;

public abstract class MissionTracker : MonoBehaviour
{
    /// <summary>
    /// True from StartMission until the first stop; it guards Update, both stop paths and the
    /// subclasses' collection handlers.
    /// </summary>
    protected bool m_isTracking;
    protected int m_minutes;
    protected int m_seconds;
    /// <summary>
    /// Last frame's delta, stored before UpdateInternal so subclasses can count their timers down
    /// with it.
    /// </summary>
    protected float m_dT;
    protected float m_timeElapsed;
    /// <summary>
    /// Per-shark records loaded in Initialize; subclasses lower its fields on success, and
    /// StopMission writes it back through SaveData.
    /// </summary>
    protected MissionBestTimes m_bestTimes;
    protected GameObject m_instantiatedPrefab;
    protected MissionData m_data;
    protected MissionsManager m_manager;
    protected Shark.SharkType m_currentShark;

    /// <summary>
    /// Read only in the failure branch of StopMission, to check whether the shark is still alive.
    /// </summary>
    private DataRef<Shark> m_shark = new DataRef<Shark>();

    protected void Awake()
    {
        // A shark death counts as a failed mission, while the end of the game stops tracking
        // without any result.
        MessageSystem.Receive<Message.Action>(Message.ID.EndGame, OnEndGame);
        MessageSystem.Receive<Message.Action>(Message.ID.SharkDeath, OnSharkDeath);
    }

    protected void Update()
    {
       if(m_isTracking)
       {
           m_dT = Time.deltaTime;

           m_timeElapsed += m_dT;

           UpdateInternal();
       }
    }

    protected abstract void StartInternal();
    protected abstract void StopInternal();    
    protected abstract void StopOnSuccess();
    public abstract bool IsTimeAttackMission();
    public abstract string[] GetDetails(string detailsID, string timeID);

    protected void OnDestroy()
    {
        MessageSystem.StopReceiving<Message.Action>(Message.ID.EndGame, OnEndGame);
        MessageSystem.StopReceiving<Message.Action>(Message.ID.SharkDeath, OnSharkDeath);

        if(m_instantiatedPrefab != null)
        {
            Destroy(m_instantiatedPrefab);
        }
    }

    private void OnSharkDeath(Message.ID message, Message.Payload payload)
    {
        StopMission(false);
    }

    /// <summary>
    /// Stops without the result flow, so no music, sound, HUD message, save or manager callback
    /// happens.
    /// </summary>
    private void OnEndGame(Message.ID message, Message.Payload payload)
    {
        GoToMainMenu();

        if (m_instantiatedPrefab)
        {
            Destroy(m_instantiatedPrefab);
        }
    }

    public void Initialize(MissionsManager manager, MissionData data, Shark.SharkType currentShark)
    {
        m_manager = manager;
        m_data = data;
        m_currentShark = currentShark;

        // Loaded before InitializeInternal runs, so subclasses can read the records during setup.
        m_bestTimes = SaveData.Instance.GetBestTimes(m_currentShark);

        // The prefab must exist before InitializeInternal, because subclasses search its children.
        m_instantiatedPrefab = Instantiate(data.missionPrefab);

        InitializeInternal();
    }

    public void StartMission()
    {
        if (!m_isTracking)
        {
            // Reset only when not already tracking; a second StartMission during a run is ignored
            // and keeps the elapsed time.
            m_timeElapsed = 0;
            m_isTracking = true;

            MessageSystem.Send(Message.ID.ReplenishHealth);
            MessageSystem.Send(Message.ID.ReplenishBoost);

            StartInternal();
        }
    }

    protected void GoToMainMenu()
    {
        if (m_isTracking)
        {
            m_isTracking = false;

            StopInternal();
        }
    }

    protected void StopMission(bool success)
    {
        if (m_isTracking)
        {
            // Cleared first, so any later stop or collection call during this run does nothing.
            m_isTracking = false;

            MessageSystem.Send(Message.ID.PlayMusic, new Message.Payload.PlayMusicPayload(MusicManager.Tracks.InGame), true);

            if(success)
            {
                MessageSystem.Send(Message.ID.ReplenishHealth);
                MessageSystem.Send(Message.ID.ReplenishBoost);

                SFXSystem.Send(SFXSystem.AudioCue.MissionCompleted, null);
            }
            else
            {
                SFXSystem.Send(SFXSystem.AudioCue.MissionFailed, null);
            }

            StopInternal();

            // Stores the final time in the shared minute and second fields, e.g. 125.7 gives 2 and
            // 5.
            ConvertTimeToMinsAndSecs(m_timeElapsed, out m_minutes, out m_seconds);

            if (success)
            {
                // Runs before the save, so any best time it lowers is the one written.
                StopOnSuccess();

                SaveData.Instance.SetBestTimes(m_currentShark, m_bestTimes);

                // On success the prefab stays for 3 more seconds; on failure it is destroyed at
                // once below.
                StartCoroutine(DestroyMissionContentCoroutine());
            }
            else
            {
                // With a dead shark this returns here, so the failure message, prefab removal and
                // MissionEnded call are skipped.
                if(m_shark != null && !m_shark.Data.IsAlive)
                {
                    return;
                }

                if (IsTimeAttackMission())
                {
                    GameSingleton<FGOLHUDManager>.Instance.ShowMessage(HUDMessageData.Types.MissionTimeAttackFailed);
                }
                else
                {
                    GameSingleton<FGOLHUDManager>.Instance.ShowMessage(HUDMessageData.Types.MissionFailed);
                }

                Destroy(m_instantiatedPrefab);
            }

            // Reached after every success and after any failure while the shark is alive.
            m_manager.MissionEnded();
        }
    }

    protected void ConvertTimeToMinsAndSecs(float time, out int minutes, out int seconds)
    {
        // Example: 125.7 / 60 floors to 2, and 125.7 % 60 = 5.7 floors to 5.
        minutes = Mathf.FloorToInt(time / 60);
        seconds = Mathf.FloorToInt(time % 60);
    }

    protected int ConvertTimeToInt(float time)
    {
        // Best times are kept as whole seconds, so 41.9 becomes 41.
        return Mathf.FloorToInt(time);
    }

    protected string ConvertTimeToString(float time)
    {
        // Writes through the shared fields, so it replaces the values StopMission stored; 75 gives
        // "01:15".
        ConvertTimeToMinsAndSecs(time, out m_minutes, out m_seconds);

        return m_minutes.ToString("00") + ":" + m_seconds.ToString("00");
    }

    private IEnumerator DestroyMissionContentCoroutine()
    {
        yield return new WaitForSeconds(3);

        if (m_instantiatedPrefab != null)
        {
            Destroy(m_instantiatedPrefab);
        }
    }

    /// <summary>
    /// Called at the end of Initialize, once the prefab and data are set.
    /// </summary>
    protected virtual void InitializeInternal() { }

    /// <summary>
    /// Called each tracked frame, after m_dT and m_timeElapsed are updated.
    /// </summary>
    protected virtual void UpdateInternal() { }
}
