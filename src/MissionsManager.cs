/*
 * Runs the flow around missions for the current shark. When a new or relinked shark arrives in
 * game, it replaces the mission-trigger prefab for that shark type and initialises the three
 * mission triggers. A triggered mission stops the music, hides the HUD, turns on god mode and
 * fades out. After the fade it prepares the tracker, hides the markers, stops the shark and moves
 * the camera, then fades in and, after a delay, waits for a click, Space or a controller click
 * before restoring control and starting tracking. MissionEnded shows the markers again and
 * reinitialises the triggers, and the end of the game cancels the pending flow.
 */
using UnityEngine;

public class MissionsManager : MonoBehaviour
{
    [SerializeField]
    private MissionsDataScriptable m_data;
    [SerializeField]
    private UIStringDataScriptable m_stringsData;
    [SerializeField]
    private MissionDescriptionPanel m_descriptionPanel;
   
    [Header("Settings")]
    [SerializeField]
    private float m_enableUserInputDelay = 0.3f;
    
    /// <summary>
    /// Set from MissionTriggered until MissionStarted; while it is set, OnSharkReady ignores shark
    /// messages, including the RelinkShark sent in MissionStarted.
    /// </summary>
    private bool m_preMissionIteration;
    /// <summary>
    /// Set after the fade-in and delay; cleared when input arrives or the game ends.
    /// </summary>
    private bool m_waitForPlayerInput;
    private GameObject m_currentMissionsObj;
    private Missions m_currentMissionsData;
    private MissionTrigger m_activatedTrigger;
    private MissionTriggersHelper m_missionContainer;
    private Shark.SharkType m_currentShark;
    
    private DataRef<PlayerHealth> m_playerHealth = new DataRef<PlayerHealth>();
    private DataRef<Shark> m_shark = new DataRef<Shark>();
    
    protected void Awake()
    {
        MessageSystem.Receive<Message.Action>(Message.ID.EndGame, OnEndGame);        
        MessageSystem.Receive<Message.Action>(Message.ID.NewShark, OnSharkReady);
        MessageSystem.Receive<Message.Action>(Message.ID.RelinkShark, OnSharkReady);

        m_descriptionPanel.gameObject.SetActive(false);
    }

    protected void LateUpdate()
    {
        if (m_waitForPlayerInput)
        {
            if (Input.GetMouseButtonDown(0) ||
                Input.GetKeyDown(KeyCode.Space) ||
                GvrController.ClickButtonUp)
            {
                // Cleared before MissionStarted so that the mission starts only once per wait.
                m_waitForPlayerInput = false;
                MissionStarted();
            }
        }
    }

    protected void OnDestroy()
    {
        MessageSystem.StopReceiving<Message.Action>(Message.ID.EndGame, OnEndGame);        
        MessageSystem.StopReceiving<Message.Action>(Message.ID.NewShark, OnSharkReady);
        MessageSystem.StopReceiving<Message.Action>(Message.ID.RelinkShark, OnSharkReady);
    }

    public void MissionTriggered(MissionTrigger trigger)
    {
        m_activatedTrigger = trigger;
        m_preMissionIteration = true;

        MessageSystem.Send(Message.ID.StopMusic);

        GameSingleton<FGOLHUDManager>.Instance.Hide(false);
        // The flow continues in OnFadedOut once the fade completes.
        FadeManager.Instance.FadeOut(true, 0, OnFadedOut);

        RuleAgro.AgroFish = false;
        // God mode and non-aggressive fish last through the intro and are undone in
        // MissionStarted.
        m_playerHealth.Data.ToggleGodMode(true);
    }

    public void MissionEnded()
    {
        m_missionContainer.m_missionEat.ToggleMarker(true);
        m_missionContainer.m_missionRace.ToggleMarker(true);
        m_missionContainer.m_missionCollect.ToggleMarker(true);
        m_missionContainer.m_missionArrowsContainer.SetActive(true);

        // Calls Initialize again on all three triggers with the current shark's mission data.
        InitializeMissions();
    }

    public void ShowMissionDescription(Vector3 position)
    {
        m_descriptionPanel.Toggle(true);
        
        var panelData = m_activatedTrigger.GetPanelData();
        // The detail strings come from the triggered mission, using the IDs from its panel data.
        m_descriptionPanel.Configure(position, panelData, m_activatedTrigger.GetDetails(panelData.detailsID, panelData.timeID));
    }

    private void OnEndGame(Message.ID message, Message.Payload payload)
    {
        m_waitForPlayerInput = m_preMissionIteration = false;
        // Cancels a pending fade-in or input-delay coroutine so that no mission starts after the
        // game ends.
        StopAllCoroutines();
        m_descriptionPanel.Toggle(false);

        if(m_currentMissionsObj != null)
        {
            Destroy(m_currentMissionsObj);
        }      
    }

    private void OnSharkReady(Message.ID message, Message.Payload payload)
    {
         if(m_preMissionIteration)
         {
             return;
         }

         // The old prefab is destroyed even when the shark type has not changed.
         if (m_currentMissionsObj != null)
         {
             Destroy(m_currentMissionsObj);
         }

         // A new trigger prefab is created only in the InGame state; otherwise the old one is
         // simply removed.
         if (GameSingleton<MainGame>.Instance.CurrentState == MainGame.GameState.InGame)
         {
            // The payload is read as NewShark for both NewShark and RelinkShark messages.
            m_currentShark = ((Message.Payload.NewShark)payload).Shark.Type;
            m_currentMissionsData = m_data.GetMissions(m_currentShark);

            m_currentMissionsObj = Instantiate(m_currentMissionsData.startLocations2DPrefab);
            m_missionContainer = m_currentMissionsObj.GetComponent<MissionTriggersHelper>();

            InitializeMissions();
         }
    }

    private void OnFadedOut()
    {
        // The tracker is prepared while the screen is fully faded out.
        m_activatedTrigger.InitializeTracker();

        m_missionContainer.m_missionEat.ToggleMarker(false);
        m_missionContainer.m_missionRace.ToggleMarker(false);
        m_missionContainer.m_missionCollect.ToggleMarker(false);
        m_missionContainer.m_missionArrowsContainer.SetActive(false);

        MessageSystem.Send(Message.ID.StopShark, new Message.Payload.BooleanPayload(true), true);
        m_shark.Data.ToggleSharkFunctionalities(false);
        MessageSystem.Send(Message.ID.RepositionCameraOnMission, new Message.Payload.RepositionCameraOnMission(this, m_activatedTrigger.panelPlacement, m_activatedTrigger.sharkPlacement), true);

        StartCoroutine(FadeInCoroutine());
    }

    private System.Collections.IEnumerator FadeInCoroutine()
    {
        // The camera is released and the fade-in begins only at the end of the frame that sent the
        // camera reposition.
        yield return new WaitForEndOfFrame();

        GameSingleton<Gameplay>.Instance.StopForcingCamera();

        FadeManager.Instance.FadeIn(0, OnFadedIn);
    }

    private System.Collections.IEnumerator AllowPlayerToContinueCoroutine()
    {
        yield return new WaitForSeconds(m_enableUserInputDelay);

        AllowPlayerToContinue();
    }

    private void AllowPlayerToContinue()
    {
        m_waitForPlayerInput = true;
    }

    private void OnFadedIn()
    {
        if (m_enableUserInputDelay > 0)
        {
            StartCoroutine(AllowPlayerToContinueCoroutine());
        }
        else
        {
            AllowPlayerToContinue();
        }
    }

    private void InitializeMissions()
    {
        m_missionContainer.m_missionEat.Initialize(this, m_currentMissionsData.eatMissionData, m_currentShark, m_stringsData);
        m_missionContainer.m_missionRace.Initialize(this, m_currentMissionsData.raceMissionData, m_currentShark, m_stringsData);
        m_missionContainer.m_missionCollect.Initialize(this, m_currentMissionsData.collectiblesMissionData, m_currentShark, m_stringsData);
    }

    private void MissionStarted()
    {
        m_descriptionPanel.Toggle(false);

        GameSingleton<FGOLHUDManager>.Instance.Show(true);

        m_shark.Data.ToggleSharkFunctionalities(true);

        MessageSystem.Send(Message.ID.MissionStarted);

        MessageSystem.Send(Message.ID.StopShark, new Message.Payload.BooleanPayload(false), true);
        // Relinks the same shark; OnSharkReady ignores this message because m_preMissionIteration
        // is still true here.
        MessageSystem.Send(Message.ID.RelinkShark, new Message.Payload.NewShark(m_shark.Data), true);

        m_playerHealth.Data.ToggleGodMode(false);
        RuleAgro.AgroFish = true;

        // Tracking starts only after the shark's controls and normal health are restored.
        m_activatedTrigger.TrackMission();

        // Cleared last, so shark messages sent earlier in this method are still ignored.
        m_preMissionIteration = false;
    }
}
