/*
 * Turns a zero-based quest index into localization keys and returns the localized title, hint or
 * description.
 */
using UnityEngine;

public class CWAchieveCSV
{
    public CWAchieveCSV()
    {}


    public void Create()
    {
    }
    public string GetTitle(int num)
    {
        // Index 0 gives key "Quest-1"; hint and description append "-1" and "-2".
        string str = string.Format("Quest-{0}", num + 1);
        return CWLocalization.GetString(str);
    }
    public string GetHint(int num)
    {
        string str = string.Format("Quest-{0}-1", num + 1);
        return CWLocalization.GetString(str);
    }
    public string GetDescript(int num)
    {
        string str = string.Format("Quest-{0}-2", num + 1);
        return CWLocalization.GetString(str);
    }
}
