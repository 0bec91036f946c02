/*
 * Texts shown to the player by key. No string table ships with the game here, so a key's text is
 * the key itself (null for null). Also the player's language and country, and the country code of
 * a country number (the flag textures are named after these codes).
 */
using UnityEngine;

public static class CWLocalization
{
    // Country numbers as the server knows them: index -> country code.
    static readonly string[] m_szCountryCode = { "us", "kr", "jp", "cn", "tw", "de", "fr", "es", "ru", "br" };

    public static SystemLanguage m_nLanguage = SystemLanguage.English;

    public static int g_nCountry = 0;

    public static string GetString(string szKey)
    {
        return szKey;
    }

    // null for an unknown country number.
    public static string ToCountryCode(int nCountry)
    {
        if (nCountry < 0 || nCountry >= m_szCountryCode.Length)
            return null;
        return m_szCountryCode[nCountry];
    }
}
