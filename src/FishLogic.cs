/*
 * Runs one fish. The constructor turns the Fish data's idle, fleeing and attacking specs into
 * behaviour arrays, and all of those behaviours write into one shared target transform. SetState
 * stops the old state's behaviours, starts the new ones, and switches the collision collider, the
 * rigidbody and the flock bounds to match. Each frame the manager calls FishUpdate so the
 * behaviours move the target, then MainUpdate to copy that pose onto the Unity transform and
 * report it to the flock, then UpdateEating to test the shark's eat radius. RootTransform must be
 * set before Init, which records the starting pose and resets the fish to Idle.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Initialised when the fish is created.
/// Behaviours are initialised after that, accumulating
/// changes to Transform for use in the main update
/// in the manager later.
/// </summary>
public class FishLogic
{
    /// <summary>
    /// Set when the shark eats the fish and cleared by Reset. While it is true IsActive is false,
    /// so the manager stops updating this fish.
    /// </summary>
    private bool m_eaten;
    private FishFlock m_flock;
    #region Behaviours
    /// <summary>
    /// Behaviours of the current state. This is null when that state has no list, such as
    /// State.None, because the constructor fills only the idle, fleeing and attacking slots.
    /// </summary>
    private IFishBehaviour[] m_currentBehaviours;
    /// <summary>
    /// Indexed by (int)Fish.State; slots for states with no behaviour list stay null.
    /// </summary>
    private IFishBehaviour[][] m_behaviours = new IFishBehaviour[(int)Fish.State.MAX][];
    private object m_behaviourLock = new object(); // this may not be necessary
    #endregion
    private bool m_initialised;
    private Fish.State m_state;
    private Animation m_animation;
    private Transform m_rootTransform;
    private bool m_animActive = true;
    /// <summary>
    /// Set by FishUpdate and cleared by Reset, so UpdateEating only tests a fish that has run at
    /// least one behaviour update since its last reset.
    /// </summary>
    private bool m_isValid;

    private bool m_isUsingFlockDistance;

    /// <summary>
    /// FishLogicHelper gives every fish of the flock this same reference object, so changing its
    /// Data reaches them all.
    /// </summary>
    private DataRef<Shark> m_currentShark;
    private DataRef<CameraFollow> m_camera;

    /// <summary>
    /// Follows activeInHierarchy, so a disabled parent also makes the fish inactive.
    /// </summary>
    bool m_isActive { get { return m_rootTransform.gameObject.activeInHierarchy; } }

    private Fish m_data;
    #region Reference Points

    /// <summary>
    /// The pose the behaviours write to. It reaches RootTransform only through MainUpdate, and
    /// ResetPosition restores both.
    /// </summary>
    private IFishBehaviour.Transform m_targetTransform = new IFishBehaviour.Transform();

    public bool Eaten { get { return m_eaten; } }

    #endregion Reference Points

    /// <summary>
    /// Physics parts added by FishLogicHelper. They detect collisions only while the fish is
    /// fleeing or attacking.
    /// </summary>
    private SphereCollider m_collisionDetectorCollider;
    private Rigidbody m_collisionDetectorRigidbody;

    public Fish.State CurrentState { get { return m_state; } }

    public object Context
    {
        get;
        set;
    }

    #region Properties

    public Fish Data { get { return m_data; } }

    public Shark CurrentShark { get { return m_currentShark != null ? m_currentShark.Data : null; } }

    public CameraFollow PlayerCamera { get { return m_camera != null ? m_camera.Data : null; } }

    public Transform RootTransform
    {
        get { return m_rootTransform; }
        set { m_rootTransform = value; }
    }

    public IFishBehaviour.Transform Transform { get { return m_targetTransform; } }

    public bool IsActive { get { return (!m_eaten && m_isActive); } }

    public FishFlock Flock { get { return m_flock; } }

    //Stored to all the fish to be able to reset their reference when the shark has been reset.
    public DataRef<Shark> SharkDataRef
    {
        get { return m_currentShark; }
        set { m_currentShark = value; }
    }

    public DataRef<CameraFollow> CameraDataRef
    {
        get { return m_camera; }
        set { m_camera = value; }
    }

    public Animation animation { get; private set; }

    public Animator animator { get; private set; }

    #endregion Properties

    /// <summary> Creation of fish only after creation of flock manager. </summary>
    public FishLogic( Fish fish, FishFlock flock, SphereCollider coll, Rigidbody body )
    {
        m_data = fish;
        m_flock = flock;
        m_collisionDetectorCollider = coll;
        m_collisionDetectorRigidbody = body;

        // Builds one state's behaviour array from its specs. A spec whose type cannot be created
        // is logged and skipped, so three specs with one unknown type give an array of two
        // behaviours.
        Action<Fish.State, Fish.FishSpec[]> setupBehaviour = ( Fish.State state, Fish.FishSpec[] behaviours ) =>
            {
                List<IFishBehaviour> list = new List<IFishBehaviour>();

                foreach( var spec in behaviours )
                {
                    IFishBehaviour behaviour = IFishBehaviour.Create(spec.Type);

                    if( behaviour == null )
                    {
                        Debug.LogError("Unable to create fish behaviour " + spec.Type);
                        continue;
                    }

                    // Every behaviour gets the same target transform object, so all of them act on
                    // one pose.
                    behaviour.transform = m_targetTransform;
                    behaviour.fish = this;

                    if( m_flock != null )
                        behaviour.group = m_flock;

                    // Configuration values reach the behaviour by name through Set, after
                    // transform, fish and group are assigned.
                    foreach( var fval in spec.Values )
                    {
                        behaviour.Set(fval.Name, fval.Value);
                    }

                    list.Add(behaviour);
                }

                m_behaviours[(int)state] = list.ToArray();
            };

        // idle, fleeing, attacking
        setupBehaviour(Fish.State.Idle, m_data.behaviourIdle);
        setupBehaviour(Fish.State.Fleeing, m_data.behaviourFleeing);
        setupBehaviour(Fish.State.Attacking, m_data.behaviourAttacking);
    }

    public void ConfigureAnims(Animation _animation, Animator _animator)
    {
        animation = _animation;
        animator = _animator;
    }

    public void OnCollisionDetected()
    {
        // Forwards a collision to every behaviour of the current state, in array order.
        for (int i = 0; i < m_currentBehaviours.Length; i++)
        {
            IFishBehaviour behaviour = m_currentBehaviours[i];
            behaviour.OnCollisionDetect();
        }
    }

    /// <summary> Sets the state, if the state changes, stops all behaviours from the prior state and start all behaviours for the new state.
    /// </summary> <param name="state">New state.</param>
    public void SetState( Fish.State state )
    {
        // Asking for the state the fish is already in does nothing, so its behaviours are not
        // restarted.
        if( m_state != state )
        {
            if( m_currentBehaviours != null )
            {
                for( int i = 0; i < m_currentBehaviours.Length; ++i )
                {
                    IFishBehaviour behaviour = m_currentBehaviours[i];
                    behaviour.Stop();
                }

                m_currentBehaviours = null;
            }

            // All old behaviours are stopped before any new one starts.
            m_currentBehaviours = m_behaviours[(int)state];

            if( m_currentBehaviours != null )
            {
                for (int i = 0; i < m_currentBehaviours.Length; ++i)
                {
                    IFishBehaviour behaviour = m_currentBehaviours[i];
                    behaviour.Start();
                }
            }

            // Fleeing lifts the flock's default bounds and turns collision detection on. Attacking
            // turns detection on but leaves the bounds as they were. Any other state, None
            // included, restores the default bounds and makes the rigidbody kinematic with
            // collisions off.
            if (state == Fish.State.Fleeing)
            {
                m_flock.SetDefaultBounds(false);
                m_collisionDetectorCollider.enabled = true;
                m_collisionDetectorRigidbody.isKinematic = false;
                m_collisionDetectorRigidbody.detectCollisions = true;
            }
            else if (state == Fish.State.Attacking)
            {
                m_collisionDetectorCollider.enabled = true;
                m_collisionDetectorRigidbody.isKinematic = false;
                m_collisionDetectorRigidbody.detectCollisions = true;
            }
            else
            {
                m_flock.SetDefaultBounds(true);
                m_collisionDetectorCollider.enabled = false;
                m_collisionDetectorRigidbody.isKinematic = true;
                m_collisionDetectorRigidbody.detectCollisions = false;
            }

            // Stored last, after the behaviours and the physics have switched.
            m_state = state;
        }
    }

    #region Reset Methods
    #region Removal
    /// <summary>
    /// Removes the fish without gibs. Like the private overload, it does nothing unless the shark
    /// reference is valid and the shark is alive.
    /// </summary>
    public void Remove()
    {
        Remove(false);
    }

    private void Remove(bool spawnGibs)
    {
        if (m_currentShark.IsValid && m_currentShark.Data.IsAlive)
        {
            // Marked eaten first, so IsActive turns false and the manager stops updating and
            // eat-testing the fish at once.
            m_eaten = true;

            if (Data.IsSuckable)
            {
                // The coroutine runs on the FishManager singleton, because FishLogic itself is not
                // a MonoBehaviour and cannot start coroutines.
                GameSingleton<FishManager>.Instance.StartCoroutine(HandleBeingEaten(spawnGibs));
            }
            else
            {
                // A fish that is not suckable vanishes at once by scaling to zero. It then leaves
                // the manager's list and the flock's count.
                m_rootTransform.localScale = Vector3.zero;

                if (spawnGibs)
                    SpawnGibs();
                GameSingleton<FishManager>.Instance.RemoveFish(this);
                m_flock.FishCounter--;
            }
        }
    }

    //Sucks the fish into the shark.
    private IEnumerator HandleBeingEaten(bool spawnGibs)
    {
        if (m_rootTransform && m_currentShark.IsValid)
        {
            // The start offset is kept relative to the shark, so the fish is pulled toward the
            // shark's current position even while the shark moves.
            Vector3 startScale = m_rootTransform.localScale;
            Vector3 endScale = Vector3.zero;
            Vector3 startPosition = m_rootTransform.position - m_currentShark.Data.transform.position;

            const float sk_suckSpeed = 4.0f;
            const float sk_gibsTime = 0.3f;

            // A Reset during the animation clears m_eaten, which stops the loop early and skips
            // the removal below.
            for (float t = 0.0f; t <= 1.0f && m_eaten && m_currentShark.IsValid; )
            {
                // Gibs spawn in the one frame where t crosses 0.3. At 60 frames per second t grows
                // by about 0.067 a frame, so gibs appear on about the fifth frame and the whole
                // suck takes about 15 frames, a quarter of a second.
                bool wasUnder = t < sk_gibsTime;
                t += GameTime.deltaTime * sk_suckSpeed;
                bool isUnder = t < sk_gibsTime;

                if (wasUnder && !isUnder && spawnGibs)
                    SpawnGibs();

                // t may pass 1 on the last frame. Vector3.Lerp clamps it, so the fish ends at zero
                // scale, exactly on the shark.
                m_rootTransform.localScale = Vector3.Lerp(startScale, endScale, t);

                Vector3 sharkPosition = m_currentShark.Data.transform.position;
                m_rootTransform.position = Vector3.Lerp(
                    sharkPosition + startPosition,
                    sharkPosition,
                    t
                );

                yield return null;
            }

            if (!m_eaten)
                yield break;
            m_rootTransform.localScale = Vector3.zero;
            GameSingleton<FishManager>.Instance.RemoveFish(this);
            m_flock.FishCounter--;
        }
    }
    #endregion
    #region OnDisable
    /// <summary>
    /// Stopping through State.None leaves no current behaviours and turns collision detection off
    /// before the fish leaves the update list.
    /// </summary>
    public void OnDisable()
    {
        SetState(Fish.State.None);
        GameSingleton<FishManager>.Instance.RemoveFish(this);
    }

    public void OnEnable()
    {
        // Before Init there is no starting pose yet. Init's own Reset puts the fish into Idle
        // instead.
        if( m_initialised )
            SetState( Fish.State.Idle );

        GameSingleton<FishManager>.Instance.AddFish(this);
    }
    #endregion

    #region Init
    public void Init()
    {
        if( m_rootTransform )
        {
            // The starting pose is recaptured on every call that has a root transform, but Reset
            // and the target copy run only on the first call. A later Init therefore changes where
            // the next Reset returns the fish.
            m_startingPosition = m_rootTransform.position;
            m_startingRotation = m_rootTransform.rotation;
            m_startingScale = m_rootTransform.localScale;
            m_animation = m_rootTransform.GetComponentInChildren<Animation>();
        }

        if( !m_initialised && m_rootTransform != null )
        {
            // Reset reads the starting pose captured just above, so this order must stay.
            Reset();
            m_targetTransform.position = m_rootTransform.position;
            m_targetTransform.rotation = m_rootTransform.rotation;
            m_initialised = true;
        }

    }

    #endregion Init

    #region Updating

    /// <summary> Very lightweight update. Doesn't touch any Unity methods.
    /// </summary> <param name="dt">Time delta.</param>
    public void FishUpdate(float dt)
    {
        // Marks the fish as updated, which UpdateEating requires.
        m_isValid = true;

        if (!ReferenceEquals(m_currentBehaviours, null))
        {
            for (int i = 0; i < m_currentBehaviours.Length; ++i)
            {
                IFishBehaviour behaviour = m_currentBehaviours[i];
                behaviour.Update(dt);
            }
        }
    }

    /// <summary>
    /// Boids and other intensive tasks should be done
    /// as farn from the fish as possible
    /// </summary>
    public void MainUpdate()
    {
        // Applies what the behaviours wrote in FishUpdate. FishManager calls this right after
        // FishUpdate in the same frame.
        m_rootTransform.position = m_targetTransform.position;
        m_rootTransform.rotation = m_targetTransform.rotation;
        m_flock.ReportFish(m_rootTransform.position);
    }

    public void UpdatePositions()
    {
        if (m_currentShark.IsValid && m_currentShark.Data != null)
        {
            // With a shark, localPosition is the vector from the fish to the shark. Without one,
            // it falls back to the camera-relative position stored by UpdateCameraPositions.
            m_targetTransform.localPosition = m_currentShark.Data.transform.position - m_targetTransform.position;
        }
        else
        {
            m_targetTransform.localPosition = m_targetTransform.localCameraPosition;
        }
    }

    public void UpdateCameraPositions()
    {
        Vector3 pos = Flock.LocalCameraPosition;

        m_targetTransform.localCameraPosition = pos;
    }

    public void UpdateEating()
    {
        if (m_currentShark.IsValid && m_isValid && m_currentShark.Data.IsAlive)
        {
            float eatRadius = m_currentShark.Data.EatRadius;
            float eatRadiusSqr = eatRadius * eatRadius;

            Vector3 sharkPosition = m_currentShark.Data.CurrentPosition;
            // Squared distances avoid a square root. With EatRadius 2 the limit is 4, so a fish
            // 1.5 away (2.25) passes this test and then still needs both CanBeEaten and CanEat.
            float d = (sharkPosition - m_targetTransform.position).sqrMagnitude;

            if (d < eatRadiusSqr
                    && m_data.CanBeEaten(m_currentShark.Data)
                    && m_currentShark.Data.CanEat(m_data, m_targetTransform.position, 0))
            {
                m_currentShark.Data.Eat(m_data.Values, m_targetTransform.position, m_data.edible);

                // "This should actually be in fish, like when a fish is eaten then it should trigger the audio, it should be a per specie audio event..."
                SFXSystem.AudioCue cue = SFXSystem.AudioCue.EatSmall;
                    
                switch(m_data.fishType)
                {
                    case Fish.Type.Small:
                        cue = SFXSystem.AudioCue.EatSmall;
                        break;

                    case Fish.Type.Medium:
                        cue = SFXSystem.AudioCue.EatMedium;
                        break;

                    case Fish.Type.Large:
                        cue = SFXSystem.AudioCue.EatLarge;
                        break;

                    case Fish.Type.Soft:
                        cue = SFXSystem.AudioCue.EatSoft;
                        break;

                    case Fish.Type.Hard:
                        cue = SFXSystem.AudioCue.EatHard;
                        break;

                    case Fish.Type.Giant:
                        cue = SFXSystem.AudioCue.EatGiant;
                        break;
                }

                SFXSystem.Send(cue, null);

                // Gibs are requested here. For suckable fish they spawn partway through the suck
                // animation instead of at once.
                Remove(true);
            }
        }
    }

    void SpawnGibs()
    {
        // Nothing spawns when blood is off or the fish data has no gibs object. The pool may also
        // return null.
        if (GameSingleton<Gameplay>.Instance.bloodEnabled && Data.gibs != null)
        {
            GameObject ob = ObjectPool.Instantiate(Data.gibs);
            if (ob != null)
                ob.transform.position = m_rootTransform.position;
        }
    }
    #endregion Updating

    #region Reset

    public void Reset()
    {
        Reset(false);
    }

    public void Reset(bool ignoreDead)
    {
        // With ignoreDead true an eaten fish is left as it is. Otherwise the fish is restored
        // whatever its state.
        if (!ignoreDead || !m_eaten)
        {
            ResetPosition();
            m_eaten = false;
            // Cleared so that eating is not tested until the next FishUpdate.
            m_isValid = false;

            // Goes through SetState, so the behaviours restart only if the fish was not already
            // Idle.
            SetState(Fish.State.Idle);
        }
    }

    //These functions are called from the shark when the shark, and the camera are reseted.
    public void ResetPosition()
    {
        // Both the target and the Unity transform are restored, so the next MainUpdate does not
        // move the fish back. Scale is also restored, because being eaten shrinks it to zero.
        m_targetTransform.position = m_startingPosition;
        m_targetTransform.rotation = m_startingRotation;
        m_targetTransform.sqrDistance = 0.0f;

        m_rootTransform.position = m_startingPosition;
        m_rootTransform.rotation = m_startingRotation;
        m_rootTransform.localScale = m_startingScale;
    }

    #endregion Reset
    #endregion

    #region Debugging and simple utilities

    public bool? IsInsideBounds( Bounds bounds )
    {
        // Null means there is no root transform to test, which lets callers tell that case apart
        // from inside or outside.
        return m_rootTransform == null ? (bool?)null : bounds.Contains( m_rootTransform.position );
    }
    #endregion

    #region Starting values

    /// <summary>
    /// Defaults until Init records the real pose.
    /// </summary>
    private Vector3 m_startingPosition = Vector3.zero;
    private Quaternion m_startingRotation = Quaternion.identity;
    private Vector3 m_startingScale = Vector3.one;
    private UnityEngine.Object m_lock = new UnityEngine.Object();

    #endregion Starting values
}
