/*
 * Keeps a camera rig trailing a shark and turns it from head, controller and joypad input, driven
 * by messages from the message system. Awake subscribes handlers and regroups the target and
 * look-at points under a new root. OnStartGame adds the spawn and teleport handlers, and
 * OnSharkSpawned hands each new shark its target and look-at transforms. Each Update then yaws the
 * rig from head yaw and roll, pushes it along the CameraPlacement forward at the shark's speed,
 * and eases the target root toward a pointer rotation. After a finished 180 animation, a timed
 * snap turn takes over the rig's yaw between a fade out and a fade in.
 */
using UnityEngine;

public class CameraFollow : MonoBehaviour
{
    /// <summary>
    /// The location the shark will attempt to swim towards
    /// </summary>
    [Tooltip("The location the shark will attempt to swim towards")]
    [SerializeField] private Transform m_targetTransform;

    /// <summary>
    /// The far point the shark will face towards
    /// </summary>
    [Tooltip("The far point the shark will face towards")]
    [SerializeField] private Transform m_lookatTransform;

    /// <summary>
    /// The speed the camera will rotate to face a new direction
    /// </summary>
    [Tooltip("The speed the camera will rotate to face a new direction")]
    [SerializeField] private float m_lookSpeedFactor = 15.0f;

    /// <summary>
    /// The forward motion multiplier, relative to the angle the camera is turning
    /// </summary>
    [Tooltip("The forward motion multiplier, relative to the angle the camera is turning")]
    [SerializeField] private AnimationCurve m_turnSpeedModifier;

    /// <summary>
    /// The maximum speed the camera can turn to face a new direction
    /// </summary>
    [Tooltip("The maximum speed the camera can turn to face a new direction")]
    [SerializeField] private float m_maxTurnSpeed = 45.0f;

    /// <summary>
    /// Defines the deadzone to rotate the camera to a new direction
    /// </summary>
    [Tooltip("Defines the deadzone to rotate the camera to a new direction")]
    [SerializeField] private AnimationCurve m_lookDeadzone;

    /// <summary>
    /// Override target/lookat positions for specific sharks
    /// </summary>
    [Tooltip("Override target/lookat positions for specific sharks")]
    [SerializeField] private TargetPoints[] m_targetPoints;

    /// <summary>
    /// The amount of difference there has to be between touches to initiate a turn.
    /// </summary>
    [Tooltip("The amount of difference there has to be between touches to initiate a turn.")]
    [SerializeField] private float m_snapDeadZone;

    /// <summary>
    /// Amount of degrees to snap by when snapping to a new orientation.
    /// </summary>
    [Tooltip("Amount of degrees to snap by when snapping to a new orientation.")]
    [SerializeField] private float m_snapDegrees;

    /// <summary>
    /// Duration to move the camera to a new position.
    /// </summary>
    [SerializeField]
    [Tooltip("Duration to move the camera to a new position.")]
    private float m_snapDuration;

    /// <summary>
    /// Delay to wait to move until the initial animation is done.
    /// </summary>
    [SerializeField]
    [Tooltip("Delay to wait to move until the initial animation is done.")]
    private float m_snapDelay;

    /// <summary>
    /// Cooldown between camera rotations.
    /// </summary>
    [SerializeField]
    [Tooltip("Cooldown between camera rotations.")]
    private float m_snapCooldown;

    /// <summary>
    /// Set by OnSharkSpawned; while it is null, Update skips head-look turning and forward motion
    /// entirely.
    /// </summary>
    private Shark m_shark;
	/// <summary>
	/// Camera root from CameraManager, or this transform when no manager exists; its local yaw and
	/// roll drive the rig's turning.
	/// </summary>
	private Transform m_turnTransform;
    private Vector3 m_previousDelta = Vector3.zero;
    private MovementObject m_moveObject;
    private Rigidbody m_rigidBody;

    /// <summary>
    /// When true, forward motion stops and the WSAD debug movement branch becomes reachable; set by
    /// ToggleMovement, StopShark and cleared at EndGame.
    /// </summary>
    private bool m_pause = false;

    /// <summary>
    /// While true, Update runs the timed snap turn instead of head-look turning and forward motion.
    /// </summary>
    private bool m_snapMovement = false;
    private bool m_deviceTouched = false;
    private bool m_daydreamDeviceTouched = false;
    private float m_snapTimeStarted;
    private float m_snapOriginalRotation;
    private float m_snapTargetRotation;
    Vector3 m_touchStartPosition = Vector3.zero;
    float m_previousSnapTime;

    bool m_cachedTransformSet = false;
    /// <summary>
    /// Set by TriggerExploreMode; if already set when StartGame arrives, the arcade start delay is
    /// skipped. Cleared at EndGame.
    /// </summary>
    bool m_exploreModeActive = false;
    /// <summary>
    /// Holds the rig still for 0.75 seconds after StartGame; Update's final else branch clears it
    /// once that time has passed.
    /// </summary>
    bool m_arcadeModeDelayActive = false;
    float m_arcadeModeDelayStartTime = 0f;

    /// <summary>
    /// Stops the catch-up speed override once the shark dies; m_sharkDeathSpeed then carries the
    /// slowing speed used for the death glide.
    /// </summary>
    bool m_sharkDead = false;
    float m_sharkDeathSpeed = 0f;

    Vector3 m_currentPosition;

    /// <summary>
    /// Multiplies m_lookSpeedFactor; with the default 15 this gives 0.75 per second before delta
    /// time, deadzone and rule factors.
    /// </summary>
    const float sk_lookSpeedFactor = 0.05f;
    /// <summary>
    /// Head yaw in degrees that must be exceeded before any head-look turn is applied.
    /// </summary>
    const float sk_lookDeadzone = 10f;

    Camera m_camera;
    /// <summary>
    /// FOV that the next ToggleFOV call swaps in; the camera's current FOV is stored back here.
    /// </summary>
    float m_fovCache = sk_nonVRFieldOfView;
    const float sk_nonVRFieldOfView = 60f;

	/// <summary>
	/// Caps pointer pitch and roll at 20 degrees, and pointer yaw at 20 through the scale cap in
	/// Update.
	/// </summary>
	const float sk_maxPointerAngle = 20f;

	const float sk_pointerScale = 0.5f;

	/// <summary>
	/// Parent of the shark's target transform, set in OnSharkSpawned; Update eases its local
	/// rotation toward the pointer rotation so target and look-at swing together.
	/// </summary>
	Transform m_targetRotation;

    public Transform CameraTransform
    {
        get
        {
            return m_turnTransform;
        }
    }

    public Vector3 CurrentPosition
    {
        get
        {
            return m_currentPosition;
        }
    }

    /// <summary>
    /// Pointer pitch and yaw in radians after signed squaring, with z forced to zero; only updated
    /// while the pointer-steer feature is on.
    /// </summary>
    public Vector3 ControllerRotation
    {
        get;
        private set;
    }

    void Awake()
    {
        // Two messages share On180, which tells them apart by ID; the unsubscribe calls in
        // OnDestroy must mirror this list, and also drop NewShark and DebugTeleport, which are
        // only added in OnStartGame.
        MessageSystem.Receive<Message.Action>(Message.ID.StopShark, new Message.Action(OnStopShark));
        MessageSystem.Receive<Message.Action>(Message.ID.UpgradingShark, new Message.Action(OnUpgradingShark));
        MessageSystem.Receive<Message.Action>(Message.ID.StartGame, new Message.Action(OnStartGame));
        MessageSystem.Receive<Message.Action>(Message.ID.EndGame, new Message.Action(OnEndGame));
        MessageSystem.Receive<Message.Action>(Message.ID.RelinkShark, new Message.Action(OnSharkSpawned));
        MessageSystem.Receive<Message.Action>(Message.ID.Finished180Animation, new Message.Action(OnRotatingShark));
        MessageSystem.Receive<Message.Action>(Message.ID.SharkDeath, new Message.Action(OnSharkDeath));
        MessageSystem.Receive<Message.Action>(Message.ID.TriggerExploreMode, new Message.Action(OnExploreMode));
        MessageSystem.Receive<Message.Action>(Message.ID.Start180Animation, new Message.Action(On180));
        MessageSystem.Receive<Message.Action>(Message.ID.FinishedRotatingShark, new Message.Action(On180));

        // Registers this component under its own type so other code can fetch it from the data
        // provider.
        DataProvider.Provide(typeof(CameraFollow), this);

        // Target and look-at share this new root, placed with identity local pose so their world
        // positions are kept; when defaults are used it becomes m_targetRotation, so pointer
        // rotation turns both points about one pivot.
        GameObject root = new GameObject("default_targets");
        root.transform.SetParent(m_targetTransform.parent);
        root.transform.localPosition = Vector3.zero;
        root.transform.localRotation = Quaternion.identity;
        root.transform.localScale = Vector3.one;
        m_targetTransform.SetParent(root.transform, true);
        m_lookatTransform.SetParent(root.transform, true);

        // Kinematic until StartGame, so physics cannot move the rig before play begins.
        m_rigidBody = GetComponent<Rigidbody>();
        if (m_rigidBody)
        {
            m_rigidBody.isKinematic = true;
        }
    }
    
    private void Start()
    {
        if (GameSingleton<CameraManager>.Instance)
        {
            // Prefer the managed camera root; the fallback keeps m_turnTransform non-null when no
            // manager is present.
            m_turnTransform = GameSingleton<CameraManager>.Instance.GetCurrentCameraTransform();
        }
        else
        {
            m_turnTransform = transform;
        }

        // The label must match the RemoveOption call in OnDestroy.
        CheatMenu.AddOption(() => ToggleMovement(), "Toggle movement");
    }

    public void ToggleMovement()
    {
        m_pause = !m_pause;
        // Pausing also makes the body kinematic, so physics forces cannot drift the rig while
        // stopped.
        m_rigidBody.isKinematic = m_pause;
    }

    public void ToggleFOV()
    {
        Camera cam = Camera.main;
        if (cam != null)
        {
            // Swap: the first call sets the camera to 60 and caches its previous FOV, and the next
            // call restores it.
            float tempFov = m_fovCache;
            m_fovCache = cam.fieldOfView;
            cam.fieldOfView = tempFov;
        }
    }

    /// <summary>
    /// Stops receiving messages on destroy
    /// </summary>
    void OnDestroy()
    {
        CheatMenu.RemoveOption("Toggle movement");
        MessageSystem.StopReceiving<Message.Action>(Message.ID.StopShark, new Message.Action(OnStopShark));
        MessageSystem.StopReceiving<Message.Action>(Message.ID.UpgradingShark, new Message.Action(OnUpgradingShark));
        MessageSystem.StopReceiving<Message.Action>(Message.ID.FinishedRotatingShark, new Message.Action(On180));
        MessageSystem.StopReceiving<Message.Action>(Message.ID.Start180Animation, new Message.Action(On180));
        MessageSystem.StopReceiving<Message.Action>(Message.ID.RelinkShark, new Message.Action(OnSharkSpawned));
        MessageSystem.StopReceiving<Message.Action>(Message.ID.EndGame, new Message.Action(OnEndGame));
        MessageSystem.StopReceiving<Message.Action>(Message.ID.StartGame, new Message.Action(OnStartGame));
        MessageSystem.StopReceiving<Message.Action>(Message.ID.Finished180Animation, new Message.Action(OnRotatingShark));
        MessageSystem.StopReceiving<Message.Action>(Message.ID.SharkDeath, new Message.Action(OnSharkDeath));
        MessageSystem.StopReceiving<Message.Action>(Message.ID.TriggerExploreMode, new Message.Action(OnExploreMode));
        MessageSystem.StopReceiving<Message.Action>(Message.ID.DebugTeleport, new Message.Action(OnDebugTeleport));
        MessageSystem.StopReceiving<Message.Action>(Message.ID.NewShark, new Message.Action(OnSharkSpawned));
    }

    void OnStopShark(Message.ID message, Message.Payload payload)
    {
        // While an upgrade holds the shark, StopShark messages are ignored, so a release cannot
        // cut the upgrade short.
        if (m_upgradingShark)
        {
            return;
        }
        StopShark(((Message.Payload.BooleanPayload)payload).boolean);
    }

    bool m_upgradingShark = false;
    void OnUpgradingShark(Message.ID message, Message.Payload payload)
    {
        m_upgradingShark = ((Message.Payload.BooleanPayload)payload).boolean;
        // The upgrade flag both pauses the rig and, while true, blocks StopShark messages.
        StopShark(m_upgradingShark);
    }

    void StopShark(bool stop)
    {
        m_pause = stop;
        m_rigidBody.isKinematic = stop;
    }

	void Update()
	{
        // Camera.main is looked up lazily and published; while none exists this retries every
        // frame.
        if (m_camera == null)
        {
            m_camera = Camera.main;
            
            DataProvider.Provide(m_camera);
        }

        // Position snapshot taken before this frame's movement, exposed through CurrentPosition.
        m_currentPosition = transform.position;

        // grab this if we can, but if not grab the default
        if (GameSingleton<MainGame>.Instance && !GameSingleton<MainGame>.Instance.RunningFullGame)
        {
            // Outside the full game, an unassigned PlayerUp on the shark is filled with the
            // current camera root.
            if (m_shark)
            {
                if (m_shark.PlayerUp == null)
                {
                    m_turnTransform = GameSingleton<CameraManager>.Instance.GetCurrentCameraTransform();
                    m_shark.PlayerUp = m_turnTransform;
                }
            }
        }

        UpdateCameraSnapMovement();

        // A snap turn has priority over head-look and forward motion, and the joypad look rule and
        // the arcade start delay also suppress them.
        if (m_snapMovement)
        {
            HandleCameraSnapMovement();
        }
        else if (m_turnTransform && m_shark && !RuleJoypadMovement.ControlLookat && !m_arcadeModeDelayActive)
        {
            // Head-look yaw: the rig turns toward where the head looks, relative to the camera
            // root's local yaw.
            if (RuleHeadLook.HeadLookFactor > 0.0f)
            {
                // Maps yaw from 0..360 into a signed range and clamps its size; for example 300
                // becomes -60, then -45 with the default cap of 45.
                float angleToRotate = m_turnTransform.localEulerAngles.y > 180.0f ? m_turnTransform.localEulerAngles.y - 360.0f : m_turnTransform.localEulerAngles.y;
                angleToRotate = Mathf.Sign(angleToRotate) * Mathf.Min(Mathf.Abs(angleToRotate), m_maxTurnSpeed);

                // The curve is sampled in radians and clamped to 0..1, scaling turn speed by how
                // far the head is turned.
                float deadzone = Mathf.Clamp01(m_lookDeadzone.Evaluate(Mathf.Abs(angleToRotate) * Mathf.Deg2Rad));

                bool headLookActive = Mathf.Abs(angleToRotate) > sk_lookDeadzone;

                if (headLookActive)
                {
                    // Example: 15 * 0.05 * 0.02 s * deadzone 1 * factor 1 = 0.015, so an angle of
                    // -45 turns the rig -0.675 degrees this frame.
                    float speed = m_lookSpeedFactor * sk_lookSpeedFactor * GameTime.deltaTime * deadzone * RuleHeadLook.HeadLookFactor;
                    transform.Rotate(new Vector3(0.0f, angleToRotate * speed, 0.0f), Space.Self);
                }
            }

            if (RuleRoleRotate.HeadLookFactor > 0.0f)
            {
                // Roll steering: head roll, made signed and negated, yaws the rig the other way; a
                // roll of 20 gives -20 * dt * 0.05 * 15 * factor degrees of yaw.
                float angle = m_turnTransform.eulerAngles.z;
                if (angle > 180.0f)
                {
                    angle -= 360.0f;
                }

                // Range of [-180, 180]
                angle = -angle * GameTime.deltaTime * sk_lookSpeedFactor * m_lookSpeedFactor * RuleRoleRotate.HeadLookFactor;
                transform.Rotate(0.0f, angle, 0.0f);
            }

            // Handle forward motion
            if (!m_pause)
            {
                // Grab our head's horizontal angle
                Quaternion headRotation = m_turnTransform.localRotation;
                // Only the head's local yaw counts, so angleAbsolute is 0..180 degrees and pitch
                // does not slow forward motion.
                headRotation = Quaternion.Euler(0.0f, headRotation.eulerAngles.y, 0.0f);
                float angleAbsolute = Quaternion.Angle(Quaternion.identity, headRotation);
                
                float turnSpeedModifier = 1.0f;
                if (RuleHeadLook.HeadLookFactor > 0.0f)
                {
                    // Curve sampled in radians; without head-look the modifier stays 1 and speed
                    // is the shark's alone.
                    turnSpeedModifier = m_turnSpeedModifier.Evaluate(Mathf.Deg2Rad * angleAbsolute);
                }

                // Movement follows the CameraPlacement found under the camera root's parent, which
                // mirrors the camera's local pose each LateUpdate.
                Transform movementCameraTransform = m_turnTransform.parent.GetComponentInChildren<CameraPlacement>().transform;

                // Offset from the camera to the shark
                Vector3 movement = m_shark.transform.position - this.transform.position;

                // distance to target
                float movementSpeed = movement.magnitude;

                // force shark forward if too far behind
                float currentSpeed = m_shark.Speed;
                // Catch-up: with shark speed 3 and a 5-unit gap the rig moves at 5 units per
                // second this frame; skipped once the shark is dead.
                if (movementSpeed > currentSpeed && !m_sharkDead)
                {
                    m_sharkDeathSpeed = currentSpeed;
                    currentSpeed = movementSpeed;
                }

                Vector3 move = Vector3.zero;
                if (!m_shark.IsAlive)
                {
                    // Death glide: speed falls linearly from the shark's starting death speed to
                    // zero over DeathDurationOfSlow; Mathf.Lerp clamps, so it stays at zero
                    // afterward.
                    float deathTime = GameTime.time - m_shark.DeathStartingTime;
                    float percent = deathTime / m_shark.DeathDurationOfSlow;
                    
                    m_sharkDeathSpeed = Mathf.Lerp(m_shark.DeathStartingSpeed, 0, percent);

                    move = (movementCameraTransform.forward * m_sharkDeathSpeed) * GameTime.deltaTime;
                }
                else
                {
                    // Move forward
                    move = (movementCameraTransform.forward * currentSpeed * turnSpeedModifier) * GameTime.deltaTime;
                }

                // The rigidbody is moved directly, then both velocities are zeroed, so physics
                // adds no drift on top of the scripted step.
                m_rigidBody.MovePosition(transform.position + move);
                m_rigidBody.velocity = Vector3.zero;
                m_rigidBody.angularVelocity = Vector3.zero;
                m_previousDelta = move;
            }
            else if (DebugManager.HasWSADControls)
            {
                // Debug flight while paused: WASD sums forward and right vectors from the
                // placement transform, so diagonals move faster than single keys.
                Transform movementCameraTransform = m_turnTransform.parent.GetComponentInChildren<CameraPlacement>().transform;

                Vector3 move = Vector3.zero;

                if (Input.GetKey(KeyCode.W))
                {
                    move += movementCameraTransform.forward;
                }

                if (Input.GetKey(KeyCode.S))
                {
                    move -= movementCameraTransform.forward;
                }

                if (Input.GetKey(KeyCode.D))
                {
                    move += movementCameraTransform.right;
                }

                if (Input.GetKey(KeyCode.A))
                {
                    move -= movementCameraTransform.right;
                }

                // Moves at 15 units per step scaled by the fixed time step, in world space.
                transform.Translate(move * 15.0f * Time.fixedDeltaTime, Space.World);

            }
        }
        else
        {
            // This is the only place the arcade start delay ends, since that delay itself blocks
            // the movement branch above.
            if (m_arcadeModeDelayActive)
            {
                const float k_arcadeModeDelayTime = 0.75f;
                if (GameTime.time - m_arcadeModeDelayStartTime > k_arcadeModeDelayTime)
                {
                    m_arcadeModeDelayActive = false;
                }
            }
        }

        // Identity by default, so while the pointer feature is off or a 180 animation runs the
        // target root eases back to rest.
        Quaternion newRotation = Quaternion.identity;

        // Pointer rotation
        if (Features.HasFeature(Features.Feature.GameplayPointerSteer) && (!m_isIn180))
        {
            Transform turnTransform = GameSingleton<CameraManager>.Instance.GetCurrentCameraTransform();

            Quaternion controllerOrientation = GvrController.Orientation;
            float scale = 1.0f;

            scale *= sk_pointerScale;

            // Controller orientation relative to the camera root, so head turns do not count as
            // pointer movement.
            Quaternion delta = Quaternion.Inverse(turnTransform.localRotation) * controllerOrientation;

            Quaternion rotation = Quaternion.Euler(delta.eulerAngles.x, delta.eulerAngles.y, 0.0f);

            // Cap the rotation
            float rotationAngle = Quaternion.Angle(Quaternion.identity, rotation);
            // Scale cap: an 80 degree delta gives scale 0.5 * 40 / 80 = 0.25, so the applied
            // rotation is 20 degrees; at 40 degrees or less it is half the delta.
            if (rotationAngle > sk_maxPointerAngle * 2.0f)
            {
                float rotationModifier = (sk_maxPointerAngle * 2.0f) / rotationAngle;
                scale *= rotationModifier;
            }

            rotation = Quaternion.SlerpUnclamped(Quaternion.identity, rotation, scale);

            Vector3 eulerRotation = new Vector3();

            // Prep the final x/y, without w/z
            eulerRotation.y = rotation.eulerAngles.y;
            // Yaw made signed for ControllerRotation; newEulerRotation keeps the unsigned yaw,
            // which Quaternion.Euler treats the same.
            if (eulerRotation.y > 180.0f)
            {
                eulerRotation.y -= 360.0f;
            }

            Vector3 newEulerRotation = rotation.eulerAngles;

            // Pitch comes from the raw controller orientation plus the arm model's pointer tilt,
            // not from the relative delta, then is made signed and clamped to plus or minus 20.
            eulerRotation.x = controllerOrientation.eulerAngles.x;
            eulerRotation.x += GvrArmModel.Instance.pointerTiltAngle;

            // Constrain the angles to +/-180
            if (eulerRotation.x > 180.0f)
            {
                eulerRotation.x -= 360.0f;
            }

            if (Mathf.Abs(eulerRotation.x) > sk_maxPointerAngle)
            {
                eulerRotation.x = Mathf.Sign(eulerRotation.x) * sk_maxPointerAngle;
            }
            newEulerRotation.x = eulerRotation.x;

            eulerRotation.z = controllerOrientation.eulerAngles.z;

            // Constrain the angles to +/-180
            eulerRotation.z = eulerRotation.z > 180.0f ? eulerRotation.z - 360.0f : eulerRotation.z;
            eulerRotation.z = Mathf.Clamp(eulerRotation.z, -sk_maxPointerAngle, sk_maxPointerAngle);

            eulerRotation *= Mathf.Deg2Rad;

            // Signed square of each radian angle: 10 degrees is 0.1745 rad and becomes 0.0305,
            // while -10 degrees becomes -0.0305.
            eulerRotation.x *= Mathf.Sign(eulerRotation.x) * eulerRotation.x;
            eulerRotation.y *= Mathf.Sign(eulerRotation.y) * eulerRotation.y;
            eulerRotation.z *= Mathf.Sign(eulerRotation.z) * eulerRotation.z;
            eulerRotation.z = 0.0f;

            newEulerRotation.z = 0.0f;

            ControllerRotation = eulerRotation;
            newRotation = Quaternion.Euler(newEulerRotation.x, newEulerRotation.y, newEulerRotation.z);
        }

        if (m_targetRotation != null)
        {
            // Moves halfway to the goal every frame, so the easing speed depends on frame rate.
            m_targetRotation.localRotation = Quaternion.Slerp(m_targetRotation.localRotation, newRotation, 0.5f);
        }
	}

    public void RotateToTargetPosition(float angle)
    {
        // Sets only the yaw and keeps the current pitch and roll.
        Vector3 tempRot = transform.rotation.eulerAngles;

        tempRot.y = angle;

        transform.rotation = Quaternion.Euler(tempRot);
    }

    void OnSharkSpawned(Message.ID message, Message.Payload payload)
    {
        // A new or relinked shark clears the death state, so catch-up speed applies again.
        m_sharkDead = false;
        Message.Payload.NewShark newSharkPayload = payload as Message.Payload.NewShark;
        m_shark = newSharkPayload.Shark;
        m_shark.PlayerUp = m_turnTransform;

        if (m_moveObject)
        {
            // The joypad pivot gates its arrow-key turning on having a shark.
            m_moveObject.Shark = m_shark;
        }

        Transform spawnTransform = null;
        Transform lookatTransform = null;
        
        // The first entry whose type matches wins; a missing Target or Lookat falls back to its
        // default separately.
        for (int i = 0; i < m_targetPoints.Length; ++i)
        {
            if (m_targetPoints[i].Type == m_shark.Type)
            {
                spawnTransform = m_targetPoints[i].Target;
                lookatTransform = m_targetPoints[i].Lookat;
                break;
            }
        }

        // If no custom one is defined, use defaults
        if (spawnTransform == null)
        {
            // With a joypad pivot the pivot itself is the target, so the shark follows the point
            // the pivot turns.
            spawnTransform = m_moveObject ? m_moveObject.transform : m_targetTransform;
        }

        // If no custom one is defined, use defaults
        if (lookatTransform == null)
        {
            lookatTransform = m_lookatTransform;
        }

        // With default targets this is the root made in Awake; with the pivot it is the rig's
        // original parent.
        m_targetRotation = spawnTransform.parent;

        m_shark.LookatTransform = lookatTransform;
        m_shark.TargetTransform = spawnTransform;

        m_cachedTransformSet = true;

        // Stores world and local positions of both points on the shark as of this spawn.
        m_shark.m_cachedTargetTransformWorld = m_shark.TargetTransform.position;
        m_shark.m_cachedLookTransformWorld = m_shark.LookatTransform.position;
        
        m_shark.m_cachedTargetTransformLocal = m_shark.TargetTransform.localPosition;
        m_shark.m_cachedLookTransformLocal = m_shark.LookatTransform.localPosition;
    }

    /// <summary>
    /// Handle any message here
    /// </summary>
    /// <param name="message"></param>
    /// <param name="payload"></param>
    void OnStartGame(Message.ID message, Message.Payload payload)
    {
        // Physics drives the rig from game start until it is paused, stopped or the shark dies.
        m_rigidBody.isKinematic = false;
        // These two handlers live only between StartGame and EndGame; OnEndGame and OnDestroy
        // remove them.
        MessageSystem.Receive<Message.Action>(Message.ID.NewShark, new Message.Action(OnSharkSpawned));
        MessageSystem.Receive<Message.Action>(Message.ID.DebugTeleport, new Message.Action(OnDebugTeleport));


        // this is it for real, so course-correct shark distance
        if (RuleSharkDistance.IsSet)
        {
            // Keeps the direction and rescales the distance: target (0,0,4) with desired 6 gives
            // scale 1.5 and (0,0,6); the look-at scales by the same factor, keeping the
            // proportions.
            Vector3 target = m_targetTransform.localPosition;
            float desiredDistance = RuleSharkDistance.Distance;
            float scale = desiredDistance / target.magnitude;

            target *= scale;

            m_targetTransform.localPosition = target;
            m_lookatTransform.localPosition *= scale;
        }

        if (RuleJoypadMovement.ControlLookat)
        {
            // The pivot sits at the target point and the rig becomes its child with world pose
            // kept, so turning the pivot orbits the rig around the target.
            GameObject movementPivot = new GameObject(m_targetTransform.name);

            m_moveObject = movementPivot.AddComponent<MovementObject>();
            m_moveObject.ParentScript = this;

            movementPivot.transform.position = m_targetTransform.position;
            movementPivot.transform.rotation = m_targetTransform.rotation;

            movementPivot.transform.SetParent(transform.parent, true);
            transform.SetParent(movementPivot.transform, true);
        }

        // The 0.75 second start hold applies only when explore mode was not triggered first.
        if (!m_exploreModeActive)
        {
            m_arcadeModeDelayActive = true;
            m_arcadeModeDelayStartTime = GameTime.time;
        }
    }

    void OnEndGame(Message.ID message, Message.Payload payload)
    {
        m_pause = false;

        if (m_moveObject != null)
        {
            // Returns the rig to the pivot's parent before destroying the pivot, so the rig itself
            // is not destroyed with it.
            transform.SetParent(m_moveObject.transform.parent);
            Destroy(m_moveObject.gameObject);
        }

        m_exploreModeActive = false;
        m_arcadeModeDelayActive = false;

        // Mirrors the two subscriptions added in OnStartGame.
        MessageSystem.StopReceiving<Message.Action>(Message.ID.DebugTeleport, new Message.Action(OnDebugTeleport));
        MessageSystem.StopReceiving<Message.Action>(Message.ID.NewShark, new Message.Action(OnSharkSpawned));
    }

    void OnDebugTeleport(Message.ID message, Message.Payload payload)
    {
        Message.Payload.DebugTeleport teleportPayload = payload as Message.Payload.DebugTeleport;

        // Teleports the rig, then places the shark on the target point, whose world pose moved
        // with the rig.
        transform.position = teleportPayload.Transform.position;
        transform.rotation = teleportPayload.Transform.rotation;

        if (m_shark)
        {
            m_shark.transform.position = m_targetTransform.position;
            m_shark.transform.rotation = m_targetTransform.rotation;
        }
    }

    void OnRotatingShark(Message.ID message, Message.Payload payload)
    {
        // Received on Finished180Animation; starts the snap turn that Update drives through
        // HandleCameraSnapMovement.
        m_snapMovement = true;
        m_snapTimeStarted = GameTime.time;
        m_snapOriginalRotation = transform.rotation.eulerAngles.y;
        // Snap target yaw: starting at 10 with m_snapDegrees 180, the goal is -170 and the lerp
        // runs downward through zero.
        m_snapTargetRotation = m_snapOriginalRotation - m_snapDegrees;

        FadeManager.Instance.FadeOut(m_snapDelay);
    }

    void HandleCameraSnapMovement()
    {        
        // Timeline: wait m_snapDelay while the fade out runs, then lerp over m_snapDuration; with
        // delay 0.5 and duration 1, at 1.0 seconds in, the turn is 50 percent done.
        bool elapsedDelay = GameTime.time - m_snapTimeStarted >= m_snapDelay;
        if (elapsedDelay)
        {
            bool withinAnimTime = GameTime.time - m_snapTimeStarted <= m_snapDuration + m_snapDelay;
            if (withinAnimTime)
            {  
                float durationPassed = GameTime.time - (m_snapTimeStarted + m_snapDelay);

                float animPercentage = 1.0f;
                // A zero duration jumps straight to 100 percent instead of dividing by zero.
                if (m_snapDuration > 0.0f)
                {
                    animPercentage = durationPassed / m_snapDuration;
                }

                Vector3 angles = transform.rotation.eulerAngles;
                transform.rotation = Quaternion.Euler(angles.x, Mathf.Lerp(m_snapOriginalRotation, m_snapTargetRotation, animPercentage), angles.z);

                // Sent every frame of the turn so listeners can follow the rig.
                MessageSystem.Send(Message.ID.RotatingShark);
            }
            else
            {
                // Lands exactly on the target yaw, since the last lerp frame may fall short.
                RotateToTargetPosition(m_snapTargetRotation);
                // This message also reaches On180, which clears m_isIn180 and re-enables pointer
                // steering.
                MessageSystem.Send(Message.ID.FinishedRotatingShark);
                FadeManager.Instance.FadeIn(m_snapDelay, null);

                m_snapMovement = false;
                m_previousSnapTime = GameTime.time;
            }
        }     
    }

    void UpdateCameraSnapMovement()
    {
        if (m_shark && m_shark.IsAlive)
        {
        }
    }

    private void OnSharkDeath(Message.ID message, Message.Payload payload)
    {
        // Blocks the catch-up override in Update and makes the body kinematic.
        m_sharkDead = true;
        m_rigidBody.isKinematic = true;
    }

    private void OnExploreMode(Message.ID message, Message.Payload payload)
    {
        m_exploreModeActive = true;
    }

    bool m_isIn180 = false;
    private void On180(Message.ID message, Message.Payload payload)
    {
        // Start180Animation sets the flag; any other ID, here only FinishedRotatingShark, clears
        // it.
        if (message == Message.ID.Start180Animation)
        {
            m_isIn180 = true;
        }
        else
        {
            m_isIn180 = false;
        }
    }

    /// <summary>
    /// Per-shark-type override for the target and look-at points, searched in order by
    /// OnSharkSpawned.
    /// </summary>
    [System.Serializable]
    class TargetPoints
    {
        /// <summary>
        /// The location the shark will attempt to swim towards
        /// </summary>
        [SerializeField]
        [Tooltip("The position the shark will attempt to move to")]
        private Transform m_targetTransform;

        /// <summary>
        /// The far point the shark will face towards
        /// </summary>
        [SerializeField]
        [Tooltip("The position the shark will try to look at")]
        private Transform m_lookatTransform;

        /// <summary>
        /// The type of shark the points will be applied to
        /// </summary>
        [SerializeField]
        [Tooltip("The type of shark these points are used for")]
        private Shark.SharkType m_sharkType = Shark.SharkType.START;

        public Shark.SharkType Type { get { return m_sharkType; } }
        public Transform Target { get { return m_targetTransform; } }
        public Transform Lookat { get { return m_lookatTransform; } }
    }

    /// <summary>
    /// Object used to drag the camera around
    /// </summary>
    class MovementObject : MonoBehaviour
    {
        /// <summary>
        /// Pivot that joypad and arrow-key input rotate, carrying the rig parented under it; turn
        /// factor is degrees per second for arrow keys.
        /// </summary>
        const float sk_turnFactor = 30.0f;
        bool m_isEnabled = true;

        public Shark Shark { get; set; }

        public CameraFollow ParentScript { get; set; }

        private void Start()
        {
            // Joypad updates and the reset message are subscribed for the pivot's lifetime and
            // removed in OnDestroy.
            RuleJoypadMovement.ControlPublish += OnControlUpdate;
            MessageSystem.Receive<Message.Action>(Message.ID.ResetToStartPosition, new Message.Action(OnResetToStartPosition));
        }

        void OnDestroy()
        {
            MessageSystem.StopReceiving<Message.Action>(Message.ID.ResetToStartPosition, new Message.Action(OnResetToStartPosition));
            RuleJoypadMovement.ControlPublish -= OnControlUpdate;
        }

        void OnControlUpdate(Vector2 delta)
        {
            const float sk_horizontalFactor = 0.0025f;
            const float sk_verticalFactor = -0.005f;

            // Example: delta.x 100 at 0.02 s gives 30 * 0.02 * 100 * -0.005 = -0.3 degrees of yaw;
            // delta.y uses 0.0025 for pitch.
            transform.Rotate(Vector3.up, sk_turnFactor * GameTime.deltaTime * delta.x * sk_verticalFactor);
            transform.Rotate(Vector3.right, sk_turnFactor * GameTime.deltaTime * delta.y * sk_horizontalFactor);
        }

        void Update()
        {
            // Arrow keys turn 30 degrees per second; left wins over right and up over down when
            // both are held.
            if (Shark && m_isEnabled)
            {
                if (Input.GetKey(KeyCode.LeftArrow))
                {
                    transform.Rotate(Vector3.up, -sk_turnFactor * GameTime.deltaTime);
                }
                else if (Input.GetKey(KeyCode.RightArrow))
                {
                    transform.Rotate(Vector3.up, sk_turnFactor * GameTime.deltaTime);
                }

                if (Input.GetKey(KeyCode.UpArrow))
                {
                    transform.Rotate(Vector3.right, sk_turnFactor * GameTime.deltaTime);
                }
                else if (Input.GetKey(KeyCode.DownArrow))
                {
                    transform.Rotate(Vector3.right, -sk_turnFactor * GameTime.deltaTime);
                }
            }
        }

        void OnResetToStartPosition(Message.ID message, Message.Payload payload)
        {
            // Stops arrow-key turning and detaches the rig from the pivot with its world pose
            // kept; joypad updates are not gated by this flag.
            m_isEnabled = false;

            if (ParentScript)
            {
                ParentScript.transform.SetParent(transform.parent, true);
            }
        }
    }
}
