/*
 * Runs the help menu: tab buttons swap between a help panel and a credits panel, and a back button
 * closes the menu. The buttons array is indexed by HelpMenuButton.Types values, so its inspector
 * order has to follow the enum. Raycast hits from the base menu highlight the button under the
 * ray, and OnSelected acts on it. After a hide completes, control returns to the main menu through
 * the front-end manager.
 */
using UnityEngine;

/// <summary>
/// Help Menu UI.
/// This class connects buttons to functionalities.
/// </summary>
public class UIHelpMenu : UIMenu
{
    [SerializeField] private HelpMenuButton[] m_buttons = null;
    [SerializeField] private GameObject m_helpContentContainer = null;
    [SerializeField] private CanvasGroupFader m_helpExtraContentFader = null;
    [SerializeField] private GameObject m_creditsContentContainer = null;

    /// <summary>
    /// Label alpha of the buttons when not highlighted.
    /// </summary>
    [SerializeField] private float m_startTextAlpha = 0f;

    private HelpMenuButton m_currentSelection = null;

    [Header("Button Settings")]
    [SerializeField] private float m_startIconAlpha     = 0.7f;
    [SerializeField] private float m_scaleModifierFactor = 1.25f;
    [SerializeField] private float m_animationsDuration  = 0.15f;
    [SerializeField] private float m_extraPanelFadeDuration = 0.2f;

    #region Unity Methods
    protected void Start() {
        for (int i = 0; i < m_buttons.Length; i++)
        {
            // Runs in Start, after each button's Awake has stored its original scale.
            m_buttons[i].Initialize(m_startIconAlpha, m_startTextAlpha, m_scaleModifierFactor, m_animationsDuration);
        }
    }

    protected override void InitializeInternal()
    {
        // Indexed by enum value: Back is element 0 and CreditsTab is element 1.
        m_buttons[(int)HelpMenuButton.Types.Back].ToggleInteraction(false);
        m_buttons[(int)HelpMenuButton.Types.CreditsTab].ToggleInteraction(true);
    }

    protected override void ShowInternal()
    {
        m_currentSelection = null;

        for (int i = 0; i < m_buttons.Length; i++)
        {
            m_buttons[i].Toggle(true, false);
        }

        if (Features.HasFeature(Features.Feature.MenuClickSelect))
        {
            PlayerInput.RegisterCommand(PlayerInput.Command.FrontendSelect, OnSelected);
        }

        // Has to follow the Toggle loop, which re-enables every collider; ShowHelpPanel then
        // disables Back's interaction again.
        ShowHelpPanel();
    }

    protected override void HideInternal()
    {
        for (int i = 0; i < m_buttons.Length; i++)
        {
            m_buttons[i].Toggle(false, false);
        }

        if (Features.HasFeature(Features.Feature.MenuClickSelect))
        {
            PlayerInput.UnregisterCommand(PlayerInput.Command.FrontendSelect, OnSelected);
        }
    }

    protected override void OnHideCompletedInternal()
    {
        // Completion of a hide always returns to the main menu before the highlight is cleared.
        GameSingleton<OBROFENFrontEndManager>.Instance.GoBackToMainMenu();

        if (m_currentSelection != null)
        {
            m_currentSelection.highlighted = false;
            m_currentSelection = null;
        }
    }
    #endregion
    
    protected override void OnSelected()
    {
        if (m_currentSelection != null)
        {
            // Back closes the whole menu, while the two tabs swap panels without hiding it.
            switch (m_currentSelection.type)
            {
                case HelpMenuButton.Types.Back:
                    SFXSystem.Send(SFXSystem.AudioCue.ButtonBack, null);
                    Hide();
                    break;
                case HelpMenuButton.Types.CreditsTab:
                    SFXSystem.Send(SFXSystem.AudioCue.ButtonSelect, null);
                    ShowCreditsPanel();
                    break;
                case HelpMenuButton.Types.HelpTab:
                    SFXSystem.Send(SFXSystem.AudioCue.ButtonSelect, null);
                    ShowHelpPanel();
                    break;
            }
        }
    }
    
    protected override void RaycastSuccessful(Collider coll)
    {
        HelpMenuButton button = coll.GetComponent<HelpMenuButton>();

        if (button != null)
        {
            // Comparing by type means a repeated hit on the selected button does nothing. Moving
            // to another button highlights the new one before unhighlighting the old one.
            if (m_currentSelection == null || button.type != m_currentSelection.type)
            {
                button.highlighted = true;
                // Resets the inherited gaze timeout on each new selection.
                m_gazeTimeout      = 1f;

                if (m_currentSelection != null)
                {
                    m_currentSelection.highlighted = false;
                }

                m_currentSelection = button;
            }
        }
        else
        {
            Debug.LogError("Missing the HelpMenuButton component on \"" + coll.name + "\" !!!");
        }
    }

    protected override void RaycastFailed()
    {
        if (m_currentSelection != null)
        {
            m_currentSelection.highlighted = false;
            m_currentSelection = null;
        }
    }

    private void ShowCreditsPanel()
    {
        m_creditsContentContainer.SetActive(true);
        // On the credits panel the credits tab is inert and Back is live; ShowHelpPanel reverses
        // both.
        m_buttons[(int)HelpMenuButton.Types.CreditsTab].ToggleInteraction(false);

        m_helpContentContainer.SetActive(false);
        m_buttons[(int)HelpMenuButton.Types.Back].ToggleInteraction(true);

        // Calls the extra-content fader with the opposite arguments to ShowHelpPanel.
        m_helpExtraContentFader.Fade(1f, 0f, m_extraPanelFadeDuration, null);
    }

    private void ShowHelpPanel()
    {
        m_creditsContentContainer.SetActive(false);
        m_buttons[(int)HelpMenuButton.Types.CreditsTab].ToggleInteraction(true);

        m_helpContentContainer.SetActive(true);
        m_buttons[(int)HelpMenuButton.Types.Back].ToggleInteraction(false);

        m_helpExtraContentFader.Fade(0f, 1f, m_extraPanelFadeDuration, null);
    }
}
