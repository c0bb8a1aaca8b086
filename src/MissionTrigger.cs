/*
 * Acts as the world trigger for one mission. Initialize wires in the manager, mission data and
 * shark, reads that shark's best times once, enables the collider according to mission
 * availability, and initializes the marker with a type derived from the tracker's class. The first
 * entry into the trigger reports it to the manager via MissionTriggered. ToggleMarker(true)
 * re-arms it, and the tracker methods forward to MissionTracker.
 */
using UnityEngine;

public class MissionTrigger : Collidable
{
    [SerializeField] private MissionTracker m_tracker;
    [SerializeField] private MissionMarker m_marker;

    private bool m_triggered;

    public Transform panelPlacement
    {
        get { return m_marker.panelPlacement; }
    }

    public Transform sharkPlacement
    {
        get { return m_marker.sharkPlacement; }
    }

    /// <summary>
    /// These best times are fetched only in Initialize; ToggleMarker reuses the same object instead
    /// of fetching again.
    /// </summary>
    private MissionBestTimes m_bestTimes;
    private MissionData m_data;
    private MissionsManager m_manager;
    private Shark.SharkType m_currentShark;

    /// <summary>
    /// Must be called before use, because CollisionEnter and InitializeTracker depend on m_manager
    /// and m_data.
    /// </summary>
    public void Initialize(MissionsManager manager, MissionData data, Shark.SharkType currentShark, UIStringDataScriptable stringsData)
    {
        m_manager = manager;
        m_data = data;
        m_currentShark = currentShark;

        m_bestTimes = SaveData.Instance.GetBestTimes(m_currentShark);

        ApplyMissionAvailability();

        MissionMarkerDataTypes missionType = GetMissionMarkerType();
        // The settings always come from GetMarker2DSettings, whatever kind of marker m_marker is.
        m_marker.Initialize(m_currentShark, missionType, data.GetMarker2DSettings(m_currentShark, missionType), stringsData);
    }

    public void ToggleMarker(bool show)
    {
        if (show)
        {
            // Re-arms the trigger so that the next entry fires MissionTriggered again.
            m_triggered = false;
            ApplyMissionAvailability();
        }
        else
        {
            // Hiding only disables the collider and leaves m_triggered as it is.
            m_collider.enabled = false;
        }

        m_marker.gameObject.SetActive(show);
    }

    public void InitializeTracker()
    {
        m_tracker.Initialize(m_manager, m_data, m_currentShark);
    }

    public void TrackMission()
    {
        m_tracker.StartMission();
    }

    public MissionPanelData GetPanelData()
    {
        return m_marker.GetPanelData();
    }

    public string[] GetDetails(string detailsID, string timeID)
    {
        return m_tracker.GetDetails(detailsID, timeID);
    }

    protected override void CollisionEnter(Collider coll)
    {
        // m_triggered makes each arming fire once; only ToggleMarker(true) resets it.
        if (!m_triggered)
        {
            m_triggered = true;

            // A null m_data means Initialize was never called. The trigger still stays tripped
            // after the error is logged.
            if (m_data != null)
            {
                m_manager.MissionTriggered(this);
            }
            else
            {
                Debug.LogError(@"""" + gameObject.name + @"""'s MissionTrigger has not been initialized properly !!");
            }
        }
    }

    private void ApplyMissionAvailability()
    {
        // Collect and hunt missions open only after both Eat and Race have a best time, while Eat
        // and Race are always open. Any other tracker type leaves the collider as it was.
        if (m_tracker is MissionTrackerCollect || m_tracker is MissionTrackerHunt)
        {
            m_collider.enabled = m_bestTimes.eatBestTime < MissionBestTimes.NeverPlayedTime && m_bestTimes.raceBestTime < MissionBestTimes.NeverPlayedTime;
        }
        else if (m_tracker is MissionTrackerEat)
        {
            m_collider.enabled = true;
        }
        else if (m_tracker is MissionTrackerRace)
        {
            m_collider.enabled = true;
        }

    }

    private MissionMarkerDataTypes GetMissionMarkerType()
    {
        if (m_tracker is MissionTrackerCollect || m_tracker is MissionTrackerHunt)
        {
            return MissionMarkerDataTypes.Collect;
        }

        if (m_tracker is MissionTrackerEat)
        {
            return MissionMarkerDataTypes.Eat;
        }

        if (m_tracker is MissionTrackerRace)
        {
            return MissionMarkerDataTypes.Race;
        }

        // Returns None for a missing or unrecognised tracker.
        return MissionMarkerDataTypes.None;
    }
}
