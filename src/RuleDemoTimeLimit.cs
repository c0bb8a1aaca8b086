/*
 * Counts down a set number of seconds once the shark first levels up outside the full game, then
 * ends the game. The rule's float value sets the limit, and results receive the time used.
 */
using UnityEngine;

[HasFloat]
[RuleAttribute(IRule.Type.DemoTimeLimit)]
class RuleDemoTimeLimit : Rule<RuleDemoTimeLimit>
{
    float m_time;
    bool m_running = false;

    public override void Start()
    {
        GameSingleton<ResultsManager>.Instance.UpdateResults += OnUpdateResults;

        m_time = FloatValue;
        MessageSystem.Receive<Message.Action>(Message.ID.LevelUp, OnLevelUp);
    }

    public override void Stop()
    {
        MessageSystem.StopReceiving<Message.Action>(Message.ID.LevelUp, OnLevelUp);
        GameSingleton<ResultsManager>.Instance.UpdateResults -= OnUpdateResults;
    }

    public override void Update()
    {
        if (m_running)
        {
            float secondsBeforeUpdate = m_time;

            m_time -= GameTime.deltaTime;

            // Notifies only when the whole-second ceiling changes. For example, 3.02 to 2.98 moves
            // the ceiling from 4 to 3, so listeners get about one update per second.
            if (Mathf.CeilToInt(secondsBeforeUpdate) != Mathf.CeilToInt(m_time))
            {
                MessageSystem.Send(Message.ID.TimerUpdate, new Message.Payload.TimerUpdate(m_time));
            }

            if (m_time <= 0.0f)
            {
                GameSingleton<MainGame>.Instance.SetState(MainGame.GameState.EndGame);
                m_running = false;
            }
        }
	}

    private void OnUpdateResults(ref ResultsManager.ResultsInfo info)
    {
        // Clamping keeps the elapsed time within the limit: a 60 s limit with 12.5 left reports
        // 47.5, and an overshoot to -0.1 reports 60.
        info.AddTime(FloatValue - Mathf.Clamp(m_time, 0.0f, FloatValue));
    }

    private void OnLevelUp(Message.ID message, Message.Payload payload)
    {
        if (!MainGame.IsFullGame)
        {
            m_running = true;
        }
    }
}
