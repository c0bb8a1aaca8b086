/*
 * Shows a score above the shark that counts up towards the total collected through CollectScore
 * messages. OnScoreReceived adds each value to the total and restarts the count-up timer.
 * UpdateItem starts the CountUp coroutine when the shown score lags the total, and the coroutine
 * interpolates from the score shown at the last message to the total over m_countUpDuration.
 */
using System.Collections;
using UnityEngine;

public class TotalScoreController : HUDItem
{
    [Tooltip("the duration it takes to count up")]
    [SerializeField]
    float         m_countUpDuration;

    float         m_previousScore   = 0;
    float         m_score           = 0;
    float         m_totalScore      = 0;
    float         m_scoreToAdd      = 0;

    float         m_countUpStartTime = 0;
    bool          m_countUpActive    = false;

    DataRef<Shark> m_shark           = new DataRef<Shark>();

    public override void Init()
    {
        // Unsubscribing first keeps repeated Init calls from registering the handler twice.
        MessageSystem.StopReceiving(Message.ID.CollectScore, OnScoreReceived);
        MessageSystem.Receive(Message.ID.CollectScore,    OnScoreReceived);

        m_previousScore        = 0;
        m_score                = 0;
        m_totalScore           = 0;
        m_scoreToAdd           = 0;
        if(OverlayText != null)
        {
            OverlayText.text = m_score.ToString("F0");
        }
        base.Init();
    }

    void OnDestroy()
    {
        MessageSystem.StopReceiving(Message.ID.CollectScore, OnScoreReceived);
    }

    public override void UpdateItem()
    {
        if(m_shark.IsValid)
        {
            // Keep overlay over shark's head, update each frame due to swimming.
            transform.position = m_shark.Data.transform.position + new Vector3(0, m_shark.Data.HalfHeight, 0) + OverlayOffset;
        }

        if(m_totalScore > m_score)
        {
            // Only one count-up is started while the flag is set. Unity cannot start a coroutine
            // on an inactive object, hence the activeSelf check.
            if(!m_countUpActive)
            {
                if(gameObject.activeSelf)
                {
                    // IF HUD is still active, display the count before deactivating
                    m_countUpActive = true;
                    StartCoroutine(CountUp());
                }
            }
        }
        base.UpdateItem();
    }

    void OnScoreReceived(Message.ID message, Message.Payload payload)
    {
        if(!Enabled)
        {
            return;
        }

        // having this as a guard, combined with the fact that the message gets killed and reinserted upon death just to be safe
        if(m_shark.IsValid && !m_shark.Data.IsAlive)
        {
            return;
        }

        Message.Payload.CollectValue valuePayload = payload as Message.Payload.CollectValue;
        if(valuePayload != null)
        {
            // Trigger UI and set variables before and after
            TriggerItemBackOn();

            // Once the last count-up's duration has passed, the flag is cleared so that UpdateItem
            // may start another CountUp.
            if(GameTime.time - m_countUpStartTime >= m_countUpDuration)
            {
                m_countUpActive = false;
            }
            
            // The new value animates from the score shown now: shown 40, total 100, then +50 gives
            // a lerp from 40 to 150 over the full duration.
            m_countUpStartTime  = GameTime.time;
            m_previousScore    = m_score;
            m_totalScore      += valuePayload.Value;
            m_scoreToAdd       += valuePayload.Value;
        }
    }

    IEnumerator CountUp()
    {
        while(m_score < m_totalScore)
        {
            // The display is written before the step, so it lags the computed score by one frame
            // until the exact total is shown after the loop.
            DisplayScore();

            float timeTaken        = GameTime.time - m_countUpStartTime;
            // With a 2 second duration, 1 second in gives 0.5; Mathf.Lerp clamps values past 1 to
            // the total.
            float percentage       = timeTaken / m_countUpDuration;
            m_score               = Mathf.Lerp(m_previousScore, m_totalScore, percentage);

            yield return null;
        }

        m_score = m_totalScore;
        DisplayScore();

        m_countUpActive = false;
    }

    void DisplayScore()
    {
        // Rounds to the nearest whole number, in step with the F0 text set in Init.
        OverlayText.text = (Mathf.RoundToInt(m_score)).ToString();
    }
}
