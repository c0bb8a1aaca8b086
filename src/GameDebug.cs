/*
 * Shows debug readouts on a plane held 2 units ahead of and 0.5 below the main camera: a frame
 * rate averaged over half-second intervals, the camera position when the coordinate text is
 * active, and indexed extra text lines. Each frame, Update refreshes these and polls keys: keypad
 * 1 toggles the plane, R recenters VR tracking and Q pauses the editor. Start removes the object
 * when DebugManager reports that no FPS display is needed.
 */
using UnityEngine;
using UnityEngine.VR;
using System.Collections;

public class GameDebug : GameSingleton<GameDebug>
{
    /// <summary>
    /// Debug menu entry that flips the coordinate text object on or off; while it is off,
    /// UpdateCoordinates stops writing to it.
    /// </summary>
    private class CoordinateToggle : DebugMenu.Menu.Option
    {
        private GameObject m_coordinateTextObj;

        public CoordinateToggle( TextMesh text )
        {
            m_coordinateTextObj = text.gameObject;
        }

        public override void Select( DebugMenu menu )
        {
            m_coordinateTextObj.SetActive( !m_coordinateTextObj.activeSelf );
        }

        public override string ToString()
        {
            return "Toggle Coordinates";
        }
    }


    [SerializeField]
    [Tooltip("Plane to use to display debug info")]
    private GameObject DebugPlane;

    [SerializeField]
    [Tooltip("Text display for framerate")]
    private TextMesh FPSText;

    [SerializeField]
    [Tooltip("Additional text used for other onscreen debug")]
    private TextMesh[] DebugTextEntry;

    [SerializeField]
    [Tooltip("Text for coordinate display")]
    private TextMesh CoordinateText;

    private float updateInterval = 0.5f;
    private float accum = 0.0f; // FPS accumulated over the interval
    private int frames = 0;    // Frames drawn over the interval
    private float timeLeft;    // Left time for current interval
    private string strFPS = "FPS: 0";

    private bool m_debugActive = false;

    private CoordinateToggle m_debugCoordinates = null;

    public void SetDebugText( int index, string text )
    {
        // Indices past the end of the array log an error instead of throwing.
        if ( index >= DebugTextEntry.Length )
        {
            Debug.LogError( "Debug text entry index outside of bounds" );
            return;
        }
        DebugTextEntry[index].text = text;
    }

    protected void Awake()
    {
        // Guard the debug object being created in builds.
        Destroy(this.gameObject);
    }


    IEnumerator Start()
    {
        // Optimisation - debug is disabled if not required.
        if ( false == DebugManager.HasFPS )
        {
            Destroy( this.gameObject );
        }
        else
        {
            // The plane starts hidden because m_debugActive starts false.
            DebugPlane.gameObject.SetActive( m_debugActive );
            yield return null;
        }
    }

    void OnDestroy()
    {
        if ( m_debugCoordinates != null )
        {
            DebugMenu.RemoveMenuOption( m_debugCoordinates );
        }
    }

    void Update()
    {
        UpdateFPS();
        UpdateCoordinates();

        if ( Input.GetKeyDown( KeyCode.Keypad1 ) )
        {
            m_debugActive = !m_debugActive;
            DebugPlane.gameObject.SetActive( m_debugActive );
        }

        // Recenter.
        if ( Input.GetKeyDown( KeyCode.R ) )
        {
            InputTracking.Recenter();
        }

        //break
        if ( Input.GetKeyDown( KeyCode.Q ) )
        {
            Debug.Break();
        }
    }

    void LateUpdate()
    {
        if ( Camera.main )
        {
            transform.position = Camera.main.transform.position;
            transform.position += Camera.main.transform.forward * 2;
            transform.position -= Camera.main.transform.up * 0.5f;
            transform.rotation = Camera.main.transform.rotation;
        }
    }

    private void UpdateFPS()
    {
        // Unscaled time keeps the readout independent of timeScale and pausing. timeLeft starts at
        // 0, so the first frame reports 1 divided by its frame time at once.
        timeLeft -= Time.unscaledDeltaTime;
        accum += Time.unscaledDeltaTime;
        frames++;

        // Interval ended - update GUI text and start new interval
        if ( timeLeft <= 0.0 )
        {
            // display two fractional digits (f2 format)
            float fps = frames / accum;
            strFPS = string.Format( "FPS: {0:F2}", fps );
            // Adding the interval keeps any overshoot: 30 frames over 0.5 s shows 60.00, and an
            // interval that ran to 0.52 s leaves 0.48 s for the next one.
            timeLeft = timeLeft + updateInterval;
            accum = 0.0f;
            frames = 0;
        }

        // Written every frame, but the string changes only when an interval ends.
        FPSText.text = strFPS;
    }

    private void UpdateDebugText()
    {
        for ( int i = 0; i < DebugTextEntry.Length; ++i )
        {
            DebugTextEntry[i].text = string.Empty;
        }
    }

    private void UpdateCoordinates()
    {
        if ( CoordinateText && CoordinateText.gameObject.activeInHierarchy )
        {
            Vector3 pos = Camera.main.transform.position;
            CoordinateText.text = string.Format( "x:{0}\ny:{1}\nz:{2}", pos.x, pos.y, pos.z );
        }
    }
}
