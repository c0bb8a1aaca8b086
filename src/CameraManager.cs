using UnityEngine;

/// <summary>
/// Camera manager. Tracks the main game camera, whether
/// it's attached to the root camera (no movement) or the 
/// MovementObject (has movement lerped via using the MovementObject)
/// captures the input on movement lerp
/// </summary>
public class CameraManager : GameSingleton<CameraManager>
{
    /// <summary>
    /// The main game camera to use
    /// </summary>
    [SerializeField]
    [Tooltip("The main game camera to use")]
    private CameraRoot GameCameraRoot;

    /// <summary>
    /// Motion overlay system
    /// </summary>
    [SerializeField]
    [Tooltip("Motion overlay system")]
    private MotionOverlay m_motionOverlay;

    bool m_fpCamEnabled = false;
    bool m_allowMotionOverlayUpdate = false;
    Vector3 m_previousHeadsetAngle = Vector3.zero;

    /// <summary>
    /// The X and Y in these names are swapped against the axes below: the ...X values limit yaw (y)
    /// and roll, the ...Y values limit pitch (x).
    /// </summary>
    float MaxHeadsetAngleDiffX = 0.4f;
    float MaxHeadsetAngleDiffY = 0.8f;
    float MaxOverlayTransitionSpeedX = 0.2f;
    float MaxOverlayTransitionSpeedY = 0.4f;

    public bool AllowMotionOverlay
    {
        get
        {
            return m_allowMotionOverlayUpdate;
        }
        set
        {
            m_allowMotionOverlayUpdate = value;
        }
    }

    /// <summary>
    /// Return the main camera transform for look lerp handling
    /// </summary>
    public Transform GetCurrentCameraTransform()
    {
        // Returns null when no camera root is set, so callers must check.
        return GameCameraRoot ? GameCameraRoot.transform : null;
    }

    /// <summary>
    /// Called if we're grabbing a rotation-based motion camera object
    /// detaches the camera from the motion object and places it at 0,0,0 of this game object
    /// this script gets called on start so camera isn't parented initially
    /// </summary>
    public void DetachCamera()
    {
        GameCameraRoot.transform.SetParent(transform, false);
    }

    /// <summary>
    /// Returns true if the transform exists
    /// </summary>
    public bool AttachToNewPlace(ref CameraPlacement placement)
    {
        if (GameCameraRoot == null)
        {
            Debug.LogWarning("Null camera root set for camera manager " + gameObject.name);
            return false;
        }

        // worldPositionStays is false so the camera root keeps its local pose and snaps onto the
        // new parent.
        GameCameraRoot.transform.SetParent(placement.transform.parent, false);

        return true;
    }

	void Awake()
	{
	}
    
    void Start()
    {
        Camera cam = GameCameraRoot.GetComponent<Camera>();
        FadeManager.Instance.SetCamera(ref cam);
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Keypad2))
        {
            ToggleCamera();
        }

        if (m_allowMotionOverlayUpdate)
        {
            if (!m_motionOverlay.gameObject.activeSelf)
            {
                m_motionOverlay.gameObject.SetActive(true);
            }

            UpdateMotionOverlay();
        }
    }

    public void ToggleCamera()
    {
        if (!m_fpCamEnabled)
        {
            // Keeps only a flag, so adding or removing the component elsewhere puts the toggle out
            // of step.
            Camera.main.gameObject.AddComponent<CameraFirstPerson>();
            m_fpCamEnabled = true;
        }
        else
        {
            CameraFirstPerson fpCam = Camera.main.gameObject.GetComponent<CameraFirstPerson>();
            Destroy(fpCam);
            m_fpCamEnabled = false;
        }
    }

    private void UpdateMotionOverlay()
    {
        // Overlay only runs during a selected game type; the previous angle is not refreshed
        // otherwise, so the first frame after can see a large jump, which the clamps limit.
        if (GameSingleton<Gameplay>.Instance.CurrentGameType != OptionSelection.SelectionType.None)
        {
            Vector3 currentHeadAngle = Camera.main.transform.localEulerAngles;
            // Signed deltas, so a turn across 0/360 keeps its side.
            Vector3 currentAngleDelta = new Vector3(Mathf.DeltaAngle(m_previousHeadsetAngle.x, currentHeadAngle.x), Mathf.DeltaAngle(m_previousHeadsetAngle.y, currentHeadAngle.y), Mathf.DeltaAngle(m_previousHeadsetAngle.z, currentHeadAngle.z));
            currentAngleDelta.x = Mathf.Clamp(currentAngleDelta.x, -MaxHeadsetAngleDiffY, MaxHeadsetAngleDiffY);
            currentAngleDelta.y = Mathf.Clamp(currentAngleDelta.y, -MaxHeadsetAngleDiffX, MaxHeadsetAngleDiffX);
            currentAngleDelta.z = Mathf.Clamp(currentAngleDelta.z, -MaxHeadsetAngleDiffX, MaxHeadsetAngleDiffX);

            if (currentAngleDelta.y < 0)
            {
                // Overlay strength is the delta as a fraction of its limit, from 0 to 1; e.g. a
                // yaw step of -0.2 with limit 0.4 gives Left at 0.5.
                m_motionOverlay.SetOverlayTransition(MotionOverlay.OverlayType.Left, currentAngleDelta.y / -MaxHeadsetAngleDiffX, MaxOverlayTransitionSpeedX);
            }
            else if (currentAngleDelta.y > 0)
            {
                m_motionOverlay.SetOverlayTransition(MotionOverlay.OverlayType.Right, currentAngleDelta.y / MaxHeadsetAngleDiffX, MaxOverlayTransitionSpeedX);
            }

            if (currentAngleDelta.x < 0)
            {
                m_motionOverlay.SetOverlayTransition(MotionOverlay.OverlayType.Up, currentAngleDelta.x / -MaxHeadsetAngleDiffY, MaxOverlayTransitionSpeedY);
            }
            else if (currentAngleDelta.x > 0)
            {
                m_motionOverlay.SetOverlayTransition(MotionOverlay.OverlayType.Down, currentAngleDelta.x / MaxHeadsetAngleDiffY, MaxOverlayTransitionSpeedY);
            }

            m_previousHeadsetAngle = currentHeadAngle;
        }
    }
}
