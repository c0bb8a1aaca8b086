/*
 * Holds screenshot capture and debug capability flags. TakeScreenshot saves a capture into the
 * persistent data folder, named with the current local time down to milliseconds, so each file
 * name is unique per millisecond. The capture is taken at sk_screenshotSizeFactor times the screen
 * resolution. Every Has flag returns false. Start destroys the hosting object.
 */
using System;

using UnityEngine;

public class DebugManager : MonoBehaviour
{
    const string sk_screenshotFilenameFormat = "{1}/HungrySharkVR-{0}.png";
    const string sk_screenshotDateFormat = "yyyy-MM-dd_HHmmss.fff";
    const int sk_screenshotSizeFactor = 8;
    void Start()
    {
        Destroy(gameObject);
    }

    void OnDestroy()
    {
    }

    public static void TakeScreenshot()
    {
        // Argument {0} is the timestamp and {1} the folder, matching the filename format's
        // placeholder order.
        var filename = string.Format(sk_screenshotFilenameFormat, DateTime.Now.ToString(sk_screenshotDateFormat), Application.persistentDataPath);
        Debug.Log(string.Format("Saving screenshot to {0}", filename));
        Application.CaptureScreenshot(filename, sk_screenshotSizeFactor);
    }

    public static bool HasDebug { get { return false; } }
    public static bool HasLogging { get { return false; } }
    public static bool HasFPS { get { return false; } }
    public static bool HasWSADControls { get { return false; } }
}
