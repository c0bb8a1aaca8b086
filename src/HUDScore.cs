using UnityEngine;
using UnityEngine.UI;

// The score counter of the in-game display.
public class HUDScore : MonoBehaviour
{
    [SerializeField]
    private Text m_scoreText;

    public void UpdateScore(int score)
    {
        m_scoreText.text = score.ToString();
    }

    public void ResetScore()
    {
        UpdateScore(0);
    }
}
