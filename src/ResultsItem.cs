/*
 * A single row of a results display. An Init overload sets the score range and the starting text,
 * then an owner calls UpdateItem repeatedly with progress from 0 to 1. That counts the shown
 * number toward m_maxScore and plays a sound as it climbs. Numbers appear either as whole values
 * with an optional unit or as mm:ss. The read-only flags let the owner choose whether to animate
 * the row, show it in explore mode, start from zero or fire the highscore.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResultsItem : MonoBehaviour
{
    [Tooltip("Flag to check whether the UI item is enabled or not.")]
    [SerializeField]
    private bool m_enabled = true;
    public bool Enabled { get { return m_enabled; } }

    [SerializeField]
    [Tooltip("Flag to check if the UI item needs to count up.")]
    private bool m_countUp;
    public bool CountUp { get { return m_countUp; } }

    [SerializeField]
    [Tooltip("Flag to check if the UI item should bob up and down while counting up.")]
    private bool m_bobAnimation;

    [SerializeField]
    [Tooltip("Flag to check if the UI item needs to start from zero.")]
    private bool m_startFromZero;
    public bool StartFromZero { get { return m_startFromZero; } }

    /// <summary>
    /// Only changes which text the next Init writes. UpdateItem does not read it.
    /// </summary>
    public void SetCountUp(bool set)
    {
        m_countUp = set;
    }


    [Tooltip("Flag for if the Results item should be visible in explore mode.")]
    [SerializeField]
    private bool m_activeInExplore;
    public bool ActiveInExplore { get { return m_activeInExplore; } }

    [SerializeField]
    [Tooltip("Flag for if the Item should trigger the highscore (for now only score should have this).")]
    private bool m_triggerHighscore;
    public bool TriggerHighscore { get { return m_triggerHighscore; } }
    
    [Tooltip("Flag to check to format time.")]
    [SerializeField]
    private bool m_formatTime;

    [Tooltip("Fade in time for the overlay")]
    [SerializeField]
    private float m_fadeInDuration;

    [Tooltip("Fade in curve, only the values between 0-1 will be used.")]
    [SerializeField]
    private AnimationCurve m_fadeInCurve;

    [SerializeField]
    [Tooltip("Overlay for the screen")]
    private MeshRenderer m_mesh;
    protected MeshRenderer Mesh { get { return m_mesh; } }

    [Tooltip("Image Overlay for the screen")]
    [SerializeField]
    private Image m_image;
    protected Image Image { get { return m_image; } }

    [SerializeField]
    [Tooltip("Sprite Renderer for the object")]
    private SpriteRenderer m_sprite;
    protected SpriteRenderer Sprite { get { return m_sprite; } }

    [Tooltip("Text Asset for the object.")]
    [SerializeField]
    private Text m_text;
    protected Text Text { get { return m_text; } }

    [Tooltip("Image Array for items that require more than one image")]
    [SerializeField]
    private Image[] m_imageArray;
    protected Image[] ImageArray { get { return m_imageArray; } }

    [Header("Audio Settings")]
    [SerializeField]
    private AudioSource m_audio;

    /// <summary>
    /// Set only by the two-score Init. The other overloads keep whatever value it had before, which
    /// is 0 on a new component.
    /// </summary>
    private float m_minScore;
    private float m_maxScore;
    private float m_currentScore;

    private int m_currentImageIndex;
    private float m_boundaryValue;

    private float m_bobbingTimer;

    /// <summary>
    /// Appended only to plain numbers, never to mm:ss text, and kept through later Init calls that
    /// take no unit.
    /// </summary>
    private string m_endUnit = string.Empty;

    /// <summary>
    /// A fixed item shows maxScore at once, and a counting item shows m_minScore as its start. The
    /// time format floors first, so 125.7 becomes 125, which is 2 min 5 s and shows as "02:05".
    /// Plain "F0" rounds instead, so 12.6 shows as "13".
    /// </summary>
    public virtual void Init(float maxScore)
    {
        m_maxScore = maxScore;
        // Resetting to 0 lets the first UpdateItem jump. With m_minScore 50 and startFromZero
        // false, Lerp gives 50 at progress 0, and since 50 − 0 ≥ 1 it is taken in one step.
        m_currentScore = 0;

        if (!m_countUp)
        {
            if (m_text != null)
            {
                if (m_formatTime)
                {
                    int minutes = Mathf.FloorToInt(maxScore) / 60;
                    int seconds = Mathf.FloorToInt(maxScore) % 60;
                    m_text.text = string.Format("{0:D2}:{1:D2}", minutes, seconds);
                }
                else
                {
                    m_text.text = maxScore.ToString("F0");
                }
            }
        }
        else
        {
            if (m_text != null)
            {
                if (m_formatTime)
                {
                    int minutes = Mathf.FloorToInt(m_minScore) / 60;
                    int seconds = Mathf.FloorToInt(m_minScore) % 60;
                    m_text.text = string.Format("{0:D2}:{1:D2}", minutes, seconds);
                }
                else
                {
                    m_text.text = m_minScore.ToString("F0");
                }
            }
        }

        // Every image is dimmed to alpha 0.2 and then the first one is made fully opaque. The
        // color channels are kept.
        if (m_imageArray.Length > 0)
        {
            foreach (Image image in m_imageArray)
            {
                Color origColor = image.color;
                image.color = new Color(origColor.r, origColor.g, origColor.b, 0.2f);
            }

            // One over the maximum, for example 0.25 for maxScore 4. A maxScore of 0 gives float
            // infinity, not an exception.
            m_boundaryValue = 1.0f / m_maxScore;
            m_currentImageIndex = 0;

            if (m_imageArray.Length > m_currentImageIndex)
            {
                Color origColor = m_imageArray[m_currentImageIndex].color;
                m_imageArray[m_currentImageIndex].color = new Color(origColor.r, origColor.g, origColor.b, 1.0f);
            }
        }
    }

    /// <summary>
    /// Same steps as the single-score Init, plus storing endUnit for UpdateItem. The unit is added
    /// to plain numbers only.
    /// </summary>
    public virtual void Init(float maxScore, string endUnit)
    {
        m_maxScore = maxScore;
        m_endUnit = endUnit;
        m_currentScore = 0;

        if (!m_countUp)
        {
            if (m_text != null)
            {
                if (m_formatTime)
                {
                    int minutes = Mathf.FloorToInt(maxScore) / 60;
                    int seconds = Mathf.FloorToInt(maxScore) % 60;
                    m_text.text = string.Format("{0:D2}:{1:D2}", minutes, seconds);
                }
                else
                {
                    m_text.text = maxScore.ToString("F0") + endUnit;
                }
            }
        }
        else
        {
            if (m_text != null)
            {
                if (m_formatTime)
                {
                    int minutes = Mathf.FloorToInt(m_minScore) / 60;
                    int seconds = Mathf.FloorToInt(m_minScore) % 60;
                    m_text.text = string.Format("{0:D2}:{1:D2}", minutes, seconds);
                }
                else
                {
                    m_text.text = m_minScore.ToString("F0") + endUnit;
                }
            }
        }

        if (m_imageArray.Length > 0)
        {
            foreach (Image image in m_imageArray)
            {
                Color origColor = image.color;
                image.color = new Color(origColor.r, origColor.g, origColor.b, 0.2f);
            }

            m_boundaryValue = 1.0f / m_maxScore;
            m_currentImageIndex = 0;

            if (m_imageArray.Length > m_currentImageIndex)
            {
                Color origColor = m_imageArray[m_currentImageIndex].color;
                m_imageArray[m_currentImageIndex].color = new Color(origColor.r, origColor.g, origColor.b, 1.0f);
            }
        }
    }

    /// <summary>
    /// The only overload that sets m_minScore. That value becomes both the starting text for
    /// counting items and the Lerp start in UpdateItem, unless startFromZero is passed.
    /// </summary>
    public virtual void Init(float minScore, float maxScore)
    {
        m_maxScore = maxScore;
        m_minScore = minScore;
        m_currentScore = 0;

        if (!m_countUp)
        {
            if (m_text != null)
            {
                if (m_formatTime)
                {
                    int minutes = Mathf.FloorToInt(maxScore) / 60;
                    int seconds = Mathf.FloorToInt(maxScore) % 60;
                    m_text.text = string.Format("{0:D2}:{1:D2}", minutes, seconds);
                }
                else
                {
                    m_text.text = maxScore.ToString("F0");
                }
            }
        }
        else
        {
            if (m_text != null)
            {
                if (m_formatTime)
                {
                    int minutes = Mathf.FloorToInt(m_minScore) / 60;
                    int seconds = Mathf.FloorToInt(m_minScore) % 60;
                    m_text.text = string.Format("{0:D2}:{1:D2}", minutes, seconds);
                }
                else
                {
                    m_text.text = m_minScore.ToString("F0");
                }
            }
        }

        if (m_imageArray.Length > 0)
        {
            foreach (Image image in m_imageArray)
            {
                Color origColor = image.color;
                image.color = new Color(origColor.r, origColor.g, origColor.b, 0.2f);
            }

            m_boundaryValue = 1.0f / m_maxScore;
            m_currentImageIndex = 0;

            if (m_imageArray.Length > m_currentImageIndex)
            {
                Color origColor = m_imageArray[m_currentImageIndex].color;
                m_imageArray[m_currentImageIndex].color = new Color(origColor.r, origColor.g, origColor.b, 1.0f);
            }
        }
    }

    /// <summary>
    /// Writes the string as it is for fixed items. For a counting item the text is left unchanged,
    /// and for every item the score range and images stay as they were.
    /// </summary>
    public virtual void Init(string value)
    {
        m_currentScore = 0;

        if (!m_countUp)
        {
            if (m_text != null)
            {
                m_text.text = value;
            }
        }
    }

    /// <summary>
    /// Stops the sound only when one is assigned and playing; otherwise the call does nothing.
    /// </summary>
    public void StopAudio()
    {
        if (m_audio != null && m_audio.isPlaying)
        {
            m_audio.Stop();
        }
    }

    /// <summary>
    /// Mathf.Lerp clamps progress to [0, 1]. With m_minScore 0, m_maxScore 10 and m_currentScore 2,
    /// progress 0.25 gives 2.5, a rise of only 0.5, so nothing changes; progress 1 gives 10, which
    /// is taken. The sound starts when it isn't already playing and is never stopped here.
    /// </summary>
    public virtual void UpdateItem(float progress, bool startFromZero)
    {
        if (m_bobAnimation)
        {
            // Advances at three radians per second of game time and wraps into [0, 2π) so the
            // value stays small.
            m_bobbingTimer += GameTime.deltaTime * 3.0f;

            if (m_bobbingTimer > 2.0f * Mathf.PI)
            {
                m_bobbingTimer -= 2.0f * Mathf.PI;
            }
        }

        float newScore = Mathf.Lerp((startFromZero) ? 0.0f : m_minScore, m_maxScore, progress);

        // The shown value moves in steps of at least one, so the sound restarts only when the
        // number visibly changes, and lands on the final value at the end. It never drops.
        if (newScore - m_currentScore >= 1.0f || (progress >= 1.0f && newScore > m_currentScore))
        {
            m_currentScore = newScore;

            if (m_audio != null)
            {
                if (!m_audio.isPlaying)
                {
                    m_audio.Play();
                }
            }
        }

        // The text is rewritten on every call, even when m_currentScore did not change.
        if (m_text != null)
        {
            if (m_formatTime)
            {
                int minutes = Mathf.FloorToInt(m_currentScore) / 60;
                int seconds = Mathf.FloorToInt(m_currentScore) % 60;
                m_text.text = string.Format("{0:D2}:{1:D2}", minutes, seconds);
            }
            else
            {
                m_text.text = m_currentScore.ToString("F0") + m_endUnit;
            }
        }
    }
}
