// Stand-in for Unity's Time, Input, Debug, Application, PlayerPrefs, SystemInfo, QualitySettings and attributes (engine not available here).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        static float s_timeScale = 1f;

        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }
        /// <summary>
        /// Read-only here and always equal to the host's frame time, whereas in Unity scripts can
        /// set fixedDeltaTime, which defaults to 0.02 seconds.
        /// </summary>
        public static float fixedDeltaTime { get { return Engine.FrameTime; } }
        public static float timeScale { get { return s_timeScale; } set { s_timeScale = value; } }

        /// <summary>
        /// realtimeSinceStartup grows by the simulated step like the other clocks, so it does not
        /// follow the wall clock as Unity's does; timeScale affects only deltaTime and time.
        /// </summary>
        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            realtimeSinceStartup += dt;
            deltaTime = dt * s_timeScale;
            time += deltaTime;
        }

        internal static void Reset()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = realtimeSinceStartup = 0f;
            frameCount = 0;
            s_timeScale = 1f;
        }
    }

    public enum KeyCode
    {
        Backspace = 8, Return = 13, Escape = 27, Space = 32,
        A = 97, D = 100, F = 102, G = 103, I = 105, J = 106, L = 108, N = 110, P = 112, Q = 113, R = 114, S = 115,
        T = 116, U = 117, W = 119, Y = 121, Z = 122,
        Keypad1 = 257, Keypad2,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        F1 = 282, F2, F3, F4,
        Mouse0 = 323
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 deltaPosition { get; set; }
    }

    public static class Input
    {
        static HashSet<KeyCode> s_keys = new HashSet<KeyCode>(), s_lastKeys = new HashSet<KeyCode>(), s_keysDown = new HashSet<KeyCode>(), s_keysUp = new HashSet<KeyCode>();
        static HashSet<string> s_buttons = new HashSet<string>();
        static Dictionary<string, float> s_axes = new Dictionary<string, float>();
        static Touch[] s_touches = new Touch[0];
        static Vector3 s_lastMousePosition, s_mouseDelta;

        // Unity's default input settings for the axes the game reads: negative, positive, alt negative, alt positive key.
        static readonly Dictionary<string, KeyCode[]> s_keyAxes = new Dictionary<string, KeyCode[]>
        {
            { "Horizontal", new[] { KeyCode.LeftArrow, KeyCode.RightArrow, KeyCode.A, KeyCode.D } },
            { "Vertical", new[] { KeyCode.DownArrow, KeyCode.UpArrow, KeyCode.S, KeyCode.W } },
        };

        public static Vector3 mousePosition { get; private set; }
        /// <summary>
        /// No touch is ever added in this stub, so touches is always an empty array, unlike Unity
        /// on a touch screen.
        /// </summary>
        public static Touch[] touches { get { return s_touches; } }

        // Host side: what the player does between frames.
        public static void SetKey(KeyCode key, bool down) { if (down) s_keys.Add(key); else s_keys.Remove(key); }
        public static void SetMouseButton(int button, bool down) { SetKey(KeyCode.Mouse0 + button, down); }
        public static void SetButton(string buttonName, bool down) { if (down) s_buttons.Add(buttonName); else s_buttons.Remove(buttonName); }
        public static void SetMousePosition(Vector3 position) { mousePosition = position; }

        internal static void NextFrame()
        {
            s_keysDown = new HashSet<KeyCode>(s_keys);
            s_keysDown.ExceptWith(s_lastKeys);
            s_keysUp = new HashSet<KeyCode>(s_lastKeys);
            s_keysUp.ExceptWith(s_keys);
            s_lastKeys = new HashSet<KeyCode>(s_keys);
            s_mouseDelta = mousePosition - s_lastMousePosition;
            s_lastMousePosition = mousePosition;
            // A key axis moves toward its keys' -1/0/1 at 3 a second (sensitivity and gravity 3) and snaps to 0 when turned back.
            foreach (KeyValuePair<string, KeyCode[]> axis in s_keyAxes)
            {
                float target = (s_keys.Contains(axis.Value[1]) || s_keys.Contains(axis.Value[3]) ? 1f : 0f) - (s_keys.Contains(axis.Value[0]) || s_keys.Contains(axis.Value[2]) ? 1f : 0f);
                float value = s_axes.ContainsKey(axis.Key) && s_axes[axis.Key] * target >= 0f ? s_axes[axis.Key] : 0f;
                s_axes[axis.Key] = value + Mathf.Clamp(target - value, -3f * Time.unscaledDeltaTime, 3f * Time.unscaledDeltaTime);
            }
        }

        internal static void Reset()
        {
            s_keys.Clear();
            s_lastKeys.Clear();
            s_keysDown.Clear();
            s_keysUp.Clear();
            s_buttons.Clear();
            s_axes.Clear();
            s_touches = new Touch[0];
            mousePosition = s_lastMousePosition = s_mouseDelta = Vector3.zero;
        }

        public static bool GetKey(KeyCode key) { return s_lastKeys.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return s_keysDown.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return s_keysUp.Contains(key); }
        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }
        public static bool GetButton(string buttonName) { return s_buttons.Contains(buttonName); }

        // Key axes as above; "Mouse X" and "Mouse Y" are the mouse's movement this frame times 0.1 (Unity's default sensitivity).
        public static float GetAxis(string axisName)
        {
            float v;
            if (axisName == "Mouse X" || axisName == "Mouse Y") return (axisName == "Mouse X" ? s_mouseDelta.x : s_mouseDelta.y) * 0.1f;
            return s_axes.TryGetValue(axisName, out v) ? v : 0f;
        }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        /// <summary>
        /// Always false here; Unity returns true in the editor and in development builds.
        /// </summary>
        public static bool isDebugBuild { get { return false; } }

        public static void Log(object message) { Write(LogType.Log, message, null); }
        public static void LogWarning(object message) { Write(LogType.Warning, message, null); }
        public static void LogError(object message) { Write(LogType.Error, message, null); }
        public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args), null); }
        public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args), null); }
        public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args), null); }
        public static void LogException(Exception exception) { Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace); }
        /// <summary>
        /// Does nothing here; in Unity it pauses the editor.
        /// </summary>
        public static void Break() { }

        static void Write(LogType type, object message, string stackTrace)
        {
            string text = message == null ? "Null" : message.ToString();
            if (Engine.LogToConsole)
            {
                string prefix = type == LogType.Log ? "[log] " : type == LogType.Warning ? "[warning] " : "[error] ";
                string where = "";
                if (stackTrace != null)
                {
                    string[] lines = stackTrace.Split('\n');
                    where = " | " + lines[0].Trim();
                }
                Console.WriteLine(prefix + text.Replace("\n", " ") + where);
            }
            if (System.Threading.Thread.CurrentThread.ManagedThreadId == Engine.s_mainThread)
            {
                Application.LogCallback handler = Application.s_logHandler;
                if (handler != null) handler(text, stackTrace ?? "", type);
            }
        }
    }

    public enum RuntimePlatform { OSXPlayer = 1, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        internal static LogCallback s_logHandler;

        public static event LogCallback logMessageReceived { add { s_logHandler += value; } remove { s_logHandler -= value; } }

        public static string persistentDataPath { get { Directory.CreateDirectory(Engine.PersistentDataPath); return Engine.PersistentDataPath; } }
        /// <summary>
        /// Fixed answers: always Linux, never the editor, always playing and an empty bundle id,
        /// whatever the machine, unlike Unity, which reports the real platform and application id.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static string bundleIdentifier { get { return ""; } }
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; }

        // Nothing is rendered here: the file is a blank (black) PNG of the stand-in's screen size.
        public static void CaptureScreenshot(string filename, int superSize)
        {
            // superSize is ignored and the image is always 1920 by 1080; Unity multiplies the
            // capture's resolution by superSize.
            const int width = 1920, height = 1080;
            MemoryStream raw = new MemoryStream();
            using (var deflate = new System.IO.Compression.DeflateStream(raw, System.IO.Compression.CompressionMode.Compress, true))
            {
                byte[] row = new byte[1 + width * 3];
                for (int y = 0; y < height; y++) deflate.Write(row, 0, row.Length);
            }
            uint adler = ((uint)(height * (1 + width * 3) % 65521) << 16) | 1;
            MemoryStream idat = new MemoryStream();
            idat.WriteByte(0x78); idat.WriteByte(0x01);
            raw.WriteTo(idat);
            idat.Write(BigEndian(adler), 0, 4);
            byte[] ihdr = new byte[13];
            Array.Copy(BigEndian(width), 0, ihdr, 0, 4);
            Array.Copy(BigEndian(height), 0, ihdr, 4, 4);
            ihdr[8] = 8; ihdr[9] = 2;
            using (FileStream file = File.Create(filename))
            {
                file.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
                PngChunk(file, "IHDR", ihdr);
                PngChunk(file, "IDAT", idat.ToArray());
                PngChunk(file, "IEND", new byte[0]);
            }
        }

        static byte[] BigEndian(uint v) { return new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }; }
        static byte[] BigEndian(int v) { return BigEndian((uint)v); }

        static void PngChunk(Stream s, string type, byte[] data)
        {
            byte[] body = new byte[4 + data.Length];
            for (int i = 0; i < 4; i++) body[i] = (byte)type[i];
            Array.Copy(data, 0, body, 4, data.Length);
            uint crc = 0xffffffff;
            foreach (byte b in body)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xedb88320 ^ (crc >> 1) : crc >> 1;
            }
            s.Write(BigEndian(data.Length), 0, 4);
            s.Write(body, 0, body.Length);
            s.Write(BigEndian(~crc), 0, 4);
        }

        // The player stops; the threads the scripts started run on (a save thread writes what changed within its round)
        // until the process ends: here two seconds later, as the save thread never ends by itself.
        public static void Quit()
        {
            if (Engine.OnQuit != null) Engine.OnQuit();
            else
            {
                System.Threading.Thread.Sleep(2000);
                Environment.Exit(0);
            }
        }
    }

    public static class PlayerPrefs
    {
        internal static Dictionary<string, string> s_values = new Dictionary<string, string>();

        public static bool HasKey(string key) { return s_values.ContainsKey(key); }

        public static int GetInt(string key, int defaultValue)
        {
            string v;
            int r;
            return s_values.TryGetValue(key, out v) && int.TryParse(v, out r) ? r : defaultValue;
        }

        public static void DeleteAll() { s_values.Clear(); }
    }

    public static class SystemInfo
    {
        public static int processorCount { get { return Environment.ProcessorCount; } }
        // This machine's own id (systemd's), else its name.
        public static string deviceUniqueIdentifier { get { return File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName; } }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; }
    }

    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute
    {
        public readonly string tooltip;
        public TooltipAttribute(string tooltip) { this.tooltip = tooltip; }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public readonly string header;
        public HeaderAttribute(string header) { this.header = header; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public readonly float min;
        public readonly float max;
        public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string menuName { get; set; }
        public string fileName { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
}
