/*
 * ScriptableObject listing each shark's Missions group. A shark-keyed dictionary is built from the
 * array on enable, or on the first lookup if it is still missing, and GetMissions answers from
 * that dictionary.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(fileName = "MissionsData", menuName = "OBROFEN/Data/Missions")]
public class MissionsDataScriptable : ScriptableObject
{
	[SerializeField] private Missions[] m_missions;

	private Dictionary<Shark.SharkType, Missions> m_missionsDictionary;


	protected  void OnEnable()
	{
		if (m_missionsDictionary == null)
		{
			Initialize();
		}
	}

	public Missions GetMissions(Shark.SharkType shark)
	{
		if(m_missionsDictionary == null)
		{
			Initialize();
		}
		if (!m_missionsDictionary.ContainsKey(shark))
		{
			// An unknown shark logs an error and gets the first group in the array.
			Debug.LogError("\"" + shark.ToString() + "\" doesn't have valid missions !!! Returning the first valid group.");
			return m_missions[0];
		}
		return m_missionsDictionary[shark];
	}

	private void Initialize()
	{
		if (m_missions.Length == 0)
		{
			Debug.LogError("No valid valid missions have been defined !!!");
			return;
		}

		m_missionsDictionary = new Dictionary<Shark.SharkType, Missions>();

		for (int i = 0; i < m_missions.Length; i++)
		{
			// Dictionary.Add throws on a repeated shark, so each shark may appear only once.
			m_missionsDictionary.Add(m_missions[i].shark, m_missions[i]);
		}
	}
}
