/*
 * Drives a swimming shark's procedural body motion and its triggered Animator clips. A coroutine
 * loop samples the object's rotation every m_updateDirectionTimer seconds. It turns each yaw
 * change, or a small back-and-forth wag when the shark turns less than that, into a delta and
 * keeps one delta per movement bone. LateUpdate then bends each bone toward its own sample, so the
 * newest change sits at the first bone and older ones trail behind it. Swipes, the app button or N
 * key, and messages such as boost, death and stop start clips through SharkMechanimController and
 * switch the procedural motion off and back on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SharkAnimationController : MonoBehaviour
{
    [SerializeField]
    [Tooltip("A reference for the shark Mechanim controller, which controls triggering all baked animations.")]
    private GameObject m_animatorGO;

    /// <summary>
    /// Degrees of wag per step of m_motionCounter before halving: the counter swings between -2 and
    /// 2, so the default 10 gives an idle yaw wag of at most 2 × 10 × 0.5 = 10 degrees.
    /// </summary>
    [Range(0, 10)]
    [SerializeField]
    private float m_motionStep = 10f;

    [Range(0, 10)]
    [Tooltip("How quickly the motionstep dampens")]
    [SerializeField]
    private float m_motionStepDampening = 3f;

    /// <summary>
    /// Seconds between rotation samples, and also the time each bone takes to blend from its
    /// previous sample to its current one.
    /// </summary>
    [SerializeField]
    private float m_updateDirectionTimer = 0.1f;

    /// <summary>
    /// Yaw changes beyond this many degrees are treated as wrapping past 0/360 and shifted by 360,
    /// and the sampled yaw change is then clamped to plus or minus this value.
    /// </summary>
    [SerializeField]
    private float m_movementClampAngle = 25f;

    /// <summary>
    /// Length of the ray cast ahead of the shark before a requested 180 turn; a first hit tagged
    /// OutOfBounds or Environment within it means the turn clip is not played.
    /// </summary>
    [SerializeField]
    private float m_180AnimDistance = 50f;

    [SerializeField]
    [Tooltip("The Transform for the Selected shark animation bubbles.")]
    private ParticleSystem m_selectedSharkBubbleSystem;

    [SerializeField]
    [Tooltip("The amount of time between 180 turns.")]
    private float m_180IntervalDelay = 1f;

    /// <summary>
    /// Its length sets how long the tail stays masked after a boost ends; without a clip the wait
    /// is 0.5 seconds.
    /// </summary>
    [SerializeField]
    private AnimationClip m_exitBoostAnim;

    /// <summary>
    /// Assigned in Perform180Turn but never read; the 180 interval delay is not
    /// enforced here.
    /// </summary>
    private float m_180LastTime = 0f;

    private float m_boostLastTime = 0f;

    private float m_rigidity = 1f;

    private float m_scaleFactor = 1f;

    /// <summary>
    /// With m_direction, forms an oscillator stepped once per sample: starting at 0 it runs 1, 2,
    /// 1, 0, -1, -2, -1, 0, 1 and so on, because the direction flips whenever the value leaves
    /// -1..1.
    /// </summary>
    private int m_motionCounter = 0;

    private SharkMechanimController m_mechController;

    private Animator m_animator;

    /// <summary>
    /// Local rotation captured when a 180 turn starts; OnFinishedRotatingShark sets the final
    /// facing from it, so it must be set before that message arrives.
    /// </summary>
    private Quaternion m_preTurnRotation;

    /// <summary>
    /// Seconds since the last sample; divided by m_updateDirectionTimer it gives the bones' blend
    /// factor.
    /// </summary>
    private float m_tailUpdateTimer = 0f;

    /// <summary>
    /// Set during boosts and stops; it halts bone updates even while m_enableAnimation is true, so
    /// the tail can be held still while sampling has already resumed.
    /// </summary>
    private bool m_maskTailAnimation = false;

    /// <summary>
    /// True from a press until its release or until a roll finishes, so a drag that is still held
    /// cannot start a second roll.
    /// </summary>
    private bool m_deviceTouched = false;

    private bool m_rollingAnimation = false;

    private bool m_turn180Anim = false;

    /// <summary>
    /// Records which input started the current touch, so the release is read from the same source.
    /// </summary>
    private bool m_usingDaydream = false;

    private bool m_cleanupBoost = false;

    /// <summary>
    /// Last value given to StopShark; OnBoostFinished uses it to cancel running coroutines before
    /// restarting sampling.
    /// </summary>
    private bool m_stop = false;

    /// <summary>
    /// Handle of the pending unmask after a boost, so a new boost can cancel it before it unmasks
    /// the tail mid-boost.
    /// </summary>
    private Coroutine m_waitForBoostCoroutine;

    /// <summary>
    /// While true, StopShark messages are ignored, so only UpgradingShark messages control the stop
    /// state.
    /// </summary>
    private bool m_upgradingShark = false;

    private DataRef<Shark> m_shark = new DataRef<Shark>();

    /// <summary>
    /// Order matters: index 0 receives the newest sample plus the shark's InterestRotation, each
    /// later bone an older sample, and index 1 also drives the pectoral fins.
    /// </summary>
    [SerializeField]
    private List<Bone> m_movementBones = new List<Bone>();

    /// <summary>
    /// Fin bones are bent together with movement bone 1, about their own right axis instead of up.
    /// </summary>
    [SerializeField]
    private List<Bone> m_pectoralBones = new List<Bone>();

    private Vector3 m_previousSharkRotation = Vector3.zero;

    private Vector3 m_currentSharkRotation = Vector3.zero;

    /// <summary>
    /// Rotation history, at most one entry per movement bone, newest last;
    /// m_previousChangeInRotationList is its copy from just before the latest sample and gives each
    /// bone its blend start.
    /// </summary>
    private List<Vector3> m_changeInRotationList = new List<Vector3>();

    private List<Vector3> m_previousChangeInRotationList = new List<Vector3>();

    private int m_direction = 1;

    /// <summary>
    /// Gates both procedural bone motion and whether HandleRotationChange schedules the next
    /// sample; clips that take over the body set it false, and whoever re-enables it must call
    /// HandleRotationChange to restart the loop.
    /// </summary>
    private bool m_enableAnimation = true;

    /// <summary>
    /// Where the current press began, in screen pixels for the mouse or touchpad coordinates for
    /// GvrController; swipe distance and direction are measured from it.
    /// </summary>
    private Vector2 m_firstTouchPosition = Vector2.zero;

    public SharkMechanimController MechController
    {
        get
        {
            return m_mechController;
        }
    }

    public ParticleSystem SelectedSharkBubbleSystem
    {
        get
        {
            return m_selectedSharkBubbleSystem;
        }
    }

    public bool RollingAnimation
    {
        get
        {
            return m_rollingAnimation;
        }
    }

    public bool Turn180Anim
    {
        get
        {
            return m_turn180Anim;
        }
    }

    [System.Serializable]
    private class Bone
    {
        [SerializeField]
        [Tooltip("The transform of the bone.")]
        private Transform m_transform;

        [SerializeField]
        private bool m_inverseRotation = false;

        [Tooltip("The rigidity of the bone in the Y axis while the shark is swimming left to right (0 = loose, 5 = rigid)")]
        [Range(0, 5)]
        [SerializeField]
        private int m_horizontalRigidity = 5;


        [SerializeField]
        [Range(0, 5)]
        [Tooltip("The rigidity of the bone in the Y axis while the shark is swimming left to right (0 = loose, 5 = rigid)")]
        private int m_verticalRigidity = 5;

        public Transform Transform
        {
            get
            {
                return m_transform;
            }
        }

        /// <summary>
        /// Inverted into a multiplier for the sampled yaw: 5 gives 0, so the bone never bends, and
        /// 0 gives 5 times the sample; whole-number multipliers keep wrapped angles equivalent,
        /// e.g. 355° × 2 = 710°, the same rotation as -10°.
        /// </summary>
        public float HorizontalRigidity
        {
            get
            {
                return 5 - m_horizontalRigidity;
            }
        }

        /// <summary>
        /// The same inversion for the pitch sample: 5 gives 0 and 0 gives 5.
        /// </summary>
        public float VerticalRigidity
        {
            get
            {
                return 5 - m_verticalRigidity;
            }
        }

        public bool InverseRotation
        {
            get
            {
                return m_inverseRotation;
            }
        }

        public Quaternion StartLocalRotation
        {
            get;
            set;
        }

        public Quaternion StartWorldRotation
        {
            get;
            set;
        }

        /// <summary>
        /// World up, right and forward expressed in the bone's local space at its Start pose; Up is
        /// the bending axis for movement bones and Right for fins.
        /// </summary>
        public Vector3 Up
        {
            get;
            set;
        }

        public Vector3 Right
        {
            get;
            set;
        }

        public Vector3 Forward
        {
            get;
            set;
        }

        public Vector3 PreviousRotationVector
        {
            get;
            set;
        }

        public Quaternion PreviousWorldRotation
        {
            get;
            set;
        }

        public Quaternion PreviousLocalRotation
        {
            get;
            set;
        }

        public Vector3 PreviousLocalEulerRotation
        {
            get;
            set;
        }
    }

    private void Start()
    {
        MessageSystem.Receive<Message.Action>(Message.ID.CollectFood, new Message.Action(OnCollectFood));
        MessageSystem.Receive<Message.Action>(Message.ID.DisplayDamage, new Message.Action(OnDisplayDamage));
        MessageSystem.Receive<Message.Action>(Message.ID.Poison, new Message.Action(OnPoison));
        MessageSystem.Receive<Message.Action>(Message.ID.SharkDeath, new Message.Action(OnSharkDeath));
        MessageSystem.Receive<Message.Action>(Message.ID.Boost, new Message.Action(OnBoost));
        MessageSystem.Receive<Message.Action>(Message.ID.BoostFinished, new Message.Action(OnBoostFinished));
        MessageSystem.Receive<Message.Action>(Message.ID.FinishedRotatingShark, new Message.Action(OnFinishedRotatingShark));
        MessageSystem.Receive<Message.Action>(Message.ID.StopShark, new Message.Action(OnStopShark));
        MessageSystem.Receive<Message.Action>(Message.ID.UpgradingShark, new Message.Action(OnUpgradingShark));
        MessageSystem.Receive<Message.Action>(Message.ID.EndGame, new Message.Action(OnEndGame));
        MessageSystem.Receive<Message.Action>(Message.ID.Force180Rotation, new Message.Action(Requested180Turn));

        // Captures each bone's rest pose; every procedural rotation is applied on top of
        // StartLocalRotation, so this must run before bones are first animated.
        for (int i = 0; i < m_movementBones.Count; i++)
        {
            m_movementBones[i].StartLocalRotation = m_movementBones[i].Transform.localRotation;
            m_movementBones[i].StartWorldRotation = m_movementBones[i].Transform.rotation;
            m_movementBones[i].PreviousRotationVector = m_movementBones[i].StartLocalRotation.eulerAngles;
            m_movementBones[i].Up = (m_movementBones[i].Transform.InverseTransformDirection(Vector3.up));
            m_movementBones[i].Right = (m_movementBones[i].Transform.InverseTransformDirection(Vector3.right));
            m_movementBones[i].Forward = (m_movementBones[i].Transform.InverseTransformDirection(Vector3.forward));
        }

        for (int i = 0; i < m_pectoralBones.Count; i++)
        {
            m_pectoralBones[i].StartLocalRotation = m_pectoralBones[i].Transform.localRotation;
            m_pectoralBones[i].StartWorldRotation = m_pectoralBones[i].Transform.rotation;
            m_pectoralBones[i].PreviousRotationVector = m_pectoralBones[i].StartLocalRotation.eulerAngles;
            m_pectoralBones[i].Up = (m_pectoralBones[i].Transform.InverseTransformDirection(Vector3.up));
            m_pectoralBones[i].Right = (m_pectoralBones[i].Transform.InverseTransformDirection(Vector3.right));
            m_pectoralBones[i].Forward = (m_pectoralBones[i].Transform.InverseTransformDirection(Vector3.forward));
        }

        // Seeds both histories with one zero change per movement bone, so HandleBodyAnimation's
        // count check passes at once and bones hold their rest pose until real samples arrive,
        // apart from bone 0's InterestRotation blend.
        for (int i = 0; i < m_movementBones.Count; i++)
        {
            m_changeInRotationList.Add(Vector3.zero);
            m_previousChangeInRotationList.Add(Vector3.zero);
        }

        // Starts the sampling loop; it continues only while m_enableAnimation stays true.
        StartCoroutine(WaitForUpdateRotationChange());

        // Until this lookup succeeds MechController is null, and the callers that check it skip
        // their clips.
        if(m_animatorGO)
        {
            m_mechController = m_animatorGO.GetComponent<SharkMechanimController>();
        }
    }

    void OnDestroy()
    {
        MessageSystem.StopReceiving<Message.Action>(Message.ID.CollectFood, new Message.Action(OnCollectFood));
        MessageSystem.StopReceiving<Message.Action>(Message.ID.DisplayDamage, new Message.Action(OnDisplayDamage));
        MessageSystem.StopReceiving<Message.Action>(Message.ID.Poison, new Message.Action(OnPoison));
        MessageSystem.StopReceiving<Message.Action>(Message.ID.SharkDeath, new Message.Action(OnSharkDeath));
        MessageSystem.StopReceiving<Message.Action>(Message.ID.Boost, new Message.Action(OnBoost));
        MessageSystem.StopReceiving<Message.Action>(Message.ID.BoostFinished, new Message.Action(OnBoostFinished));
        MessageSystem.StopReceiving<Message.Action>(Message.ID.FinishedRotatingShark, new Message.Action(OnFinishedRotatingShark));
        MessageSystem.StopReceiving<Message.Action>(Message.ID.StopShark, new Message.Action(OnStopShark));
        MessageSystem.StopReceiving<Message.Action>(Message.ID.UpgradingShark, new Message.Action(OnUpgradingShark));
        MessageSystem.StopReceiving<Message.Action>(Message.ID.EndGame, new Message.Action(OnEndGame));
        MessageSystem.StopReceiving<Message.Action>(Message.ID.Force180Rotation, new Message.Action(Requested180Turn));
    }

    /// <summary>
    /// Runs after the Animator has posed the skeleton for the frame, so while procedural motion is
    /// enabled the bone rotations written here replace the animated ones for those bones.
    /// </summary>
    private void LateUpdate()
    {
        // Bones are updated before input is read, so a roll or turn started below shows on the
        // bones from the next frame.
        HandleBodyAnimation();

        UpdateSwipeAnimations();

        UpdateTurn180();
    }

    private void UpdateSwipeAnimations()
    {
        if (MainGame.Instance.CurrentState != MainGame.GameState.InGame)
        {
            return;
        }

        if (!m_shark.IsValid)
        {
            return;
        }

        if (m_turn180Anim || m_shark.Data.Boosting || m_shark.Data.BoostAnim)
        {
            return;
        }

        // wait for idle state
        if (m_rollingAnimation && MechController && MechController.IsInIdle())
        {
            m_enableAnimation = true;
            m_rollingAnimation = false;
            m_deviceTouched = false;
            HandleRotationChange();
        }

        // A mouse press takes priority over a touchpad press in the same frame.
        if (Input.GetMouseButtonDown(0))
        {
            m_usingDaydream = false;
            m_deviceTouched = true;
            m_firstTouchPosition = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        }
        else if (GvrController.TouchDown)
        {
            m_usingDaydream = true;
            m_deviceTouched = true;
            m_firstTouchPosition = GvrController.TouchPos;
        }

        if (m_usingDaydream && GvrController.TouchUp)
        {
            m_deviceTouched = false;
        }
        else if (!m_usingDaydream && Input.GetMouseButtonUp(0))
        {
            m_deviceTouched = false;
        }

        // Example: a mouse drag from (100,100) to (130,160) covers √(30²+60²) ≈ 67 pixels, past
        // the 50 threshold; its direction (0.45, 0.89) has the larger y part, so it counts as
        // vertical.
        if (m_deviceTouched && !m_rollingAnimation)
        {
            // Find out if we moved enough to play a swipe animation
            float distance = 0f;
            float minimumDistance = 0f;

            if (m_usingDaydream)
            {
                distance = (GvrController.TouchPos - m_firstTouchPosition).magnitude;
                minimumDistance = 0.25f;
            }
            else
            {
                distance = (new Vector2(Input.mousePosition.x, Input.mousePosition.y) - m_firstTouchPosition).magnitude;
                minimumDistance = 50f;
            }

            // Set animations based on swipe direction
            if (distance > minimumDistance)
            {
                Vector2 deltaDir;

                if (m_usingDaydream)
                {
                    deltaDir = (GvrController.TouchPos - m_firstTouchPosition).normalized;
                }
                else
                {
                    deltaDir = (new Vector2(Input.mousePosition.x, Input.mousePosition.y) - m_firstTouchPosition).normalized;
                }

                float absX = deltaDir.x < 0f ? deltaDir.x * -1f : deltaDir.x;
                float absY = deltaDir.y < 0f ? deltaDir.y * -1f : deltaDir.y;

                // Ties go to horizontal; a clip starts only when the clip controller is idle, so
                // this check repeats each frame while the finger is held until it is.
                if (absX >= absY) // Swipe hoizontally
                {
                    // For the mouse, screen x grows to the right, so a rightward drag plays
                    // RollRight.
                    if (deltaDir.x > 0f)
                    {
                        if (MechController && MechController.IsInIdle())
                        {
                            m_enableAnimation = false;
                            m_rollingAnimation = true;
                            MechController.PlayOverride("RollRight");
                            SFXSystem.Send(SFXSystem.AudioCue.Acrobatics); 
                        }
                    }
                    else
                    {
                        if (MechController && MechController.IsInIdle())
                        {
                            m_enableAnimation = false;
                            m_rollingAnimation = true;
                            MechController.PlayOverride("RollLeft");
                            SFXSystem.Send(SFXSystem.AudioCue.Acrobatics);
                        }
                    }
                }
                else // Swipe vertically
                {
                    // Either vertical direction plays RollBack.
                    if (deltaDir.y > 0f)
                    {
                        if (MechController && MechController.IsInIdle())
                        {
                            m_enableAnimation = false;
                            m_rollingAnimation = true;
                            MechController.PlayOverride("RollBack");
                            SFXSystem.Send(SFXSystem.AudioCue.Acrobatics);
                        }
                    }
                    else
                    {
                        if (MechController && MechController.IsInIdle())
                        {
                            m_enableAnimation = false;
                            m_rollingAnimation = true;
                            MechController.PlayOverride("RollBack");
                            SFXSystem.Send(SFXSystem.AudioCue.Acrobatics);
                        }
                    }
                }
            }
        }
    }

    private void UpdateTurn180()
    {
        if (!m_shark.IsValid)
        {
            return;
        }

        // Turning animation
        if (!m_rollingAnimation && !m_turn180Anim && !m_shark.Data.Boosting)
        {
            if (GvrController.AppButtonUp || Input.GetKeyUp(KeyCode.N))
            {
                bool pathClear = true;

                if (m_shark.IsValid)
                {
                    RaycastHit hit = new RaycastHit();

                    Vector3 forward = Camera.main.transform.forward;

                    // The ray follows the main camera's facing and starts 5 units ahead of the
                    // shark, so with the default 50 it covers points 5 to 55 units ahead.
                    Vector3 position = m_shark.Data.transform.position + (forward * 5f);

                    Ray ray = new Ray(position, forward);

                    if (Physics.Raycast(ray, out hit, m_180AnimDistance))
                    {
                        // Only the first hit is checked; other tags leave pathClear true.
                        if (hit.collider.gameObject.tag == "OutOfBounds" || hit.collider.gameObject.tag == "Environment")
                        {
                            pathClear = false;
                        }
                    }
                }

                // A clear path still needs an idle clip controller; otherwise the request is
                // dropped until the next press.
                if (pathClear)
                {
                    if (m_mechController && MechController.IsInIdle())
                    {
                        Perform180Turn();
                    }
                }
                else
                {
                    // When the path is not clear, no clip plays: the turn flag is set and
                    // Finished180Animation is sent straight away.
                    m_turn180Anim = true;
                    MessageSystem.Send(Message.ID.Finished180Animation);
                }
            }
        }
    }

    /// <summary>
    /// Starts the 180 clip and suspends procedural motion; OnFinishedRotatingShark later applies
    /// the actual half turn to the transform and restores motion. Requested180Turn calls this
    /// without the idle or raycast checks.
    /// </summary>
    private void Perform180Turn()
    {
        m_preTurnRotation = transform.localRotation;
        m_180LastTime = GameTime.time;
        m_turn180Anim = true;
        m_enableAnimation = false;
        m_mechController.PlayOverride("180");

        MessageSystem.Send(Message.ID.Start180Animation);
    }

    /// <summary>
    /// Each frame bends every movement bone from the rotation built from its previous sample toward
    /// the one built from its current sample, both applied on top of its rest pose.
    /// </summary>
    private void HandleBodyAnimation()
    {
        // Update bone rotations
        if (m_enableAnimation && !m_maskTailAnimation)
        {
            m_tailUpdateTimer += GameTime.deltaTime;

            // Goes from 0 to 1 over one sample interval; Quaternion.Slerp clamps it, so bones hold
            // the current sample once it passes 1. Example: 0.05 s into a 0.1 s interval gives
            // 0.5, halfway.
            float lerpTime = (m_tailUpdateTimer / m_updateDirectionTimer);

            for (int i = 0; i < m_changeInRotationList.Count; i++)
            {
                // After ResetTailAnimation the previous list can hold one fewer entry than the
                // current one until the history is full again, and bones are left alone until
                // then.
                if (m_previousChangeInRotationList.Count < m_changeInRotationList.Count)
                {
                    return;
                }

                // Reads the history from the newest end: with 4 bones, bone 0 uses entry 3 and
                // bone 3 uses entry 0, so each change reaches the next bone one interval later.
                int position = m_changeInRotationList.Count - 1 - i;

                // Yaw is scaled by horizontal rigidity and pitch by vertical rigidity, with the
                // sign flipped for inverse bones.
                Vector3 previousChange = m_previousChangeInRotationList[position] * (m_movementBones[i].InverseRotation == true ? -1f : 1f);
                previousChange.y *= m_movementBones[i].HorizontalRigidity;
                previousChange.x *= m_movementBones[i].VerticalRigidity;

                Vector3 currentChange = m_changeInRotationList[position] * (m_movementBones[i].InverseRotation == true ? -1f : 1f);
                currentChange.y *= m_movementBones[i].HorizontalRigidity;
                currentChange.x *= m_movementBones[i].VerticalRigidity;

                // Yaw turns about the bone's captured up axis, and pitch about local forward with
                // its sign negated.
                Quaternion previousRotation = m_movementBones[i].StartLocalRotation * Quaternion.AngleAxis(previousChange.y, m_movementBones[i].Up) *
                                              Quaternion.AngleAxis(-previousChange.x, Vector3.forward);
                Quaternion currRotation = m_movementBones[i].StartLocalRotation * Quaternion.AngleAxis(currentChange.y, m_movementBones[i].Up) *
                                              Quaternion.AngleAxis(-currentChange.x, Vector3.forward);

                // Override spine rotation to look in direction of shark controls
                if ((i == 0) && m_shark.IsValid)
                {
                    // The first bone blends a fixed 75% toward its current rotation combined with
                    // the shark's InterestRotation, ignoring the interval timer.
                    m_movementBones[i].Transform.localRotation = Quaternion.Slerp(previousRotation, (currRotation * m_shark.Data.InterestRotation), 0.75f);
                }
                else
                {
                    m_movementBones[i].Transform.localRotation = Quaternion.Slerp(previousRotation, currRotation, lerpTime);
                }

                if (i == 1)
                {
                    // Update fin rotations
                    foreach (Bone bone in m_pectoralBones)
                    {
                        // Fins use bone 1's history entry with five times the rigidity multiplier,
                        // so an inspector rigidity of 4 gives 5 times the sample.
                        Vector3 finPreviousChange = m_previousChangeInRotationList[position] * (bone.InverseRotation == true ? -1f : 1f);
                        finPreviousChange.y *= bone.HorizontalRigidity * 5f;
                        finPreviousChange.x *= bone.VerticalRigidity * 5f;

                        Vector3 finCurrentChange = m_changeInRotationList[position] * (bone.InverseRotation == true ? -1f : 1f);
                        finCurrentChange.y *= bone.HorizontalRigidity * 5f;
                        finCurrentChange.x *= bone.VerticalRigidity * 5f;

                        Quaternion finPreviousRotation = bone.StartLocalRotation * Quaternion.AngleAxis(finPreviousChange.y, bone.Right) *
                                              Quaternion.AngleAxis(-finPreviousChange.x, Vector3.forward);
                        Quaternion finCurrRotation = bone.StartLocalRotation * Quaternion.AngleAxis(finCurrentChange.y, bone.Right) *
                                              Quaternion.AngleAxis(-finCurrentChange.x, Vector3.forward);

                        bone.Transform.localRotation = Quaternion.Slerp(finPreviousRotation, finCurrRotation, lerpTime);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Takes one rotation sample, converts it to a change, pushes it into the history and schedules
    /// the next sample. When the history is short, as after ResetTailAnimation, it calls itself at
    /// once until there is one entry per movement bone; those extra samples in the same frame see
    /// no new rotation, so they carry only the wag.
    /// </summary>
    private void HandleRotationChange()
    {
        if (!m_shark.IsValid)
        {
            // With no shark the history is not changed, so whatever its count the next sample
            // waits for the interval.
            if (m_enableAnimation)
            {
                StartCoroutine(WaitForUpdateRotationChange());
            }

            return;
        }
        
        m_previousSharkRotation = m_currentSharkRotation;

        m_currentSharkRotation = transform.eulerAngles;

        // Example: yaw 350 then 5 gives -345, which is below -25, so 360 is added for 15, a real
        // 15-degree turn.
        Vector3 deltaRotation = m_currentSharkRotation - m_previousSharkRotation;

        if (deltaRotation.y > m_movementClampAngle)
        {
            deltaRotation.y -= 360;
        }
        else if (deltaRotation.y < -m_movementClampAngle)
        {
            deltaRotation.y += 360;
        }

        // Adding or subtracting 360 does not change the rotation an angle gives, and
        // updateRotation uses deltaRotation.x directly, so these steps do not alter the result.
        if (deltaRotation.x > m_movementClampAngle)
        {
            deltaRotation.x += 360;
        }
        else if (deltaRotation.x < -m_movementClampAngle)
        {
            deltaRotation.x -= 360;
        }

         // Advances the wag oscillator once per sample, including the immediate refill samples.
         m_motionCounter += (1 * m_direction);

        if (m_motionCounter > 1 || m_motionCounter < -1)
        {
            m_direction *= -1;
        }

        Vector3 clampedRotationVector = new Vector3(
            Mathf.Clamp(deltaRotation.x, -m_movementClampAngle, m_movementClampAngle), 
            Mathf.Clamp(deltaRotation.y, -m_movementClampAngle, m_movementClampAngle),
            deltaRotation.z);

        // The synthetic wag is counter × m_motionStep, halved with the rest of the vector on the
        // next line; with the default 10 that gives -10, -5, 0, 5 or 10 degrees.
        Vector3 finalChange = new Vector3(deltaRotation.x, m_motionCounter * m_motionStep, deltaRotation.z);

        finalChange = finalChange * 0.5f;

        Vector3 finalRotationVec = clampedRotationVector;

        // The real turn wins unless it is strictly smaller in size than the wag. Example: a 15°
        // turn against a 5° wag keeps 15, straight swimming (0°) against a 5° wag uses 5, and
        // against a 0 wag it stays 0.
        if (IsCloserToZero(clampedRotationVector.y, finalChange.y)) 
        {
            finalRotationVec = finalChange;
        }
      
        // Combines yaw about world up with the unscaled pitch change; eulerAngles returns angles
        // in 0..360, so a -5 yaw is stored as 355.
        Quaternion updateRotation = Quaternion.AngleAxis(finalRotationVec.y, Vector3.up) * Quaternion.AngleAxis(deltaRotation.x, Vector3.right);

        Vector3 finalRotation = updateRotation.eulerAngles;

        // Snapshots the history before appending, so each bone's previous entry is exactly the
        // value it held before this sample.
        m_previousChangeInRotationList.Clear();

        foreach (Vector3 rotation in m_changeInRotationList)
        {
            m_previousChangeInRotationList.Add(rotation);
        }

        m_changeInRotationList.Add(finalRotation);

        // Keeps one entry per movement bone by dropping the oldest.
        if (m_changeInRotationList.Count > m_movementBones.Count)
        {
            m_changeInRotationList.RemoveAt(0);
        }

        // Restarts the bones' blend toward the new samples.
        m_tailUpdateTimer = 0f;
        
        // Sampling continues only while procedural motion is enabled; otherwise the loop ends here
        // and must be restarted by a later call.
        if (m_enableAnimation)
        {
            if (m_changeInRotationList.Count >= m_movementBones.Count)
            {
                StartCoroutine(WaitForUpdateRotationChange());
            }
            else
            {
                HandleRotationChange();
            }
        }
    }

    /// <summary>
    /// One step of the sampling loop; WaitForSeconds waits in scaled game time.
    /// </summary>
    private IEnumerator WaitForUpdateRotationChange()
    {
        yield return new WaitForSeconds(m_updateDirectionTimer);

        HandleRotationChange();
    }

    /// <summary>
    /// Unmasks the tail once the exit clip has had time to play; OnBoost stops it if a new boost
    /// starts first.
    /// </summary>
    private IEnumerator WaitForBoostFinished()
    {
        if (m_exitBoostAnim != null)
        {
            yield return new WaitForSeconds(m_exitBoostAnim.length);
        }
        else
        {
            yield return new WaitForSeconds(0.5f);
        }
        
        m_maskTailAnimation = false;
    }

    /// <summary>
    /// Bite and damage clips play only when no tracked clip is active, so they do not interrupt
    /// rolls, turns or boosts.
    /// </summary>
    private void OnCollectFood(Message.ID message, Message.Payload payload)
    {
        if (m_mechController)
        {
            m_mechController.PlayIfInactive("Bite");
        }
    }

    private void Requested180Turn(Message.ID message, Message.Payload payload)
    {
        Perform180Turn();
    }

    private void OnDisplayDamage(Message.ID message, Message.Payload payload)
    {
        if (m_mechController)
        {
            m_mechController.PlayIfInactive("TakeDamage");
        }
    }

    private void OnPoison(Message.ID message, Message.Payload payload)
    {
        if (m_mechController)
        {
            m_mechController.PlayIfInactive("TakeDamage");
        }
    }

    /// <summary>
    /// Death disables procedural motion and clears the history without restarting sampling; the
    /// clip controller refuses later overrides while Death is its current clip.
    /// </summary>
    private void OnSharkDeath(Message.ID message, Message.Payload payload)
    {
        if (m_mechController)
        {
            m_mechController.PlayOverride("Death");
        }
        
        m_enableAnimation = false;
        ResetTailAnimation();
    }

    /// <summary>
    /// The tail is masked and motion disabled only when a clip controller exists; the pending
    /// unmask from an earlier boost is cancelled either way.
    /// </summary>
    private void OnBoost(Message.ID message, Message.Payload payload)
    {
        if (m_mechController)
        {
            m_enableAnimation = false;
            m_maskTailAnimation = true;
            m_mechController.PlayOverride("BoostCharge");
        }

        if (m_waitForBoostCoroutine != null)
        {
            StopCoroutine(m_waitForBoostCoroutine);
        }

        m_cleanupBoost = true;
    }

    /// <summary>
    /// Order matters: the history is cleared and, when stopped, every coroutine including sampling
    /// loops is cancelled before HandleRotationChange refills the history and starts one new loop;
    /// the tail stays masked until WaitForBoostFinished ends.
    /// </summary>
    private void OnBoostFinished(Message.ID message, Message.Payload payload)
    {
        if (MechController)
        {
            MechController.PlayOverride("ExitBoost");
        }

        ResetTailAnimation();

        if (m_stop)
        {
            StopAllCoroutines();
        }

        m_enableAnimation = true;
        HandleRotationChange();
        m_waitForBoostCoroutine = StartCoroutine(WaitForBoostFinished());
    }

    /// <summary>
    /// Applies the half turn the clip showed by turning the saved pre-turn local rotation 180°
    /// about its own up axis, so rotation made during the clip does not carry into the result; the
    /// history is cleared so bones refill from samples taken after the flip.
    /// </summary>
    private void OnFinishedRotatingShark(Message.ID message, Message.Payload payload)
    {
        transform.localRotation = m_preTurnRotation * Quaternion.AngleAxis(180, Vector3.up);
        m_turn180Anim = false;
        m_enableAnimation = true;
        ResetTailAnimation();
        HandleRotationChange();
    }

    private void OnStopShark(Message.ID message, Message.Payload payload)
    {
        if (m_upgradingShark)
        {
            return;
        }

        // The payload must be a BooleanPayload, or the cast throws.
        StopShark(((Message.Payload.BooleanPayload)payload).boolean);
    }

    private void OnUpgradingShark(Message.ID message, Message.Payload payload)
    {
        m_upgradingShark = ((Message.Payload.BooleanPayload)payload).boolean;

        StopShark(m_upgradingShark);
    }

    /// <summary>
    /// Stopping masks the tail; releasing restarts the sampling loop afresh and unmasks it.
    /// </summary>
    private void StopShark(bool stop)
    {
        // Stopping leaves a pending sampling step to run once: that HandleRotationChange sees
        // motion disabled and schedules nothing further.
        m_stop = stop;
        if (m_stop)
        {
            m_enableAnimation = false;
            m_maskTailAnimation = true;
            m_tailUpdateTimer = 0f;
        }
        else
        {
            // Also cancels a pending boost unmask, so the tail is unmasked here rather than later.
            StopAllCoroutines();
            m_enableAnimation = true;
            m_maskTailAnimation = false;
            HandleRotationChange();
        }
    }

    /// <summary>
    /// Clears the stop and mask flags without calling HandleRotationChange, so sampling resumes
    /// only if a loop step is still pending or another handler restarts it.
    /// </summary>
    private void OnEndGame(Message.ID message, Message.Payload payload)
    {
        m_stop = false;
        m_enableAnimation = true;
        m_maskTailAnimation = false;
        m_tailUpdateTimer = 0f;
    }

    void OnDrawGizmos()
    {
        // Draws white lines linking consecutive movement bones, offset 3 units up.
        for (int i = 1; i < m_movementBones.Count; i++)
        {
            Gizmos.color = Color.white;
            Gizmos.DrawLine(m_movementBones[i].Transform.position + (Vector3.up * 3f), m_movementBones[i - 1].Transform.position + (Vector3.up * 3f));
        }
    }

    /// <summary>
    /// Returns true only when a is strictly smaller in size than b; equal sizes such as (-5, 5)
    /// return false.
    /// </summary>
    private bool IsCloserToZero(float a, float b)
    {
        float absA = a;
        float absB = b;

        if (absA < 0f)
        {
            absA = absA * -1f;
        }

        if (absB < 0f)
        {
            absB = absB * -1f;
        }

        if (absA < absB)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Leaves the bones untouched until HandleRotationChange, called with motion enabled, refills
    /// the history.
    /// </summary>
    public void ResetTailAnimation()
    {
        m_changeInRotationList.Clear();
        m_previousChangeInRotationList.Clear();
    }
}
