/*
 * Start resets the warning for a game, CheckForActivate tests it against the current health, and
 * IncrementRepeats counts a firing; CheckForActivate never changes the count itself.
 */
using UnityEngine;

/// <summary>
/// One starving warning of the StarvingIndicator: it fires while the shark's health is at or below
/// its bound, at most m_maxRepeats times per game.
/// </summary>
[System.Serializable]
public class HUDFeedbackItem
{
    [SerializeField]
    [Tooltip("Localisation ID of the warning")]
    private string m_feedbackTextID;

    [SerializeField]
    [Tooltip("Text added after the warning")]
    private string m_extraFeedbackText;

    [SerializeField]
    [Tooltip("Health fraction at or below which the warning fires")]
    [Range(0f, 1f)]
    private float m_healthBound;

    [SerializeField]
    private int m_maxRepeats = 1;

    [SerializeField]
    [Tooltip("Duration for the overlay to remain on screen")]
    private float m_overlayDuration;

    private DataRef<PlayerHealth.Health> m_health;
    private int m_repeats;

    public float OverlayDuration { get { return m_overlayDuration; } }

    public void Start()
    {
        // Start must run before CheckForActivate, because m_health stays null until here.
        m_health = new DataRef<PlayerHealth.Health>();
        m_repeats = 0;
    }

    public bool CheckForActivate()
    {
        // With a bound of 0.25 and m_maxRepeats 1, health at 0.2 fires; after one
        // IncrementRepeats, 1 < 1 fails until Start clears the count.
        return m_health.IsValid && (m_repeats < m_maxRepeats) && (m_health.Data.Fraction <= m_healthBound);
    }

    public string GetFeedbackText()
    {
        // Returns the localisation ID, not translated text.
        return m_feedbackTextID;
    }

    public string GetExtraFeedbackText()
    {
        return m_extraFeedbackText;
    }

    public void IncrementRepeats()
    {
        ++m_repeats;
    }
}
