/*
 * Coordinates the three front-end menus and decides how the main menu appears whenever the game
 * enters its front-end state. Start passes the shared fade durations to each menu. Update watches
 * the game state, uses m_showing to act once on each entry to and exit from the front end, and
 * picks a transition by the previous state. Menus report back through MainMenuItemSelected and
 * GoBackToMainMenu, which route control to the next menu. ShowMainMenu also starts the music and
 * places the camera, releasing it after a short wait.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// This class handles the showing/hiding of the OBROFEN menus.
/// </summary>
public class OBROFENFrontEndManager : GameSingleton<OBROFENFrontEndManager>
{
    /// <summary>
    /// Name of the layer each FrontEndButton moves itself onto in Awake.
    /// </summary>
    public const string InteractableLayerName = "FrontendSelection";

    #region Inspector Properties
    [SerializeField] private Transform m_camStartPoint = null;
    [SerializeField] private UIMainMenu m_mainMenu = null;
    [SerializeField] private UISharkSelectMenu m_sharkSelectMenu = null;
    [SerializeField] private UIHelpMenu m_helpMenu = null;

    [SerializeField]
	[Header("Settings")] private float m_menuFadeInDuration = 0.15f;
    [SerializeField] private float m_menuFadeOutDuration    = 0.15f;
    #endregion

    #region Private Properties
    private DataRef<DaydreamControllerManager> m_daydreamController = new DataRef<DaydreamControllerManager>();
    /// <summary>
    /// True while the front end is active, so Update reacts only on entering or leaving that state,
    /// not on every frame.
    /// </summary>
    private bool m_showing = false;
    #endregion

    #region MonoBehaviour Overridden Methods
    void Start()
    {
        m_mainMenu.Initialize(m_menuFadeInDuration, m_menuFadeOutDuration);
        m_sharkSelectMenu.Initialize(m_menuFadeInDuration, m_menuFadeOutDuration);
        m_helpMenu.Initialize(m_menuFadeInDuration, m_menuFadeOutDuration);
        
        m_showing = false;

        // When no state has been set yet, the main menu is shown at once without the reset
        // message.
        if (GameSingleton<MainGame>.Instance.CurrentState == MainGame.GameState.None)
        {
            ShowMainMenu(false);
        }
    }

    void Update()
    {
        if (!m_showing && GameSingleton<MainGame>.Instance.CurrentState == MainGame.GameState.Frontend)
        {
            m_showing = true;

            // Coming back from a game or a results screen fades in and shows the menu with the
            // FrontendLoaded reset message.
            if (GameSingleton<MainGame>.Instance.PreviousState == MainGame.GameState.InGame || GameSingleton<MainGame>.Instance.PreviousState == MainGame.GameState.Results)
            {
                FadeManager.Instance.FadeIn();
                ShowMainMenu(true);

                if (m_daydreamController.IsValid && m_daydreamController.Data != null)
                {
                    m_daydreamController.Data.Show(true);
                }
            }
            else if (GameSingleton<MainGame>.Instance.PreviousState == MainGame.GameState.None)
            {
                // On the first entry, when there is no previous state, a timed intro sequence runs
                // before the menu appears.
                StartCoroutine(GoogleHappinessCoroutine());
            }
            else
            {
                FadeManager.Instance.FadeIn();
                ShowMainMenu(false);

                if (m_daydreamController.IsValid && m_daydreamController.Data != null)
                {
                    m_daydreamController.Data.Show(true);
                }
            }
        }
        else if (m_showing && GameSingleton<MainGame>.Instance.CurrentState != MainGame.GameState.Frontend)
        {
            // Leaving the front end hides the controller display if its manager is available.
            m_showing = false;

            if (m_daydreamController.IsValid && m_daydreamController.Data != null)
            {
                m_daydreamController.Data.Show(false);
            }
        }
    }
    #endregion

    public void Reload()
    {
        ShowMainMenu(true);
    }

    /// <summary>
    /// Selects the game flow depending on the pressed button.
    /// </summary>
    /// <param name="type">Button type corresponding to a <see cref="OptionSelection.SelectionType"/></param>
    public void MainMenuItemSelected(OptionSelection.SelectionType type)
    {
        // Cleared first, so any choice other than Arcade or Explore leaves no game type selected.
        GameSingleton<Gameplay>.Instance.CurrentGameType = OptionSelection.SelectionType.None;

        switch(type)
        {
            case OptionSelection.SelectionType.Arcade:
            case OptionSelection.SelectionType.Explore:
                GameSingleton<Gameplay>.Instance.CurrentGameType = type;
                m_sharkSelectMenu.Show();
                break;

            case OptionSelection.SelectionType.Settings:
                m_helpMenu.Show();
                break;

            default:
                // Any other value, including None when the main menu hid without a selection, is
                // logged and the main menu is shown again.
                Debug.LogError("No longer valid selection: \"" + type.ToString() + "\". Something went wrong !!");
                m_mainMenu.Show();
                break;
        }
    }

    public void GoBackToMainMenu()
    {
        m_mainMenu.Show();
    }

    /// <summary>
    /// Uses realtime waits, so its two 2-second pauses ignore Time.timeScale.
    /// </summary>
    private IEnumerator GoogleHappinessCoroutine()
    {
        yield return new WaitForSecondsRealtime(2f);

        FadeManager.Instance.ShowSpinner();
        FadeManager.Instance.ShowBubbles();

        yield return new WaitForSecondsRealtime(2f);

        FadeManager.Instance.FadeIn();
        ShowMainMenu(false);

        if (m_daydreamController.IsValid && m_daydreamController.Data != null)
        {
            m_daydreamController.Data.Show(true);
        }
    }

    private void ShowMainMenu(bool sendResetMessage = false)
    {
        // Music is requested every time the menu is shown, Reload included.
        MessageSystem.Send(Message.ID.PlayMusic, new Message.Payload.PlayMusicPayload(MusicManager.Tracks.FrontEnd), true);

        if (sendResetMessage)
        {
            MessageSystem.Send(Message.ID.FrontendLoaded);
        }

        if (Gameplay.Instance != null)
        {
            // Places the camera at the front-end start point; WaitForCameraRepositioning releases
            // it 0.2 s later.
            Gameplay.Instance.SetCameraStartPosition(m_camStartPoint);
        }

        m_mainMenu.Show();

        StartCoroutine(WaitForCameraRepositioning());
    }

    private IEnumerator WaitForCameraRepositioning()
    {
        // Measured in scaled time, unlike the intro coroutine's waits.
        yield return new WaitForSeconds(0.2f);

        if (Gameplay.Instance != null)
        {
            Gameplay.Instance.StopForcingCamera();
        }
    }
}
