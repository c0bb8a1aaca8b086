/*
 * Serializable inspector data for each shark's missions. A Missions entry groups, for one shark,
 * the 2D and 3D start-location prefabs and one data block per mission kind: eat, race and
 * collectibles. Each block derives from MissionData, which holds the mission prefab and a
 * reference to the shared marker asset, and adds its own gameplay, animation and UI-color tuning.
 * All three blocks carry normal, warning and critical colors with two integer time thresholds, but
 * their default values differ.
 */
using UnityEngine;

/// <summary>
/// MissionsDataScriptable keys these groups by the shark field with Dictionary.Add, so listing a
/// shark twice makes building that dictionary throw.
/// </summary>
[System.Serializable]
public class Missions
{
	[SerializeField] private string m_name;
	[SerializeField] private Shark.SharkType m_shark;
	[SerializeField] private GameObject m_startLocations2DPrefab = null;
	[SerializeField] private GameObject m_startLocations3DPrefab = null;
	[SerializeField] private EatMissionData m_eatMissionData;
	[SerializeField] private RaceMissionData m_raceMissionData;
	[SerializeField] private CollectiblesMissionData m_collectiblesMissionData;

	public Shark.SharkType shark { get { return m_shark; } }

	public GameObject startLocations2DPrefab { get { return m_startLocations2DPrefab; } }
	public GameObject startLocations3DPrefab { get { return m_startLocations3DPrefab; } }

	public EatMissionData eatMissionData { get { return m_eatMissionData; } }
	public RaceMissionData raceMissionData { get { return m_raceMissionData; } }
	public CollectiblesMissionData collectiblesMissionData { get { return m_collectiblesMissionData; } }	
}

/// <summary>
/// Base for every mission block. Marker lookups go through the shared MissionMarkersDataScriptable
/// asset rather than per-mission fields, so every mission that references the same asset gets the
/// same marker settings.
/// </summary>
[System.Serializable]
public class MissionData
{
	/// <summary>
	/// Must be assigned in the inspector; without it both marker getters log an error and return
	/// null.
	/// </summary>
	[SerializeField] private MissionMarkersDataScriptable m_markersData;

	[HeaderAttribute("")]
	[SerializeField] protected GameObject m_missionPrefab = null;

	public GameObject missionPrefab { get { return m_missionPrefab; } }

	/// <summary>
	/// Returns the asset's whole 2D settings block. The sprite for a given shark and type is then
	/// chosen by calling its GetMissionSprite.
	/// </summary>
	public Marker2DSettings GetMarker2DSettings(Shark.SharkType shark, MissionMarkerDataTypes type)
	{
		if (m_markersData == null)
		{
			Debug.LogError("Missing the MissionMarkersDataScriptable reference !!!");
			return null;
		}

		return m_markersData.markers2DSettings;
	}

	/// <summary>
	/// Uses the same null check as the 2D getter. Per-shark arrow counts and per-type colors are
	/// then read through Marker3DSettings' GetMissionSettings and GetMissionColor.
	/// </summary>
	public Marker3DSettings GetMarker3DSettings(Shark.SharkType shark, MissionMarkerDataTypes type)
	{
		if(m_markersData == null)
		{
			Debug.LogError("Missing the MissionMarkersDataScriptable reference !!!");
			return null;
		}

		return m_markersData.markers3DSettings;
	}
}

[System.Serializable]
public class EatMissionData : MissionData
{
	/// <summary>
	/// The values are explicit because Unity stores serialized enums by their integer, so
	/// renumbering would change what saved assets mean.
	/// </summary>
	public enum MissionTypes
	{
		All = 0,
		SpecificEdible = 1,
	}

	[HeaderAttribute("Gameplay Settings")]
	[SerializeField] private MissionTypes m_type = MissionTypes.All;
	[SerializeField] private Edible.EdibleTypes m_target;
	[SerializeField] private int m_amount;
	[SerializeField] private int m_timeLimit;

	[HeaderAttribute("UI Settings")]
	[SerializeField] private Color m_criticalColor = Color.red;
	[SerializeField] private Color m_normalColor = Color.green;
	[SerializeField] private Color m_warningColor = Color.yellow;
	[SerializeField] private int m_maxTimeForWarningColor = 20; //!< When the timeLimit reaches this value the counter will blink
	[SerializeField] private int m_maxTimeForCriticalColor = 10; //!< When the timeLimit reaches this value the counter will blink
	[SerializeField] private float m_uiCounterTimeOnScreen = 2f;

	public MissionTypes type { get { return m_type; } }
	public Edible.EdibleTypes target {  get { return m_target; } }
	public int amount { get { return m_amount; } }
	public int timeLimit { get { return m_timeLimit; } }

	public Color criticalColor { get { return m_criticalColor; } }
	public Color normalColor { get { return m_normalColor; } }
	public Color warningColor { get { return m_warningColor; } }
	public int maxTimeForWarningColor { get { return m_maxTimeForWarningColor; } }
	public int maxTimeForCriticalColor { get { return m_maxTimeForCriticalColor; } }
	public float uiCounterTimeOnScreen { get { return m_uiCounterTimeOnScreen; } }
}

/// <summary>
/// Race block: an initial time budget, cross and destroy particle prefabs, the collected-state
/// scale with its animation duration, and the UI counter colors.
/// </summary>
[System.Serializable]
public class RaceMissionData : MissionData
{
	[SerializeField, HeaderAttribute("Gameplay Settings")] private int m_initialTimeAvailable;
	[SerializeField] private GameObject m_crossParticlesPrefab = null;
	[SerializeField] private GameObject m_destroyParticlesPrefab = null;

	/// <summary>
	/// The default collected scale is 0.05 on each axis, compared with 0.001 for collectibles.
	/// </summary>
	[SerializeField, HeaderAttribute("Mesh Settings")] private Vector3 m_collectedScale = new Vector3(0.05f, 0.05f, 0.05f);
	[SerializeField] private float m_scaleAnimDuration = 0.2f;

	[SerializeField, HeaderAttribute("UI Settings")] private Color m_criticalColor = Color.red;
	[SerializeField] private Color m_normalColor = Color.green;
	[SerializeField] private Color m_warningColor = Color.yellow;
	[SerializeField] private int m_maxTimeForWarningColor = 10; //!< When the timeLimit reaches this value the counter will blink
	[SerializeField] private int m_maxTimeForCriticalColor = 5; //!< When the timeLimit reaches this value the counter will blink


	public int initialTimeAvailable { get { return m_initialTimeAvailable; } }
	public Color criticalColor { get { return m_criticalColor; } }
	public Color normalColor { get { return m_normalColor; } }
	public Color warningColor { get { return m_warningColor; } }
	public int maxTimeForWarningColor { get { return m_maxTimeForWarningColor; } }
	public int maxTimeForCriticalColor { get { return m_maxTimeForCriticalColor; } }

	public Vector3 collectedScale { get { return m_collectedScale; } }
	public float scaleAnimDuration { get { return m_scaleAnimDuration; } }

	public GameObject crossParticlesPrefab { get { return m_crossParticlesPrefab; } }
	public GameObject destroyParticlesPrefab { get { return m_destroyParticlesPrefab; } }
}

/// <summary>
/// Collectibles block: item color, bobbing and rotation animation vectors, the collected scale and
/// its animation duration, collect and destroy particle prefabs, plus UI colors and an on-screen
/// time.
/// </summary>
[System.Serializable]
public class CollectiblesMissionData : MissionData
{
	[SerializeField, HeaderAttribute("Gameplay Settings")] private Color m_color = Color.white;
	[SerializeField, HeaderAttribute("Animation Settings")] private float m_bobbingSpeed = 1f;
	/// <summary>
	/// Amplitude and rotation speed are per-axis vectors, and their defaults act only on the y axis
	/// (2 and 40).
	/// </summary>
	[SerializeField] private Vector3 m_bobbingAmplitude = new Vector3(0, 2f, 0);
	[SerializeField] private Vector3 m_rotationSpeed = new Vector3(0, 40f, 0);
	
	[SerializeField] private Vector3 m_collectedScale = new Vector3(0.001f, 0.001f, 0.001f);
	[SerializeField] private float m_scaleAnimDuration = 0.2f;

	[SerializeField] private GameObject m_collectParticlesPrefab = null;
	[SerializeField] private GameObject m_destroyParticlesPrefab = null;

	[SerializeField, HeaderAttribute("UI Settings")] private Color m_criticalColor = Color.red;
	[SerializeField] private Color m_normalColor = Color.green;
	[SerializeField] private Color m_warningColor = Color.yellow;
	/// <summary>
	/// A warning default of 30 is the highest of the three mission kinds; eat uses 20 and race uses
	/// 10.
	/// </summary>
	[SerializeField] private int m_maxTimeForWarningColor = 30; //!< When the timeLimit reaches this value the counter will blink
	[SerializeField] private int m_maxTimeForCriticalColor = 10; //!< When the timeLimit reaches this value the counter will blink
	[SerializeField] private float m_uiTimeOnScreen = 2f;

	public Color color { get { return m_color; } }
	public Color criticalColor { get { return m_criticalColor; } }
	public Color normalColor { get { return m_normalColor; } }
	public Color warningColor { get { return m_warningColor; } }
	public int maxTimeForWarningColor { get { return m_maxTimeForWarningColor; } }
	public int maxTimeForCriticalColor { get { return m_maxTimeForCriticalColor; } }

	public float bobbingSpeed { get { return m_bobbingSpeed; } }
	public Vector3 bobbingAmplitude { get { return m_bobbingAmplitude; } }
	public Vector3 rotationSpeed { get { return m_rotationSpeed; } }

	public float uiTimeOnScreen { get { return m_uiTimeOnScreen; } }

	public Vector3 collectedScale { get { return m_collectedScale; } }
	public float scaleAnimDuration { get { return m_scaleAnimDuration; } }	

	public GameObject collectParticlesPrefab { get { return m_collectParticlesPrefab; } }
	public GameObject destroyParticlesPrefab { get { return m_destroyParticlesPrefab; } }
}
