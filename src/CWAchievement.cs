/*
 * Runs a quest chain whose current index and reward state live in the native CWExport library.
 * Start sizes the chain to the texture-name table and starts a coroutine. The coroutine waits for
 * game start and client readiness, then runs OnceRun to allocate and load per-quest progress.
 * After that, every 0.5 seconds it calls RunFuction to sync the index, refresh the labels and let
 * Check test the current quest. Gameplay code feeds progress through AddBlock, CountAdd and
 * UpdateQuest. A met quest is marked as waiting for reward, and QuestEndTask pays its cash and
 * advances. Counts persist in a file.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Collections;
using System;

public class CWAchievement : CWSingleton<CWAchievement>
{
	public CWAchieveCSV m_kAchieveCSV = new CWAchieveCSV();

	/// <summary>
	/// Texture names by quest index, matched case-insensitively against m_kTexture by
	/// SubGetTexture; its length becomes m_nQuestmaxcount in Start.
	/// </summary>
	private string[] szItemTexture =
	{
										"turretsmall",
										"ff1",
										"GOLD",
										"GOLD",
										"ENGINE",
                                        "SPEED_BUSTER",
										"Weapon_A-1",
										"PICKBLOCK",
										"turretsmall",
										"aircraft",
										"Red_tuto",
										"Weapon_B-2",
										"Blue",
										"ShipIron1",
										"ShipIron1",
										"aircraft",
										"aircraft",
										"ddong",
										"ENGINE2",
										"aircraft",
										"aircraft"
									};

	/// <summary>
	/// Each value doubles as a quest index into m_bCheckflags, m_nNeedCount and m_nCashReword, so
	/// the order follows the chain and lines up with szItemTexture.
	/// </summary>
	public enum TYPE
	{
		LEVEL_2UP,
		CHARGE_ENERGY,

		GET_GOLD,
		BUY_GOLD,

		EQUIP_ENGINE,
		EQUIP_SPEEDBLOCK,
		EQUIP_WEAPON,
		EQUIP_PICKING,

		DESTROY_TREETURRET,
		LEVEL_6UP,//레벨6으로 업

		FIND_REDBLOCK,
		BUY_BLOCKWEAPON,

		FIND_BLUEBLOCK,

		BUY_IRON,

		UPGRADE_BLOCK,

		LEVEL_8UP,//레벨8으로 업

		DESTROY_USER,
		DESTROY_DAEGONG,

		UPGRADE_ENGINE,

		LEVEL_13UP,
		DESTROY_USER_5
	};


	/// <summary>
	/// Per-quest met flags; nothing here clears them, so a met current quest reaches CompleteQuest
	/// on every poll.
	/// </summary>
	bool[] m_bCheckflags;


	public Texture2D[] m_kTexture;
	public string[] m_szItems;

	public UILabel m_kLabel;
	public UILabel m_kTipLabel;
	public UILabel m_kSubLabel;

	public GameObject m_gQuestButton;
	public UITexture m_kQuestImage;

	public GameObject m_gQuestDlg;
	public GameObject m_gAlarm;

	/// <summary>
	/// Starts at 28, but Start overwrites it with the table length before the coroutine allocates
	/// any arrays; CWAchieveList reads it too.
	/// </summary>
	public static int m_nQuestmaxcount = 28;

	bool m_bOnce = false;

	/// <summary>
	/// While false, UpdateQuest and UpdateMessageQuest ignore calls and RunFuction idles without
	/// checking quests.
	/// </summary>
	public static bool g_bAchivementAllow = false;
	/// <summary>
	/// Set once the chain is finished; QuestShow then no longer shows the button.
	/// </summary>
	bool m_bQuestTaskEnd = false;
	int m_nSelect = 0;

	[DllImport("CWExport", EntryPoint = "CBGetEquipgNumberCount")]
	private static extern int CBGetEquipgNumberCount(int ngNumber);

	[DllImport("CWExport", EntryPoint = "CWQuestEndTask")]
	private static extern int CWQuestEndTask();

	[DllImport("CWExport", EntryPoint = "CBQuestSetSelect")]
	private static extern void CBQuestSetSelect(int num);

	[DllImport("CWExport", EntryPoint = "CBQuestSetEnd")]
	private static extern void CBQuestSetEnd(int num);


	[DllImport("CWExport", EntryPoint = "CBQuestSetWaitRewad")]
	private static extern void CBQuestSetWaitRewad(int num);

	[DllImport("CWExport", EntryPoint = "CBQuestIsWaitReward")]
	private static extern int CBQuestIsWaitReward();

	[DllImport("CWExport", EntryPoint = "CBQuestIsCompletes")]
	private static extern int CBQuestIsCompletes();

	[DllImport("CWExport", EntryPoint = "CBQuestIsEndTask")]
	private static extern int CBQuestIsEndTask();

	[DllImport("CWExport", EntryPoint = "CBGetQuest")]
	private static extern int CBGetQuest();

	[DllImport("CWExport", EntryPoint = "CBGetStopBusterCount")]
	private static extern int CBGetStopBusterCount(int nEntity);


	[DllImport("CWExport", EntryPoint = "CBIsFullWeapon")]
	private static extern int CBIsFullWeapon();

	[DllImport("CWExport", EntryPoint = "CBIsFullPickingInven")]
	private static extern int CBIsFullPickingInven();

	[DllImport("CWExport", EntryPoint = "CBIsFullSpeedBlock")]
	private static extern int CBIsFullSpeedBlock();
	
	[DllImport("CWExport", EntryPoint = "CBIsFullBlock")]
	private static extern int CBIsFullBlock();

	[DllImport("CWExport", EntryPoint = "CBIsFullEngine")]
	private static extern int CBIsFullEngine();

	[DllImport("CWExport", EntryPoint = "CBGetTutorial")]
	private static extern int CBGetTutorial();

	[DllImport("CWExport", EntryPoint = "CBGetLevel")]
	private static extern int CBGetLevel();

	[DllImport("CWExport", EntryPoint = "CBGetPickingBlockCountbyType")]
	private static extern int CBGetPickingBlockCountbyType(int nBlock);


	[DllImport("CWExport", EntryPoint = "CBGetPickingBlockCountbyGNumber")]
	private static extern int CBGetPickingBlockCountbyGNumber(int ngNumber);

	[DllImport("CWExport", EntryPoint = "CBGetInvenBlock_Iron")]
	private static extern int CBGetInvenBlock_Iron();

	int[] m_nNeedCount = null;//현재 진행된 카운드
	public int[] m_nCashReword;//보상 캐쉬

	public static void HideDlg()
	{
		CWSingleton<CWAchievement>.GetInstance.m_gQuestDlg.SetActive(false);
	}

	/// <summary>
	/// Raises guide flags for the current quest. World-bound quests set g_bGO_WORLD and the weapon
	/// quest asks for the editor. The gold quest sets both the world and gold-mine flags.
	/// </summary>
	public void QuestGuid()
	{
		if (m_nSelect == (int)TYPE.LEVEL_2UP
			|| m_nSelect == (int)TYPE.GET_GOLD
			|| m_nSelect == (int)TYPE.LEVEL_6UP
			|| m_nSelect == (int)TYPE.FIND_REDBLOCK
			|| m_nSelect == (int)TYPE.FIND_BLUEBLOCK
            || m_nSelect == (int)TYPE.DESTROY_USER
            || m_nSelect == (int)TYPE.LEVEL_8UP
            || m_nSelect == (int)TYPE.LEVEL_13UP
            || m_nSelect == (int)TYPE.DESTROY_USER_5)
        {
			CWGuidManager.g_bGO_WORLD = true;
		}
		if (m_nSelect == (int)TYPE.EQUIP_WEAPON)
		{
			CWGuidManager.g_bNeedOpenEdit = true;
		}
        if (m_nSelect == (int)TYPE.GET_GOLD)
        {
            CWGuidManager.g_bGo_Goldmine = true;
        }
    }

	/// <summary>
	/// Shows and animates the quest button unless the chain is finished or CBGetTutorial returns 0.
	/// </summary>
	public void QuestShow()
	{
		if (m_bQuestTaskEnd)
		{
			return;
		}
		if (CBGetTutorial() == 0)
		{
			return;
		}
		m_gQuestButton.SetActive(true);
		TweenPlay();
	}
	/// <summary>
	/// Called when the quest index changes, so the new quest starts with a zeroed kill counter and
	/// a blank progress label.
	/// </summary>
	void ChangeEvent()
	{
		GameValues.g_nKillEnemy = 0;
		m_kSubLabel.text = string.Empty;
		UpdateMessageQuest();
	}


	void UpdateMessageQuest()
	{
		if (g_bAchivementAllow == false)
		{
			return;
		}
		if (m_nSelect == (int)TYPE.EQUIP_PICKING)
		{
			CWGuidManager.g_bEquipPicking = true;
		}
	}
	public void OnQuest()
	{
		Debug.Log("OnQuest  ");
		Alarmfuc(false);
		// Toggles the dialog either way, but the alarm icon is always cleared first.
		if (m_gQuestDlg.activeSelf)
		{
			m_gQuestDlg.SetActive(false);
		}
		else
		{			
			m_gQuestDlg.SetActive(true);
		}

		UpdateMessageQuest();
	}

	public static Texture2D GetTexture(int num)
	{
		return CWSingleton<CWAchievement>.GetInstance.SubGetTexture(num);
	}
	/// <summary>
	/// Returns the first non-null texture whose name equals the quest's table entry ignoring case,
	/// or null past the table. For example, index 2 matches a texture named "gold".
	/// </summary>
	Texture2D SubGetTexture(int num)
	{
		foreach (Texture2D image in m_kTexture)
		{
			if (image == null)
				continue;

			if (szItemTexture.Length <= num)
				continue;
			if (null == szItemTexture[num])
				continue;

			if (szItemTexture[num].Equals(image.name, System.StringComparison.CurrentCultureIgnoreCase))
			{
				return image;
			}
		}

		return null;
	}



	/// <summary>
	/// Bumps the given quest's count and rewrites the whole count file on every call; needs
	/// m_nNeedCount allocated by OnceRun.
	/// </summary>
	public void CountAdd(TYPE nType)
	{
		int num = (int)nType;

		if (CWSingleton<CWAchievement>.GetInstance == null)
		{
			return;
		}

		{
			CWSingleton<CWAchievement>.GetInstance.m_nNeedCount[num]++;
		}

		SaveCount();
	}
	

	/// <summary>
	/// Marks a quest met directly; Check completes it on a later poll only while it is the current
	/// quest.
	/// </summary>
	public static void UpdateQuest(TYPE nType)
	{
		if (g_bAchivementAllow == false)
		{
			return;
		}
		int num = (int)nType;

		if (CWSingleton<CWAchievement>.GetInstance == null)
		{
			return;
		}

		CWSingleton<CWAchievement>.GetInstance.m_bCheckflags[num] = true;


	}




	/// <summary>
	/// Returns true when the chain is over: the native index reached the quest count, or it sits on
	/// the last quest and its end task is flagged. With 21 quests, index 21 ends it and hides the
	/// button, while index 20 ends it only once CBQuestIsEndTask returns 1. Otherwise it adopts the
	/// native index, calling ChangeEvent first if it changed.
	/// </summary>
	bool CheckComplete()
	{
		int nQuest = CBGetQuest();


		if (nQuest >= m_nQuestmaxcount)
		{
			m_bQuestTaskEnd = true;
			m_gQuestButton.SetActive(false);
			m_nSelect = 0;
			return true;
		}
		if (nQuest == (m_nQuestmaxcount - 1))
		{
			if (CBQuestIsEndTask() == 1)
			{


				m_nSelect = 0;

				m_bQuestTaskEnd = true;
				return true;
			}
		}
		if (m_nSelect != nQuest)
		{
			ChangeEvent();
		}
		m_nSelect = nQuest;

		return false;
	}
	void CheckQuest()
	{
		if (m_nSelect == -1)
		{
			return;
		}

		Check(m_nSelect);
	}

	/// <summary>
	/// Clamps the shown count to the target and flags the quest once the target is reached. For
	/// example, 23 against 20 shows "20/20". Counts are saved on every poll.
	/// </summary>
	void SetQuestData(int num, int nMax)
	{
		int nValue = m_nNeedCount[num];
		if (nValue >= nMax)
		{
			nValue = nMax;
			m_bCheckflags[num] = true;
		}


		m_kSubLabel.text = string.Format("{0}/{1}", nValue, nMax);

		SaveCount();
	}
	/// <summary>
	/// Only these six quests have count targets; any other quest leaves the progress label
	/// untouched here.
	/// </summary>
	void SubCheckAddBlock()
	{
		int nQuest = m_nSelect;

		if ((int)TYPE.FIND_REDBLOCK == nQuest)
		{
			int nAddMaxCount = 20;
			SetQuestData(nQuest, nAddMaxCount);
		}
		else if ((int)TYPE.FIND_BLUEBLOCK == nQuest)
		{
			int nAddMaxCount = 20;
			SetQuestData(nQuest, nAddMaxCount);
		}
        else if ((int)TYPE.GET_GOLD == nQuest)
        {
            int nAddMaxCount = 5;
            SetQuestData(nQuest, nAddMaxCount);
        }
        else if ((int)TYPE.DESTROY_TREETURRET == nQuest)
        {
            int nAddMaxCount = 5;
            SetQuestData(nQuest, nAddMaxCount);
        }
        else if ((int)TYPE.DESTROY_DAEGONG == nQuest)
        {
            int nAddMaxCount = 2;
            SetQuestData(nQuest, nAddMaxCount);
        }
        else if ((int)TYPE.DESTROY_USER_5 == nQuest)
        {
            int nAddMaxCount = 5;
            SetQuestData(nQuest, nAddMaxCount);
        }

    }



	/// <summary>
	/// Restarts both tweens from their start, so the button needs TweenScale and TweenPosition
	/// components.
	/// </summary>
	public void TweenPlay()
	{
		TweenScale kscale = m_gQuestButton.GetComponent<TweenScale>();
		TweenPosition pposition = m_gQuestButton.GetComponent<TweenPosition>();


		kscale.ResetToBeginning();
		kscale.PlayForward();

		pposition.ResetToBeginning();
		pposition.PlayForward();
	}
	
	void Alarmfuc(bool flag)
	{
		m_gAlarm.SetActive(flag);
	}

	/// <summary>
	/// Returns early while a reward is already pending, so repeated polls of a met quest send the
	/// message once; out-of-range indexes are logged and ignored.
	/// </summary>
	public void CompleteQuest(int num)
	{
		if (CBQuestIsWaitReward() == 1)
		{
			return;
		}

		if (m_nQuestmaxcount <= num)
		{
			CyraLio.CWLib.DebugLog("Achievement error!!");
			return;
		}

        CBQuestSetWaitRewad(num);

        ShipMainUI.MessageShow("QuestUpdate", Color.yellow);


		CWGuidManager.g_bFirstQuest = false;
	}

	/// <summary>
	/// Progress report and cash use the finished quest's index. They must run before CWQuestEndTask
	/// replaces m_nSelect with the next index, which is then pushed to the native side.
	/// </summary>
	public void QuestEndTask()
	{

		CWSingleton<CWGPGBrige>.GetInstance.ReportProgress(m_nSelect);

		CWGame.UpdateCash(m_nCashReword[m_nSelect]);//퀘스트 보상

		m_nSelect = CWQuestEndTask();
		CBQuestSetSelect(m_nSelect);

		if (m_nSelect == (int)TYPE.GET_GOLD)
		{
			CWGuidManager.g_bGo_Goldmine = true;
		}

		m_kLabel.text = m_kAchieveCSV.GetTitle(m_nSelect);
		m_kTipLabel.text = m_kAchieveCSV.GetHint(m_nSelect);

		CWGuidManager.g_bFirstQuest = true;
	}

	/// <summary>
	/// Maps block IDs to counted quests. Counts grow whatever the current quest is, but only the
	/// current one is compared against its target.
	/// </summary>
	public void AddBlock(int nBlock)
	{
		if (nBlock == 213 || nBlock == 88 || nBlock == 225 || nBlock == 1)
		{
			CountAdd(TYPE.FIND_BLUEBLOCK);
		}

		if (nBlock == 59)
		{
			CountAdd(TYPE.GET_GOLD);
		}

		if (nBlock == 97 || nBlock == 212)
		{
			CountAdd(TYPE.FIND_REDBLOCK);
		}
	}
	#region 검사
	/// <summary>
	/// Tests the current quest's condition each poll. Counted quests go through SubCheckAddBlock,
	/// level quests compare CBGetLevel, and equip quests ask the native side. Any set flag, from
	/// here or from UpdateQuest, becomes CompleteQuest plus the alarm.
	/// </summary>
	void Check(int num)
	{
		if (num == -1)
		{
			return;
		}
		if (num >= m_nQuestmaxcount)
		{
			return;
		}
		//추가 될 블럭들 검사
		SubCheckAddBlock();

		if (num == (int)TYPE.LEVEL_2UP)
		{
			m_kSubLabel.text = string.Empty;
			if (CBGetLevel() >= 2)
			{
				m_bCheckflags[num] = true;
			}
		}
		if (num == (int)TYPE.LEVEL_6UP)
		{
			m_kSubLabel.text = string.Empty;
			if (CBGetLevel() >= 6)
			{
				m_bCheckflags[num] = true;
			}
		}
		if (num == (int)TYPE.LEVEL_8UP)
		{
			m_kSubLabel.text = string.Empty;
			if (CBGetLevel() >= 8)
			{
				m_bCheckflags[num] = true;
			}
		}
		if (num == (int)TYPE.LEVEL_13UP)
		{
			m_kSubLabel.text = string.Empty;
			if (CBGetLevel() >= 13)
			{
				m_bCheckflags[num] = true;
			}
		}
		if (num == (int)TYPE.EQUIP_ENGINE)
		{
			if (1 == CBIsFullEngine())
			{
				m_bCheckflags[num] = true;
			}
		}
		//중복장착아이템 검사를 위해 디테일부분 넘겨줌
		if (num == (int)TYPE.EQUIP_WEAPON)
		{
			// Needs at least two equipped items of the group number passed in.
			int nlockedCount = CBGetEquipgNumberCount(13);
			if (nlockedCount >= 2)
			{
				m_bCheckflags[num] = true;
			}
		}
		if (num == (int)TYPE.EQUIP_PICKING)
		{
			if (1 == CBIsFullPickingInven())
			{
				m_bCheckflags[num] = true;
			}
		}
		if (num == (int)TYPE.EQUIP_SPEEDBLOCK)
		{
			if (1 == CBIsFullSpeedBlock())
			{
				m_bCheckflags[num] = true;
			}
		}
		if (m_bCheckflags[num] == true)
		{
			CompleteQuest(num);
			Alarmfuc(true);
		}
	}
	#endregion
	#region 세이브

	/// <summary>
	/// Each count is one char of a fixed 100-char buffer; a missing file leaves every count at
	/// zero.
	/// </summary>
	void LoadCount()
	{
		string filePath = Application.persistentDataPath;

		filePath += "/QuestCount";

		if (System.IO.File.Exists(filePath) == false)
		{
			return;
		}
		System.IO.FileStream fs = new System.IO.FileStream(filePath, System.IO.FileMode.Open);
		System.IO.BinaryReader reader = new System.IO.BinaryReader(fs);
		char[] charData = new char[100];

		reader.Read(charData, 0, 100);

		reader.Close();

		for (int i = 0; i < m_nNeedCount.Length; i++)
		{
			m_nNeedCount[i] = charData[i];
		}
	}

	/// <summary>
	/// Overwrites the file with all 100 chars, zero past the last quest, so m_nNeedCount must fit
	/// in 100 entries.
	/// </summary>
	void SaveCount()
	{
		string filePath = Application.persistentDataPath;

		filePath += "/QuestCount";

		System.IO.FileStream fs = new System.IO.FileStream(filePath, System.IO.FileMode.Create);
		System.IO.BinaryWriter writer = new System.IO.BinaryWriter(fs);

		char[] charData = new char[100];
		for (int i = 0; i < m_nNeedCount.Length; i++)
		{
			charData[i] = (char)m_nNeedCount[i];
		}

		writer.Write(charData, 0, 100);

		writer.Close();
	}

	#endregion

	/// <summary>
	/// Runs once after the startup waits. It sizes the arrays from m_nQuestmaxcount, loads counts,
	/// then syncs the index; a finished chain hides the button and stops here.
	/// </summary>
	void OnceRun()
	{
		m_kAchieveCSV.Create();
		

		int nQuestmaxcount = m_nQuestmaxcount;
		m_bCheckflags = new bool[nQuestmaxcount];
		m_nNeedCount = new int[nQuestmaxcount];

		LoadCount();

		if (CheckComplete())//퀘스트 완료된것
		{
			m_gQuestButton.SetActive(false);
			CyraLio.CWLib.DebugLog("CheckComplete!!");
			return;
		}
		//퀘스트를 맨 첨에 시작했을때
		if (m_nSelect == 0)
		{
			CBQuestSetSelect(m_nSelect);
		}

		m_kLabel.text = m_kAchieveCSV.GetTitle(m_nSelect);
		m_kTipLabel.text = m_kAchieveCSV.GetHint(m_nSelect);

		CyraLio.CWLib.DebugLog("Start Quest!!");
	}

	/// <summary>
	/// Polls every 0.5 seconds: first for game start, then for client readiness when a client
	/// manager exists. It then runs OnceRun and loops until RunFuction returns false.
	/// </summary>
	IEnumerator RunCoroutine()
	{
		while (CWGame.g_bGameStart == false)
		{
			yield return new WaitForSeconds(0.5f);
		}

		if (CWSingleton<CWClientManager>.GetInstance != null)
		{
			while (CWSingleton<CWClientManager>.GetInstance.IsReady() == false)
			{
				yield return new WaitForSeconds(0.5f);
			}

		}

		OnceRun();

		while (RunFuction())
		{
			yield return new WaitForSeconds(0.5f);
		}
	}

	/// <summary>
	/// Returns true to keep polling and false only when the chain is finished, which ends the
	/// coroutine. The alarm mirrors the native waiting-reward state.
	/// </summary>
	bool RunFuction()
	{
		if (g_bAchivementAllow == false)
		{
			return true;
		}

		if (CheckComplete())//퀘스트 완료된것
		{
			CyraLio.CWLib.DebugLog("Quest CheckComplete()");
			m_gQuestButton.SetActive(false);
			return false;
		}
		//텍스쳐 보이게
		m_kQuestImage.mainTexture = GetTexture(m_nSelect);

		m_kLabel.text = m_kAchieveCSV.GetTitle(m_nSelect);
		m_kTipLabel.text = m_kAchieveCSV.GetHint(m_nSelect);

		CheckQuest();
		if (CBQuestIsWaitReward() == 0)
		{
			Alarmfuc(false);
		}
		else
		{
			Alarmfuc(true);
		}
		return true;
	}

	void Start()
	{
		// Must precede the coroutine so OnceRun sizes its arrays by the texture table; starting by
		// name ties it to the method name RunCoroutine.
		m_nQuestmaxcount = szItemTexture.Length;
		StartCoroutine("RunCoroutine");
	}
}
