/*
 * Slides four screen-edge overlays in and out. Callers request a normalised target and a speed per
 * edge, and each LateUpdate eases every edge's value toward its target and moves that overlay by
 * the value times a per-edge extent. A request holds for only 0.05 seconds of GameTime, counted
 * down in Update, and then the value eases back to zero, so callers must keep requesting to hold
 * an overlay open.
 */
using UnityEngine;

/// <summary>
/// <para>Controls motion overlay transition animations.</para>
/// </summary>
public class MotionOverlay : MonoBehaviour
{
    public enum OverlayType
    {
        Left = 0,
        Right,
        Up,
        Down,

        All,
    }
    
    // Overlay game objects.
    [SerializeField]
    [Tooltip("Overlay on left-hand side")]
    private MeshRenderer m_leftOverlay;
    [SerializeField]
    [Tooltip("Overlay on right-hand side")]
    private MeshRenderer m_rightOverlay;
    [SerializeField]
    [Tooltip("Overlay at top of screen")]
    private MeshRenderer m_upOverlay;
    [SerializeField]
    [Tooltip("Overlay at bottom of screen")]
    private MeshRenderer m_downOverlay;

    // Transition data.
    protected struct TransitionData
    {
        public float currentTransition;
        public float normalisedTarget;
        public float speed;
    }

    [SerializeField]
    [Tooltip("Amount each overlay will move")]
    float[] m_overlayExtents = { 0.65f, 0.65f, -0.35f, 0.35f };

    private TransitionData[] m_transitionData = new TransitionData[4];
    private float[] m_resetTimer = new float[4];

    public void SetOverlayTransition(OverlayType type, float normalisedTarget, float speed)
    {
        // The enum value indexes the four-element arrays directly, so Left through Down map to
        // slots 0 to 3.
        m_transitionData[(int)type].normalisedTarget = normalisedTarget;
        m_transitionData[(int)type].speed = speed;
        m_resetTimer[(int)type] = 0.05f;
    }

    public float GetOverlayTransitionAmount(OverlayType type)
    {
        return m_transitionData[(int)type].currentTransition;
    }

    void Start()
    {
        for (int i = 0; i < m_transitionData.Length; ++i)
        m_transitionData[i] = new TransitionData();
    }

    void Update()
    {
        for (int i = 0; i < m_transitionData.Length; ++i)
        {
            if(m_resetTimer[i] > 0.0f) m_resetTimer[i] -= GameTime.deltaTime;
        }
    }

    void LateUpdate()
    {
        for (int i = 0; i < m_transitionData.Length; ++i)
        {
            if (m_resetTimer[i] > 0.0f)
            {
                // The Lerp factor is deltaTime / speed. With speed 0.5 and a 0.02 s frame, the
                // value covers 4% of the remaining gap each frame. A speed at or below deltaTime
                // reaches the target in one frame, because Lerp clamps its factor to 1.
                if (!Mathf.Approximately(m_transitionData[i].currentTransition, m_transitionData[i].normalisedTarget))
                    m_transitionData[i].currentTransition = Mathf.Lerp(m_transitionData[i].currentTransition, m_transitionData[i].normalisedTarget, GameTime.deltaTime / m_transitionData[i].speed);
            }
            else
            {
                // Without a fresh request, the value decays toward zero at a factor of 2 ×
                // deltaTime, which is 4% of the gap on 0.02 s frames.
                m_transitionData[i].currentTransition = Mathf.Lerp(m_transitionData[i].currentTransition, 0.0f, 2.0f * GameTime.deltaTime);
            }
        }
        UpdateOverlay();
    }
    
    private void UpdateOverlay()
    {
        m_leftOverlay.transform.localPosition = new Vector3(m_transitionData[0].currentTransition * m_overlayExtents[0], m_leftOverlay.transform.localPosition.y, m_leftOverlay.transform.localPosition.z);
        m_rightOverlay.transform.localPosition = new Vector3(m_transitionData[1].currentTransition * m_overlayExtents[1], m_rightOverlay.transform.localPosition.y, m_rightOverlay.transform.localPosition.z);

        m_upOverlay.transform.localPosition = new Vector3(m_upOverlay.transform.localPosition.x, m_transitionData[2].currentTransition * m_overlayExtents[2], m_upOverlay.transform.localPosition.z);
        m_downOverlay.transform.localPosition = new Vector3(m_downOverlay.transform.localPosition.x, m_transitionData[3].currentTransition * m_overlayExtents[3], m_downOverlay.transform.localPosition.z);
    }
}
