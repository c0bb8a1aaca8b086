/*
 * Serves as an asset that maps shark types, HUD message types and mission panel types to their
 * configured entries. OnEnable builds one dictionary per array, and each getter rebuilds its
 * dictionary if it is still null. A lookup that misses logs an error and returns a fallback:
 * placeholder IDs for sharks, or the first array entry for HUD messages and panels.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The attribute lets the asset be created from the editor's Create menu.
/// </summary>
[CreateAssetMenu(fileName = "UIStringData", menuName = "OBROFEN/Data/UI Strings")]
public class UIStringDataScriptable : ScriptableObject
{
    [SerializeField] private SharkStringData[] m_sharkStrings;
    [SerializeField] private HUDMessageData[] m_hudMessages;
    [SerializeField] private MissionPanelData[] m_missionPanels;

    private Dictionary<Shark.SharkType, SharkStringData> m_sharkStringsDictionary;
    private Dictionary<HUDMessageData.Types, HUDMessageData> m_hudMessagesDictionary;
    private Dictionary<MissionPanelData.Types, MissionPanelData> m_missionPanelsDictionary;

    /// <summary>
    /// Each dictionary is built only if it is still null, so a repeated OnEnable does not add the
    /// entries twice.
    /// </summary>
    protected void OnEnable()
    {
        if (m_sharkStringsDictionary == null)
        {
            InitializeSharkStrings();
        }

        if (m_hudMessagesDictionary == null)
        {
            InitializeHUDMessages();
        }

        if (m_missionPanelsDictionary == null)
        {
            InitializeMissionPanels();
        }
    }

    private void InitializeSharkStrings()
    {
        // An empty array logs an error and leaves the dictionary null. The ContainsKey call in the
        // getter below then throws NullReferenceException.
        if (m_sharkStrings.Length == 0)
        {
            Debug.LogError("No valid valid string IDs for the sharks have been defined !!!");
            return;
        }

        m_sharkStringsDictionary = new Dictionary<Shark.SharkType, SharkStringData>();
        for (int i = 0; i < m_sharkStrings.Length; i++)
        {
            // Add throws ArgumentException on a duplicate shark. The dictionary is already
            // assigned by then, so it stays partly filled and is never rebuilt.
            m_sharkStringsDictionary.Add(m_sharkStrings[i].shark, m_sharkStrings[i]);
        }
    }

    private void InitializeHUDMessages()
    {
        if (m_hudMessages.Length == 0)
        {
            Debug.LogError("No valid valid hud messages have been defined !!!");
            return;
        }

        m_hudMessagesDictionary = new Dictionary<HUDMessageData.Types, HUDMessageData>();
        for (int i = 0; i < m_hudMessages.Length; i++)
        {
            // A duplicate type also throws here, leaving a partial dictionary.
            m_hudMessagesDictionary.Add(m_hudMessages[i].type, m_hudMessages[i]);
        }
    }

    private void InitializeMissionPanels()
    {
        if (m_missionPanels.Length == 0)
        {
            Debug.LogError("No valid valid mission panels data have been defined !!!");
            return;
        }

        m_missionPanelsDictionary = new Dictionary<MissionPanelData.Types, MissionPanelData>();
        for (int i = 0; i < m_missionPanels.Length; i++)
        {
            // A duplicate panel type also throws here, leaving a partial dictionary.
            m_missionPanelsDictionary.Add(m_missionPanels[i].type, m_missionPanels[i]);
        }
    }

    public void GetSharkStrings(Shark.SharkType shark, out string nameId, out string descriptionId)
    {
        if (m_sharkStringsDictionary == null)
        {
            InitializeSharkStrings();
        }

        if (m_sharkStringsDictionary.ContainsKey(shark))
        {
            nameId = m_sharkStringsDictionary[shark].nameId;
            descriptionId = m_sharkStringsDictionary[shark].descriptionId;
        }
        else
        {
            Debug.LogError("No string IDs have been defined for " + shark.ToString());
            // Both outputs fall back to the same placeholder ID, so callers always receive
            // strings.
            nameId = "STR_Not_Found";
            descriptionId = "STR_Not_Found";
        }
    }

    public HUDMessageData GetHUDMessageData(HUDMessageData.Types type)
    {
        if (m_hudMessagesDictionary == null)
        {
            InitializeHUDMessages();
        }

        if (m_hudMessagesDictionary.ContainsKey(type))
        {
            return m_hudMessagesDictionary[type];
        }
        else
        {
            Debug.LogError("No message data has been defined for " + type.ToString());
            // A missing type returns the first configured message, whatever its type is.
            return m_hudMessages[0];
        }
    }

    public MissionPanelData GetMissionPanelData(MissionPanelData.Types type)
    {
        if (m_missionPanelsDictionary == null)
        {
            InitializeMissionPanels();
        }

        if (m_missionPanelsDictionary.ContainsKey(type))
        {
            return m_missionPanelsDictionary[type];
        }
        else
        {
            Debug.LogError("No message data has been defined for " + type.ToString());
            // A missing type returns the first configured panel, so callers never receive null
            // here.
            return m_missionPanels[0];
        }
    }
}
