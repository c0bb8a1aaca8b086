// Stand-in for the Precise Locale plugin: the machine's own culture (Mono takes it from LANG).
using System.Globalization;

public static class PreciseLocale
{
    // Two-letter ISO 639 code, e.g. "en" ("iv" for the invariant culture, as with LANG=C).
    public static string GetLanguage()
    {
        return CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
    }

    // Region part of the culture name, e.g. "GB" for en-GB; empty when the culture names none.
    public static string GetRegion()
    {
        string name = CultureInfo.CurrentCulture.Name;
        int dash = name.LastIndexOf('-');
        return dash < 0 ? "" : name.Substring(dash + 1);
    }
}
