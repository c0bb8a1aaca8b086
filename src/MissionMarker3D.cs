/*
 * Builds a 3D mission marker in the world from Marker3DSettings. InitializeInternal raises the
 * arrow container and stacks extra arrow copies in it. It tints every child renderer with the
 * mission's color through per-renderer material instances and configures the rotation, bobbing and
 * clam-scaling animators. It then picks the panel data from the shark's saved best times.
 * OnDestroy destroys the material instances that initialization created.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class MissionMarker3D : MissionMarker
{
    [SerializeField] private Transform m_arrowsContainer;
    [SerializeField] private PingPongPositionAnimation m_arrowsAnimator;
    [SerializeField] private PingPongScaleAnimation m_clamAnimator;
    [SerializeField] private RotationAnimation m_arrowsRotator;

    private List<Material> m_materials;
    private MeshRenderer[] m_renderers;

    /// <summary>
    /// Reading renderer.material creates per-renderer material copies that Unity does not free with
    /// the object, so they are destroyed here.
    /// </summary>
    protected void OnDestroy()
    {
        // This is null when the marker was never initialized, so there is nothing to free.
        if (m_materials == null)
        {
            return;
        }

        for (int i = 0; i < m_materials.Count; i++)
        {
            Destroy(m_materials[i]);
        }

        m_materials.Clear();
        m_materials = null;
    }

    protected override void InitializeInternal()
    {
        // The cast throws InvalidCastException if the settings passed to Initialize are not
        // Marker3DSettings.
        Marker3DSettings settings = (Marker3DSettings)m_settings;

        //Setup arrows cointainer
        Vector3 localPosition = m_arrowsContainer.localPosition;
        localPosition.y = settings.arrowContainerHeight;
        m_arrowsContainer.localPosition = localPosition;

        //Instantiate a stack of arrows
        Marker3DMissionSettings missionSettings = settings.GetMissionSettings(m_currentShark, m_missionType);
        // The loop starts at 1, so arrowsToShow - 1 arrows are added. For example, 3 arrows with a
        // distance of 0.5 adds two arrows at y 0.5 and 1.0. A value of 0 or 1 adds none.
        for (int i = 1; i < missionSettings.arrowsToShow; ++i)
        {
            Transform newArrow = Instantiate<GameObject>(settings.arrowPrefab).transform;
            // Assigning parent keeps the world pose, but localPosition and localRotation are set
            // right after, so each arrow is placed relative to the container.
            newArrow.parent = m_arrowsContainer;

            localPosition = Vector3.zero;
            localPosition.y = i * settings.arrowsDistance;
            newArrow.localPosition = localPosition;
            newArrow.localRotation = Quaternion.Euler(270,0,0);
        }

        //Set up colors
        m_renderers = GetComponentsInChildren<MeshRenderer>(true);
        m_materials = new List<Material>();

        for (int i = 0; i < m_renderers.Length; i++)
        {
            // Reading .material gives this renderer its own instance, so the tint does not change
            // the shared asset. Each instance is kept in the list for OnDestroy.
            Material cloneMaterial = m_renderers[i].material;
            cloneMaterial.color = settings.GetMissionColor(m_missionType);
            m_materials.Add(cloneMaterial);
        }

        //Apply animations
        m_arrowsRotator.m_rotationSpeedPerAxis = settings.arrowsRotationSpeed;
        
        // The arrows bob along y only, while the clam below scales by the same amount on all three
        // axes.
        m_arrowsAnimator.m_amplitudePerAxis = new Vector3(0, settings.arrowsAnimationAmplitude, 0);
        m_arrowsAnimator.m_speed = settings.arrowsAnimationSpeed;

        m_clamAnimator.m_amplitudePerAxis = new Vector3(settings.clamAnimationAmplitude, settings.clamAnimationAmplitude, settings.clamAnimationAmplitude);
        m_clamAnimator.m_speed = settings.clamAnimationSpeed;

        SetPanelData();
    }

    public override MissionPanelData GetPanelData()
    {
        return m_panelData;
    }

    /// <summary>
    /// Makes the same panel-data choice as MissionMarker2D.SetInfo, without any visuals. A Collect
    /// mission with no time, where Eat and Race are not both done, leaves m_panelData unassigned.
    /// </summary>
    private void SetPanelData()
    {
        // The best time is used only for the comparisons below.
        int bestTime = MissionBestTimes.NeverPlayedTime;

        MissionBestTimes bestTimes = SaveData.Instance.GetBestTimes(m_currentShark);

        switch (m_missionType)
        {
            case MissionMarkerDataTypes.Collect:
                {
                    bestTime = bestTimes.collectBestTime;
                    if (bestTime < MissionBestTimes.NeverPlayedTime)
                    {
                        m_panelData = m_stringsData.GetMissionPanelData(MissionPanelData.Types.TreasureToBestTime);
                    }
                    else if (bestTimes.eatBestTime < MissionBestTimes.NeverPlayedTime && bestTimes.raceBestTime < MissionBestTimes.NeverPlayedTime)
                    {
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
                    bestTime = bestTimes.eatBestTime;

                    if (bestTime < MissionBestTimes.NeverPlayedTime)
                    {
                        m_panelData = m_stringsData.GetMissionPanelData(MissionPanelData.Types.EatToBestTime);
                    }
                    else
                    {
                        m_panelData = m_stringsData.GetMissionPanelData(MissionPanelData.Types.EatToUnlock);
                    }

                    break;
                }
            case MissionMarkerDataTypes.Race:
                {
                    bestTime = bestTimes.raceBestTime;

                    if (bestTime < MissionBestTimes.NeverPlayedTime)
                    {
                        m_panelData = m_stringsData.GetMissionPanelData(MissionPanelData.Types.RaceToBestTime);
                    }
                    else
                    {
                        m_panelData = m_stringsData.GetMissionPanelData(MissionPanelData.Types.RaceToUnlock);
                    }
                    break;
                }
        }
    }
}
