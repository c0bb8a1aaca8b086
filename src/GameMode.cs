/*
 * Keeps one GameMode at a time: Awake destroys the game object of any earlier instance and takes
 * its place. Rules from the serialized specs are loaded into a Ruleset, which is updated each
 * frame until an EndGame message arrives.
 */
using UnityEngine;

public class GameMode : MonoBehaviour
{
    [System.Serializable]
    public class RuleSpec
    {
        public IRule.Type Type;
        public float FloatValue;
        public int IntValue;
    }

    [SerializeField]
    private RuleSpec[] m_rules;

    private Ruleset m_ruleset = new Ruleset();
    private static GameMode s_gameMode;
    private bool m_inGame = true;

    private void Awake()
    {
        if (s_gameMode != null)
        {
            Destroy(s_gameMode.gameObject);
        }

        s_gameMode = this;

        m_ruleset.Deserialize(m_rules);

        MessageSystem.Receive<Message.Action>(Message.ID.EndGame, OnEndGame);
    }

    private void OnDestroy()
    {
        Stop();

        MessageSystem.StopReceiving<Message.Action>(Message.ID.EndGame, OnEndGame);
    }

    public void Stop()
    {
        if (m_ruleset != null)
        {
            m_ruleset.Stop();
            // Set to null after stopping, so later calls to Stop and Update do nothing.
            m_ruleset = null;
        }
    }

    private void Update()
    {
        if (m_ruleset != null && m_inGame)
        {
            m_ruleset.Update();
        }
    }

    private void OnEndGame(Message.ID message, Message.Payload payload)
    {
        m_inGame = false;
    }
}
