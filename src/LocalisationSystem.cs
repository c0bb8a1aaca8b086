/*
 * Loads a delimited text resource of translations into a table keyed by ID, picks a language from
 * the device locale and answers lookups for it. Start launches ParseData and keeps offering the
 * language debug menu to DebugMenu each frame until it is accepted. ParseData fills the table and
 * then calls SelectLanguage, which sets the current language and sends LanguageChanged. Translate,
 * CurrentLanguage and CurrentLanguageFont go through the singleton and fall back to the ID, MAX or
 * null when there is no instance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LocalisationSystem : GameSingleton<LocalisationSystem>
{
    public enum Language
    {
        EnglishUK,
        EnglishUS,
        German,
	    Spanish,
	    SpanishLatAm,
	    French,
        FrenchCanadian,
	    Italian,
        Portuguese,
        Japanese,
        ChineseSimplified,
        ChineseTraditional,
        Korean,

        MAX
    }

    /// <summary>
    /// Column order in each data line: ID, Usage, Direction, then one column per Language in enum
    /// order starting at index 3.
    /// </summary>
    private enum FieldLabels
    {
        ID,
        Usage,
        Direction,
        Languages
    }

    [SerializeField]
    private string m_localisationDataFilename;

    [SerializeField]
    private string m_fieldDelimiter = "\\t";

    [SerializeField]
    private Font m_defaultFont;

    [SerializeField]
    private Font m_chineseSimplifiedFont;

    [SerializeField]
    private Font m_chineseTraditionalFont;

    [SerializeField]
    private Font m_japaneseFont;

    [SerializeField]
    private Font m_koreanFont;

    private class Entry
    {
        /// <summary>
        /// Indexed by Language; a language whose column is absent from the data stays null.
        /// </summary>
        public string[] Translations = new string[ (int)Language.MAX ];

        public string Translation(Language language)
        {
            return Translations[ (int)language ];
        }
    }

    private Dictionary<string, Entry> m_lookupTable = new Dictionary<string, Entry>();

    /// <summary>
    /// MAX means no language has been chosen yet; it stays so until ParseData finishes or the debug
    /// menu changes it.
    /// </summary>
    private Language m_currentLanguage = Language.MAX;

    private class LanguageMenu : DebugMenu.Menu 
    {
        public DebugMenu.Menu.Option m_option;

        private class CycleLangueOption : DebugMenu.Menu.Option
        {
            public CycleLangueOption()
            {
            }

            public override void Select( DebugMenu menu )
            {
                if ( GameSingleton<LocalisationSystem>.Instance )
                {
                    GameSingleton<LocalisationSystem>.Instance.CycleLanguage();
                    // Marks the menu for redraw so the title shows the new language.
                    menu.SetDirty();
                }
            }

            public override string Title
            {
                get
                {
                    return "Current Language: " + GameSingleton<LocalisationSystem>.Instance.m_currentLanguage;
                }
            }
        }

        private class SelectLanguage : DebugMenu.Menu.Option
        {
            private Language m_language;

            public SelectLanguage( Language l )
            {
                m_language = l;
            }

            public override void Select( DebugMenu menu )
            {
                if ( GameSingleton<LocalisationSystem>.Instance != null )
                {
                    GameSingleton<LocalisationSystem>.Instance.m_currentLanguage = m_language;
                    MessageSystem.Send(Message.ID.LanguageChanged);
                }
            }

            public override string Title
            {
                get
                {
                    return m_language.ToString();
                }
            }
        }

        public LanguageMenu()
        {
            // One slot for the cycle option plus one per language.
            m_options = new Option[ 1 + (int)Language.MAX ];

            m_options[0] = new CycleLangueOption();
            for ( int i = 0; i < (int)Language.MAX; ++i )
            {
                m_options[1 + i] = new SelectLanguage((Language)i);
            }

            // Wraps this menu as a single option that the top-level debug menu can hold.
            m_option = new OptionMenu( this );
        }

        public override string ToString()
        {
            return "Languages";
        }
    }

    private LanguageMenu m_debugMenu = new LanguageMenu();

	IEnumerator Start () 
    {
        StartCoroutine( ParseData() );

        // Load the language debug menu.
        while ( !DebugMenu.AddMenuOption( m_debugMenu.m_option ) )
        {
            // Retries on the next frame until AddMenuOption returns true.
            yield return null;
        }
	}

    void OnDestroy()
    {
        DebugMenu.RemoveMenuOption( m_debugMenu.m_option );
    }

    public void CycleLanguage()
    {
        // Uses enum arithmetic: Korean + 1 gives MAX and wraps to EnglishUK; from MAX, before
        // parsing ends, the result is past MAX and also wraps.
        Language l = m_currentLanguage + 1;
        if ( l >= Language.MAX )
            l = Language.EnglishUK;
        
        m_currentLanguage = l;

        MessageSystem.Send(Message.ID.LanguageChanged);
    }

    private IEnumerator ParseData()
    {
        var request = Resources.LoadAsync<TextAsset>( m_localisationDataFilename );
        yield return request;

        var localisationData = request.asset as TextAsset;

        // The json parsing is having trouble with the string formatting of the localisation data unless changes are made, 
        // so just internally working the data into the dictionary manually. 
        string data = localisationData.text;
        // Dropping carriage returns lets CRLF and LF files split the same way on newlines.
        data = data.Replace("\r", string.Empty);

        // Split the lines back into an array.
        var lines = data.Split( '\n' );

        string strFieldDelimiter = m_fieldDelimiter.Replace( "\\t" ,"\t" );
        char fieldDelimiter = strFieldDelimiter[0];

        for ( int i = 0; i < lines.Length; ++i )
        {
            var entries = lines[i].Split( fieldDelimiter );

            // Lines with an empty first field, including blank lines, are skipped.
            if ( !string.IsNullOrEmpty( entries[0] ) )
            {
                // The first element will be the ID
                string id = entries[(int)FieldLabels.ID];

                // Create a new entry to store the data
                Entry entry = new Entry();

                // Loop over the languages 
                for( int j = 0; j < (int)Language.MAX; ++j )
                {
                    // For the line HELLO, menu, ltr, Hello, Hello, Hallo split on tabs, this fills
                    // EnglishUK and EnglishUS with Hello and German with Hallo; columns past the
                    // end of the line are left null.
                    int index = (int)FieldLabels.Languages + j;
                    if ( index < entries.Length  )
                    {
                        entry.Translations[j] = entries[index];
                    }
                }   
                // Spaces are removed from the key to match the normalisation in GetTranslation; a
                // repeated ID replaces the earlier entry.
                m_lookupTable[id.Replace(" ", string.Empty)] = entry;
            }
        }

        SelectLanguage();
    }

    private void SelectLanguage()
    {
        // EnglishUS is the result for any language not matched below, and for English outside the
        // listed regions.
        m_currentLanguage = Language.EnglishUS;
        
        string currentLanguage = PreciseLocale.GetLanguage();
        string currentRegion = PreciseLocale.GetRegion();

        switch ( currentLanguage )
        {
            case "en":
            {
                if ( currentRegion == "GB" || currentRegion == "IE" || currentRegion == "IM" || currentRegion == "GG" || currentRegion == "JE" )
                {
                    m_currentLanguage = Language.EnglishUK;
                }
            }
            break;
            case "fr":
            {
                m_currentLanguage = Language.French;
                if ( currentRegion == "CA" )
                {
                    m_currentLanguage = Language.FrenchCanadian;
                }
            }
            break;
            case "de":
            {
                m_currentLanguage = Language.German;
            }
            break;
            case "es":
            {
                m_currentLanguage = Language.Spanish;
                // Spanish with region US gives SpanishLatAm; any other region gives Spanish.
                if ( currentRegion == "US" )
                {
                    m_currentLanguage = Language.SpanishLatAm;
                }
            }
            break;
            case "it":
            {
                m_currentLanguage = Language.Italian;
            }
            break;
            case "pt":
            {
                m_currentLanguage = Language.Portuguese;
            }
            break;
            case "ja":
            {
                m_currentLanguage = Language.Japanese;
            }
            break;
            case "zh":
            {
                // Chinese is Traditional unless the region is CN or SG.
                m_currentLanguage = Language.ChineseTraditional;
                if ( currentRegion == "CN" || currentRegion == "SG" )
                {
                    m_currentLanguage = Language.ChineseSimplified;
                }
            }
            break;
            case "ko":
            {
                m_currentLanguage = Language.Korean;
            }
            break;
        }

        // Sent whether or not the locale matched a case.
        MessageSystem.Send(Message.ID.LanguageChanged);
    }

    public string GetTranslation(string ID)
    {
        if ( !string.IsNullOrEmpty( ID ) )
        {
            // Spaces, carriage returns and newlines are stripped before lookup, so an ID of "MAIN
            // MENU" with a trailing newline finds the key "MAINMENU".
            ID = ID.Replace(" ", string.Empty).Replace("\r", string.Empty).Replace("\n", string.Empty);

            Entry entry = null;

            if ( !string.IsNullOrEmpty( ID ) )
            {
                if ( m_lookupTable.TryGetValue( ID, out entry ) )
                {
                    // Can be null when the data has no column for the current language.
                    return entry.Translation( m_currentLanguage );
                }
            }
        }
        
        // Unknown IDs come back with the whitespace already stripped; null or empty IDs come back
        // unchanged.
        return ID;
    }

    public static string Translate( string ID )
    {
        if ( GameSingleton<LocalisationSystem>.Instance != null )
        {
            return GameSingleton<LocalisationSystem>.Instance.GetTranslation(ID);
        }

        return ID;
    }

    public static Language CurrentLanguage
    {
        get
        {
            if ( GameSingleton<LocalisationSystem>.Instance != null )
            {
                return GameSingleton<LocalisationSystem>.Instance.m_currentLanguage;
            }

            return Language.MAX;
        }
    }

    public static Font CurrentLanguageFont
    {
        get
        {
            if ( GameSingleton<LocalisationSystem>.Instance != null )
            {
                // Japanese, both Chinese variants and Korean each get their own font; every other
                // language, including MAX, gets the default font.
                switch ( GameSingleton<LocalisationSystem>.Instance.m_currentLanguage )
                {
                    case Language.Japanese:
                        return GameSingleton<LocalisationSystem>.Instance.m_japaneseFont;
                    case Language.ChineseSimplified:
                        return GameSingleton<LocalisationSystem>.Instance.m_chineseSimplifiedFont;
                    case Language.ChineseTraditional:
                        return GameSingleton<LocalisationSystem>.Instance.m_chineseTraditionalFont;
                    case Language.Korean:
                        return GameSingleton<LocalisationSystem>.Instance.m_koreanFont;
                    default:
                        return GameSingleton<LocalisationSystem>.Instance.m_defaultFont;
                }
            }

            return null;
        }
    }

}
