/*
 * Pauses audio and game time when the application loses focus or is paused, and resumes them when
 * it returns. The two flags only control pausing: Resume always clears both pause states, whatever
 * the flags are set to.
 */
using UnityEngine;

public class SuspendResume : MonoBehaviour
{
    [SerializeField]
    [Tooltip("Whether to pause the audio on suspend")]
    bool m_pauseAudio = true;

    [Tooltip("Whether to pause the game time on suspend")]
    [SerializeField]
    bool m_pauseTime = true;

    void OnApplicationFocus(bool hasFocus)
    {
        if (hasFocus)
        {
            Resume();
        }
        else
        {
            Pause();
        }
    }

    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            Pause();
        }
        else
        {
            Resume();
        }
    }

    void Pause()
    {
        if (m_pauseAudio)
        {
            AudioListener.pause = true;
        }
        if (m_pauseTime)
        {
            GameTime.pause = true;
        }
    }

    void Resume()
    {
        AudioListener.pause = false;
        GameTime.pause = false;
    }
}
