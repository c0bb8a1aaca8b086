/*
 * Formats a mission countdown and colours it by the time left. Initialize must run before
 * UpdateTimer, because until then both limits are 0 and every colour is the default all-zero
 * colour.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The countdown of a mission as "mm:ss", turning to the warning and then the critical colour when
/// the time left reaches each limit (in seconds).
/// </summary>
[RequireComponent(typeof(CanvasGroupFader))]
public class HUDMissionTimer : MonoBehaviour
{
    [SerializeField]
    private Text m_timerText;

    [SerializeField]
    private CanvasGroupFader m_fader;

    private Color m_normalColor;
    private Color m_warningColor;
    private Color m_criticalColor;
    private int m_warningColorLimit;
    private int m_criticalColorLimit;

    public void FadeToggle(bool enable, float duration)
    {
        m_fader.Fade(m_fader.CurrentValue(), enable ? 1f : 0f, duration);
    }

    public void Initialize(Color normalColor, Color warningColor, Color criticalColor, int warningColorLimit, int criticalColorLimit)
    {
        m_normalColor = normalColor;
        m_warningColor = warningColor;
        m_criticalColor = criticalColor;
        m_warningColorLimit = warningColorLimit;
        m_criticalColorLimit = criticalColorLimit;
    }

    public void UpdateTimer(int minutes, int seconds)
    {
        // The time left is in whole seconds, e.g. 1 minute 5 seconds gives 65.
        int timeLeft = (minutes * 60) + seconds;

        // The "00" format pads to two digits, so 1 and 5 print "01:05"; a value above 99 keeps all
        // of its digits.
        m_timerText.text = minutes.ToString("00") + ":" + seconds.ToString("00");

        // Both limits are inclusive and the critical one is checked first. With a warning limit of
        // 30 and a critical limit of 10, 65 is normal, 30 is warning and 10 is critical.
        if (timeLeft <= m_criticalColorLimit)
        {
            m_timerText.color = m_criticalColor;
        }
        else if (timeLeft <= m_warningColorLimit)
        {
            m_timerText.color = m_warningColor;
        }
        else
        {
            m_timerText.color = m_normalColor;
        }
    }
}
