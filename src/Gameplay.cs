/*
 * Runs a play session as a scene singleton: it picks and instantiates the game mode prefab that
 * matches a selection, and moves the player rig and camera to start, results or arbitrary
 * transforms. ResetToStartPosition and ResetToResultsPosition send a ResetToStartPosition message,
 * destroy the spawned shark through the shark spawner, disable the camera follow script and clear
 * the current game type. ForceCameraToTransform does the same except for the shark and the game
 * type. Each of these three stores a transform in m_pointToForce, and LateUpdate then snaps the
 * player and camera onto it every frame until StopForcingCamera clears it. Start either loads two
 * further scenes additively for the full game, or resets and starts Explore mode directly.
 */
using System;
using UnityEngine.SceneManagement;
using UnityEngine;

public class Gameplay : GameSingleton<Gameplay> 
{
    [Tooltip("Root object for the shark")]
    [SerializeField]
    private SharkSpawner m_sharkSpawner;

    [SerializeField]
    [Tooltip("Camera controller script object")]
    private CameraFollow m_camController;
    
    [SerializeField]
    [Tooltip("Main player")]
    private GameObject m_playerObject;
    
    [SerializeField]
    private Transform m_startTransform;
    
    [SerializeField]
    private Transform m_resultsTransform;
    
    [SerializeField]
    [Tooltip("Points for the results to reset to.")]
    private Transform[] m_resultsPoints;

    /// <summary>
    /// StartGame picks the first prefab whose name contains the selection's enum name, so array
    /// order decides when more than one name matches.
    /// </summary>
    [Tooltip("Prefabs containing the relevant game modes. Note: The prefab's names should match the mode")]
    [SerializeField]
    private GameMode[] m_gameModes;
    
    /// <summary>
    /// Searched by GetClosestReset, which seeds its search with element 0, so this must hold at
    /// least one entry whenever a shark exists.
    /// </summary>
    [Tooltip("Reset positions for when the shark goes out of bounds, will find the closest one and set it there.")]
    [SerializeField]
    private Transform[] m_outOfBoundsResets;
	
    [SerializeField]
    private bool m_bloodEnabled = true;
	
    private GameMode m_currentGameMode;

    /// <summary>
    /// When non-null, LateUpdate pins the player and camera to this transform every frame; null
    /// lets the camera follow script drive them.
    /// </summary>
    private Transform m_pointToForce;
    
    private Shark m_selectedShark;
    
    private Shark.SharkType m_currentShark;
    
    private DataRef<Shark> m_shark = new DataRef<Shark>();
    
    private OptionSelection.SelectionType m_currentSelection = OptionSelection.SelectionType.None;

    /// <summary>
    /// Read only by GetClosestResultsPosition, which picks the results point nearest to it; it
    /// stays at the origin until something assigns it.
    /// </summary>
    public Vector3 m_sharkDeathPosition = Vector3.zero;

    public bool bloodEnabled
    {
        get
        { return m_bloodEnabled; }
    }
    
    public OptionSelection.SelectionType CurrentGameType
    {
        get { return m_currentSelection; }
        set { m_currentSelection = value; }
    }
    
    public Shark selectedShark
    {
        get
        { return m_selectedShark; }
        // Also copies the shark's Type into currentShark, so the value must not be null; the two
        // can differ later because currentShark has its own setter.
        set
        {
            m_selectedShark = value;
            m_currentShark = value.Type;
        }
    }
    
    public Shark.SharkType currentShark
    {
        get
        { return m_currentShark; }
        set
        { m_currentShark = value; }
    }

    public void EnableHUDOverlay(bool enable)
    {
        CameraManager.Instance.AllowMotionOverlay = enable;
    }
    
    /// <summary>
    /// Replacing the start transform immediately runs a full reset to it, which also destroys any
    /// existing shark.
    /// </summary>
    public void SetCameraStartPosition(Transform trans)
    {
        m_startTransform = trans;
        ResetToStartPosition();
    }

    public Transform GetStartPoint()
    {
        return m_startTransform;
    }
    
    /// <summary>
    /// The follow-up reset pins the camera to the results point nearest m_sharkDeathPosition, which
    /// is trans itself only when m_resultsPoints is empty.
    /// </summary>
    public void SetCameraResultsPosition(Transform trans)
    {
        m_resultsTransform = trans;
        ResetToResultsPosition();
    }

    public Transform GetResultsTransform()
    {
        return m_resultsTransform;
    }
    
    /// <summary>
    /// Tears down any running mode before creating the new one; the follow camera is turned back on
    /// here because every reset method disables it.
    /// </summary>
    public void StartGame(OptionSelection.SelectionType selection)
    {
        CurrentGameType = selection;

        if (m_currentGameMode != null)
        {
            m_currentGameMode.Stop();
            Destroy(m_currentGameMode.gameObject);
        }
        
        m_camController.enabled = true;
        
        // Instantiate the new game mode.
        foreach (var gameMode in m_gameModes)
        {
            // A selection named Explore matches any prefab whose name contains "Explore"; the
            // first match wins and the loop stops.
            if (gameMode.name.Contains(selection.ToString()))
            {
                m_currentGameMode = Instantiate(gameMode.gameObject).GetComponent<GameMode>();
                // Parented under this object, so the mode sits in the gameplay singleton's
                // hierarchy.
                m_currentGameMode.transform.SetParent(transform);
                m_currentGameMode.name = "Game Mode "+gameMode.name;
                break;
            }
        }

        if (m_currentGameMode == null)
        {
            // Only a warning is logged; the game carries on without a mode.
            Debug.LogWarningFormat("Game Mode not found for {0}", selection);
        }

        // Reads the type from m_shark, so a shark must already be available when a game starts;
        // the first argument is true only for Explore.
        GameSingleton<GameAnalytics>.Instance.LogStartGameEvent(selection == OptionSelection.SelectionType.Explore, (int)m_shark.Data.Type);
    }

    public void ResetToStartPosition()
    {
        MessageSystem.Send(Message.ID.ResetToStartPosition);
        m_sharkSpawner.DestroyExistingShark();
        CameraManager.Instance.AllowMotionOverlay = false;
        CurrentGameType = OptionSelection.SelectionType.None;
        EnablePlayer(false);
        Transform transform = m_playerObject.transform;
        
        if (m_startTransform)
        {
            transform.position = m_startTransform.position;
            transform.localRotation = m_startTransform.rotation;
        }
        
        transform = m_camController.transform;
        // The follow controller and the active camera are zeroed relative to their parents, so the
        // parent objects alone set the view.
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;

        transform = CameraManager.Instance.GetCurrentCameraTransform();
        transform.parent.position = m_startTransform.position;
        transform.parent.rotation = m_startTransform.rotation;
        
        // Keeps the view locked on the start point until StopForcingCamera is called.
        m_pointToForce = m_startTransform;
    }

    /// <summary>
    /// Targets any transform and, unlike ResetToStartPosition, leaves the shark and the current
    /// game type as they are.
    /// </summary>
    public void ForceCameraToTransform(Transform wantedTransform)
    {
        MessageSystem.Send(Message.ID.ResetToStartPosition);
        CameraManager.Instance.AllowMotionOverlay = false;
        EnablePlayer(false);
        Transform transform = m_playerObject.transform;
        transform.position = wantedTransform.position;
        transform.localRotation = wantedTransform.rotation;
        transform = m_camController.transform;
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;

        transform = CameraManager.Instance.GetCurrentCameraTransform();
        transform.parent.position = wantedTransform.position;
        transform.parent.rotation = wantedTransform.rotation;
        
        m_pointToForce = wantedTransform;
    }

    public void StopForcingCamera()
    {
        m_pointToForce = null;
    }


	public void ResetToResultsPosition()
    {
        MessageSystem.Send(Message.ID.ResetToStartPosition);
        m_sharkSpawner.DestroyExistingShark();
        CameraManager.Instance.AllowMotionOverlay = false;
        CurrentGameType = OptionSelection.SelectionType.None;
        EnablePlayer(false);
        
        // Nothing is moved here; the move happens in the next LateUpdate through m_pointToForce.
        m_pointToForce = GetClosestResultsPosition();
    }

    /// <summary>
    /// Runs after every Update, so the forced pose overrides whatever the follow script set this
    /// frame; here the player gets a world rotation and the active camera is zeroed locally.
    /// </summary>
    private void LateUpdate()
    {
        if (m_pointToForce != null)
        {
            Transform transform = m_playerObject.transform;
            transform.position = m_pointToForce.position;
            transform.rotation = m_pointToForce.rotation;

            transform = m_camController.transform;
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;

            transform = CameraManager.Instance.GetCurrentCameraTransform();
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
        }
    }

    /// <summary>
    /// Linear nearest-point search: with the shark at the origin and resets at (10,0,0) and
    /// (3,0,0), the search starts at 10 from element 0, element 1 gives 3, so element 1 is
    /// returned. Ties keep the earlier index.
    /// </summary>
    public Transform GetClosestReset()
    {
        int closestIndex = 0;
        
        if (m_shark.IsValid)
        {
            float distance = Vector3.Distance(m_shark.Data.transform.position, m_outOfBoundsResets[0].position);

            for (int i = 0; i < m_outOfBoundsResets.Length; i++)
            {
                float checkDist = Vector3.Distance(m_shark.Data.transform.position, m_outOfBoundsResets[i].position);

                if (checkDist < distance)
                {
                    distance = checkDist;
                    closestIndex = i;
                }
            }

            return m_outOfBoundsResets[closestIndex];
        }
        else
        {
            // No shark so just return to the start position.
            return m_startTransform;
        }
    }

    /// <summary>
    /// Same search as GetClosestReset but measured from m_sharkDeathPosition; an empty
    /// m_resultsPoints falls back to m_resultsTransform.
    /// </summary>
    public Transform GetClosestResultsPosition()
    {
        int closestIndex = 0;

        if (m_resultsPoints.Length > 0)
        {
            float distance = Vector3.Distance(m_sharkDeathPosition, m_resultsPoints[0].position);

            for (int i = 0; i < m_resultsPoints.Length; i++)
            {
                float checkDist = Vector3.Distance(m_sharkDeathPosition, m_resultsPoints[i].position);

                if (checkDist < distance)
                {
                    distance = checkDist;
                    closestIndex = i;
                }
            }
        }
        else
        {
            return m_resultsTransform;
        }

        return m_resultsPoints[closestIndex];
    }
    
    private void Start()
    {
        // In the full game the two named scenes are loaded on top of this one and nothing is
        // started here; otherwise the scene puts itself in game and starts Explore mode.
        if (MainGame.Instance.RunningFullGame)
        {
            SceneManager.LoadScene("OBROFENFrontend", LoadSceneMode.Additive );
            SceneManager.LoadScene("Results", LoadSceneMode.Additive );
        }
        else
        {
            ResetToStartPosition();
            MainGame.Instance.SetState(MainGame.GameState.InGame, false);
            StartGame(OptionSelection.SelectionType.Explore);
        }
    }

    /// <summary>
    /// Only toggles the camera follow script; the player object itself stays active.
    /// </summary>
    private void EnablePlayer(bool enable)
    {
        m_camController.enabled = enable;
    }
}
