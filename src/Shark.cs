/*
 * Moves and animates a player-driven shark. Each frame Update records how far the shark moved,
 * Swim sets the rigidbody velocity toward TargetTransform, and FaceTarget turns the body toward a
 * blend of the look point and the target and tilts an oversteer pivot. Update then runs the boost
 * state machine and eases the base speed. Holding the button with enough charge sends a Boost
 * message and waits the charge time. DoBoost then pushes the target and look transforms forward
 * each frame while draining charge, until CleanupBoost restores their cached local offsets.
 * Message handlers registered in Start and removed in OnDestroy stop, unlock, kill or re-enable
 * the shark, and two endless coroutines turn a neck "interest" rotation toward nearby fish.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Shark : MonoBehaviour
{
    /// <summary>
    /// Pairs a pivot transform with a curve. The oversteer, pitch and roll methods sample the curve
    /// at the absolute value of their angle and multiply the angle by the result before building
    /// the Euler rotation.
    /// </summary>
    [Serializable]
    private class OversteerPivot
    {
        [Tooltip("The object which will pivot to provide appearance of oversteer")]
        [SerializeField]
        Transform m_pivot;

        [Tooltip("How much the object will pivot, based on the angle between the direction the object is facing, and where it wants to turn to")]
        [SerializeField]
        AnimationCurve m_factor;

        public Transform Pivot { get { return m_pivot; } }
        public AnimationCurve Factor { get { return m_factor; } }
    }

    [Tooltip("The object which will pivot to exaggerate when turning")]
    [SerializeField]
    OversteerPivot m_oversteerPivot;

    /// <summary>
    /// Holds boost tuning plus the runtime charge. CurrentBoost counts seconds of boost left:
    /// DoBoost drains one unit per second of boosting, and RegenBoost refills RegenTime units per
    /// second, capped at MaxBoost.
    /// </summary>
    [Serializable]
    public class Boost
    {
        public float ForwardMomentum { get { return m_forwardMomentum; } }
        public float ChargeTime { get { return m_chargeTime; } }
        public float LungeSpeed { get { return m_lungeSpeed; } }
        public float MaxBoost { get { return m_maxBoost; } }
        public float RegenTime { get { return m_regenTime; } }
        /// <summary>
        /// Start and ReplenishBoost set this to MaxBoost, and Eat adds BoostCarrier values to it
        /// with the same cap.
        /// </summary>
        public float CurrentBoost { get; set; }

        [Tooltip("The amount that the shark lunges forward.")]
        [SerializeField]
        float m_forwardMomentum = 15.0f;
        [Tooltip("The amount of time it takes for the boost to charge (there is an animation linked to this charge).")]
        [SerializeField]
        float m_chargeTime = 0.425f;
        [Tooltip("The speed that the lunges forward.")]
        [SerializeField]
        float m_lungeSpeed = 1.0f;
        [Tooltip("The max amount of boost (in seconds)")]
        [SerializeField]
        float m_maxBoost = 3.0f;
        [Tooltip("The regen time of the boost (amount/second).")]
        [SerializeField]
        float m_regenTime = 0.5f;

        /// <summary>
        /// Eat sets this when a BoostCarrier asks for replenish particles; this class only ever
        /// sets it to true.
        /// </summary>
        public bool m_showRefillParticles = false;
    }
    [Tooltip("Speed when the shark is boosting")]
    [SerializeField]
    Boost m_boost;

    [Tooltip("The base speed of the shark")]
    [SerializeField]
    float m_speed = 10.0f;

    [SerializeField]
    [Tooltip("The speed of the shark when near a shoal")]
    private float m_slowSpeed = 5.0f;
    [SerializeField]
    [Tooltip("The rate at which the shark slows down")]
    private float m_slowRate = 0.05f;

    [Tooltip("The speed the shark will turn around to face a new direction")]
    [SerializeField]
    private float m_lookSpeed = 0.01f;

    [SerializeField]
    [Tooltip("How much to bend horizontally")]
    float m_bendFactorHorizontal = 2.0f;

    [Tooltip("The maximum amount to bend horizontally")]
    [SerializeField]
    private float m_bendMaxAmountHorizontal = 30.0f;

    [SerializeField]
    [Tooltip("How much to bend vertically")]
    private float m_bendFactorVertical = 2.0f;

    [SerializeField]
    [Tooltip("The maximum amount to bend vertically")]
    float m_bendMaxAmountVertical = 30.0f;

    [SerializeField]
    [Tooltip("The half height of the shark.")]
    float m_halfHeight;

    [SerializeField]
    [Tooltip("Transform used to bend the tail")]
    Transform m_bendTransformTail;
    [SerializeField]
    [Tooltip("Transform used to bend the neck")]
    Transform m_bendTransformNeck;

    [SerializeField]
    [Tooltip("Which object to use as the shark's mouth")]
    Transform m_mouthTransform;

    [SerializeField]
    [Tooltip("How much it takes to fill the shark's hunger")]
    private float m_stomachSize = 100.0f;

    [Tooltip("How fast the shark's stomach empties")]
    [SerializeField]
    private float m_hungerRate = 1.0f;

    [SerializeField]
    [Tooltip("How far away the shark can eat things")]
    private float m_eatRadius = 1.0f;

    [Tooltip("What angle the shark can eat things at")]
    [SerializeField]
    private float m_eatAngle = 30.0f;

    /// <summary>
    /// Scales the camera's ControllerRotation components. It is added to the yaw and pitch angles
    /// and is the whole roll angle.
    /// </summary>
    [Tooltip("How much the controller causes oversteer")]
    [SerializeField]
    private float m_controllerOversteerFactor = 6.0f;

    [SerializeField]
    [Tooltip("Shark nose bone.")]
    GameObject m_noseBone;

    [Tooltip("The Shark Animation Controller script attached to this shark.")]
    [SerializeField]
    SharkAnimationController m_sharkAnimController;

    [Tooltip("The Gib particle effect gameobject to spawn on shark death.")]
    [SerializeField]
    GameObject m_gibParticleGO;

    [SerializeField]
    [Tooltip("The renderer for the shark mesh.")]
    Renderer m_renderer;

    [SerializeField]
    SharkCollisionDetector m_collisionDetector;

    public SharkAnimationController SharkAnimationController { get { return m_sharkAnimController; } }
    /// <summary>
    /// Swim sets this from m_speed while movement is enabled, and FaceTarget does nothing unless it
    /// is above zero. After death, SlowSharkDownOnDeath lowers it, and Swim no longer overwrites it
    /// because movement is disabled.
    /// </summary>
    public float Speed { get; private set; }
    /// <summary>
    /// The three death values are recorded by TriggerDeathAnimation for other code to read.
    /// </summary>
    public float DeathStartingTime { get; private set; }
    public float DeathStartingSpeed { get; private set; }
    public float DeathDurationOfSlow { get; private set; }

    /// <summary>
    /// START is an alias placed before Bullshark, so START and Bullshark share the value 3. MAX
    /// follows GreatWhite with the value 8.
    /// </summary>
    public enum SharkType
    {
        Reef,
        Thresher,
        Porbeagle,

        START,
        Bullshark = START,
        Hammerhead,
        Mako,
        Tiger,
        GreatWhite,
        MAX
    }

    public float LookSpeed { get { return m_lookSpeed; } }
    public float HalfHeight { get { return m_halfHeight; } }
    /// <summary>
    /// Swim steers the velocity toward this transform and DoBoost moves its local position.
    /// FaceTarget needs it, LookatTransform and PlayerUp all to be set.
    /// </summary>
    public Transform TargetTransform { get; set; }
    public Transform LookatTransform { get; set; }
    /// <summary>
    /// WaitToRotateShark and WaitToLockShark write the detached positions, and LockShark clears
    /// IsDetached.
    /// </summary>
    public Vector3 DetachedTargetPosition { get; set; }
    public Vector3 DetachedLookatPosition { get; set; }
    public bool IsDetached { get; set; }
    public Transform PlayerUp { get; set; }
    public float StomachSize { get { return m_stomachSize; } }
    public float HungerRate { get { return m_hungerRate; } }
    public float EatRadius { get { return m_eatRadius; } }
    public float EatAngle { get { return m_eatAngle; } }

    public Vector3 CurrentPosition { get { return m_currentPosition; } }
    public Vector3 Forward { get { return m_forward; } }
    public SharkType Type { get; set; }
    public Rigidbody RigidBody { get { return m_rigidBody; } }
    public GameObject NoseBone { get { return m_noseBone; } }
    public Transform NoseBoneTransform { get { return m_noseBoneTransform; } }
    public Quaternion InterestRotation { get { return m_interestRotation; } }

    public bool IsAlive { get { return m_isAlive; } }
    public float DistanceOverFrame { get { return m_distanceOverFrame; } }

    public Boost BoostPublic { get { return m_boost; } }
    public bool Boosting { get { return m_boosting; } }
    public bool BoostAnim { get { return m_boostAnim; } }

    const float sk_timerInvalid = -1.0f;
    const float sk_sharkCatchupMultiplier = 2.0f;
    const float sk_sharkDetachMultiplier = 2.0f;
    /// <summary>
    /// UpdateBend averages at most this many recent bend rotations and drops the oldest once the
    /// queue grows past it.
    /// </summary>
    const int sk_numBendRotationsToAverage = 20;
    /// <summary>
    /// Multiplied by deltaTime to give the per-frame Slerp fraction of the interest rotation.
    /// </summary>
    const float sk_faceSpeed = 10.0f;
    /// <summary>
    /// Fish and flocks are compared by squared distance, so the actual test is against 400.
    /// </summary>
    const float sk_interestRadius = 20.0f;
    const float sk_boostAudioTime = 1.0f;
    /// <summary>
    /// UpdateIsSharkStuck asks for an out-of-bounds reset after this many consecutive frames of
    /// moving less than 0.1.
    /// </summary>
    const int sk_numFramesAtZeroVelocityBeforeAction = 60;

    Rigidbody m_rigidBody;
    Quaternion m_bendTailStartRotation;
    Quaternion m_bendNeckStartRotation;
    /// <summary>
    /// Seconds elapsed in the current boost. Multiplied by LungeSpeed and clamped to 0..1, it gives
    /// how far the lunge has progressed; CleanupBoost zeroes it.
    /// </summary>
    float m_boostTimer;
    Vector3 m_previousPosition;
    Vector3 m_currentPosition;
    Vector3 m_forward;
    /// <summary>
    /// m_boosting stays true from the first DoBoost until CleanupBoost. m_boostAnim is true only
    /// while WaitForBoost waits out the charge. m_holdingBoost follows the button between its press
    /// and release.
    /// </summary>
    bool m_boosting;
    bool m_boostAnim;
    bool m_holdingBoost;
    float m_timeOfLastBoost;
    float m_turnSpeedModifier = 1.0f;
    float m_boostSpeedModifier = 1.0f;
    bool m_gameStarted;
    float m_boostDelay = 1.0f;
    bool m_isAlive = true;
    bool m_fullyFunctional = true;
    Transform m_noseBoneTransform;

    Quaternion m_interestTargetRotation = Quaternion.identity;
    Quaternion m_interestRotation = Quaternion.identity;
    Queue<Quaternion> m_bendRotationQueue = new Queue<Quaternion>();

    /// <summary>
    /// Rest local offsets of the steering target and look point. DoBoost adds the lunge to them and
    /// CleanupBoost restores them; this class only reads them.
    /// </summary>
    public Vector3 m_cachedTargetTransformWorld = Vector3.zero;
    public Vector3 m_cachedLookTransformWorld = Vector3.zero;
    public Vector3 m_cachedTargetTransformLocal = Vector3.zero;
    public Vector3 m_cachedLookTransformLocal = Vector3.zero;

    float m_previousMagnitude;

    bool m_movementDisabled;

    float m_currentMagnitude;
    float m_distanceOverFrame;
    bool m_cheatToggleFakeDistance = false;

    float m_timeOfSpawn;
    float m_lastBoostTime;
    public bool FaceTargetActive = true;

    // Anti-getting stuck stuff
    int m_framesAtZeroVelocityCounter;

    /// <summary>
    /// When set, DoBoost does not drain CurrentBoost.
    /// </summary>
    bool m_infiniteBoost;
    bool m_upgradingShark;

    /// <summary>
    /// ToggleMovement swaps this with m_speed.
    /// </summary>
    float m_speedCache;
    /// <summary>
    /// Set by SlowDown. While true, Update lowers m_speed toward m_slowSpeed; otherwise it raises
    /// m_speed toward m_speedWhenSlowDown.
    /// </summary>
    bool m_slowDown;
    /// <summary>
    /// When it is valid, the camera's controller rotation feeds the oversteer, pitch and roll
    /// angles.
    /// </summary>
    private DataRef<CameraFollow> m_camera = new DataRef<CameraFollow>();

    bool m_boostEnabled = true;
    /// <summary>
    /// The speed Update eases back up to when not slowing. SlowDown and ToggleMovement overwrite
    /// it.
    /// </summary>
    float m_speedWhenSlowDown = 10.0f;

    // Use this for initialization
    void Start()
    {
        // CanEat and Eat refuse anything during the first 0.5 seconds after this time.
        m_timeOfSpawn = GameTime.time;

        m_noseBoneTransform = m_noseBone.transform;

        // Each handler registered here is removed in OnDestroy with the same ID and delegate.
        MessageSystem.Receive<Message.Action>(Message.ID.StopShark, OnStopShark);
        MessageSystem.Receive<Message.Action>(Message.ID.UpgradingShark, OnUpgradingShark);
        MessageSystem.Receive<Message.Action>(Message.ID.StartGame, OnStartGame);
        MessageSystem.Receive<Message.Action>(Message.ID.EndGame, OnEndGame);
        MessageSystem.Receive<Message.Action>(Message.ID.Boost, OnBoost);
        MessageSystem.Receive<Message.Action>(Message.ID.SharkDeath, TriggerDeathAnimation);
        MessageSystem.Receive<Message.Action>(Message.ID.SpawnShark, OnNewShark);
        MessageSystem.Receive<Message.Action>(Message.ID.FinishedRotatingShark, OnFinishedRotating);
        MessageSystem.Receive<Message.Action>(Message.ID.Start180Animation, OnStart180);
        MessageSystem.Receive<Message.Action>(Message.ID.ReplenishBoost, ReplenishBoost);

        m_rigidBody = GetComponent<Rigidbody>();

        if (m_bendTransformTail)
            m_bendTailStartRotation = m_bendTransformTail.localRotation;
        if (m_bendTransformNeck)
            m_bendNeckStartRotation = m_bendTransformNeck.localRotation;

        m_previousPosition = transform.position;

        // Runs for the object's lifetime and also starts HandleInterestRotation.
        StartCoroutine(HandleFacing());

        // OnDestroy removes this option by building the same label from the object name.
        CheatMenu.AddOption(() => { m_cheatToggleFakeDistance = !m_cheatToggleFakeDistance; }, "Toggle Fake Distance " + name);

        // Ensure the shark can move.
        m_movementDisabled = false;
        // The shark starts each life with a full charge and no boost in progress.
        m_boost.CurrentBoost = m_boost.MaxBoost;
        m_boosting = false;
        m_boostAnim = false;
    }

    void OnDestroy()
    {
        CheatMenu.RemoveOption("Toggle Fake Distance " + name);

        // Ends the two endless facing coroutines along with any pending boost or death coroutine.
        StopAllCoroutines();

        MessageSystem.StopReceiving<Message.Action>(Message.ID.StopShark, OnStopShark);
        MessageSystem.StopReceiving<Message.Action>(Message.ID.UpgradingShark, OnUpgradingShark);
        MessageSystem.StopReceiving<Message.Action>(Message.ID.StartGame, OnStartGame);
        MessageSystem.StopReceiving<Message.Action>(Message.ID.EndGame, OnEndGame);
        MessageSystem.StopReceiving<Message.Action>(Message.ID.Boost, OnBoost);
        MessageSystem.StopReceiving<Message.Action>(Message.ID.SharkDeath, TriggerDeathAnimation);
        MessageSystem.StopReceiving<Message.Action>(Message.ID.SpawnShark, OnNewShark);
        MessageSystem.StopReceiving<Message.Action>(Message.ID.FinishedRotatingShark, OnFinishedRotating);
        MessageSystem.StopReceiving<Message.Action>(Message.ID.Start180Animation, OnStart180);
        MessageSystem.StopReceiving<Message.Action>(Message.ID.ReplenishBoost, ReplenishBoost);
    }

    // Update is called once per frame
    void Update()
    {
        // Measured before m_currentPosition is refreshed, so it is the distance moved since the
        // last Update. On the first frame m_currentPosition is still zero, so the value is the
        // distance from the world origin.
        m_distanceOverFrame = (this.transform.position - m_currentPosition).magnitude;
        m_currentPosition = this.transform.position;
        m_forward = this.transform.forward;

        // Velocity is set from the current position before this frame's rotation is applied.
        Swim();
        FaceTarget();

        //Toggle Boost On/Off(Hold)
        if (GvrController.ClickButtonDown || Input.GetKeyDown(KeyCode.Space))
        {
            // Only press and release edges change the flag, so frames in between keep the held
            // state.
            m_holdingBoost = true;
        }
        else if (GvrController.ClickButtonUp || Input.GetKeyUp(KeyCode.Space))
        {
            m_holdingBoost = false;
        }

        UpdateBoost();

        // Min and Max stop the step from overshooting. For example, m_speed 5.02 with rate 0.05
        // lands on exactly 5, not 4.97.
        if (m_slowDown)
        {
            if (m_speed > m_slowSpeed)
            {
                m_speed -= m_slowRate;
                m_speed = Mathf.Max(m_speed, m_slowSpeed);
            }
        }
        else
        {
            if (m_speed < m_speedWhenSlowDown)
            {
                m_speed += m_slowRate;
                m_speed = Mathf.Min(m_speed, m_speedWhenSlowDown);
            }
        }
    }

    void FaceTarget()
    {
        // Because Speed must be above zero, turning stops once the death slowdown brings Speed to
        // zero.
        if (TargetTransform && LookatTransform && PlayerUp && Speed > 0.0f)
        {

            Vector3 focusPosition = TargetTransform.position - transform.position;
            float focusDistance = focusPosition.magnitude;
            Vector3 lookatPosition = (LookatTransform.position - transform.position).normalized;

            //Avoid focusPosition dir which is close to lookatPosition dir
            Quaternion towardLookat = Quaternion.identity;
            towardLookat.SetLookRotation(lookatPosition, PlayerUp.up);
            Quaternion towardTarget = Quaternion.identity;

            // Within 1 unit of the target, towardTarget stays identity. The blend fraction is
            // distance/100: at 20 units the facing is 20% of the way from the look direction to
            // the target direction, and at 100 or more it is fully the target direction.
            if (focusDistance > 1)
            {
                towardTarget.SetLookRotation(focusPosition, PlayerUp.up);
            }
            Quaternion facing = Quaternion.Slerp(towardLookat, towardTarget, focusDistance / 100);

            // Swim multiplies the velocity by this value. At 0 units it is 0.1, and at 12 units it
            // is 1.1.
            m_turnSpeedModifier = 0.1f + focusDistance / 12;

            transform.rotation = Quaternion.Slerp(transform.rotation, facing, m_lookSpeed);

            if (m_oversteerPivot.Pivot)
            {
                var overSteer = OverSteer();
                var overPitch = OverPitch();
                var overRoll = OverRoll();

                // While the camera direction is locked, the roll is applied in the opposite sense.
                if (RuleCameraLook.LockDirection)
                {
                    overRoll = Quaternion.Inverse(OverRoll());
                }

                // Yaw, then pitch, then roll are combined, and each frame closes half of the gap
                // to that pose.
                m_oversteerPivot.Pivot.localRotation = Quaternion.Slerp(m_oversteerPivot.Pivot.localRotation, overSteer * overPitch * overRoll, 0.5f);
            }
        }
    }
    /// <summary>
    /// Yaw angle is Atan(|x|/z) of the look point in local space, made negative when the point is
    /// to the left. For example, a local point (1, 0, 1) gives 0.785 before the controller term and
    /// the curve factor are applied. A point directly beside the shark gives Atan of infinity,
    /// which is π/2.
    /// </summary>
    Quaternion OverSteer()
    {
            Vector3 localPos = transform.InverseTransformPoint(LookatTransform.position);
            float angle = Mathf.Atan(Mathf.Abs(localPos.x) / localPos.z); // sets your angle
            if (localPos.x < 0)
            {
                angle = -angle; // sets your angle
            }

            if (m_camera.IsValid)
            {
                angle += m_controllerOversteerFactor * m_camera.Data.ControllerRotation.y;
            }

            return Quaternion.Euler(Vector3.up * (angle * m_oversteerPivot.Factor.Evaluate(Mathf.Abs(angle))));
        
    }

    /// <summary>
    /// Same construction as OverSteer but on y, and the sign is flipped when the point is above
    /// rather than left. The result is applied about the right axis.
    /// </summary>
    Quaternion OverPitch()
    {
        Vector3 localPos = transform.InverseTransformPoint(LookatTransform.position);
        float angle = Mathf.Atan(Mathf.Abs(localPos.y) / localPos.z ); // sets your angle
        if (localPos.y > 0)
        {
            angle = -angle; // sets your angle
        }

        if (m_camera.IsValid)
        {
            angle += m_controllerOversteerFactor * m_camera.Data.ControllerRotation.x;
        }
        return Quaternion.Euler(Vector3.right * (angle * m_oversteerPivot.Factor.Evaluate(Mathf.Abs(angle))));
    }

    /// <summary>
    /// Roll comes only from the controller, so without a valid camera the angle is 0 and the
    /// rotation is identity.
    /// </summary>
    Quaternion OverRoll()
    {
        float angle = 0;
        if (m_camera.IsValid)
        {
            angle = m_controllerOversteerFactor * m_camera.Data.ControllerRotation.z;
        }

        return Quaternion.Euler(Vector3.forward * (angle * m_oversteerPivot.Factor.Evaluate(Mathf.Abs(angle))));
    }

    /// <summary>
    /// The velocity is the direction to the target times m_speed, times m_turnSpeedModifier, times
    /// 2. For example, speed 10 at 12 units away gives a modifier of 1.1 and a velocity of 22. When
    /// the shark is dead or stopped, the velocity is left as it is.
    /// </summary>
    void Swim()
    {
        if (TargetTransform != null)
        {
            Vector3 displacement = (TargetTransform.position - transform.position);
            float magnitude = displacement.magnitude;

            if (!m_movementDisabled) // Stop the shark moving. We still need them to swim(?) as this should be taken care of by progress when hitting the buoy.
                Speed = m_speed;

            float speed = m_speed * m_turnSpeedModifier * 2;

            if (IsAlive && !m_movementDisabled) // Stop moving if dead.
                m_rigidBody.velocity = displacement.normalized * speed;
        }
    }

    void UpdateBoost()
    {
        // Returning here also skips regeneration, so charge does not refill during rolls or 180
        // turns.
        if (!m_boostEnabled || m_sharkAnimController.RollingAnimation || m_sharkAnimController.Turn180Anim)
            return;

        if (m_holdingBoost)
        {
            if (m_boost.CurrentBoost > 0)
            {
                if (IsAlive)
                {
                    // A new boost needs at least 10% charge; with MaxBoost 3 that is 0.3. Once
                    // started, a boost continues down to zero.
                    float boostPercent = m_boost.CurrentBoost / m_boost.MaxBoost;

                    if (!m_boosting && !m_boostAnim && boostPercent >= 0.1f)
                    {
                        // Both transforms are required because DoBoost writes their local
                        // positions.
                        if (TargetTransform && LookatTransform)
                        {
                            m_boostAnim = true;

                            MessageSystem.Send(Message.ID.Boost);

                            // m_boostAnim stays true during the wait, so neither branch runs and a
                            // second boost cannot start.
                            StartCoroutine(WaitForBoost());
                        }
                    }
                    else if (m_boosting && !m_boostAnim)
                    {
                        DoBoost();
                    }
                }
            }
            else
            {
                // The button is still held, so InactiveBoost ends the boost but does not
                // regenerate until release.
                InactiveBoost();
            }
        }
        else
        {
            InactiveBoost();
        }
    }

    /// <summary>
    /// The DoBoost call here is the first boost frame; it clears m_boostAnim so later held frames
    /// take the m_boosting branch. If the button was released during the wait, it still runs once
    /// and the next Update cleans up.
    /// </summary>
    IEnumerator WaitForBoost()
    {
        yield return new WaitForSeconds(m_boost.ChargeTime);

        if (IsAlive)
        {
            DoBoost();

            SFXSystem.Send(SFXSystem.AudioCue.Boost);
        }
    }

    /// <summary>
    /// The lunge grows with m_boostTimer. With LungeSpeed 1 and ForwardMomentum 15, the targets sit
    /// 7.5 ahead of their rest offsets after 0.5 seconds and stay at 15 after 1 second. Draining
    /// one unit per second, a full 3-unit charge lasts 3 seconds.
    /// </summary>
    void DoBoost()
    {
        m_boostAnim = false;
        if (!m_boosting)
            m_boosting = true;

        m_boostTimer += GameTime.deltaTime;

        if (!m_infiniteBoost)
            m_boost.CurrentBoost -= GameTime.deltaTime;

        m_timeOfLastBoost = GameTime.time;

        float startToEnd = Mathf.Clamp01(m_boostTimer * m_boost.LungeSpeed);

        TargetTransform.localPosition = m_cachedTargetTransformLocal + Vector3.forward * (startToEnd * m_boost.ForwardMomentum);
        LookatTransform.localPosition = m_cachedLookTransformLocal + Vector3.forward * (startToEnd * m_boost.ForwardMomentum);
    }

    /// <summary>
    /// Ends an active boost first. Regeneration waits for the frame after the button is released.
    /// </summary>
    void InactiveBoost()
    {
        if (m_boosting)
        {
            CleanupBoost();
        }
        else if (!m_holdingBoost)
        {
            RegenBoost();
        }
    }

    /// <summary>
    /// OnEndGame passes false, so no BoostFinished message is sent at game end. The null checks let
    /// handlers call this before the targets are assigned.
    /// </summary>
    void CleanupBoost(bool sendMessage = true)
    {
        if (sendMessage)
        {
            MessageSystem.Send(Message.ID.BoostFinished);
        }

        // The steering target and the look point go back to where they rested before DoBoost moved
        // them.
        if (TargetTransform != null)
            TargetTransform.localPosition = m_cachedTargetTransformLocal;
        if (LookatTransform != null)
            LookatTransform.localPosition = m_cachedLookTransformLocal;

        m_boostSpeedModifier = 1.0f;
        m_boostTimer = 0.0f;
        m_boosting = false;
    }

    /// <summary>
    /// At 0.5 per second, an empty 3-unit charge refills in 6 seconds. The result is clamped so it
    /// never exceeds MaxBoost.
    /// </summary>
    void RegenBoost()
    {
        if (m_boost.CurrentBoost <= m_boost.MaxBoost)
        {
            m_boost.CurrentBoost += GameTime.deltaTime * m_boost.RegenTime;

            if (m_boost.CurrentBoost > m_boost.MaxBoost)
                m_boost.CurrentBoost = m_boost.MaxBoost;
        }
    }

    /// <summary>
    /// The lambda turns Atan radians into degrees, multiplies by the factor and clamps to plus or
    /// minus the maximum. For example, 0.2 rad becomes 11.46° and then 22.9° with factor 2, while
    /// 0.3 rad becomes 34.4° and is capped at 30°. The neck and tail both receive the inverse of
    /// the smoothed rotation, and only the neck adds the interest rotation.
    /// </summary>
    void UpdateBend()
    {
        if (LookatTransform)
        {
            Delegates.RetAction<float, float, float, Delegates.RetAction<bool>, float> bendAngle = (angle, factor, max, isNegative) =>
              {
                  if (isNegative())
                      angle = -angle;
                  angle = (angle * Mathf.Rad2Deg) * factor;
                  angle = Mathf.Abs(angle) > max ? Mathf.Sign(angle) * max : angle;
                  return angle;
              };

            Vector3 relativePos = transform.InverseTransformPoint(LookatTransform.position);

            float x = Mathf.Atan(Mathf.Abs(relativePos.x) / relativePos.z);
            float y = Mathf.Atan(Mathf.Abs(relativePos.y) / relativePos.z);

            x = bendAngle(x, m_bendFactorHorizontal, m_bendMaxAmountHorizontal, () => relativePos.x < 0);
            y = bendAngle(y, m_bendFactorVertical, m_bendMaxAmountVertical, () => relativePos.y < 0);

            // Track them seperately so their axes don't interfere with each other.
            Quaternion rotY = Quaternion.AngleAxis(x, Vector3.up);
            // Vertical bend uses the back axis, so a positive y angle tilts opposite to a rotation
            // about the right axis.
            Quaternion rotX = Quaternion.AngleAxis(y, Vector3.back);

            Quaternion rot = rotY * rotX;

            m_bendRotationQueue.Enqueue(rot);

            while (m_bendRotationQueue.Count > sk_numBendRotationsToAverage)
            {
                m_bendRotationQueue.Dequeue();
            }

            // Averaging the last 20 rotations smooths out frame-to-frame jitter in the bend.
            rot = QuaternionExtensions.Average(m_bendRotationQueue.ToArray());

            if (m_bendTransformNeck)
            {
                m_bendTransformNeck.localRotation = Quaternion.Slerp(m_bendTransformNeck.localRotation, m_bendNeckStartRotation * Quaternion.Inverse(rot) * m_interestRotation, 0.3f);
            }

            if (m_bendTransformTail)
            {
                m_bendTransformTail.localRotation = Quaternion.Slerp(m_bendTransformTail.localRotation, m_bendTailStartRotation * Quaternion.Inverse(rot), 0.3f);
            }
        }
    }

    void OnBoost(Message.ID message, Message.Payload payload)
    {
    }

    /// <summary>
    /// Ignored during an upgrade, so a StopShark message cannot undo the upgrade's stop. The
    /// payload is expected to be a BooleanPayload.
    /// </summary>
    void OnStopShark(Message.ID message, Message.Payload payload)
    {
        if (m_upgradingShark)
            return;

        bool stopped = (payload as Message.Payload.BooleanPayload).boolean;

        StopShark(stopped);
    }

    /// <summary>
    /// Leaving m_speedWhenSlowDown untouched means Update ramps m_speed back up from 0. At rate
    /// 0.05 toward 10, that takes 200 frames.
    /// </summary>
    void OnUpgradingShark(Message.ID message, Message.Payload payload)
    {
        m_upgradingShark = (payload as Message.Payload.BooleanPayload).boolean;

        m_speed = 0.0f;
        m_slowDown = false;

        m_rigidBody.velocity = Vector3.zero;
        m_rigidBody.angularVelocity = Vector3.zero;

        StopShark(m_upgradingShark);
    }

    void StopShark(bool stop)
    {
        // Ends any boost and sends BoostFinished before freezing or releasing movement.
        CleanupBoost();
        m_movementDisabled = stop;
        // Swim sets no velocity while stopped, so the body would coast on.
        m_rigidBody.velocity = Vector3.zero;
    }

    /// <summary>
    /// Refuses while functionality is off or within 0.5 seconds of spawn. Otherwise it compares the
    /// mouth's forward rotation with the rotation toward position, both built with world up. An
    /// m_eatAngle of 30 accepts a cone 60 degrees wide.
    /// </summary>
    public bool CanEat(Edible fish, Vector3 position, float radius = 0)
    {
        if (!m_fullyFunctional || GameTime.time - m_timeOfSpawn < 0.5f)
            return false;

        Transform trans = m_mouthTransform ? m_mouthTransform : transform;
        float ang = Quaternion.Angle(Quaternion.LookRotation(trans.forward, Vector3.up), Quaternion.LookRotation(position - trans.position, Vector3.up));
        if (ang <= m_eatAngle)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Draws four lines of length m_eatRadius, each rotated by m_eatAngle about the up axis and the
    /// left axis, then restores the previous gizmo color.
    /// </summary>
    void OnDrawGizmos()
    {
        Color c = Gizmos.color;
        Gizmos.color = Color.cyan;

        Transform trans = m_mouthTransform ? m_mouthTransform : transform;

        Vector3 forward = trans.forward * m_eatRadius;
        Quaternion rotatePositive = Quaternion.AngleAxis(m_eatAngle, Vector3.up);
        Quaternion rotateNegative = Quaternion.AngleAxis(m_eatAngle, Vector3.left);
        Vector3 fPos = trans.position + rotatePositive * forward;
        Vector3 fNeg = trans.position + Quaternion.Inverse(rotatePositive) * forward;
        Vector3 sPos = trans.position + rotateNegative * forward;
        Vector3 sNeg = trans.position + Quaternion.Inverse(rotateNegative) * forward;

        Gizmos.DrawLine(trans.position, fPos);
        Gizmos.DrawLine(trans.position, fNeg);
        Gizmos.DrawLine(trans.position, sPos);
        Gizmos.DrawLine(trans.position, sNeg);

        Vector3 dif = fPos - fNeg;
        Vector3 mid = fNeg + dif * 0.5f;
        Gizmos.color = c;
    }

    /// <summary>
    /// Each carrier type is forwarded as its own collect message, and score is also added to
    /// ScoreCounter directly. Boost values raise the charge up to MaxBoost. EdibleEaten is sent
    /// even when values is null.
    /// </summary>
    public void Eat(ValueCarrier[] values, Vector3 position, Edible.EdibleTypes edible)
    {
        if (IsAlive == false || m_fullyFunctional == false || GameTime.time - m_timeOfSpawn < 0.5f)
            return;

        Animator anim = GetComponentInChildren<Animator>();
        if (anim)
        {
        }

        if (values != null)
        {
            for (int i = 0; i < values.Length; ++i)
            {
                if (values[i] is ScoreCarrier)
                {
                    MessageSystem.Send(Message.ID.CollectScore, new Message.Payload.CollectValue(position, values[i].Value));

                    ScoreCounter.AddScore(values[i].Value);
                }
                else if (values[i] is ExperienceCarrier)
                {
                    MessageSystem.Send(Message.ID.CollectExperience, new Message.Payload.CollectValue(position, values[i].Value));
                }
                else if (values[i] is FoodCarrier)
                {
                    MessageSystem.Send(Message.ID.CollectFood, new Message.Payload.CollectValue(position, values[i].Value));

                }
                else if (values[i] is BoostCarrier)
                {
                    if (m_boost.CurrentBoost <= m_boost.MaxBoost)
                    {
                        m_boost.CurrentBoost += values[i].Value;

                        if (m_boost.CurrentBoost > m_boost.MaxBoost)
                            m_boost.CurrentBoost = m_boost.MaxBoost;

                        if (((BoostCarrier)values[i]).playReplenishParticles)
                        {
                            m_boost.m_showRefillParticles = true;
                        }
                    }
                }
            }
        }

        MessageSystem.Send(Message.ID.EdibleEaten, new Message.Payload.EdibleEaten(edible), false);
    }

    /// <summary>
    /// Picks a random visible fish and waits 10 frames, or resets to identity and checks again next
    /// frame when none are visible. A fish to the left gives a local yaw above 180, which becomes
    /// +60; otherwise the yaw becomes −60. Pitch and roll are zeroed.
    /// </summary>
    IEnumerator HandleFacing()
    {
        StartCoroutine(HandleInterestRotation());

        while (true)
        {
            List<FishLogic> allFish = CollectFish();

            int sleepCount = 1;

            if (allFish.Count > 0)
            {
                int randomFish = UnityEngine.Random.Range(0, allFish.Count);

                Vector3 direction = allFish[randomFish].Transform.position - CurrentPosition;
                direction = transform.InverseTransformDirection(direction);
                Quaternion lookat = Quaternion.LookRotation(direction, Vector3.up);
                Vector3 euler = lookat.eulerAngles;
                euler.x = 0;
                euler.z = 0;
                if (euler.y > 180)
                    euler.y = 60;
                else
                    euler.y = -60;

                m_interestTargetRotation = Quaternion.Euler(euler);

                sleepCount = 10;
            }
            else
            {
                m_interestTargetRotation = Quaternion.identity;
            }

            for (int i = 0; i < sleepCount; i++)
                yield return null;
        }
    }

    /// <summary>
    /// With sk_faceSpeed 10 at 60 frames per second, each frame moves about 17% of the way to the
    /// target rotation.
    /// </summary>
    IEnumerator HandleInterestRotation()
    {
        while (true)
        {
            m_interestRotation = Quaternion.Slerp(m_interestRotation, m_interestTargetRotation, GameTime.deltaTime * sk_faceSpeed);
            yield return null;
        }
    }

    /// <summary>
    /// Works in two passes. Flocks whose centre is within 20 units are kept, then their fish within
    /// 20 units and in front of the shark (local z above 0) are returned. A close fish in a flock
    /// whose centre is farther than 20 units is not returned.
    /// </summary>
    List<FishLogic> CollectFish()
    {
        List<FishFlock> allFishFlocks = GameSingleton<FishManager>.Instance.FishFlock;

        // Max distance the shark is able to see to.
        float maxSqrDistance = sk_interestRadius * sk_interestRadius;

        // First gather spheres that overlap with
        List<FishFlock> flocksInRadius = new List<FishFlock>();
        for (int i = 0; i < allFishFlocks.Count; ++i)
        {
            Vector3 delta = (allFishFlocks[i].Position - CurrentPosition);
            bool bInSqrRadius = delta.sqrMagnitude <= maxSqrDistance;
            if (bInSqrRadius)
            {
                flocksInRadius.Add(allFishFlocks[i]);
            }
        }

        // For the ones that did, find all fish that are within the radius.
        List<FishLogic> inRadius = new List<FishLogic>();
        for (int i = 0; i < flocksInRadius.Count; ++i)
        {
            List<FishLogic> fishInFlock = flocksInRadius[i].Fish;

            for (int j = 0; j < fishInFlock.Count; ++j)
            {
                Vector3 delta = (fishInFlock[j].Transform.position - CurrentPosition);
                bool bInSqrRadius = delta.sqrMagnitude <= maxSqrDistance;

                // Find facing relative to the shark, ignore backwards directions (so values must be more than 0).
                bool bIsFacingForward = false;
                if (bInSqrRadius)
                {
                    Vector3 localSpaceAsVector = this.transform.InverseTransformDirection(delta);
                    bIsFacingForward = localSpaceAsVector.z > 0.0f;
                }

                if (bIsFacingForward)
                    inRadius.Add(fishInFlock[j]);
            }
        }

        return inRadius;
    }

    /// <summary>
    /// After 1.5 seconds, the detached target is placed 30 units behind the target and the detached
    /// look point 60 units behind the look point. WaitToLockShark then runs.
    /// </summary>
    IEnumerator WaitToRotateShark(Action callbackFunction)
    {
        yield return new WaitForSeconds(1.5f);

        DetachedTargetPosition = TargetTransform.position;
        DetachedTargetPosition = TargetTransform.position - TargetTransform.forward * 30;

        DetachedLookatPosition = LookatTransform.position;
        DetachedLookatPosition = LookatTransform.position - LookatTransform.forward * 60;

        StartCoroutine(WaitToLockShark(callbackFunction));
    }

    /// <summary>
    /// After another 0.5 seconds, the detached look point moves 30 units ahead, the shark is locked
    /// and the callback runs.
    /// </summary>
    IEnumerator WaitToLockShark(Action callbackFunction)
    {
        yield return new WaitForSeconds(0.5f);

        DetachedLookatPosition = LookatTransform.position + LookatTransform.forward * 30;

        LockShark();
        callbackFunction();
    }

    IEnumerator WaitToResetShark()
    {
        yield return new WaitForSeconds(0.5f);

    }

    public void LockShark()
    {
        IsDetached = false;
    }

    void UpdateDetached()
    {
    }

    /// <summary>
    /// Clearing m_isAlive first stops Swim and boosts from moving the shark. The slowdown starts
    /// from Speed at this moment. Gibs appear and the mesh is hidden only for the three attacker
    /// names tested; any other name, or a payload that is not a SharkDeath, leaves the mesh
    /// visible.
    /// </summary>
    void TriggerDeathAnimation(Message.ID message, Message.Payload payload)
    {
        m_isAlive = false;
        StartCoroutine(SlowSharkDownOnDeath(Speed));
        DeathStartingTime = GameTime.time;

        DeathStartingSpeed = this.Speed;
        DeathDurationOfSlow = 1.75f;
        m_movementDisabled = true;

        Message.Payload.SharkDeath sharkDeath = payload as Message.Payload.SharkDeath;
        if (sharkDeath != null)
        {
            if (sharkDeath.AttackerName == "Mine")
            {
                GameObject gibs = ObjectPool.Instantiate(m_gibParticleGO);
                gibs.transform.position = this.transform.position;

                //Shark Mesh
                if (m_renderer != null)
                    m_renderer.enabled = false;
            }
            else if (sharkDeath.AttackerName == "Killer Whale")
            {
                GameObject gibs = ObjectPool.Instantiate(m_gibParticleGO);
                gibs.transform.position = this.transform.position;

                //Shark Mesh
                if (m_renderer != null)
                    m_renderer.enabled = false;
            }
            else if(sharkDeath.AttackerName == "Shark")
            {
                GameObject gibs = ObjectPool.Instantiate(m_gibParticleGO);
                gibs.transform.position = this.transform.position;

                //Shark Mesh
                if (m_renderer != null)
                    m_renderer.enabled = false;
            }
        }

        GameSingleton<Gameplay>.Instance.m_sharkDeathPosition = transform.position;
    }

    /// <summary>
    /// Speed drops at startingSpeed/durationOfSlow per second, so 10 over 0.25 seconds is 40 per
    /// second. The last step can leave Speed slightly below zero, and a starting speed of 0 skips
    /// the loop.
    /// </summary>
    IEnumerator SlowSharkDownOnDeath(float startingSpeed, float durationOfSlow = 0.25f)
    {
        while (Speed > 0)
        {
            float amountPerSecond = startingSpeed / durationOfSlow;
            Speed -= (amountPerSecond * GameTime.deltaTime);
            yield return null;
        }
    }

    public void ToggleMovement()
    {
        // Swaps base speed with the cached value, so two calls restore the original. The cache
        // starts at 0, so the first call stops the shark; Update eases toward the swapped speed.
        float speedCache = m_speedCache;

        m_speedCache = m_speed;

        m_speed = speedCache;
        m_speedWhenSlowDown = m_speed;
    }

    public void SlowDown(bool slow)
    {
        if (slow && !m_slowDown)
        {
            // Remembers the speed before the first slow-down so Update can ease back up to it after
            // the slow-down ends.
            m_speedWhenSlowDown = m_speed;
        }

        m_slowDown = slow;
    }

    /// <summary>
    /// Boost stays off until OnFinishedRotating or ToggleSharkFunctionalities(true) turns it back
    /// on. OnStart180 disables it the same way.
    /// </summary>
    void OnNewShark(Message.ID message, Message.Payload payload)
    {
        m_boostEnabled = false;
        CleanupBoost();
    }

    void OnFinishedRotating(Message.ID message, Message.Payload payload)
    {
        m_boostEnabled = true;
    }

    void OnStart180(Message.ID message, Message.Payload payload)
    {
        m_boostEnabled = false;
    }

    /// <summary>
    /// Releases any StopShark or death movement lock.
    /// </summary>
    void OnStartGame(Message.ID message, Message.Payload payload)
    {
        m_movementDisabled = false;
        m_gameStarted = true;
    }

    /// <summary>
    /// Also clears the movement lock.
    /// </summary>
    void OnEndGame(Message.ID message, Message.Payload payload)
    {
        CleanupBoost(false);
        m_gameStarted = m_movementDisabled = false;
    }

    void ReplenishBoost(Message.ID message, Message.Payload payload)
    {
        m_boost.CurrentBoost = m_boost.MaxBoost;
    }

    /// <summary>
    /// While disabled, CanEat and Eat refuse, the boost is off, the mesh is hidden and the
    /// collision detector is toggled off.
    /// </summary>
    public void ToggleSharkFunctionalities(bool enabled)
    {
        m_fullyFunctional = enabled;
        m_boostEnabled = enabled;
        CleanupBoost();
        m_renderer.enabled = enabled;
        m_collisionDetector.Toggle(enabled);
    }

    /// <summary>
    /// Once 60 consecutive frames have moved less than 0.1, the counter is not reset. The reset
    /// message is then sent every frame until the shark moves 0.1 or more in a frame.
    /// </summary>
    void UpdateIsSharkStuck()
    {
        // Validate velocity.
        if (m_distanceOverFrame < 0.1f)
            m_framesAtZeroVelocityCounter++;
        else
            m_framesAtZeroVelocityCounter = 0;

        if (m_framesAtZeroVelocityCounter >= sk_numFramesAtZeroVelocityBeforeAction)
        {
            MessageSystem.Send(Message.ID.TriggerOutOfBoundsReset);
        }
    }
}
