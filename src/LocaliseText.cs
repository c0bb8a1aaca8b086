/*
 * Replaces the text of a Text or TextMesh on the same object with the translation of a key, and
 * redraws it on every LanguageChanged message. The key comes from the text setter or, the first
 * time Init runs without one, from the component's own text. UpdateText translates the key, passes
 * it through StringFormatter when one is set, and writes non-empty results to both components.
 */
using UnityEngine;
using UnityEngine.UI;

// Enable with script execution order (before default).
public class LocaliseText : MonoBehaviour
{
    Text m_uiText;
    TextMesh m_textMesh;

    /// <summary>
    /// m_id is the untranslated key shown in place of the text.
    /// </summary>
    string m_id;
    bool m_init = false;

    public Delegates.RetAction<string, string> StringFormatter;

    public string text
    {
        get
        {
            return m_id;
        }
        set
        {
            // A null or empty value keeps the old key, but the text is still redrawn from it.
            PushID(value);
            UpdateText();
        }
    }


    protected void Awake()
    {
        MessageSystem.Receive(Message.ID.LanguageChanged, OnLanguageChanged);
    }

    protected void OnDestroy()
    {
        MessageSystem.StopReceiving(Message.ID.LanguageChanged, OnLanguageChanged);
    }

    void Start()
    {
        Init();
    }

    void OnEnable()
    {
        Init();
    }

    /// <summary>
    /// The next enable renders the text again from its key.
    /// </summary>
    void OnDisable()
    {
        m_init = false;
    }

    void Init()
    {
        if(m_init)
        {
            return;
        }
        
        // The component text is read as the translation key only until a key is held.
        m_uiText = GetComponent<Text>();
        m_textMesh = GetComponent<TextMesh>();

        if(string.IsNullOrEmpty(m_id) && m_uiText)
        {
            PushID(m_uiText.text);
        }
        else if(string.IsNullOrEmpty(m_id) && m_textMesh)
        {
            PushID(m_textMesh.text);
        }

        UpdateText();
        m_init = true;
    }

    void PushID(string id)
    {
        // Empty input is ignored, so a key once held is never cleared.
        if(string.IsNullOrEmpty(id))
        {
            return;
        }

        m_id = id;
    }

    void OnLanguageChanged(Message.ID message, Message.Payload payload)
    {
        UpdateText();
    }

    void UpdateText()
    {
        string localisedString = GetLocalisedString();
        // An empty translation leaves the text already on screen unchanged.
        if(!string.IsNullOrEmpty(localisedString))
        {
            if(m_uiText) { m_uiText.text = localisedString; }
            if(m_textMesh) { m_textMesh.text = localisedString; }
        }
    }

    /// <summary>
    /// Virtual so that subclasses can supply the string from elsewhere.
    /// </summary>
    protected virtual string GetLocalisedString()
    {
        string translatedString = LocalisationSystem.Translate(m_id);
        if (StringFormatter != null)
        {
            try
            {
                // If the formatter throws, the failure is logged and the unformatted translation
                // is returned instead.
                return StringFormatter(translatedString);
            }
            catch (System.Exception)
            {
                Debug.LogFormat("Unable to format string ({0}). Does the translation have the correct amount of parameters?", m_id);
            }
        }
        return translatedString;
    }
}
