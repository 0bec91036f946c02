/*
 * Keeps one resource display current by polling every 0.2 seconds from a coroutine started in
 * Init. m_ResType picks what it shows: ranking score and rank, gold, cash, ship energy, level
 * progress or ship HP. Most types feed a CWAniText that animates toward the new number over
 * m_fDelayTime, an optional slider holding a rate and an optional label, with values from native
 * calls and from CWGame's ship manager.
 */
using UnityEngine;
using System.Collections;
using System.Runtime.InteropServices;
using System.Globalization;
using CyraLio;

public class CWResourceUI : CWBehaviour 
{
	/// <summary>
	/// HP and HP2 are computed the same way.
	/// </summary>
	public enum RESTYPE
	{
		GOLD,
		DIAMOND,
		ENERGY,
		EXP,
		HP,
		HP2,
		RANKING
	}
	
	public RESTYPE m_ResType;
	public UILabel m_MaxLabel;
	public CWAniText m_AniText;
	public UISlider m_Slider;
	public float m_fDelayTime = 2.0f;
	int m_nPreLevel;
	
	[DllImport("CWExport")]
	private static extern int CBGetPVPWin();
	[DllImport("CWExport")]
	private static extern int CBMyPvpRanking();
	[DllImport("CWExport")]
	private static extern int CBGetPVPFail();
	[DllImport("CWExport")]
	private static extern int CBRankingScore();
	[DllImport("CWExport")]
	private static extern int CBGetGold();
	[DllImport("CWExport")]
	private static extern int CBGetMaxGold();
	[DllImport("CWExport")]
	private static extern int CBGetNowEnergy(int nEntity);
	[DllImport("CWExport")]
	private static extern int CBGetMaxEnergy(int nEntity);
	[DllImport("CWExport")]
	private static extern int CBGetLevel();
	[DllImport("CWExport")]
	private static extern int CBGetStarCount();
	[DllImport("CWExport")]
	private static extern int CBGetNextLevelStarCount();
	[DllImport("CWExport")]
	private static extern int CBGetNowLevelStarCount();
	
	void RunFuction() 
	{
		if(m_ResType==RESTYPE.RANKING)
		{
			int nScore=CBRankingScore();
			int nRanking=CBMyPvpRanking();
			CWGame.USERGROUP kUserGroup=CWGame.GetlevelGroup();
			// The cap is the score of the next user group, found by adding one to the current
			// group's enum value.
			int nMax=CWGame.GetGroupScore((CWGame.USERGROUP)((int)kUserGroup+1));
			// Square-bracket prefixes are NGUI color tags for the score and rank parts; the
			// localized Rankingstring format receives the colored rank.
			string kV=string.Format("[FFAA5CFF]{0}/{1} ",nScore,nMax);
			string szRank=string.Format("[9AEE3AFF]{0}",nRanking);
			string szText = CWLocalization.GetString("Rankingstring");
			string szMessage = string.Format(szText, szRank);
			m_MaxLabel.text=string.Format("{0} {1}",kV,szMessage);

		}

		if(m_ResType == RESTYPE.GOLD)
		{
			int nGold=CBGetGold();
			m_AniText.SetNumber(nGold, m_fDelayTime);
			int nMaxGold=CBGetMaxGold();
			if(m_MaxLabel != null)
	            m_MaxLabel.text=nMaxGold.ToString("#,#",CultureInfo.InvariantCulture);
		}
		else if(m_ResType == RESTYPE.DIAMOND)
		{	
			// While ShipMainUI.g_bCashtextStop is set, the cash display stays at its last value.
			if(ShipMainUI.g_bCashtextStop==true)
			{
				return;
			}

			int nCash=CWGame.GetCash();
			m_AniText.SetNumber(nCash, m_fDelayTime);
		}
		else if(m_ResType == RESTYPE.ENERGY)
		{
			int nEnergy=CBGetNowEnergy(CWGame.m_ShipManager.m_nShipNumber);
			int nMaxEnergy=CBGetMaxEnergy(CWGame.m_ShipManager.m_nShipNumber);
			float fEnergyRate=(float)nEnergy/(float)nMaxEnergy;
			if(m_Slider!=null)
				m_Slider.value=fEnergyRate;
			m_AniText.SetNumber(nEnergy, m_fDelayTime);
			int nMax=CBGetMaxEnergy(CWGame.m_ShipManager.m_nShipNumber);
			m_AniText.m_nMax=nMax;
		}
		else if(m_ResType == RESTYPE.EXP)
		{
			// Each poll also registers this object as GameValues.g_gStarResource.
			GameValues.g_gStarResource=gameObject;
			int nStarCount=CBGetStarCount();
			int nNowLevelStarCount=CBGetNowLevelStarCount();
			int nNextLevelStarCount=CBGetNextLevelStarCount();
			
			int nLevel=CBGetLevel();
			m_nPreLevel=nLevel;
			// Without a label, the level text, star count and slider are not updated.
			if(m_MaxLabel==null)
				return;
			
			m_MaxLabel.text=string.Format("{0}.Lv",nLevel.ToString());
			
			m_AniText.SetNumber(nStarCount, m_fDelayTime);
			m_AniText.m_nMax=nNextLevelStarCount;
			int nCompare1=nNextLevelStarCount-nNowLevelStarCount;
			int nCompare2=nStarCount-nNowLevelStarCount;
			
			// The slider shows progress inside the current level, e.g. 150 stars with the level
			// starting at 100 and the next at 200 gives 50/100 = 0.5.
			float fRate=(float)nCompare2/(float)nCompare1;
			if(m_Slider!=null)
				m_Slider.value=fRate;
		}
		
		if(m_ResType == RESTYPE.HP)
		{
			int nHP=CWGame.m_ShipManager.GetHP();
			int nMaxHP=CWGame.m_ShipManager.GetMaxHP();
			float fHPRate=(float)nHP/(float)nMaxHP;
			if(m_Slider!=null)
				m_Slider.value=fHPRate;
			m_AniText.SetNumber(nHP, m_fDelayTime);
			m_AniText.m_nMax=nMaxHP;
		}
		
		if(m_ResType == RESTYPE.HP2)
		{
			int nMaxHP=CWGame.m_ShipManager.GetMaxHP();
			int nHP=CWGame.m_ShipManager.GetHP();
			float fHPRate=(float)nHP/(float)nMaxHP;
			if(m_Slider!=null)
				m_Slider.value=fHPRate;
			m_AniText.SetNumber(nHP, m_fDelayTime);
			m_AniText.m_nMax=nMaxHP;
		}


	}
	
	IEnumerator RunCoroutine()
	{
		while(true)
		{
			RunFuction();
			yield return new WaitForSeconds(0.2f);
		}
	}
	
	protected override void Init()
	{
		// Started by name, so this string must match RunCoroutine.
		StartCoroutine("RunCoroutine");
		base.Init();
	}
}
