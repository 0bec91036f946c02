/*
 * Texts shown to the player by key, from the string table StreamingAssets/Localization.txt (one
 * "key<TAB>text" a line); a key the table lacks is its own text (null for null). Also the player's
 * language and country, and the country code of a country number (the flag textures are named
 * after these codes).
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class CWLocalization
{
    // Country numbers as the server knows them: index -> country code.
    static readonly string[] m_szCountryCode = { "us", "kr", "jp", "cn", "tw", "de", "fr", "es", "ru", "br" };

    public static SystemLanguage m_nLanguage = SystemLanguage.English;

    public static int g_nCountry = 0;

    static Dictionary<string, string> m_kTable;

    public static string GetString(string szKey)
    {
        if (m_kTable == null)
        {
            m_kTable = new Dictionary<string, string>();
            string szPath = Application.streamingAssetsPath + "/Localization.txt";
            if (File.Exists(szPath))
            {
                foreach (string szLine in File.ReadAllLines(szPath))
                {
                    int nTab = szLine.IndexOf('\t');
                    if (nTab > 0)
                        m_kTable[szLine.Substring(0, nTab)] = szLine.Substring(nTab + 1);
                }
            }
        }
        string szText;
        if (szKey != null && m_kTable.TryGetValue(szKey, out szText))
            return szText;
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
