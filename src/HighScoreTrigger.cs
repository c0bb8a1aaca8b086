/*
 * Shows a highscore stamp and plays a set of particle systems when asked, and hides the stamp when
 * an EndGame message arrives. Start subscribes the handler and OnDestroy unsubscribes the same
 * one.
 */
using UnityEngine;

public class HighScoreTrigger : MonoBehaviour
{
    [Tooltip("The GameObject for the highscore stamp")]
    [SerializeField]
    private GameObject m_highscoreStamp;

    [Tooltip("An array for the particle systems")]
    [SerializeField]
    private ParticleSystem[] m_particleSystems;
    private bool m_active = false;

    [Tooltip("The duration that the highscore effect stays on")]
    [SerializeField]
    private float m_duration = 2.0f;

    [Tooltip("The interval at which fireworks should be triggered.")]
    [SerializeField]
    private float m_interval = 0.3f;
    private float m_timeOfLastFirework = -1.0f;

    void Start()
    {
        m_highscoreStamp.SetActive(false);

		MessageSystem.Receive<Message.Action>(Message.ID.EndGame, OnEndGame);
    }
    
	void OnDestroy()
	{
		MessageSystem.StopReceiving<Message.Action>(Message.ID.EndGame, OnEndGame);
	}

    /// <summary>
    /// Must be run through StartCoroutine. After m_duration seconds it disables this component and
    /// leaves the stamp's active state as it was.
    /// </summary>
    System.Collections.IEnumerator WaitForDespawn()
    {
        yield return new WaitForSeconds(m_duration);
        enabled = false;
    }

    public void TriggerHighScore()
    {
         m_highscoreStamp.SetActive(true);
    }

    public void DisableHighScore()
    {
        m_highscoreStamp.SetActive(false);
    }

    public void TriggerFireworks()
    {
        // m_active latches after the first call and nothing here clears it, so the fireworks play
        // once per component.
        if (!m_active)
        {
            foreach (ParticleSystem ps in m_particleSystems)
            {
                ps.Play();
            }
            m_active = true;
        }
    }
	
	private void OnEndGame(Message.ID message, Message.Payload payload)
	{
		DisableHighScore();
	}
}
