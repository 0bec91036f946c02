/*
 * Forwards quest progress, leaderboard scores and UI requests to the GPGSManager singleton. It
 * does nothing when the not-logged-in flag is set or no manager exists.
 */
using UnityEngine;

public class CWGPGBrige : CWSingleton<CWGPGBrige> 
{
	void Start () 
	{
	}
	
	void Update () 
	{
	}

	public void ReportProgress(int num)
	{
		if (GameValues.g_bGoogleNotLogin)
		{
			return;
		}

		if (CWSingleton<GPGSManager>.GetInstance == null)
		{
			return;
		}

		// The quest index is shifted by 28 before it reaches GPGSManager, so quest 0 is reported
		// as 28.
		num += 28;
		CWSingleton<GPGSManager>.GetInstance.ReportProgress(num);
	}

	public void SendLeaderBoard(int nStarCount)
	{
		if (GameValues.g_bGoogleNotLogin)
		{
			return;
		}

		if (CWSingleton<GPGSManager>.GetInstance == null)
		{
			return;
		}

		CWSingleton<GPGSManager>.GetInstance.SendPvpBoardScore(nStarCount);
	}

	public void OnRanking()
	{
		if (GameValues.g_bGoogleNotLogin)
		{
			return;
		}

		if (CWSingleton<GPGSManager>.GetInstance == null)
		{
			return;
		}

		CWSingleton<GPGSManager>.GetInstance.ShowRanking();
	}

	public void OnAchieve()
	{
		if (GameValues.g_bGoogleNotLogin)
		{
			return;
		}

		if (CWSingleton<GPGSManager>.GetInstance == null)
		{
			return;
		}

		CWSingleton<GPGSManager>.GetInstance.ShowAchievements();
	}
}
