/*
 * Each Update while a LogThread is held, the main camera's position, forward direction, far clip,
 * field of view and real-time delta are packed into a Frame and queued on that thread, which
 * writes each one as a CSV line through Frame.ToString. Frame.Parse reads such a line back in the
 * same column order, as PerformanceDisplay's frame uses it. An exception caught on the background
 * thread is rethrown on the main thread in the next Update. Destroying the component shuts the
 * thread down, and Start destroys the component straight away.
 */
using System.Globalization;
using UnityEngine;

[Author("Jane Doe", Version = "v1.0", Email = "jane.doe@studio.example")]
public class PerformanceLog : MonoBehaviour
{
    public class Frame : LogThread.Frame
    {
        public float Time;
        public float DeltaTime;

        public Vector3 Position = new Vector3();
        public Vector3 Forwards = new Vector3();

        public float FarClip;
        public float FOV;

        /// <summary>
        /// Column index of each field in a CSV line; MAX equals the field count, ten.
        /// </summary>
        enum FieldLabels
        {
            Time,
            DeltaTime,
            PositionX,
            PositionY,
            PositionZ,
            ForwardsX,
            ForwardsY,
            ForwardsZ,
            FarClip,
            FOV,
            MAX,
        };

        public static Frame Parse(string csv)
        {
            string[] strings = csv.Split(new char[] { ',' });
            // Lines with fewer than ten fields return null; extra fields are ignored.
            if (strings.Length < (int) FieldLabels.MAX)
            {
                return null;
            }
            Frame frame = new Frame();

            // An empty field leaves the default of 0; non-numeric text throws a FormatException.
            // The trailing newline on the last field is allowed as trailing white space.
            if (!string.IsNullOrEmpty(strings[(int) FieldLabels.Time]))
            {
                frame.Time = System.Single.Parse(strings[(int) FieldLabels.Time], CultureInfo.InvariantCulture);
            }

            if (!string.IsNullOrEmpty(strings[(int) FieldLabels.DeltaTime]))
            {
                frame.DeltaTime = System.Single.Parse(strings[(int) FieldLabels.DeltaTime], CultureInfo.InvariantCulture);
            }

            if (!string.IsNullOrEmpty(strings[(int)FieldLabels.PositionX]))
            {
                frame.Position.x = System.Single.Parse(strings[(int) FieldLabels.PositionX], CultureInfo.InvariantCulture);
            }

            if (!string.IsNullOrEmpty(strings[(int)FieldLabels.PositionY]))
            {
                frame.Position.y = System.Single.Parse(strings[(int) FieldLabels.PositionY], CultureInfo.InvariantCulture);
            }

            if (!string.IsNullOrEmpty(strings[(int)FieldLabels.PositionZ]))
            {
                frame.Position.z = System.Single.Parse(strings[(int) FieldLabels.PositionZ], CultureInfo.InvariantCulture);
            }

            if (!string.IsNullOrEmpty(strings[(int)FieldLabels.ForwardsX]))
            {
                frame.Forwards.x = System.Single.Parse(strings[(int) FieldLabels.ForwardsX], CultureInfo.InvariantCulture);
            }

            if (!string.IsNullOrEmpty(strings[(int)FieldLabels.ForwardsY]))
            {
                frame.Forwards.y = System.Single.Parse(strings[(int) FieldLabels.ForwardsY], CultureInfo.InvariantCulture);
            }

            if (!string.IsNullOrEmpty(strings[(int)FieldLabels.ForwardsZ]))
            {
                frame.Forwards.z = System.Single.Parse(strings[(int) FieldLabels.ForwardsZ], CultureInfo.InvariantCulture);
            }

            if (!string.IsNullOrEmpty(strings[(int)FieldLabels.FarClip]))
            {
                frame.FarClip = System.Single.Parse(strings[(int) FieldLabels.FarClip], CultureInfo.InvariantCulture);
            }

            if (!string.IsNullOrEmpty(strings[(int)FieldLabels.FOV]))
            {
                frame.FOV = System.Single.Parse(strings[(int) FieldLabels.FOV], CultureInfo.InvariantCulture);
            }
            
            return frame;
        }

        public override string ToString()
        {
            string output = string.Empty;
            // Writes ten comma-separated fields ending in a newline, in the order Parse reads them
            // back. Both use the invariant culture, so a decimal comma never splits a field.
            output += string.Format(CultureInfo.InvariantCulture, "{0},", Time);
            output += string.Format(CultureInfo.InvariantCulture, "{0},", DeltaTime);
            output += string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},", Position.x, Position.y, Position.z);
            output += string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},", Forwards.x, Forwards.y, Forwards.z);
            output += string.Format(CultureInfo.InvariantCulture, "{0},", FarClip);
            output += string.Format(CultureInfo.InvariantCulture, "{0}\n", FOV);
            return output;
        }
    }

    /// <summary>
    /// Background writer; while it is null Update records nothing.
    /// </summary>
    LogThread m_thread;

    [SerializeField]
    [Tooltip("Amount of ms to sleep after processing a batch of frames")]
    int m_msSleepTime = 500;

    float m_lastTime = 0.0f;

	void Start ()
    {
        // Removes the component at once, which also runs OnDestroy.
        Destroy(this);
	}
    
    void OnDestroy()
    {
        if (m_thread != null)
        {
            m_thread.Shutdown();
        }
    }
	
	void Update ()
    {
        if (m_thread == null)
        {
            return;
        }
        // Surfaces a failure from the background thread on the main thread.
        if (m_thread.Exception != null)
        {
            throw m_thread.Exception;
        }
        Camera currentCamera = Camera.main;

        // Nothing is logged for an update with no main camera.
        if (currentCamera)
        {
            Frame current = new Frame();
            float time = Time.realtimeSinceStartup;
            // Uses real time, so deltaTime ignores timeScale. Because m_lastTime starts at 0, the first
            // delta is the time since startup.
            float deltaTime = time - m_lastTime;
            m_lastTime = time;

            current.Time = Time.realtimeSinceStartup;
            current.DeltaTime = deltaTime;
            current.Position = currentCamera.transform.position;
            current.Forwards = currentCamera.transform.forward;
            current.FarClip = currentCamera.farClipPlane;
            current.FOV = currentCamera.fieldOfView;

            m_thread.CommitFrame(current);
        }
	}
}
