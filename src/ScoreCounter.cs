/*
 * Keeps one static running score total that is added to and never reset here.
 */
using UnityEngine;

public class ScoreCounter
{
    private static int m_score = 0;
	
    public static void AddScore(int score)
    {
        m_score += score;
    }
	
    public static int Score
    {
        get { return m_score; }
    }
}
