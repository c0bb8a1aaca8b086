/*
 * Shows its Text component only while the current localisation language is in the configured list,
 * and re-runs the test only when the language changes. Starting at MAX makes the first Update run
 * the test, unless the current language is MAX itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class LanguageSpecificText : MonoBehaviour
{
    [SerializeField]
    LocalisationSystem.Language[] m_enabledLanguages;

    Text                          m_text;

    LocalisationSystem.Language   m_currentLanguage = LocalisationSystem.Language.MAX;

    void Start()
    {
        m_text = GetComponent<Text>();
    }

    void Update()
    {
        if(m_currentLanguage != LocalisationSystem.CurrentLanguage)
        {
            m_currentLanguage = LocalisationSystem.CurrentLanguage;
            bool isInList     = false;
            foreach(LocalisationSystem.Language lang in m_enabledLanguages)
            {
                if(lang == m_currentLanguage)
                {
                    isInList = true;
                    break;
                }
            }

            // Without a Text component the language is still tracked, but nothing is toggled.
            if(m_text)
            {
                m_text.enabled = isInList;
            }
        }
    }
}
