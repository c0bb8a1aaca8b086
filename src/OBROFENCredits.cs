/*
 * Parses a credits text file into groups of header, title and names, then shows them one group at
 * a time. Each group slides in, holds and slides out, looping for as long as the object is active.
 * Awake does the parsing and deactivates the object; each enable restarts the cycle from the first
 * group and each disable stops it. The steps chain through the position animation's completion
 * callbacks and short coroutines, with m_currentIdex as the shared cursor.
 */
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using System.Text.RegularExpressions;
using System.Collections;
using System.Collections.Generic;

public class OBROFENCredits : MonoBehaviour {

    #region Private Internal Classes
    private class CreditsText
    {
        public string header;
        public string title;
        public string names;

        public CreditsText(string header, string title, string names)
        {
            this.header = header;
            this.title = title;
            this.names = names;
        }
    }
    #endregion

    #region Inspector Properties
    [SerializeField] private Text m_header = null;
    [SerializeField] private Text m_title = null;
    [SerializeField] private Text m_names = null;
    [SerializeField] private TextAsset m_creditsFile = null;
    /// <summary>
    /// When true, groups enter from the lower position and leave through the upper one; when false,
    /// the direction is reversed.
    /// </summary>
    [SerializeField] private bool m_fromBottomToTop = true;

    [SerializeField] [Header("Text Animation Settings")] private PositionAnimation m_animation = null;
    [SerializeField] [Header("Text Animation Positions")] private Vector3 m_textPositionUp = Vector3.zero;
    [SerializeField] private Vector3 m_textPositionCenter = Vector3.zero;
    [SerializeField] private Vector3 m_textPositionDown = Vector3.zero;

    [SerializeField] [Header("Text Animation Times")] private float m_firstTextDelay = 0f;
    [SerializeField] private float m_slideInTime = 0f;
    [SerializeField] private float m_onScreenTime = 0f;
    [SerializeField] private float m_slideOutTime = 0f;
    [SerializeField] private float m_startAgainDelay = 0f;
    #endregion

    #region Private Properties
    private List<CreditsText> m_creditsGroups = null;

    /// <summary>
    /// Index of the group on screen. It equals the group count right after the last group slides
    /// out, which triggers a restart.
    /// </summary>
    private int m_currentIdex = 0;
    #endregion

    #region MonoBehaviour Overridden Methods
    protected void Awake()
    {
        m_creditsGroups = new List<CreditsText>();

        // This splits on any newline style, trying CRLF first so that it counts as one line end.
        // Blank lines give empty strings, which are skipped below.
        string[] creditsFileLines = Regex.Split(m_creditsFile.text, "\r\n|\n|\r");

        // A "[header]" or "[group]" marker line is followed by the text it introduces, and every
        // other non-blank line is a name added to the latest entry. Example: the lines "[group]",
        // "Art", "A", "B" yield the title "Art" with names "A\nB".
        for (int i = 0; i < creditsFileLines.Length; i++)
        {
            if (creditsFileLines[i] == string.Empty)
            {
                continue;
            }
            else if (creditsFileLines[i] == "[header]")
            {
                // Steps past the marker to read its text, so each marker needs a line after it.
                i++;
                m_creditsGroups.Add(new CreditsText(creditsFileLines[i], string.Empty, string.Empty));
            }
            else if (creditsFileLines[i] == "[group]")
            {
                i++;
                m_creditsGroups.Add(new CreditsText(string.Empty, creditsFileLines[i], string.Empty));
            }
            else // Names
            {
                // Name lines need an entry before them, so the file has to open with a marker.
                CreditsText currentCredit = m_creditsGroups[m_creditsGroups.Count - 1];
                // Joins names with newlines, with none before the first name.
                currentCredit.names += currentCredit.names.Length > 0 ? "\n" + creditsFileLines[i] : creditsFileLines[i];
            }
        }

        // Starts hidden; the cycle begins on a later activation through OnEnable.
        gameObject.SetActive(false);
    }

    protected void OnEnable()
    {
        StartCoroutine(ShowFirstTextCoroutine(m_firstTextDelay));
    }

    protected void OnDisable()
    {
        // Cancels any pending wait; the next OnEnable resets the cycle to the first group.
        StopAllCoroutines();
    }
    #endregion

    #region Private Methods and Coroutines
    private void ResetText()
    {
        m_currentIdex = 0;
        m_names.text = m_title.text = m_header.text = string.Empty;
        // Parks the text at its entry position so nothing is visible during the first delay.
        m_animation.ForceValue(m_fromBottomToTop ? m_textPositionDown : m_textPositionUp);
    }

    private void ShowNextText()
    {
        m_header.text = m_creditsGroups[m_currentIdex].header;
        m_title.text = m_creditsGroups[m_currentIdex].title;
        m_names.text = m_creditsGroups[m_currentIdex].names;
        m_animation.Animate(m_fromBottomToTop ? m_textPositionDown : m_textPositionUp, m_textPositionCenter, m_slideInTime, OnSlideInCompleted);
    }

    private IEnumerator ShowFirstTextCoroutine(float delay)
    {
        ResetText();
        yield return new WaitForSeconds(delay);
        ShowNextText();
    }

    private IEnumerator WaitOnScreenCoroutine()
    {
        yield return new WaitForSeconds(m_onScreenTime);
        m_animation.Animate(m_textPositionCenter, m_fromBottomToTop ? m_textPositionUp : m_textPositionDown, m_slideOutTime, OnSlideOutCompleted);
    }

    private IEnumerator WaitForNextTextCoroutine()
    {
        // Defers the next step to the end of the frame instead of running it inside the slide-out
        // callback.
        yield return new WaitForEndOfFrame();

        // After the last group, the whole sequence restarts using the start-again delay instead of
        // the first-text delay.
        if (m_currentIdex == m_creditsGroups.Count)
        {
            StartCoroutine(ShowFirstTextCoroutine(m_startAgainDelay));
        }
        else
        {
            ShowNextText();
        }
    }

    private void OnSlideInCompleted()
    {
        StartCoroutine(WaitOnScreenCoroutine());
    }

    private void OnSlideOutCompleted()
    {
        // Advancing only after the slide-out keeps the current group's text on screen while it
        // leaves.
        m_currentIdex++;
        StartCoroutine(WaitForNextTextCoroutine());
    }
    #endregion
}
