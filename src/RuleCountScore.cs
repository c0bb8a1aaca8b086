/*
 * Keeps a running score for the current shark and reports it to the results. Start publishes the
 * Score object through DataProvider and subscribes to the collect and spawn messages and to the
 * results event, and Stop undoes all of these. Collected values count only while the linked shark
 * is valid and alive. Each shark spawn first saves a new highscore if the score beats it, then
 * sets the score back to zero.
 */
using System;

[RuleAttribute(IRule.Type.CountScore)]
internal class RuleCountScore : Rule<RuleCountScore>
{
    private Score m_score = new Score();
    private DataRef<Shark> m_shark = new DataRef<Shark>();

    public override void Start()
    {
        DataProvider.Provide<Score>(m_score);
        MessageSystem.Receive<Message.Action>(Message.ID.CollectScore, OnScoreReceived);
        MessageSystem.Receive<Message.Action>(Message.ID.SpawnShark, OnNewShark);
        GameSingleton<ResultsManager>.Instance.UpdateResults += OnUpdateResults;
    }

    public override void Stop()
    {
        GameSingleton<ResultsManager>.Instance.UpdateResults -= OnUpdateResults;
        MessageSystem.StopReceiving<Message.Action>(Message.ID.CollectScore, OnScoreReceived);
        MessageSystem.StopReceiving<Message.Action>(Message.ID.SpawnShark, OnNewShark);
    }

    private void OnScoreReceived(Message.ID message, Message.Payload payload)
    {
        Message.Payload.CollectValue collectValue = payload as Message.Payload.CollectValue;
        if (m_shark.IsValid == true &&
            m_shark.Data.IsAlive == true && 
            collectValue != null)
        {
            m_score.Value += collectValue.Value;
            GameSingleton<FGOLHUDManager>.Instance.UpdateScore(m_score.Value);
        }
    }

    private void OnNewShark(Message.ID message, Message.Payload payload)
    {
        Shark.SharkType type = GameSingleton<Gameplay>.Instance.currentShark;
        int highscore = SaveData.Instance.GetHighscore(type);
        // The check is strictly greater: a score of 120 against a stored 100 is saved, but 100
        // against 100 is not.
        if (m_score.Value > highscore)
        {
            SaveData.Instance.SetHighscore(type, m_score.Value);
        }

        m_score.Value = 0;
        GameSingleton<FGOLHUDManager>.Instance.UpdateScore(0);
    }

    private void OnUpdateResults(ref ResultsManager.ResultsInfo info)
    {
        info.AddScore(m_score.Value);
    }
}
