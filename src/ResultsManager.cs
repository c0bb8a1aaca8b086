using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Singleton class which controls results after a game has ended.
/// </summary>
public class ResultsManager : GameSingleton<ResultsManager>
{
#if UNITY_ANDROID
    private const string leaderboard_high_scores = "LEADERBOARD_ID_PLACEHOLDER";
#endif

    /// <summary>
    /// Gets or sets the externally-driven action to update results.
    /// This will only be processed at the time of ending a game so attach sfter that happens.
    /// </summary>
    public UpdateResultsAction UpdateResults;

    //------------------------------------------------------------------------
    /// Private section

    [Tooltip("Root object used for results")]
    [SerializeField]
    private GameObject m_resultsRoot;

    [Tooltip("GameObject for the group parent, used to move the fields up and down depending on game mode.")]
    [SerializeField]
    private GameObject m_groupParent;

    [SerializeField]
    [Tooltip("UI Item to contain the player's score")]
    private ResultsItem m_scoreField;

    [Tooltip("UI Item to contain the player's highscore")]
    [SerializeField]
    private ResultsItem m_highscoreField;

    [Tooltip("UI Item to contain the player's time in level")]
    [SerializeField]
    private ResultsItem m_timeField;

    [Tooltip("UI Item to contain the amount of fish eaten.")]
    [SerializeField]
    private ResultsItem m_fishEatenField;

    [SerializeField]
    [Tooltip("Total time results will be onscreen")]
    private float m_totalResultsDuration;

    [Tooltip("The amount of time it will take for the scores to count up.")]
    [SerializeField]
    private float m_countingUpDuration;

    [SerializeField]
    private ResultsObject[] m_resultsObjects;

    private ResultsState m_state;

    private List<ResultsItem> m_resultsItemList;

    private float m_currentTimeOnScreen;

    private float m_countingUpStartTime;

    private float m_pointWhenScoreOvertakesHighscore;

    private bool m_exploreModeActive;

    private float m_countingUpDurationInterval;

    private int m_countingUpIndex;

    private float m_timeOfLastTickAudio;

    private int m_cachedSharkSize;

    private float m_scoreTickDuration;

    private int m_itemsNotCountingUp;

    private bool m_highscoreTriggered;
    private bool m_sharkLevelUpTriggered;

    /// <summary>
    /// Value which can be used to communicate results information.
    /// </summary>
    public class ResultsInfo
    {
        private int m_score;

        private float m_distance;

        private float m_time;

        private int m_eaten;

        private int m_sharkSize;

        public void AddScore(int score)
        {
            m_score += score;
        }

        public void AddDistance(float distance)
        {
            m_distance += distance;
        }

        public void AddTime(float time)
        {
            m_time += time;
        }

        public void AddEaten(int eaten)
        {
            m_eaten += eaten;
        }

        public void AddSharkSize(int size)
        {
            m_sharkSize += size;
        }

        public int Score
        {
            get { return m_score; }
        }

        public float Distance
        {
            get { return m_distance; }
        }

        public float Time
        {
            get { return m_time; }
        }

        public int Eaten
        {
            get { return m_eaten; }
        }

        public int SharkSize
        {
            get { return m_sharkSize; }
        }
    };

    /// <summary>
    /// An object on the results screen and whether it stays visible in explore mode.
    /// </summary>
    [System.Serializable]
    private class ResultsObject
    {
        [SerializeField]
        private GameObject m_gameObject;

        [SerializeField]
        private bool m_activeInExplore;

        public GameObject GameObject
        {
            get { return m_gameObject; }
        }

        public bool ActiveInExplore
        {
            get { return m_activeInExplore; }
        }
    };

    private enum ResultsState
    {
        None = -1,
        FadeIn = 0,
        OnScreen = 1,
        FadeOut = 2
    };

    /// <summary>
    /// Action type for external updates to the results information.
    /// </summary>
    public delegate void UpdateResultsAction(ref ResultsInfo info);

    public ResultsManager()
    {
        UpdateResults = (ref ResultsInfo x) => { };

        m_totalResultsDuration = 6.0f;
        m_countingUpDuration = 3.0f;

        m_state = ResultsState.None;

        m_resultsItemList = new List<ResultsItem>();

        m_pointWhenScoreOvertakesHighscore = -1.0f;
    }

    //------------------------------------------------------------------------
    /// Public section

    public void ShowResults()
    {
        MessageSystem.Send(Message.ID.ShowResults);

        if (Gameplay.Instance != null)
        {
            GameSingleton<Gameplay>.Instance.ResetToResultsPosition();
            m_resultsRoot.transform.position = Vector3.zero;

            Transform resultsPosition = GameSingleton<Gameplay>.Instance.GetClosestResultsPosition();

            m_resultsRoot.transform.rotation = resultsPosition.rotation;
            m_resultsRoot.transform.position = resultsPosition.position + resultsPosition.forward * 25.0f;

            m_resultsRoot.SetActive(true);
        }

        ResultsInfo resultsInfo = new ResultsInfo();
        UpdateResults(ref resultsInfo);

        // First calculate the total duration it will take for the counting up. 
        m_scoreTickDuration = 0;
        m_scoreTickDuration = m_countingUpDuration;

        m_itemsNotCountingUp = 0;
        m_resultsItemList.Clear();
        m_countingUpIndex = 0;

        int highscore = SaveData.Instance.GetHighscore(GameSingleton<Gameplay>.Instance.currentShark);

        // See when the score passes the highscore.
        if (resultsInfo.Score > highscore)
        {
            SaveData.Instance.SetHighscore(GameSingleton<Gameplay>.Instance.currentShark, resultsInfo.Score);

            m_pointWhenScoreOvertakesHighscore = (float)highscore / resultsInfo.Score;

            m_highscoreField.SetCountUp(true);
        }
        else
        {
            m_pointWhenScoreOvertakesHighscore = -1.0f;

            m_highscoreField.SetCountUp(false);
        }

        if (m_scoreField != null && m_scoreField.Enabled)
        {
            m_scoreField.Init(resultsInfo.Score);
            m_resultsItemList.Add(m_scoreField);
        }

        if (m_highscoreField != null && m_highscoreField.Enabled)
        {
            if (m_pointWhenScoreOvertakesHighscore > -1.0f)
            {
                m_highscoreField.Init(highscore, resultsInfo.Score);
            }
            else
            {
                m_highscoreField.Init(highscore);
                m_itemsNotCountingUp++;
            }
            m_resultsItemList.Add(m_highscoreField);
        }

        if (m_timeField != null && m_timeField.Enabled)
        {
            m_timeField.Init(resultsInfo.Time);
            m_resultsItemList.Add(m_timeField);
        }
        if (m_fishEatenField != null && m_fishEatenField.Enabled)
        {
            m_fishEatenField.Init(resultsInfo.Eaten);
            m_resultsItemList.Add(m_fishEatenField);
        }

        if (m_countingUpDurationInterval==0)
        {
            m_countingUpDurationInterval = m_countingUpDuration / m_resultsItemList.Count;   
        }

        m_scoreTickDuration -= m_itemsNotCountingUp * m_countingUpDurationInterval;
        m_highscoreTriggered = false;
        m_sharkLevelUpTriggered = false;

        m_state = ResultsState.FadeIn;
        FadeManager.Instance.FadeIn();

        MessageSystem.Send(Message.ID.EndSession);
    }

    private void Awake()
    {
        MessageSystem.Receive<Message.Action>(Message.ID.TriggerExploreMode, OnHUDDisable);
        MessageSystem.Receive<Message.Action>(Message.ID.StartGame, OnStartGame);
        MessageSystem.Receive<Message.Action>(Message.ID.EndGame, OnEndGame);

        m_resultsRoot.SetActive(false);
    }

    private void Update()
    {

        switch (m_state)
        {
            case ResultsState.FadeIn:
                if (FadeManager.Instance.FinishedFading())
                {
                    m_currentTimeOnScreen = GameTime.time + m_countingUpDuration;
                    m_countingUpStartTime = GameTime.time;

                    m_state = ResultsState.OnScreen;

                    GameSingleton<Gameplay>.Instance.StopForcingCamera();
                }
                break;

            case ResultsState.OnScreen:
                if (!CountingUp() && (GameTime.time > m_currentTimeOnScreen + m_totalResultsDuration))
                {
                    FadeManager.Instance.FadeOut();
                    m_state = ResultsState.FadeOut;
                }
                break;

            case ResultsState.FadeOut:
                if (FadeManager.Instance.FinishedFading())
                {
                    m_state = ResultsState.None;
                    m_resultsRoot.SetActive(false);

                    MessageSystem.Send(Message.ID.ExitResults);
                    if (MainGame.IsFullGame)
                    {
                        GameSingleton<MainGame>.Instance.SetState(MainGame.GameState.Frontend);
                    }
                    else
                    {
                        GameSingleton<MainGame>.Instance.SetState(MainGame.GameState.Upsell);
                        MessageSystem.Send(Message.ID.DisplayUpsell);
                    }
                }
                break;
        }
    }

    private void OnDestroy()
    {
        MessageSystem.StopReceiving<Message.Action>(Message.ID.TriggerExploreMode, OnHUDDisable);
        MessageSystem.StopReceiving<Message.Action>(Message.ID.StartGame, OnStartGame);
        MessageSystem.StopReceiving<Message.Action>(Message.ID.EndGame, OnEndGame);

        m_exploreModeActive = false;
    }

    private bool CountingUp()
    {
        if (m_countingUpIndex < m_resultsItemList.Count)
        {
            // Duration of time between each tick, based off the total duration it should take 
            // to count everything up and the number of ticks.
            float countingUpCurrentDuration = GameTime.time - m_countingUpStartTime;

            // Calculate how our lerp value for the seconds will be used to count up the seconds.
            float lerp = countingUpCurrentDuration / m_countingUpDurationInterval;

            // If we've reached the upper limit of what it takes to count up the float.
            if (lerp >= 1.05f || !m_resultsItemList[m_countingUpIndex].CountUp)
            {
                // A long frame can step from under 1 to past 1.05: the count still ends on the final value.
                if (m_resultsItemList[m_countingUpIndex].CountUp)
                {
                    m_resultsItemList[m_countingUpIndex].UpdateItem(1.0f, m_resultsItemList[m_countingUpIndex].StartFromZero);
                }

                m_resultsItemList[m_countingUpIndex].StopAudio();

                // The index has reached the total number of score points.
                m_countingUpIndex += 1;

                m_countingUpStartTime = GameTime.time;

                if ((m_countingUpIndex >= m_resultsItemList.Count - 1) && !m_sharkLevelUpTriggered)
                {
                    m_sharkLevelUpTriggered = true;
                }

                return true;
            }
            else
            {
                if (m_resultsItemList[m_countingUpIndex] != null)
                {
                    m_resultsItemList[m_countingUpIndex].UpdateItem(lerp, m_resultsItemList[m_countingUpIndex].StartFromZero);

                    if (m_resultsItemList[m_countingUpIndex].TriggerHighscore && (lerp > m_pointWhenScoreOvertakesHighscore) && m_pointWhenScoreOvertakesHighscore > -1.0f && !m_highscoreTriggered)
                    {
                        m_highscoreTriggered = true;
                        SFXSystem.Send(SFXSystem.AudioCue.HighScoreSting);
                        m_highscoreField.gameObject.GetComponent<HighScoreTrigger>().TriggerHighScore();

                    }
                }
            }

            // If the points is still counting up, return. 
            // Otherwise continue to the next index.
            if (lerp < 1.0f)
            {
                return true;
            }

        }
        return false;
    }

    private void OnHUDDisable(Message.ID message, Message.Payload payload)
    {
        foreach (ResultsObject item in m_resultsObjects)
        {
            if (!item.ActiveInExplore)
            {
                item.GameObject.SetActive(false);
            }
        }

        m_groupParent.GetComponent<RectTransform>().localPosition = new Vector3(0, 140, 0);

        m_exploreModeActive = true;
    }

    private void OnStartGame(Message.ID message, Message.Payload payload)
    {
        if (m_exploreModeActive)
        {
            return;
        }

        foreach (ResultsObject item in m_resultsObjects)
        {
            item.GameObject.SetActive(true);
        }

        m_groupParent.GetComponent<RectTransform>().localPosition = Vector3.zero;
    }

    private void OnEndGame(Message.ID message, Message.Payload payload)
    {
        m_exploreModeActive = false;
    }
}
