/*
 * Supplies the LocaliseText formatter that puts the saved high score into the label, rereading the
 * score from PlayerPrefs each time the label is formatted.
 */
using UnityEngine;

public class HighscoreLabelSetter : MonoBehaviour
{
    private int m_highscore;

    private void OnEnable()
    {
        if (PlayerPrefs.HasKey("highscore"))
        {
            m_highscore = PlayerPrefs.GetInt("highscore", 0);
        }

        LocaliseText localiser = GetComponent<LocaliseText>();

        if( localiser )
        {
            localiser.StringFormatter += FormatHighscoreLabel;
        }
    }

    private string FormatHighscoreLabel(string format)
    {
        UpdateHighScore();

        // A score of 0 gives an empty label.
        return m_highscore > 0 ? string.Format(format, m_highscore.ToString("F0")) : string.Empty;
    }

    private void UpdateHighScore()
    {
        if (PlayerPrefs.HasKey("highscore"))
        {
            m_highscore = PlayerPrefs.GetInt("highscore", 0);
        }
    }
}
