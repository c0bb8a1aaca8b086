/*
 * Follows the current camera with a trigger capsule and, when it enters an Environment trigger or
 * is flagged out of bounds, fades the screen out, moves the camera's parent (and the shark, when
 * its reference is valid) to a new spot, then fades back in. Update drives a four-state cycle of
 * idle, fadeOut, active and fadeIn, with FadeManager reporting when each fade ends. Moves during
 * the active state come either from ResetCamera for out-of-bounds or from a coroutine that steps
 * forward out of the collider and then clears m_currentCollider. Portal triggers teleport at once,
 * with no fade.
 */
using UnityEngine;

public class CameraColliderController : MonoBehaviour
{
    [SerializeField]
    private float m_fadeDuration = 0.15f;

    [Tooltip("When in a colliding object, the distance forward that each step is increased by (Higher will mean quicker transition but less accurate).")]
    [SerializeField]
    private float m_samplePointStep = 1.0f;

    private DataRef<Shark> m_shark = new DataRef<Shark>();

    private FadeState m_fadeState;

    /// <summary>
    /// Environment trigger being escaped; while set, the state machine stays in active, and the
    /// sampling coroutine clears it once the parent has been moved out.
    /// </summary>
    private Collider m_currentCollider;

    private bool m_outOfBounds;

    private bool m_foundPoint;

    /// <summary>
    /// Multiplied by m_samplePointStep, gives the next sample's distance ahead of the capsule
    /// centre.
    /// </summary>
    private int m_samplePointIndex;

    private CapsuleCollider m_cachedCollider;

    private Transform m_cachedCamTransform;
    private Transform m_cachedCamParentTransform;
    private Transform m_transform;
    /// <summary>
    /// Exit of the portal just used; while set, other portal triggers are ignored until the object
    /// leaves the trigger whose transform equals it.
    /// </summary>
    private Transform m_toroidalPortalExit;

    private enum FadeState
    {
        idle            = 0,
        fadeOut         = 1,
        active          = 2,
        fadeIn          = 3
    }

    void Start()
    {
        MessageSystem.Receive(Message.ID.TriggerOutOfBoundsReset, OnTriggerOutOfBoundsReset);

        m_cachedCollider = GetComponent<CapsuleCollider>();

        // Looked up once, so this object keeps following that transform even if the current camera
        // changes later.
        m_cachedCamTransform = GameSingleton<CameraManager>.Instance.GetCurrentCameraTransform();
        m_cachedCamParentTransform = m_cachedCamTransform.parent;

        m_transform = transform;
    }

    void OnDestroy()
    {
        MessageSystem.StopReceiving(Message.ID.TriggerOutOfBoundsReset, OnTriggerOutOfBoundsReset);
    }

    void Update()
    {
        m_transform.position = m_cachedCamTransform.position;
		m_transform.rotation = m_cachedCamTransform.rotation;

        switch (m_fadeState)
        {
            case FadeState.idle:
                // A destroyed collider converts to false here, so it does not start a fade.
                if (m_currentCollider || m_outOfBounds)
                {
                    SwitchFadeState(FadeState.fadeOut);
                }
                break;
            case FadeState.fadeOut:
                if (FadeManager.Instance.FinishedFading())
                {
                    SwitchFadeState(FadeState.active);
                }
                break;
            case FadeState.active:
                if (m_outOfBounds)
                {
                    // The jump happens while fully faded; clearing the flag stops the next idle
                    // frame from fading out again.
                    ResetCamera();
                    m_outOfBounds = false;

                    SwitchFadeState(FadeState.fadeIn);
                }
                else if (m_currentCollider == null)
                {
                    // For an Environment collision this waits for the sampling coroutine to move
                    // the parent and clear m_currentCollider.
                    SwitchFadeState(FadeState.fadeIn);
                }
                break;
            case FadeState.fadeIn:
                if (FadeManager.Instance.FinishedFading())
                {
                    SwitchFadeState(FadeState.idle);
                }
                break;
        }
    }

    void OnTriggerEnter(Collider collider)
    {
        if (collider.tag == "Environment")
        {
            m_currentCollider = collider;
            // Sampling waits for the fully faded state; Update keeps the screen faded until a point
            // outside the collider is found.
            StartSamplePointsOutOfCollision(collider);
        }
        if (collider.tag == "OutOfBounds")
        {
            m_outOfBounds = true;
        }
        if (collider.tag == "ToroidalPortal" && m_toroidalPortalExit == null)
        {
            var portal = collider.GetComponent<ToroidalPortal>();
            m_toroidalPortalExit = portal.exit.cachedTransform;

            // The offset from shark to parent is passed so the shark keeps its relative place:
            // parent at (0,0,10) and shark at (0,0,4) give an offset of (0,0,6), and a new
            // position of (100,0,10) puts the shark at (100,0,4).
            ResetCamera(portal.GetNewPosition(m_transform.parent), m_transform.parent.position - m_shark.Data.transform.position);
        }
    }

    void OnTriggerExit(Collider collider)
    {
        if (collider.tag == "ToroidalPortal" && m_toroidalPortalExit == collider.transform)
        {
            m_toroidalPortalExit = null;
        }
    }

    void OnTriggerOutOfBoundsReset(Message.ID id, Message.Payload payload)
    {
        m_outOfBounds = true;
    }

    void OnDrawGizmos()
    {

    }

    /// <summary>
    /// The old state's cleanup runs before the field changes and the new state's setup runs after
    /// it; only fadeOut and fadeIn start a FadeManager fade.
    /// </summary>
    private void SwitchFadeState(FadeState newState)
    {
        CleanUpFadeState(m_fadeState);

        m_fadeState = newState;

        InitFadeState(m_fadeState);
    }

    private void InitFadeState(FadeState state)
    {
        switch (state)
        {
            case FadeState.idle:                                            break;
            case FadeState.fadeOut: FadeManager.Instance.FadeOut(m_fadeDuration);   break;
            case FadeState.active:                                          break;
            case FadeState.fadeIn:  FadeManager.Instance.FadeIn(m_fadeDuration, null);    break;
        }
    }

    private void CleanUpFadeState(FadeState state)
    {
        switch (state)
        {
            case FadeState.idle:                    break;
            case FadeState.fadeOut:                 break;
            case FadeState.active:                  break;
            case FadeState.fadeIn:                  break;
        }
    }

    private void ResetCamera()
    {
        // Outside InGame nothing is moved, but the state machine still fades back in.
        if (GameSingleton<MainGame>.Instance.CurrentState == MainGame.GameState.InGame)
        {
            Transform parentTransform = m_transform.parent;
            Transform wayshrine = GameSingleton<Gameplay>.Instance.GetClosestReset();
            parentTransform.position = wayshrine.position;

            Vector3 currentCameraRotation = GameSingleton<CameraManager>.Instance.GetCurrentCameraTransform().rotation.eulerAngles;
            CameraResetPosition cameraResetPosition = wayshrine.GetComponent<CameraResetPosition>();
            if (cameraResetPosition)
            {
                // Euler x lies in 0 to 360, where values past 270 mean looking up: a camera tilted
                // 60 degrees upward reads 300, falls in this band and gets the LowerReset offset.
                if ((currentCameraRotation.x > 225) && (currentCameraRotation.x <= 315)) // Camera pointing mostly up
                {
                    var newCamPos = parentTransform.position;
                    newCamPos += cameraResetPosition.LowerReset;
                    parentTransform.position = newCamPos;
                }
                // Tilting 60 degrees downward reads 60, so UpperReset is added and the height is
                // capped at 45.
                if ((currentCameraRotation.x > 45) && (currentCameraRotation.x <= 135)) // Camera pointing mostly down
                {
                    var newCamPos = parentTransform.position;
                    newCamPos += cameraResetPosition.UpperReset;
                    if (newCamPos.y > 45)
                        newCamPos.y = 45;
                    parentTransform.position = newCamPos;
                }
            }

            // Move shark
            if (m_shark.IsValid)
            {
                Transform sharkTransform = m_shark.Data.transform;
                sharkTransform.position = wayshrine.position;
                sharkTransform.rotation = wayshrine.rotation;
            }
        }
    }

    private void ResetCamera(Vector3 position, Vector3 sharkOffset)
    {
        if (GameSingleton<MainGame>.Instance.CurrentState == MainGame.GameState.InGame)
        {
            Transform parentTransform = transform.parent;
            parentTransform.position = position;

            Vector3 currentCameraRotation = GameSingleton<CameraManager>.Instance.GetCurrentCameraTransform().rotation.eulerAngles;
            if ((currentCameraRotation.x > 45) && (currentCameraRotation.x <= 135)) // Camera pointing mostly down
            {
                var newCamPos = parentTransform.position;
                if (newCamPos.y > 45)
                    newCamPos.y = 45;
                parentTransform.position = newCamPos;
            }

            // Move shark
            if (m_shark.IsValid)
            {
                Transform sharkTransform = m_shark.Data.transform;
                sharkTransform.position = position - sharkOffset;
            }
        }
    }

    private void StartSamplePointsOutOfCollision(Collider collider)
    {
        // Sampling starts five steps ahead, so with a step of 1 the first point is 5 units from
        // the capsule centre, then 6, 7 and so on.
        m_samplePointIndex = 5;
        m_foundPoint = false;
        StartCoroutine(SamplePointsOutOfCollision(collider));
    }

    /// <summary>
    /// Once the screen is fully faded, each frame tests one point further along the flattened
    /// forward direction. It stops at the first point outside the collider's bounding box and
    /// moves the parent and shark there.
    /// </summary>
    System.Collections.IEnumerator SamplePointsOutOfCollision(Collider collider)
    {
        while (!m_foundPoint)
        {
            while (m_fadeState != FadeState.active)
                yield return null;

            // The vertical part is dropped without renormalising, so the steeper the camera's
            // pitch, the shorter each step.
            Vector3 direction = transform.forward;
            direction.y = 0;

            var point = m_cachedCollider.bounds.center + (direction * (m_samplePointIndex * m_samplePointStep));

            // The test uses the collider's axis-aligned bounds, so the point must clear the whole
            // box, not just the collider's shape.
            if (!collider.bounds.Contains(point))
            {
                m_foundPoint = true;

                if (GameSingleton<MainGame>.Instance.CurrentState == MainGame.GameState.InGame)
                {
                    transform.parent.position = point;

                    if (m_shark.IsValid)
                    {
                        m_shark.Data.transform.position = point;
                    }
                }

                // Cleared even outside InGame, which lets Update go from active to fadeIn.
                m_currentCollider = null;
            }

            m_samplePointIndex++;
            yield return null;
        }
    }
}
