using UnityEngine;

// Runs a time factor from 0 to 1 again and again, calling DoPing and DoPong on alternate runs.
public abstract class PingPongAnimation : MonoBehaviour
{
    /// <summary>
    /// Runs per second: 1 means one ping or pong per second.
    /// </summary>
    public float m_speed = 1f;

    protected float m_timeFactor;

    private bool m_pong;

    protected virtual void Update()
    {
        m_timeFactor += m_speed * GameTime.deltaTime;

        if (m_timeFactor >= 1f)
        {
            m_timeFactor -= 1f;
            m_pong = !m_pong;
        }

        if (m_pong)
        {
            DoPong();
        }
        else
        {
            DoPing();
        }
    }

    protected abstract void DoPing();
    protected abstract void DoPong();
}
