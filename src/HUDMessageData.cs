using UnityEngine;

/*! \brief Is a serializable class used to create all HUD Messages possibilities.
 */
[System.Serializable]
public class HUDMessageData {

	/*!< Name is only here to identify quickly, in the editor, which message ou're referencing */
	[SerializeField] private string name = null;
	/*!< Each message has a different type */
	[SerializeField] private Types m_type;
	/*!< ID to use to access the correct string corresponding to our language from the LocalisationManager */
	[SerializeField] private string m_messageID;
	/// <summary>
	/// Seconds to fade the message in; 0 shows it at once.
	/// </summary>
	[SerializeField] private float m_fadeInDuration = 0f;
	/*!< How long the message should be readable on screen */
	[SerializeField] private float m_timeOnScreen;
	/*!< How long we should fade to make the message disappear */
	[SerializeField] private float m_fadeOutDuration;
	/// <summary>
	/// How many times the message sequence repeats; 0 by default.
	/// </summary>
	[SerializeField] private int m_messageLoops = 0;
	[SerializeField] private Color m_color;

	public Types type { get { return m_type; } }
	public string messageID { get { return m_messageID; } }
	public float fadeInDuration { get { return m_fadeInDuration; } }
	public float timeOnScreen { get { return m_timeOnScreen; } }
	public float fadeOutDuration { get { return m_fadeOutDuration; } }
	public int messageLoops { get { return m_messageLoops; } }
	public Color color { get { return m_color; } }

	/// <summary>
	/// Each type is expected to have one entry in the message list.
	/// </summary>
	public enum Types
	{
		Critical,
		ExitExplorationMode,
		GameOver,
		MissionCompleted,
		MissionExplorationModeUnlocked,
		MissionFailed,
		MissionNewSharkUnlocked,
		MissionTimeAttackCompleted,
		MissionTimeAttackFailed,
		Starving,
		WorldBoundsApproaching,
		WorldBoundsReached,
		MissionHuntNeedKeys,
	}
}
