/*
 * Inspector-edited sprites for 2D mission markers: shared locked and completed sprites, plus one
 * sprite per marker type for each shark. GetMissionSprite finds the shark's entry, and that entry
 * then finds the sprite for the type. Both scans take the first match and, on a miss, log an error
 * and use element 0, so neither array may be empty.
 */
using UnityEngine;
using Uniject;

[System.Serializable]
public class Marker2DSettings : MarkerSettings
{
	[SerializeField, HeaderAttribute("Common Sprites")] private Sprite m_lockedSprite = null;
	[SerializeField] private Sprite m_completedSprite = null;

	[SerializeField, HeaderAttribute("Mission Sprites Per Shark")] private MissionSpritePerSharkData[] m_sprites = null;


	public Sprite lockedSprite { get { return m_lockedSprite; } }
	public Sprite completedSprite { get { return m_completedSprite; } }

	/// <summary>
	/// Example: if the shark has an entry but no sprite for the type, the shark entry logs its own
	/// error and returns its first sprite instead.
	/// </summary>
	public Sprite GetMissionSprite(Shark.SharkType shark, MissionMarkerDataTypes type)
	{
		for(int i = 0; i < m_sprites.Length; i++)
		{
			if(m_sprites[i].shark == shark)
			{
				return m_sprites[i].GetSprite(type);
			}
		}

		Debug.LogError("No mission sprites defined for " + shark.ToString());
		return m_sprites[0].GetSprite(type);
	}
}

[System.Serializable]
public class MissionSpritePerSharkData
{
	[SerializeField] private string m_name;
	[SerializeField] private Shark.SharkType m_shark;
	[SerializeField] private MissionSpriteData[] m_missionSprites;

	public Shark.SharkType shark { get { return m_shark; } }

	public Sprite GetSprite(MissionMarkerDataTypes type)
	{
		for(int i = 0; i < m_missionSprites.Length; i++)
		{
			if(m_missionSprites[i].type == type)
			{
				return m_missionSprites[i].missionSprite;
			}
		}

		Debug.LogError("No " + type.ToString() + " mission sprite defined for " + shark.ToString());
		return m_missionSprites[0].missionSprite;
	}
}

[System.Serializable]
public class MissionSpriteData
{
	[SerializeField] private string m_name;
	[SerializeField] private MissionMarkerDataTypes m_type;
	[SerializeField] private Sprite m_missionSprite;

	public MissionMarkerDataTypes type { get { return m_type; } }
	public Sprite missionSprite { get { return m_missionSprite; } }
}
