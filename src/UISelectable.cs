/*
 * Scales an object up while Highlight is set and back to its starting scale afterwards. Highlight
 * must be set again every frame before LateUpdate, which clears it. Each change of state restarts
 * a lerp from the current scale to the cached scale times m_scale, or times 1.
 */
using UnityEngine;

/// <summary>
/// <para>Grows an object while it is highlighted and returns it to its normal size afterwards.</para>
/// </summary>
[Author("Alex Example", Version = "v1.0", Email = "alex.example@studio.example" )]
public class UISelectable : MonoBehaviour
{
    public bool Highlight { get; set; }

    [Tooltip("Scale to grow to")]
    [SerializeField]
    private float m_scale = 1.0f;
    [SerializeField]
    [Tooltip("Time taken for the object to grow")]
    private float m_growTime = 1.0f;
    [Tooltip("Time taken for the object to return to normal size")]
    [SerializeField]
    private float m_resetTime = 1.0f;

    private Vector3 m_cachedScale;

    private Vector3 m_startScale;
    private Vector3 m_targetScale;

    private bool m_isHighlighted = false;
    /// <summary>
    /// Negative until the first state change, so nothing animates before then.
    /// </summary>
    private float m_time = -1.0f;

	void Start()
    {
        m_cachedScale = transform.localScale;
	}

    void LateUpdate()
    {
        float baseTime = m_isHighlighted ? m_growTime : m_resetTime;

        if (m_isHighlighted != Highlight)
        {
            m_isHighlighted = Highlight;
            m_startScale = transform.localScale;
            m_targetScale = m_cachedScale * (m_isHighlighted ? m_scale : 1.0f);
            m_time = 0.0f;
        }
        else if (m_time >= 0.0f && m_time <= baseTime)
        {
            m_time += GameTime.deltaTime;
            // Vector3.Lerp clamps its factor, so the last step, where m_time passes baseTime,
            // lands exactly on the target.
            transform.localScale = Vector3.Lerp(m_startScale, m_targetScale, m_time / baseTime);
        }

        Highlight = false;
    }
}
