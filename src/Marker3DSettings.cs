/*
 * Inspector-edited settings for 3D mission markers: an arrow prefab, arrow and clam animation
 * tuning, a color per marker type and, for each shark, how many arrows each marker type shows.
 * Lookups are two-level: GetMissionSettings first scans the per-shark entries for the shark, then
 * that entry scans its own list for the type. Every lookup is a linear scan where the first match
 * wins. A miss logs an error and falls back to the entry at index 0, so each array needs at least
 * one entry.
 */
using UnityEngine;
using Uniject;

[System.Serializable]
public class Marker3DSettings : MarkerSettings
{
	[SerializeField, HeaderAttribute("Common Settings")] private GameObject m_arrowPrefab = null;
	[SerializeField] private Marker3DColorSetting[] m_colors = null;

	[SerializeField, HeaderAttribute("Per Shark Settings")] private Marker3DSettingsPerShark[] m_settings = null;

	[HeaderAttribute("Arrows Animation Settings")]
	[SerializeField] private float m_arrowsContainerHeight = 6f;
	[SerializeField] private float m_arrowsDistance = 1.2f;
	[SerializeField] private Vector3 m_arrowsRotationSpeed = new Vector3(0, 100f, 0);
	[SerializeField, Range(0f, 10f)] private float m_arrowsAnimationAmplitude = 1.5f;
	[SerializeField] private float m_arrowsAnimationSpeed = 2f;


	[HeaderAttribute("Clam Animation Settings")]
	[SerializeField, Range(0f, 1f)] private float m_clamAnimationAmplitude = 0.2f;
	[SerializeField] private float m_clamAnimationSpeed = 2f;

	public GameObject arrowPrefab { get { return m_arrowPrefab; } }

	public float arrowContainerHeight { get { return m_arrowsContainerHeight; } }
	public float arrowsDistance { get { return m_arrowsDistance; } }
	public Vector3 arrowsRotationSpeed { get { return m_arrowsRotationSpeed; } }
	public float arrowsAnimationAmplitude { get { return m_arrowsAnimationAmplitude; } }
	public float arrowsAnimationSpeed { get { return m_arrowsAnimationSpeed; } }

	public float clamAnimationAmplitude { get { return m_clamAnimationAmplitude; } }
	public float clamAnimationSpeed { get { return m_clamAnimationSpeed; } }

	/// <summary>
	/// Example: with entries for sharks A and B, asking for C logs an error and returns A's
	/// settings for the requested type, which can in turn fall back to A's first mission entry.
	/// </summary>
	public Marker3DMissionSettings GetMissionSettings(Shark.SharkType shark, MissionMarkerDataTypes type)
	{
		for (int i = 0; i < m_settings.Length; i++)
		{
			if (m_settings[i].shark == shark)
			{
				return m_settings[i].GetMissionSettings(type);
			}
		}

		Debug.LogError("No mission settings defined for " + shark.ToString());
		return m_settings[0].GetMissionSettings(type);
	}

	/// <summary>
	/// Colors are keyed only by marker type, not by shark, and are shared by every shark; a missing
	/// type logs an error and returns the first color entry.
	/// </summary>
	public Color GetMissionColor(MissionMarkerDataTypes type)
	{
		for(int i = 0; i < m_colors.Length; i++)
		{
			if(m_colors[i].type == type)
			{
				return m_colors[i].color;
			}
		}

		Debug.LogError("No color defined for the " + type.ToString() + " mission !!");
		return m_colors[0].color;
	}
}


[System.Serializable]
public class Marker3DColorSetting
{
	[SerializeField] private string m_name;
	[SerializeField] private MissionMarkerDataTypes m_type;
	[SerializeField] private Color m_color;

	public MissionMarkerDataTypes type { get { return m_type; } }
	public Color color { get { return m_color; } }
}

[System.Serializable]
public class Marker3DSettingsPerShark
{
	[SerializeField] private string m_name;
	[SerializeField] private Shark.SharkType m_shark;
	[SerializeField] private Marker3DMissionSettings[] m_settings;

	public Shark.SharkType shark { get { return m_shark; } }

	/// <summary>
	/// Scans only this shark's list; if the type is missing it logs an error naming both the type
	/// and the shark, then returns element 0.
	/// </summary>
	public Marker3DMissionSettings GetMissionSettings(MissionMarkerDataTypes type)
	{
		for (int i = 0; i < m_settings.Length; i++)
		{
			if (m_settings[i].type == type)
			{
				return m_settings[i];
			}
		}

		Debug.LogError("No " + type.ToString() + " mission settings defined for " + shark.ToString());
		return m_settings[0];
	}
}

[System.Serializable]
public class Marker3DMissionSettings
{
	[SerializeField] private string m_name; 
	[SerializeField] private MissionMarkerDataTypes m_type;
	/// <summary>
	/// The inspector limits this to between 1 and 20 arrows.
	/// </summary>
	[SerializeField, Range(1, 20)] private int m_arrowsToShow = 3;

	public MissionMarkerDataTypes type { get { return m_type; } }
	public int arrowsToShow { get { return m_arrowsToShow; } }
}
