using UnityEngine;

public class MissionRaceHelper : MonoBehaviour
{
    /// <summary>
    /// Holds the checkpoint and spawner containers for a race.
    /// </summary>
    public GameObject m_checkpointsContainer;
    public GameObject m_spawnersContainer;
}
