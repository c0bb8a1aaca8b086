using UnityEngine;
using UnityEngine.UI;

using System.Collections;

/// <summary>
/// The "collected / max" counter of a mission, labelled by mission type. With a time on screen it
/// shows on each change and fades out after that time; with -1 it stays while toggled on.
/// </summary>
[RequireComponent(typeof(CanvasGroupFader))]
public class HUDMissionCounter : MonoBehaviour
{
    [SerializeField]
    private Text m_counterText;

    [SerializeField]
    private LocaliseText m_label;
    [SerializeField]
    private string m_collectLabelID;
    [SerializeField]
    private string m_eatLabelID;

    [SerializeField]
    private CanvasGroupFader m_fader;

    private float m_timeOnScreen = -1f;
    private float m_fadeDuration;
    private bool m_shown;

    public void FadeToggle(bool enable, float duration)
    {
        m_shown = enable;
        m_fadeDuration = duration;

        StopAllCoroutines();
        m_fader.Fade(m_fader.CurrentValue(), enable ? 1f : 0f, duration);
    }

    public void Initialize(float timeOnScreen, MissionMarkerDataTypes type)
    {
        m_timeOnScreen = timeOnScreen;
        m_label.text = (type == MissionMarkerDataTypes.Eat) ? m_eatLabelID : m_collectLabelID;
    }

    public void UpdateCollected(int collected, int max)
    {
        m_counterText.text = collected + "/" + max;

        if (m_shown && (m_timeOnScreen > 0f))
        {
            m_fader.Fade(m_fader.CurrentValue(), 1f, m_fadeDuration);

            StopAllCoroutines();
            StartCoroutine(HideCoroutine());
        }
    }

    private IEnumerator HideCoroutine()
    {
        yield return new WaitForSeconds(m_timeOnScreen);

        m_fader.Fade(m_fader.CurrentValue(), 0f, m_fadeDuration);
    }
}
