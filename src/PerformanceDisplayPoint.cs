/*
 * Collects frame-time samples for one point of the cloud, averages them, and sets the renderer's
 * material and the object's uniform scale from the owning display's framerate limits.
 */
using UnityEngine;
using System.Collections.Generic;

[Author("Jane Doe", Version = "v1.0", Email = "jane.doe@studio.example")]
public class PerformanceDisplayPoint : MonoBehaviour
{
    public Renderer m_renderer;
    public PerformanceDisplay m_display;
    
    public List<float> m_samples = new List<float>();

    int m_prevCount = 0;
    float m_average = 0;

    public void UpdateAverage()
    {
        // Recomputes only when the sample count changes, so replacing samples without changing the
        // count leaves the average as it was.
        if (m_samples.Count != m_prevCount)
        {
            float cumulative = 0;
            m_samples.ForEach(x => { cumulative += x; });
            // If the list is emptied after holding samples, 0/0 gives NaN, every comparison fails
            // and the last material is used.
            m_average = cumulative / m_samples.Count;
            m_prevCount = m_samples.Count;
            UpdateMaterial();
        }
    }

    private void UpdateMaterial()
    {
        for (int i = 0; i < m_display.m_framerateLimits.Length; ++i)
        {
            float min = m_display.m_framerateLimits[i];
            // The average is treated as seconds per frame; with limits {60, 30} and an average of
            // 0.02, 0.02 > 1/60 but 0.02 ≤ 1/30, so index 2 is used.
            if (m_average <= (1.0f / min))
            {
                float scale = m_display.m_scales[(1 + i)];
                m_renderer.material = m_display.m_materials[(1 + i)];
                transform.localScale = new Vector3(scale, scale, scale);
                return;
            }
        }

        // An average slower than every limit falls through to the last material and scale.
        m_renderer.material = m_display.m_materials[m_display.m_materials.Length - 1];
        float lastscale = m_display.m_scales[m_display.m_scales.Length-1];
        transform.localScale = new Vector3(lastscale, lastscale, lastscale);
    }
}
