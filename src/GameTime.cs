/*
 * Keeps its own frame delta from real time so it can be paused. Update measures real elapsed time
 * unless paused, and the static deltaTime scales it by Time.timeScale. The Instance getter creates
 * a GameTime object on demand, and a second instance disables itself in Start.
 */
using UnityEngine;

public class GameTime : MonoBehaviour 
{
    private float m_time = 0;
    private float m_dt = 0;
    private float m_timescale = 0;
    private float m_prePauseTimescale = 0f;
    private bool m_paused = false;

    private static GameTime s_instance;

    private static GameTime Instance
    {
        get
        {
            if ( s_instance == null )
            {
                GameObject timeObj = new GameObject( "GameTime" );
                s_instance = timeObj.AddComponent<GameTime>();
            }

            return s_instance;
        }
    }

	void Start () 
    {
        if ( s_instance == null )
        {
            s_instance = this;
        }
        else if ( s_instance != this )
        {
            Debug.LogWarning("Two GameTime instances! Error!");
            enabled = false;
            return;
        }

        m_time = Time.realtimeSinceStartup;
	}

    void Update()
    {
        m_dt = 0;

        float newTime = Time.realtimeSinceStartup;

        if ( !m_paused )
        {
            // While paused the delta stays 0, and m_time still advances so no gap builds up.
            m_dt = newTime - m_time;
        }

        m_time = newTime;
        m_timescale = Time.timeScale;
    }

    void Pause()
    {
        m_paused = true;
        m_prePauseTimescale = Time.timeScale;
        Time.timeScale = 0f;
    }

    void Resume()
    {
        m_paused = false;
        Time.timeScale = m_prePauseTimescale;
        // Resetting the clock keeps the paused stretch out of the next delta.
        m_time = Time.realtimeSinceStartup;
    }

    public static float deltaTime
    {
        get
        {
            return Instance.m_dt * Instance.m_timescale;
        }
    }

    public static float time
    {
        get
        {
            // Returns Unity's scaled time, not this class's clock.
            return Time.time;
        }
    }

    public static bool pause
    {
        get
        {
            return Instance.m_paused;
        }

        set
        {
            // Acting only on a change stops a repeated pause from storing 0 as the timeScale to
            // restore.
            if ( value != Instance.m_paused )
            {
                if ( value )
                {
                    Instance.Pause();    
                }
                else
                {
                    Instance.Resume();
                }
            }
        }
    }
}
