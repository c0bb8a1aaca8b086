/*
 * Runs the main menu: the button hit by the base menu's raycast is highlighted, and selecting it
 * stores that button's option and hides the menu. Once the hide completes, the option goes to the
 * front-end manager, which opens the next menu.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Main Menu UI.
/// This class connects buttons to functionalities.
/// </summary>
public class UIMainMenu : UIMenu
{
    [SerializeField] private MainMenuButton[] m_buttons = null;
    /// <summary>
    /// Label alpha of the buttons when not highlighted.
    /// </summary>
    [SerializeField] private float m_startTextAlpha     = 0f;

    private MainMenuButton m_currentSelection = null;
    /// <summary>
    /// Option chosen in OnSelected, kept until the hide finishes and then reset to None.
    /// </summary>
    private OptionSelection.SelectionType m_request = OptionSelection.SelectionType.None;

    [Header("Button Settings")]
    [SerializeField] private float m_startIconAlpha     = 0.7f;
    [SerializeField] private float m_scaleModifierFactor = 1.25f;
    [SerializeField] private float m_animationsDuration  = 0.15f;


    #region Unity Methods
    protected void Start() {
        for (int i = 0; i < m_buttons.Length; i++)
        {
            m_buttons[i].Initialize(m_startIconAlpha, m_startTextAlpha, m_scaleModifierFactor, m_animationsDuration);
        }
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
        // If the menu hid without a selection, m_request is still None, so the manager logs it and
        // shows this menu again.
        GameSingleton<OBROFENFrontEndManager>.Instance.MainMenuItemSelected(m_request);
        // Reset so that a later hide without a selection does not repeat the old request.
        m_request = OptionSelection.SelectionType.None;        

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
            SFXSystem.Send(SFXSystem.AudioCue.ButtonSelect, null);

            // Stored before Hide, because OnHideCompletedInternal reads it once hiding ends.
            m_request = m_currentSelection.type;
            Hide();
        }
    }
   
    protected override void RaycastSuccessful(Collider coll)
    {
        MainMenuButton button = coll.GetComponent<MainMenuButton>();

        if (button != null)
        {
            // The same type means the same button is still hit, so nothing changes.
            if (m_currentSelection == null || button.type != m_currentSelection.type)
            {
                button.highlighted = true;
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
            Debug.LogError("Missing the MainMenuButton component on \"" + coll.name + "\" !!!");
        }
    }

    protected override void RaycastFailed()
    {
        // Losing the ray drops both the highlight and the selection, so a select command with
        // nothing hit is ignored.
        if (m_currentSelection != null)
        {
            m_currentSelection.highlighted = false;
            m_currentSelection = null;
        }
    }
}
