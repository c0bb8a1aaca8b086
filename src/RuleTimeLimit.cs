/*
 * Counts down from the rule's FloatValue in GameTime, sends TimerUpdate at the start and whenever
 * the count crosses a whole second, and ends the game once it reaches zero. It also adds the
 * elapsed time to the results ResultsManager gathers.
 */
using UnityEngine;

[HasFloat]
[Rule(IRule.Type.TimeLimit)]
class RuleTimeLimit : Rule<RuleTimeLimit>
{
    private float m_time;
    private bool m_running = true;



    public override void Start()
    {
        GameSingleton<ResultsManager>.Instance.UpdateResults += OnUpdateResults;

        m_time = FloatValue;

        MessageSystem.Send(Message.ID.TimerUpdate, new Message.Payload.TimerUpdate(m_time));
    }

    public override void Stop()
    {
        GameSingleton<ResultsManager>.Instance.UpdateResults -= OnUpdateResults;
    }

    public override void Update()
    {
        if (m_running)
        {
            float time = m_time;
            m_time -= GameTime.deltaTime;

            // Sends only when the rounded-up second changes: going from 3.02 to 2.98 gives 4 then
            // 3, so about one message per second.
            if(Mathf.CeilToInt(time) != Mathf.CeilToInt(m_time))
            {
                MessageSystem.Send(Message.ID.TimerUpdate, new Message.Payload.TimerUpdate(m_time));
            }

            if (m_time <= 0.0f)
            {
                GameSingleton<MainGame>.Instance.SetState(MainGame.GameState.EndGame, false);
                // Stops the countdown so the end-game state is set only once.
                m_running = false;
            }
        }
    }

    private void OnUpdateResults(ref ResultsManager.ResultsInfo info)
    {
        // Elapsed time, clamped: with a 60 limit and 15.5 left it adds 44.5; once m_time drops
        // below zero it adds exactly 60.
        info.AddTime(FloatValue - Mathf.Clamp(m_time, 0.0f, FloatValue));
    }




}
