/*
 * Drives the in-game HUD. It fades the HUD, reticule and mission widgets in and out, fills the
 * health and boost bars, and routes typed messages to one of five HUDMessage panels. Start
 * subscribes to the start-game, end-game and shark-death messages and forces everything hidden.
 * StartGame calls Show, EndGame hides instantly, and shark death hides with a fade, resets the
 * score and shows the game-over message. Show subscribes to health-bar updates and Hide
 * unsubscribes, so the health bar only follows updates between the two. The other public methods
 * pass counter, timer, score and message requests straight to the matching widget.
 */
using UnityEngine;
using UnityEngine.UI;

public class FGOLHUDManager : GameSingleton<FGOLHUDManager>
{
    [SerializeField]
    [Header("Generic")]
    private UIStringDataScriptable m_stringData;

    [SerializeField]
    private CanvasGroupFader m_hudFader;

    [Header("Target Reticule")]
    [SerializeField]
    private CanvasGroupFader m_targetReticule;

    [Header("Health Bar")]
    [SerializeField]
    private Image m_healthFill;

    [SerializeField]
    [Header("Boost Bar")]
    private Image m_boostFill;
    [SerializeField]
    private ParticleSystem m_refillParticles;

    [SerializeField]
    [Header("Score Couter")]
    private HUDScore m_score;

    [SerializeField]
    [Header("Missions")]
    private HUDMissionCounter m_counter;
    [SerializeField]
    private HUDMissionTimer m_timer;
    [SerializeField]
    private CanvasGroupFader m_cageMessageFader;

    [Header("Messages")]
    [SerializeField]
    private HUDMessage m_exitExploreModeMessage;
    [SerializeField]
    private HUDMessage m_gameOverMessage;
    [SerializeField]
    private HUDMessage m_healthMessage;
    [SerializeField]
    private HUDMessage m_missionMessage;
    [SerializeField]
    private HUDMessage m_worldBoundsMessage;

    [SerializeField]
    private float m_fadeInDuration = 1f;
    [SerializeField]
    private float m_fadeOutDuration = 1f;
    [SerializeField]
    private float m_missionItemFadeInDuration = 0.2f;
    [SerializeField]
    private float m_missionItemFadeOutDuration = 0.2f;

    /// <summary>
    /// This is true between Show and Hide. LateUpdate checks it together with the component's
    /// enabled flag, which the same two calls set.
    /// </summary>
    private bool m_inGame;

    private DataRef<Shark> m_shark = new DataRef<Shark>();






    protected void Start()
    {
        // Each subscription here is removed in OnDestroy with the same ID and handler.
        MessageSystem.Receive<Message.Action>(Message.ID.EndGame, OnEndGame);
        MessageSystem.Receive<Message.Action>(Message.ID.SharkDeath, OnSharkDeath);
        MessageSystem.Receive<Message.Action>(Message.ID.StartGame, OnStartGame);

        // Hide(false) snaps the HUD and reticule to zero alpha. The ForceValue and ForceHide calls
        // below cover the widgets that Hide only fades or leaves alone.
        Hide(false);

        m_targetReticule.ForceValue(0f);
        m_cageMessageFader.ForceValue(0f);
        m_exitExploreModeMessage.ForceHide();
        m_gameOverMessage.ForceHide();
        m_healthMessage.ForceHide();
        m_missionMessage.ForceHide();
        m_worldBoundsMessage.ForceHide();
    }


    protected void LateUpdate()
    {
        // This runs only in game while a shark exists. Hide also disables the component, so the
        // boost bar stops updating after it.
        if (m_inGame && m_shark.IsValid)
        {
            Shark.Boost boostData = m_shark.Data.BoostPublic;
            // The fill is the boost fraction; for example, 30 of 120 gives 0.25.
            m_boostFill.fillAmount = boostData.CurrentBoost / boostData.MaxBoost;

            if (boostData.m_showRefillParticles)
            {
                boostData.m_showRefillParticles = false;

                // Stopping before Play restarts the particle burst from the beginning if it is
                // still playing.
                m_refillParticles.Stop();
                m_refillParticles.Play();
            }
        }
    }


    protected void OnDestroy()
    {
        MessageSystem.StopReceiving<Message.Action>(Message.ID.EndGame, OnEndGame);
        MessageSystem.StopReceiving<Message.Action>(Message.ID.SharkDeath, OnSharkDeath);
        MessageSystem.StopReceiving<Message.Action>(Message.ID.StartGame, OnStartGame);
    }






    private void OnSharkDeath(Message.ID message, Message.Payload payload)
    {
        // Hide force-hides the game over message, so the message is shown after hiding.
        Hide();
        ResetScore();

        ShowMessage(HUDMessageData.Types.GameOver);
    }


    /// <summary>
    /// Ending the game hides the HUD without a fade, unlike shark death.
    /// </summary>
    private void OnEndGame(Message.ID message, Message.Payload payload)
    {
        Hide(false);
    }


    private void OnStartGame(Message.ID message, Message.Payload payload)
    {
        Show();
    }


    private void OnUpdateHealthBar(Message.ID message, Message.Payload payload)
    {
        // The cast expects a ReceiveFloatParams payload and throws InvalidCastException for any
        // other payload type. The first float is used directly as the fill amount.
        Message.Payload.ReceiveFloatParams floatParams = (Message.Payload.ReceiveFloatParams)payload;

        m_healthFill.fillAmount = floatParams.floats[0];
    }




    public void Hide(bool fade = true)
    {
        // Unsubscribing here pairs with the subscription in Show, so health updates are ignored
        // while the HUD is hidden.
        MessageSystem.StopReceiving<Message.Action>(Message.ID.UpdateHealthBar, OnUpdateHealthBar);

        enabled = m_inGame = false;

        // Only the health and game-over messages are cut off. The exploration, mission and
        // world-bounds messages keep running their own timing.
        m_healthMessage.ForceHide();
        m_gameOverMessage.ForceHide();

        ToggleCounterHUD(false);
        ToggleTimerHUD(false);
        ToggleCageMessageHUD(false);

        // The fades start from full alpha whatever the current value is, while the non-fade path
        // sets zero at once.
        if (fade)
        {
            m_hudFader.Fade(1f, 0f, m_fadeOutDuration);
            m_targetReticule.Fade(1f, 0f, m_fadeOutDuration);
        }
        else
        {
            m_hudFader.ForceValue(0f);
            m_targetReticule.ForceValue(0f);
        }
    }


    public void Show(bool fade = true)
    {
        MessageSystem.Receive<Message.Action>(Message.ID.UpdateHealthBar, OnUpdateHealthBar);

        enabled = m_inGame = true;

        // Both bars start full each time the HUD is shown. Boost is then recomputed every frame in
        // LateUpdate, but health changes only when an update message arrives.
        m_healthFill.fillAmount = 1f;
        m_boostFill.fillAmount = 1f;

        if (fade)
        {
            m_hudFader.Fade(0f, 1f, m_fadeInDuration);
            m_targetReticule.Fade(0f, 1f, m_fadeInDuration);
        }
        else
        {
            m_hudFader.ForceValue(1f);
            m_targetReticule.ForceValue(1f);
        }

        // In exploration mode the exit hint is shown again on every Show.
        if (Gameplay.Instance.CurrentGameType == OptionSelection.SelectionType.Explore)
        {
            m_exitExploreModeMessage.Show(m_stringData.GetHUDMessageData(HUDMessageData.Types.ExitExplorationMode));
        }
    }


    /// <summary>
    /// Each direction fades from the opposite end value, not from the current alpha, using the
    /// mission item durations.
    /// </summary>
    public void ToggleCageMessageHUD(bool enable)
    {
        if (enable)
        {
            m_cageMessageFader.Fade(0f, 1f, m_missionItemFadeInDuration);
        }
        else
        {
            m_cageMessageFader.Fade(1f, 0f, m_missionItemFadeOutDuration);
        }
    }


    public void ToggleCounterHUD(bool enable)
    {
        // Fading in uses the fade-in duration and fading out uses the fade-out duration; both are
        // 0.2 seconds by default.
        m_counter.FadeToggle(enable, enable ? m_missionItemFadeInDuration : m_missionItemFadeOutDuration);
    }


    /// <summary>
    /// timeOnScreen defaults to -1 and is passed through unchanged.
    /// </summary>
    public void InitializeCounterHUD(MissionMarkerDataTypes type, float timeOnScreen = -1f)
    {
        m_counter.Initialize(timeOnScreen, type);
    }


    public void UpdateCounterHUD(int collected, int max)
    {
        m_counter.UpdateCollected(collected, max);
    }


    public void ToggleTimerHUD(bool enable)
    {
        m_timer.FadeToggle(enable, enable ? m_missionItemFadeInDuration : m_missionItemFadeOutDuration);
    }


    public void InitializeTimerHUD(Color normalColor, Color warningColor, Color criticalColor, int warningColorLimit, int criticalColorLimit)
    {
        m_timer.Initialize(normalColor, warningColor, criticalColor, warningColorLimit, criticalColorLimit);
    }


    public void UpdateTimerHUD(int minutes, int seconds)
    {
        m_timer.UpdateTimer(minutes, seconds);
    }


    public void UpdateScore(int score)
    {
        m_score.UpdateScore(score);
    }


    public void ResetScore()
    {
        m_score.ResetScore();
    }


    /// <summary>
    /// Types that share a panel replace each other. Critical and Starving use the health panel, all
    /// seven mission types use the mission panel, and both world-bounds types use the world-bounds
    /// panel. Health, mission and world-bounds messages are dropped unless a live shark exists, the
    /// exit hint is shown unconditionally, and types without a case are ignored. stringFormatParams
    /// are forwarded to the panel, which formats the translated text with them only when at least
    /// one is given.
    /// </summary>
    public void ShowMessage(HUDMessageData.Types type, params string[] stringFormatParams)
    {
        switch (type)
        {
            case HUDMessageData.Types.Critical:
            case HUDMessageData.Types.Starving:
                {
                    if (m_shark.IsValid && m_shark.Data.IsAlive)
                    {
                        m_healthMessage.Show(m_stringData.GetHUDMessageData(type), stringFormatParams);
                    }
                }
                break;

            case HUDMessageData.Types.ExitExplorationMode:
                {
                    m_exitExploreModeMessage.Show(m_stringData.GetHUDMessageData(type), stringFormatParams);
                }
                break;

            case HUDMessageData.Types.GameOver:
                {
                    // Game over first cuts off the health, mission and world-bounds messages at
                    // once, then shows the game-over text.
                    m_healthMessage.ForceHide();
                    m_missionMessage.ForceHide();
                    m_worldBoundsMessage.ForceHide();

                    m_gameOverMessage.Show(m_stringData.GetHUDMessageData(type), stringFormatParams);
                }
                break;

            case HUDMessageData.Types.MissionCompleted:
            case HUDMessageData.Types.MissionExplorationModeUnlocked:
            case HUDMessageData.Types.MissionFailed:
            case HUDMessageData.Types.MissionNewSharkUnlocked:
            case HUDMessageData.Types.MissionTimeAttackCompleted:
            case HUDMessageData.Types.MissionTimeAttackFailed:
            case HUDMessageData.Types.MissionHuntNeedKeys:
                {
                    if (m_shark.IsValid && m_shark.Data.IsAlive)
                    {
                        m_missionMessage.Show(m_stringData.GetHUDMessageData(type), stringFormatParams);
                    }
                }
                break;

            case HUDMessageData.Types.WorldBoundsApproaching:
            case HUDMessageData.Types.WorldBoundsReached:
                {
                    if (m_shark.IsValid && m_shark.Data.IsAlive)
                    {
                        m_worldBoundsMessage.Show(m_stringData.GetHUDMessageData(type), stringFormatParams);
                    }
                }
                break;
        }
    }


    /// <summary>
    /// Fades out the panel that serves the type. Because panels are shared, hiding Starving also
    /// hides a Critical message that is showing, and the same holds within the mission and
    /// world-bounds groups.
    /// </summary>
    public void HideMessage(HUDMessageData.Types type)
    {
        switch (type)
        {
            case HUDMessageData.Types.Critical:
            case HUDMessageData.Types.Starving:
                {
                    m_healthMessage.Hide();
                }
                break;

            case HUDMessageData.Types.ExitExplorationMode:
                {
                    m_exitExploreModeMessage.Hide();
                }
                break;

            case HUDMessageData.Types.GameOver:
                {
                    m_gameOverMessage.Hide();
                }
                break;

            case HUDMessageData.Types.MissionCompleted:
            case HUDMessageData.Types.MissionExplorationModeUnlocked:
            case HUDMessageData.Types.MissionFailed:
            case HUDMessageData.Types.MissionNewSharkUnlocked:
            case HUDMessageData.Types.MissionTimeAttackCompleted:
            case HUDMessageData.Types.MissionTimeAttackFailed:
            case HUDMessageData.Types.MissionHuntNeedKeys:
                {
                    m_missionMessage.Hide();
                }
                break;

            case HUDMessageData.Types.WorldBoundsApproaching:
            case HUDMessageData.Types.WorldBoundsReached:
                {
                    m_worldBoundsMessage.Hide();
                }
                break;
        }
    }


    /// <summary>
    /// Uses the same mapping as HideMessage, but the panel drops to zero alpha at once instead of
    /// fading.
    /// </summary>
    public void ForceHideMessage(HUDMessageData.Types type)
    {
        switch (type)
        {
            case HUDMessageData.Types.Critical:
            case HUDMessageData.Types.Starving:
                {
                    m_healthMessage.ForceHide();
                }
                break;

            case HUDMessageData.Types.ExitExplorationMode:
                {
                    m_exitExploreModeMessage.ForceHide();
                }
                break;

            case HUDMessageData.Types.GameOver:
                {
                    m_gameOverMessage.ForceHide();
                }
                break;

            case HUDMessageData.Types.MissionCompleted:
            case HUDMessageData.Types.MissionExplorationModeUnlocked:
            case HUDMessageData.Types.MissionFailed:
            case HUDMessageData.Types.MissionNewSharkUnlocked:
            case HUDMessageData.Types.MissionTimeAttackCompleted:
            case HUDMessageData.Types.MissionTimeAttackFailed:
            case HUDMessageData.Types.MissionHuntNeedKeys:
                {
                    m_missionMessage.ForceHide();
                }
                break;

            case HUDMessageData.Types.WorldBoundsApproaching:
            case HUDMessageData.Types.WorldBoundsReached:
                {
                    m_worldBoundsMessage.ForceHide();
                }
                break;
        }
    }
}
