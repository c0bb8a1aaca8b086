// Stand-in for the Google VR SDK's Daydream controller API (GvrController, GvrConnectionState, GvrArmModel); the host plays the device.
using UnityEngine;

public enum GvrConnectionState
{
    Disconnected = 0,
    Connected = 3,
}

// The host drives the controller between frames: State, Orientation, Accel are settable, and
// SetClickButton / SetAppButton press and release. A press or release made before a frame
// shows as Down/Up during that frame only (the first frame whose Time.frameCount is past the change).
public static class GvrController
{
    class Button
    {
        public bool m_held;
        public int m_downFrame = int.MinValue;
        public int m_upFrame = int.MinValue;

        public void Set(bool held)
        {
            if (held != m_held)
            {
                if (held) m_downFrame = Time.frameCount;
                else m_upFrame = Time.frameCount;
            }
            m_held = held;
        }

        public bool Down { get { return m_downFrame == Time.frameCount - 1; } }
        public bool Up { get { return m_upFrame == Time.frameCount - 1; } }
    }

    static Button s_click = new Button();
    static Button s_app = new Button();
    static Button s_touch = new Button();

    public static GvrConnectionState State { get; set; } = GvrConnectionState.Disconnected;
    public static Quaternion Orientation { get; set; } = Quaternion.identity;
    public static Vector3 Accel { get; set; }
    public static Vector2 TouchPos { get; private set; }

    public static bool ClickButtonDown { get { return s_click.Down; } }
    public static bool ClickButtonUp { get { return s_click.Up; } }
    public static bool AppButton { get { return s_app.m_held; } }
    public static bool AppButtonDown { get { return s_app.Down; } }
    public static bool AppButtonUp { get { return s_app.Up; } }
    public static bool TouchDown { get { return s_touch.Down; } }
    public static bool TouchUp { get { return s_touch.Up; } }

    // Host side.
    public static void SetClickButton(bool held) { s_click.Set(held); }
    public static void SetAppButton(bool held) { s_app.Set(held); }

    // Back to "no controller attached" (for Engine.Reset-style test set-up).
    public static void Reset()
    {
        s_click = new Button();
        s_app = new Button();
        s_touch = new Button();
        State = GvrConnectionState.Disconnected;
        Orientation = Quaternion.identity;
        Accel = Vector3.zero;
        TouchPos = Vector2.zero;
    }
}

// The SDK's arm model (a MonoBehaviour there); only its pointer tilt is read here.
public class GvrArmModel
{
    static GvrArmModel s_instance;

    public static GvrArmModel Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = new GvrArmModel();
            }
            return s_instance;
        }
    }

    // Degrees the pointer is tilted down from the controller's orientation (the SDK's default).
    public float pointerTiltAngle = 15.0f;
}
