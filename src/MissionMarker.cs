/*
 * Serves as the abstract base for mission markers. Initialize stores the shark, mission type,
 * settings and string data, then calls InitializeInternal, where subclasses build their visuals
 * and fill m_panelData for GetPanelData. The two placement transforms are exposed to
 * MissionTrigger.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class MissionMarker : MonoBehaviour
{
    [SerializeField] private Transform m_panelPlacement;
    [SerializeField] private Transform m_sharkPlacement;

    protected MarkerSettings m_settings;
    protected MissionMarkerDataTypes m_missionType;

    protected MissionPanelData m_panelData;
    protected Shark.SharkType m_currentShark;
    protected UIStringDataScriptable m_stringsData;

    public Transform panelPlacement
    {
        get { return m_panelPlacement; }
    }

    public Transform sharkPlacement
    {
        get { return m_sharkPlacement; }
    }

    public void Initialize(Shark.SharkType shark, MissionMarkerDataTypes missionType, MarkerSettings settings, UIStringDataScriptable stringsData)
    {
        m_currentShark = shark;
        m_missionType = missionType;
        m_settings = settings;
        m_stringsData = stringsData;

        // The fields must be assigned first, because InitializeInternal reads them.
        InitializeInternal();
    }

    protected abstract void InitializeInternal();

    public abstract MissionPanelData GetPanelData();

    /// <summary>
    /// The 2D marker uses this status to pick its status icon.
    /// </summary>
    protected enum MissionStatus
    {
        Completed,
        Locked,
        Unlocked
    }
}
