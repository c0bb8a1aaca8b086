/*
 * Mirrors Unity log messages into an on-screen list. Each message instantiates a prefab chosen by
 * log type under m_logRoot. Two flags govern display. m_isActive says whether the log should be
 * shown; it is toggled by input commands and starts on in debug builds. m_isVisible tracks whether
 * every UI graphic under this object is currently enabled, and SetVisible flips that state. New
 * messages appear immediately only while active.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugLog : MonoBehaviour
{
    /// <summary>
    /// Serializable so the five prefabs, one per LogType, can be assigned in the inspector.
    /// </summary>
    [System.Serializable]
    private class LogPrefabs
    {
        [Tooltip("Debug message prefab")]
        [SerializeField]
        private GameObject m_message;

        [Tooltip("Debug warning prefab")]
        [SerializeField]
        private GameObject m_warning;

        [Tooltip("Debug error prefab")]
        [SerializeField]
        private GameObject m_error;

        [Tooltip("Debug exception prefab")]
        [SerializeField]
        private GameObject m_exception;

        [Tooltip("Debug assert prefab")]
        [SerializeField]
        private GameObject m_assert;

        public GameObject Message { get { return m_message; } }
        public GameObject Warning { get { return m_warning; } }
        public GameObject Error { get { return m_error; } }
        public GameObject Exception { get { return m_exception; } }
        public GameObject Assert { get { return m_assert; } }
    }

    [SerializeField]
    [Tooltip("Prefabs used for displaying log messages")]
    private LogPrefabs m_prefabs;

    [SerializeField]
    [Tooltip("The object in the heirarchy to place log messages within")]
    private GameObject m_logRoot;

    /// <summary>
    /// Child-count threshold above which Update gathers all entry texts.
    /// </summary>
    const int sk_maxMessageCount = 100;

    private class MessageSpamException : System.Exception
    {
        public MessageSpamException(string message) : base(message) { }
    }

    /// <summary>
    /// Whether the log should be shown. Hide is ignored while this is true, and new entries copy it
    /// into their Text.enabled.
    /// </summary>
    private bool m_isActive;
    /// <summary>
    /// Starts true so the SetVisible(false) call in Start sees a change and actually disables the
    /// graphics; SetVisible does nothing when the state is unchanged.
    /// </summary>
    private bool m_isVisible = true;

    void Start()
    {
        SetVisible(false);
        PlayerInput.RegisterCommand(PlayerInput.Command.DebugToggleLog, ToggleActive);
        PlayerInput.RegisterCommand(PlayerInput.Command.DebugShowLog, Show);
        PlayerInput.RegisterCommand(PlayerInput.Command.DebugHideLog, Hide);

        // Receives every message Unity logs from here on; removed again in OnDestroy so no
        // callback reaches a destroyed component.
        Application.logMessageReceived += LogCallback;

        // We always want the debug log to be active for debug builds
        if (Debug.isDebugBuild)
            m_isActive = true;
    }

    void OnDestroy()
    {
        Application.logMessageReceived -= LogCallback;

        PlayerInput.UnregisterCommand(PlayerInput.Command.DebugHideLog, Hide);
        PlayerInput.UnregisterCommand(PlayerInput.Command.DebugShowLog, Show);
        PlayerInput.UnregisterCommand(PlayerInput.Command.DebugToggleLog, ToggleActive);
    }

    private void Update()
    {
        // If we're active but our log is empty, there's nothing to show so hide the display
        if ((m_isActive) && (m_logRoot.transform.childCount == 0))
        {
            SetVisible(false);
        }

        if (m_logRoot.transform.childCount > sk_maxMessageCount)
        {
            string logs = string.Empty;
            // Each text is prepended, so the last child ends up first. For children A, B, C the
            // result is C, B, A, each on its own line.
            foreach (Transform log in m_logRoot.transform)
            {
                logs = log.GetComponentInChildren<Text>().text + "\n" + logs;
            }
            logs = "(most recent first)\n" + logs;
        }
    }

    /// <summary>
    /// While active, the DebugHideLog command cannot hide the log; only ToggleActive turns it off.
    /// </summary>
    public void Hide()
    {
        if (!m_isActive)
            SetVisible(false);
    }

    public void Show()
    {
        SetVisible(true);
    }

    public void SetVisible(bool visible)
    {
        // The change guard avoids walking every child graphic again when the state is already as
        // requested.
        if (m_isVisible != visible)
        {
            foreach (var menuItem in GetComponentsInChildren<MaskableGraphic>())
            {
                menuItem.enabled = visible;
            }
            m_isVisible = visible;
        }
    }

    public void ToggleActive()
    {
        m_isActive = !m_isActive;

        /* If we're active and our log is not empty then we want to show the display, if we're inactive we hide it */
        if (m_isActive)
        {
            if (m_logRoot.transform.childCount > 0)
                SetVisible(true);
        }
        else
        {
            SetVisible(false);
        }
    }

    private void AppendLog(GameObject prefab, string log)
    {
        var go = Instantiate(prefab);
        // worldPositionStays false keeps the prefab's local layout under the log root instead of
        // preserving its world placement.
        go.transform.SetParent(m_logRoot.transform, false);
        var text = go.GetComponentInChildren<Text>();
        if (text)
        {
            text.text = log;
            // Entries added while inactive keep their text disabled. A later SetVisible(true)
            // enables every child graphic, including these.
            text.enabled = m_isActive;
        }

        if (m_isActive)
            SetVisible(true);
    }

    /// <summary>
    /// Only the condition is shown; the stack trace is not used. Log types outside the five cases
    /// are not shown.
    /// </summary>
    private void LogCallback(string condition, string stackTrace, LogType type)
    {
        switch (type)
        {
            case LogType.Log:
                AppendLog(m_prefabs.Message, condition);
                break;
            case LogType.Warning:
                AppendLog(m_prefabs.Warning, condition);
                break;
            case LogType.Error:
                AppendLog(m_prefabs.Error, condition);
                break;
            case LogType.Exception:
                AppendLog(m_prefabs.Exception, condition);
                break;
            case LogType.Assert:
                AppendLog(m_prefabs.Assert, condition);
                break;
        }
    }
}
