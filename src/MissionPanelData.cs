using UnityEngine;

/*! \brief Is a serializable class used to create all message possibilities for the mission panel before it's shown.
 */
[System.Serializable]
public class MissionPanelData {
	/*!< Name is only here to identify quickly, in the editor, which message ou're referencing */
	[SerializeField] private string name = null;
	/*!< Each message has a different type */
	[SerializeField] private Types m_type;
	/*!< ID to use to access the correct string corresponding to our language from the LocalisationManager */
	[SerializeField] private string m_headerID;
	/*!< ID to use to access the correct string corresponding to our language from the LocalisationManager */
	[SerializeField] private string m_descriptionID;
	/*!< ID to use to access the correct string corresponding to our language from the LocalisationManager */
	[SerializeField] private string m_detailsID;
	/*!< ID to use to access the correct string corresponding to our language from the LocalisationManager */
	[SerializeField] private string m_timeID;
	/*!< ID to use to access the correct string corresponding to our language from the LocalisationManager */
	[SerializeField] private string m_tipID;
	/*!< The Icon to appear above the message above */
	[SerializeField] private Sprite m_icon = null;

	public Types type { get { return m_type; } }
	public string headerID { get { return m_headerID; } }
	public string descriptionID { get { return m_descriptionID; } }
	public string detailsID { get { return m_detailsID; } }
	public string timeID { get { return m_timeID; } }
	public string tipID { get { return m_tipID; } }
	public Sprite icon { get { return m_icon; } }

	/// <summary>
	/// Each panel type pairs a mission kind with its goal: unlocking something or beating a best
	/// time.
	/// </summary>
	public enum Types
	{
		EatToBestTime,
		EatToUnlock,
		RaceToBestTime,
		RaceToUnlock,
		TreasureToUnlockShark,
		TreasureToUnlockExploration,
		TreasureToBestTime,
	}
}
