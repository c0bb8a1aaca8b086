/*
 * Reports game sessions to Flurry. Start opens a session with the platform API keys, and the first
 * Update subscribes to the EndSession message, whose handler gathers results and logs an EndGame
 * event. LogStartGameEvent and LogEndGameEvent send their arguments as string parameters.
 */
using UnityEngine;

public class GameAnalytics : GameSingleton<GameAnalytics>
{
    [SerializeField]
    [Header("Flurry Settings")]
    private string _iosApiKey = string.Empty;
    [SerializeField]
    private string _androidApiKey = string.Empty;

    private bool m_init = true;

    protected void Start()
    {
        Analytics.IAnalytics analytics = Analytics.MonoSingleton<Analytics.Flurry>.Instance;
        analytics.StartSession( _iosApiKey, _androidApiKey );
    }

    private void Update()
    {
        // Subscription happens once, on the first frame rather than in Start.
        if (m_init)
        {
            m_init = false;
            MessageSystem.Receive<Message.Action>(Message.ID.EndSession, OnEndSession);
        }
    }

    private void OnEndSession(Message.ID message, Message.Payload payload)
    {
        // ResultsManager fills the results struct through ref; the event is then logged with
        // InExplore false and the shark size passed as the expEarned argument.
        ResultsManager.ResultsInfo results = new ResultsManager.ResultsInfo();
        GameSingleton<ResultsManager>.Instance.UpdateResults(ref results);

        LogEndGameEvent(false, results.Score, results.SharkSize, results.Eaten, results.Time);
    }
    
    public void LogStartGameEvent( bool inExplore, int sharkType )
    {
        System.Collections.Generic.Dictionary<string,string> dict = new System.Collections.Generic.Dictionary<string, string>();
        dict.Add("InExplore", inExplore.ToString());
        dict.Add("SharkType", sharkType.ToString());

        Analytics.Flurry flurry = Analytics.MonoSingleton<Analytics.Flurry>.Instance;
        flurry.LogEvent( "StartGame", dict );
    }

    public void LogEndGameEvent( bool inExplore, int score, int expEarned, int fishEaten, float timeSurvived )
    {
        System.Collections.Generic.Dictionary<string,string> dict = new System.Collections.Generic.Dictionary<string, string>();
        dict.Add("InExplore", inExplore.ToString());
        dict.Add("Score", score.ToString());
        dict.Add("ExpEarned", expEarned.ToString());
        dict.Add("FishEaten", fishEaten.ToString());
        // ToString on the float uses the current culture's number format.
        dict.Add("Time", timeSurvived.ToString());

        Analytics.Flurry flurry = Analytics.MonoSingleton<Analytics.Flurry>.Instance;
        flurry.LogEvent( "EndGame", dict );
    }
}
