/*
 * Measures the frame rate outside the frontend and shows the bad-framerate panel once the rate
 * stays below m_minAllowedFPS for m_maxBadFramerateTime seconds of unscaled time. Frames are
 * counted over windows of m_fpsUpdateInterval. Each frame compares the last window's rate with the
 * minimum, then either adds to a timer or resets it.
 */
using UnityEngine;

public class FramerateChecker : MonoBehaviour
{
    [SerializeField]
    private BadFrameratePanel m_badFrameratePanel;
    [SerializeField]
    private float m_fpsUpdateInterval = 0.5f;
    [SerializeField]
    [Header("The minimum acceptable framerate")]
    private float m_minAllowedFPS = 40f;
    [SerializeField]
    [Header("Seconds needed to consider the framerate unacceptable")]
    private float m_maxBadFramerateTime = 20f;

    private float m_fps;
    private float m_countdown;
    private float m_countup;
    private float m_timer;
    private int m_frames;





    private void Awake()
    {
        m_badFrameratePanel.gameObject.SetActive(false);
    }


    private void LateUpdate()
    {
        if (MainGame.Instance.CurrentState == MainGame.GameState.Frontend)
        {
            return;
        }

        m_countdown -= Time.unscaledDeltaTime;
        m_countup += Time.unscaledDeltaTime;
        ++m_frames;

        if (m_countdown <= 0)
        {
            // This is the average over the window: 18 frames in 0.5 s gives 36 fps, below the
            // default 40.
            m_fps = m_frames / m_countup;
            m_countdown = m_fpsUpdateInterval;

            m_countup = 0f;
            m_frames = 0;
        }

        if (m_fps < m_minAllowedFPS)
        {
            if (m_timer < m_maxBadFramerateTime)
            {
                m_timer += Time.unscaledDeltaTime;
            }
            else
            {
                // After reaching the limit the checker disables itself, so it triggers the panel
                // at most once unless it is re-enabled.
                m_badFrameratePanel.Show();
                enabled = false;
            }
        }
        else
        {
            m_timer = 0f;
        }
    }
}
