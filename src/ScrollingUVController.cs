/*
 * Scrolls the main texture of this object's renderer by setting the offset to scroll speed times
 * total game time, so the offset is absolute rather than accumulated; e.g. speed (0.1, 0) at 5 s
 * gives (0.5, 0).
 */
using UnityEngine;

public class ScrollingUVController : MonoBehaviour
{
    [Tooltip("The speed that the UV scrolls in each direction.")]
    [SerializeField]
    private Vector2 m_scrollSpeed;

    private Renderer m_renderer = null;

    private void Start()
    {
        m_renderer = GetComponent<Renderer>();
    }

    private void Update()
    {
        if(m_renderer)
        {
            Vector2 uvOffset = m_scrollSpeed * GameTime.time;
            // Renderer.material returns this renderer's own material instance, so only this object
            // scrolls.
            m_renderer.material.SetTextureOffset("_MainTex", uvOffset);
        }
    }
}
