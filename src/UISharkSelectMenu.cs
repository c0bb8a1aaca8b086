/*
 * Shark selection menu built on UIMenu. The ray highlights a SharkSelectButton and starts a
 * one-second gaze countdown. Selecting a tier button switches the displayed shark, while selecting
 * Back or Play records the request and hides the menu. The request is acted on in
 * OnHideCompletedInternal, after the fade-out has finished. SetSharkDetails fills the name,
 * description, mission marks and high score from the string data and save data, or shows a lock
 * message for a locked shark.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISharkSelectMenu : UIMenu
{
    [SerializeField]
    private UIStringDataScriptable m_stringData;

    [SerializeField]
    private OBROFENSharkSelect m_sharkSelect;

    [SerializeField]
    private SharkSelectButton[] m_buttons;

    [SerializeField]
    private LocaliseText m_sharkNameLabel;
    [SerializeField]
    private LocaliseText m_sharkDescriptionLabel;
    [SerializeField]
    private SharkSelectButton m_playButton;
    [SerializeField]
    private GameObject m_lock;

    [Header("Mission Status")]
    [SerializeField]
    private GameObject m_lockedSharkMessage;
    [SerializeField]
    private GameObject m_missionStatusPanel;
    [SerializeField]
    private GameObject m_missionHuntLock;


    [SerializeField]
    private GameObject m_missionEatCompleted;
    [SerializeField]
    private GameObject m_missionRaceCompleted;
    [SerializeField]
    private GameObject m_missionHuntCompleted;

    [SerializeField]
    [Header("Score")]
    private Text m_highscoreText;

    [SerializeField]
    private float m_startTextAlpha;

    [SerializeField]
    [Header("Button Settings")]
    private float m_startIconAlpha = 0.7f;
    [SerializeField]
    private float m_scaleModifierFactor = 1.25f;
    [SerializeField]
    private float m_animationsDuration = 0.15f;

    /// <summary>
    /// The button under the ray, or null. It is cleared on a miss, on show and after hiding.
    /// </summary>
    private SharkSelectButton m_currentSelection;
    /// <summary>
    /// The button type chosen last by OnSelected. It is read and reset to None when the hide
    /// finishes.
    /// </summary>
    private SharkSelectButton.Types m_request;





    protected void Start()
    {
        // Every button gets the same starting alpha, scale factor and animation duration.
        for (int i = 0; i < m_buttons.Length; ++i)
        {
            m_buttons[i].Initialize(m_startIconAlpha, m_startTextAlpha, m_scaleModifierFactor, m_animationsDuration);
        }
    }




    protected override void ShowInternal()
    {
        m_currentSelection = null;

        for (int i = 0; i < m_buttons.Length; ++i)
        {
            m_buttons[i].Toggle(true);
        }

        // Each show resets the details to the starting shark.
        SetSharkDetails(Shark.SharkType.START);
        m_sharkSelect.ShowSharks();

        if (Features.HasFeature(Features.Feature.MenuClickSelect))
        {
            // This registration is removed in HideInternal under the same feature check, so a
            // click command only selects while the menu is shown.
            PlayerInput.RegisterCommand(PlayerInput.Command.FrontendSelect, OnSelected);
        }
    }


    protected override void HideInternal()
    {
        for (int i = 0; i < m_buttons.Length; ++i)
        {
            m_buttons[i].Toggle(false);
        }

        if (Features.HasFeature(Features.Feature.MenuClickSelect))
        {
            PlayerInput.UnregisterCommand(PlayerInput.Command.FrontendSelect, OnSelected);
        }
    }


    protected override void OnHideCompletedInternal()
    {
        // Back returns to the main menu and disposes m_sharkSelect, while Play starts the game
        // through m_sharkSelect. Other requests, including tier buttons, do nothing here.
        if (m_request == SharkSelectButton.Types.Back)
        {
            GameSingleton<OBROFENFrontEndManager>.Instance.GoBackToMainMenu();
            m_sharkSelect.Dispose();
        }
        else if (m_request == SharkSelectButton.Types.Play)
        {
            m_sharkSelect.StartGame();
        }

        m_request = SharkSelectButton.Types.None;

        if (m_currentSelection != null)
        {
            m_currentSelection.highlighted = false;
            m_currentSelection = null;
        }
    }


    protected override void OnSelected()
    {
        if (m_currentSelection != null)
        {
            // The request is stored for every button, but only Back and Play hide the menu. A tier
            // request is overwritten by a later selection or reset on the next hide.
            m_request = m_currentSelection.type;

            switch (m_currentSelection.type)
            {
                case SharkSelectButton.Types.Back:
                    {
                        SFXSystem.Send(SFXSystem.AudioCue.ButtonBack);

                        Hide();
                    }
                    break;

                case SharkSelectButton.Types.Play:
                    {
                        SFXSystem.Send(SFXSystem.AudioCue.ButtonPlay);

                        Hide();
                    }
                    break;

                case SharkSelectButton.Types.TierS:
                    {
                        SFXSystem.Send(SFXSystem.AudioCue.ButtonSelect);

                        // Tier buttons map to a shark type and an index from 0 to 4 that is passed
                        // to m_sharkSelect; START is the tier S shark.
                        SwitchShark(Shark.SharkType.START, 0);
                    }
                    break;

                case SharkSelectButton.Types.TierM:
                    {
                        SFXSystem.Send(SFXSystem.AudioCue.ButtonSelect);

                        SwitchShark(Shark.SharkType.Hammerhead, 1);
                    }
                    break;

                case SharkSelectButton.Types.TierL:
                    {
                        SFXSystem.Send(SFXSystem.AudioCue.ButtonSelect);

                        SwitchShark(Shark.SharkType.Mako, 2);
                    }
                    break;

                case SharkSelectButton.Types.TierXL:
                    {
                        SFXSystem.Send(SFXSystem.AudioCue.ButtonSelect);

                        SwitchShark(Shark.SharkType.Tiger, 3);
                    }
                    break;

                case SharkSelectButton.Types.TierXXL:
                    {
                        SFXSystem.Send(SFXSystem.AudioCue.ButtonSelect);

                        SwitchShark(Shark.SharkType.GreatWhite, 4);
                    }
                    break;
            }
        }
    }


    protected override void RaycastSuccessful(Collider coll)
    {
        var button = coll.GetComponent<SharkSelectButton>();

        if (button != null)
        {
            // Only a new button restarts the one-second countdown. Staying on the same button lets
            // the countdown run out and select once, after which UIMenu holds it at -1.
            if ((m_currentSelection == null) || (button.type != m_currentSelection.type))
            {
                button.highlighted = true;
                m_gazeTimeout = 1f;

                if (m_currentSelection != null)
                {
                    m_currentSelection.highlighted = false;
                }

                m_currentSelection = button;
            }
        }
        else
        {
            // A collider on the interactable layer without a SharkSelectButton only logs an error
            // and keeps the previous selection.
            Debug.LogError("Missing the HelpMenuButton component on \"" + coll.name + "\" !!!");
        }
    }


    protected override void RaycastFailed()
    {
        // UIMenu has already reset the gaze countdown before calling this.
        if (m_currentSelection != null)
        {
            m_currentSelection.highlighted = false;
            m_currentSelection = null;
        }
    }




    private void SetSharkDetails(Shark.SharkType shark)
    {
        string sharkName, sharkDescription;
        m_stringData.GetSharkStrings(shark, out sharkName, out sharkDescription);

        m_sharkNameLabel.text = sharkName;
        m_sharkDescriptionLabel.text = sharkDescription;

        if (Gameplay.Instance.CurrentGameType == OptionSelection.SelectionType.Explore)
        {
            m_missionStatusPanel.SetActive(false);
            m_lockedSharkMessage.SetActive(false);
        }
        else
        {
            // The starting shark always counts as unlocked; other sharks are checked in the save
            // data.
            if (shark == Shark.SharkType.START || SaveData.Instance.IsSharkUnlocked(shark))
            {
                m_missionStatusPanel.SetActive(true);
                m_lockedSharkMessage.SetActive(false);

                var times = SaveData.Instance.GetBestTimes(shark);
                // A mission shows as completed once it has a best time other than NeverPlayedTime.
                m_missionEatCompleted.SetActive(times.eatBestTime != MissionBestTimes.NeverPlayedTime);
                m_missionRaceCompleted.SetActive(times.raceBestTime != MissionBestTimes.NeverPlayedTime);
                m_missionHuntCompleted.SetActive(times.collectBestTime != MissionBestTimes.NeverPlayedTime);

                // The hunt mission stays locked until both the eat and race missions have a best
                // time.
                m_missionHuntLock.SetActive(times.eatBestTime == MissionBestTimes.NeverPlayedTime || times.raceBestTime == MissionBestTimes.NeverPlayedTime);

                m_highscoreText.text = SaveData.Instance.GetHighscore(shark).ToString();
            }
            else
            {
                m_missionStatusPanel.SetActive(false);
                m_lockedSharkMessage.SetActive(true);
            }
        }
    }


    private void SwitchShark(Shark.SharkType shark, int sharkIndex)
    {
        bool sharkUnlocked = (shark == Shark.SharkType.START) || SaveData.Instance.IsSharkUnlocked(shark);

        // Play is enabled only for an unlocked shark, and the lock icon shows otherwise.
        m_playButton.Toggle(sharkUnlocked, !sharkUnlocked);
        m_lock.SetActive(!sharkUnlocked);

        SetSharkDetails(shark);
        m_sharkSelect.SwitchShark(sharkIndex);
    }


    public void SetInitialShark()
    {
        // Same as choosing the tier S button, but without the button sound.
        SwitchShark(Shark.SharkType.START, 0);
    }
}
