/*
 * Holds references to the three mission triggers and the arrows container, with no behaviour of
 * its own.
 */
using UnityEngine;

public class MissionTriggersHelper : MonoBehaviour
{
    public MissionTrigger m_missionEat;
    public MissionTrigger m_missionRace;
    public MissionTrigger m_missionCollect;
    public GameObject m_missionArrowsContainer;
}
