/*
 * Measures play time between the start and end game messages in GameTime seconds and adds it to
 * the results whenever they are gathered.
 */
using System;

[RuleAttribute(IRule.Type.CountTotalGameTime)]
class RuleCountTotalGameTime : Rule<RuleCountTotalGameTime>
{
    private float m_gameStartTime;
    private float m_gameTime;

    public override void Start()
    {
        MessageSystem.Receive<Message.Action>(Message.ID.StartGame, OnStartGame);
        MessageSystem.Receive<Message.Action>(Message.ID.EndGame, OnEndGame);

        GameSingleton<ResultsManager>.Instance.UpdateResults += OnUpdateResults;
    }

    public override void Stop()
    {
        GameSingleton<ResultsManager>.Instance.UpdateResults -= OnUpdateResults;

        MessageSystem.StopReceiving<Message.Action>(Message.ID.StartGame, OnStartGame);
        MessageSystem.StopReceiving<Message.Action>(Message.ID.EndGame, OnEndGame);
    }

    private void OnStartGame(Message.ID message, Message.Payload payload)
    {
        m_gameStartTime = GameTime.time;
    }

    private void OnEndGame(Message.ID message, Message.Payload payload)
    {
        // A start at 10.0 and an end at 95.5 gives 85.5. Until an end message arrives, results get
        // the previous value, which is 0 on a fresh instance.
        m_gameTime = GameTime.time - m_gameStartTime;
    }

    private void OnUpdateResults(ref ResultsManager.ResultsInfo info)
    {
        info.AddTime(m_gameTime);
    }
}
