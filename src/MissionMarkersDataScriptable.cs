/*
 * ScriptableObject asset holding one 2D and one 3D marker settings block, both read-only;
 * MissionData hands these out to its callers.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "MissionMarkersData", menuName = "OBROFEN/Data/MissionMarkers")]
public class MissionMarkersDataScriptable : ScriptableObject
{
	[SerializeField] private Marker2DSettings m_markers2DSettings;
	[SerializeField] private Marker3DSettings m_markers3DSettings;

	public Marker2DSettings markers2DSettings { get { return m_markers2DSettings; } }
	public Marker3DSettings markers3DSettings { get { return m_markers3DSettings; } }
}
