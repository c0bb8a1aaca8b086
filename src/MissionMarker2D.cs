/*
 * Fills a 2D mission marker from save data. For the marker's shark and mission type it reads the
 * best time and sets the header string ID, the type icon, an mm:ss or "no time" label and a status
 * icon. It also picks the panel data that GetPanelData later returns. SetInfo runs on Initialize
 * and again on each enable, and does nothing until settings have been supplied.
 */
using UnityEngine;
using UnityEngine.UI;

public class MissionMarker2D : MissionMarker
{
    //Text
    [SerializeField] private LocaliseText m_missionHeader;
    [SerializeField] private Text m_bestTimeText;

    //Images
    [SerializeField] private Image m_missionTypeImage;
    [SerializeField] private Image m_missionStatusImage;

    //Settings
    private Marker2DSettings m_settings2D;

    /// <summary>
    /// Runs every time the marker is shown, so best times saved since the last refresh appear. If
    /// this runs before Initialize, m_settings is null and SetInfo returns without changes.
    /// </summary>
    protected void OnEnable()
    {
        SetInfo();
    }

    protected override void InitializeInternal()
    {
        // The cast needs the settings passed to Initialize to be Marker2DSettings; any other type
        // throws InvalidCastException.
        m_settings2D = (Marker2DSettings)m_settings;
        SetInfo();
    }

    public override MissionPanelData GetPanelData()
    {
        return m_panelData;
    }

    private void SetInfo()
    {
        if (m_settings != null)
        {
            m_missionTypeImage.sprite = m_settings2D.GetMissionSprite(m_currentShark, m_missionType);

            //Text
            int bestTime = MissionBestTimes.NeverPlayedTime;
            // The status starts as Locked. Only the Collect case can keep it: when Collect has no
            // time and Eat and Race are not both done. In that case m_panelData is not assigned
            // and keeps its earlier value, which is null on a first call.
            MissionStatus status = MissionStatus.Locked;

            // Best times are read from the save data on every refresh, not cached.
            MissionBestTimes bestTimes = SaveData.Instance.GetBestTimes(m_currentShark);

            // A mission type other than these three matches no case. The header and panel data
            // stay unchanged, the label shows no time and the locked icon appears.
            switch (m_missionType)
            {
                case MissionMarkerDataTypes.Collect:
                {
                    // The header receives a string ID here, while the best-time label below is
                    // translated explicitly through LocalisationSystem.
                    m_missionHeader.text = "STR_Help_TreasureCaption";
                    bestTime = bestTimes.collectBestTime;
                    // Any time below NeverPlayedTime counts as completed, so NeverPlayedTime acts
                    // as the "no record" value.
                    if (bestTime < MissionBestTimes.NeverPlayedTime)
                    {
                        status = MissionStatus.Completed;
                        m_panelData = m_stringsData.GetMissionPanelData(MissionPanelData.Types.TreasureToBestTime);
                    }
                    else if (bestTimes.eatBestTime < MissionBestTimes.NeverPlayedTime && bestTimes.raceBestTime < MissionBestTimes.NeverPlayedTime)
                    {
                        status = MissionStatus.Unlocked;
                        // This checks the shark currently played in Gameplay, not this marker's
                        // m_currentShark.
                        if (GameSingleton<Gameplay>.Instance.currentShark == Shark.SharkType.GreatWhite)
                        {
                            m_panelData = m_stringsData.GetMissionPanelData(MissionPanelData.Types.TreasureToUnlockExploration);
                        }
                        else
                        {
                            m_panelData = m_stringsData.GetMissionPanelData(MissionPanelData.Types.TreasureToUnlockShark);
                        }
                    }
                    break;
                }
                case MissionMarkerDataTypes.Eat:
                {
                    m_missionHeader.text = "STR_Help_EatCaption";
                    bestTime = bestTimes.eatBestTime;

                    if (bestTime < MissionBestTimes.NeverPlayedTime)
                    {
                        status = MissionStatus.Completed;
                        m_panelData = m_stringsData.GetMissionPanelData(MissionPanelData.Types.EatToBestTime);
                    }
                    else
                    {
                        status = MissionStatus.Unlocked;
                        m_panelData = m_stringsData.GetMissionPanelData(MissionPanelData.Types.EatToUnlock);
                    }

                    break;
                }
                case MissionMarkerDataTypes.Race:
                {
                    m_missionHeader.text = "STR_Help_RaceCaption";
                    bestTime = bestTimes.raceBestTime;
                    
                    if (bestTime < MissionBestTimes.NeverPlayedTime)
                    {
                        status = MissionStatus.Completed;
                        m_panelData = m_stringsData.GetMissionPanelData(MissionPanelData.Types.RaceToBestTime);
                    }
                    else
                    {
                        status = MissionStatus.Unlocked;
                        m_panelData = m_stringsData.GetMissionPanelData(MissionPanelData.Types.RaceToUnlock);
                    }

                    break;
                }
            }

            // Only an exact match with NeverPlayedTime shows the translated "no time" string.
            if (bestTime == MissionBestTimes.NeverPlayedTime)
            {
                m_bestTimeText.text = LocalisationSystem.Translate("STR_Mission_NoTime");
            }
            else
            {
                // The time is in seconds and shown as mm:ss: 125 gives "02:05". Minutes are not
                // capped, so 6000 gives "100:00".
                m_bestTimeText.text = string.Format("{0}:{1}", (bestTime / 60).ToString("00"), (bestTime % 60).ToString("00"));
            }

            //Status image
            switch (status)
            {
                case MissionStatus.Completed:
                {
                    m_missionStatusImage.gameObject.SetActive(true);
                    m_missionStatusImage.sprite = m_settings2D.completedSprite;
                    break;
                }
                case MissionStatus.Locked:
                {
                    m_missionStatusImage.gameObject.SetActive(true);
                    m_missionStatusImage.sprite = m_settings2D.lockedSprite;
                    break;
                }
                // An Unlocked mission hides the status icon entirely.
                default:
                {
                    m_missionStatusImage.gameObject.SetActive(false);
                    break;
                }
            }
        }
    }
}
