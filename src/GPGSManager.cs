/*
 * Stands in for the Google Play Games service (achievements and leaderboards). On this desktop
 * player nobody is signed in to Google, so every request is refused: it is printed and nothing is
 * sent.
 */
using UnityEngine;

public class GPGSManager : CWSingleton<GPGSManager>
{
    void Refuse(string szRequest)
    {
        Debug.Log("[GPGS] not signed in: " + szRequest);
    }

    public void ReportProgress(int nAchievement)
    {
        Refuse("achievement " + nAchievement);
    }

    public void SendPvpBoardScore(int nScore)
    {
        Refuse("PvP leaderboard score " + nScore);
    }

    public void ShowRanking()
    {
        Refuse("leaderboard");
    }

    public void ShowAchievements()
    {
        Refuse("achievements");
    }
}
