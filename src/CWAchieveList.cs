/*
 * Shows the quest list as a column of slots, one per quest, built from the quest index and state
 * read from the native CWExport library. Init pauses the game and AI while the list is open, and
 * Close resumes them. The first OnceRun and each UpdateData call rebuild the list. Slots call
 * OnHelpdlg to toggle a detail dialog, and Run restores the scrollbar once if it drops below the
 * position MakeList chose.
 */
using UnityEngine;
using System.Runtime.InteropServices;
using CyraLio;

public class CWAchieveList : CWBehaviour
{
	/// <summary>
	/// Values index CWAchieveSlot.m_gButtons, so their order and count must match the slot prefab's
	/// button array.
	/// </summary>
	public enum QTYPE : int
	{
		NONE = 0,
		SELECT,
		WAITREWARD,
		END
	};


	[DllImport("CWExport", EntryPoint = "CBGetQuestState")]
	private static extern int CBGetQuestState();

	[DllImport("CWExport", EntryPoint = "CBGetQuest")]
	private static extern int CBGetQuest();

    [DllImport("CWExport", EntryPoint = "CBGetTutorial")]
    private static extern int CBGetTutorial();

	public int m_Height = 64;
	public UILabel m_kCount;
	public GameObject m_gPreb;
	public UIScrollBar m_kScrollbar;
	public UILabel m_kHelpLabel;
	public GameObject m_gHelpdlg;
	public UITexture m_kTexture;
	public UILabel m_kTitle;
	public UILabel m_kSubTitle;
	public UITexture m_kItemTexture;

	/// <summary>
	/// Last slot made in SELECT state; Clear does not reset it, and it changes only when a new
	/// SELECT slot is made.
	/// </summary>
	public static GameObject m_gSelectSlot;


	/// <summary>
	/// Instantiates one slot under this list at the given local position and hands it its index,
	/// state and this list as parent.
	/// </summary>
	void MakeSlot(Vector3 vPos, int num, QTYPE nState)
	{
		GameObject go = GameObject.Instantiate(m_gPreb) as GameObject;
		if (go == null)
		{
			return;
		}
		go.name = "AchieveSlot-"+ num;
		go.transform.parent = transform;
		go.transform.localPosition = vPos;
		go.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

		CWAchieveSlot kslot = go.GetComponent<CWAchieveSlot>();

		if (kslot != null)
		{
			kslot.m_nSlot = num;
            kslot.m_nState = nState;
			kslot.m_kParent = this;
		}

        if (nState == QTYPE.SELECT)
		{
			m_gSelectSlot = go;
		}
	}

	void Clear()
	{
		// Only children carrying a CWAchieveSlot are destroyed, so other children of the list
		// stay.
		int nChildCount = transform.childCount;

		for (int i = 0 ; i < nChildCount ; ++i)
		{
			Transform child = transform.GetChild(i);
			
			CWAchieveSlot slot = child.GetComponent<CWAchieveSlot>();
			
			if (slot != null)
			{
				Destroy(child.gameObject);
			}
		}
		
	}

	public void OnHelpdlg(int nSlot, Texture2D kImage, Texture2D kImage2, string sz1, string sz2)
	{
		if (m_gHelpdlg.activeSelf)
		{
			m_gHelpdlg.SetActive(false);
		}
		else
		{
			m_kTexture.mainTexture = kImage;
			m_kItemTexture.mainTexture = kImage2;
			m_kTitle.text = sz1;
			m_kSubTitle.text = sz2;
			m_kHelpLabel.text = CWSingleton<CWAchievement>.GetInstance.m_kAchieveCSV.GetDescript(nSlot);

			m_gHelpdlg.SetActive(true);
		}



	}

	public void UpdateData()
	{

		MakeList();
	}

	void MakeList()
	{
		Clear();

		int nMax = CWAchievement.m_nQuestmaxcount;

		int nState = CBGetQuestState();

		int nQuest = CBGetQuest();

		for (int i = 0; i < nMax; i++)
		{
			int nY = i * m_Height;

			Vector3 vPos = new Vector3(0, -nY, 0);

			// Quests before the native index are END and later ones NONE; the current one takes
			// the native state, with 0 raised to SELECT. With nQuest 3 and nMax 21, slots 0-2 are
			// END, slot 3 is SELECT or WAITREWARD, and the count reads "4/21".
			if (i == nQuest)
			{
				if (nState == 0)
				{
					nState = 1;
				}

				MakeSlot(vPos, i, (QTYPE)nState);
			}
			else if (i > nQuest)
			{
				MakeSlot(vPos, i, QTYPE.NONE);
			}
			else if (i < nQuest)
			{
				MakeSlot(vPos, i, QTYPE.END);
			}
		}

		int nValue = (nQuest + 1);
		m_kCount.text = string.Format("{0}/{1}", nValue, nMax);

		// Scroll moves 0.0422 per finished quest and clamps at 1 from nQuest 24 upward (0.0422 ×
		// 24 ≈ 1.01).
		float fScroll = 0.0422f * nQuest;

		if (fScroll >= 1)
		{
			fScroll = 1;
		}

		
		m_kScrollbar.value = fScroll;

		m_fRate = m_kScrollbar.value;

		m_kScrollbar.ForceUpdate();
	}



	protected override void Close()
	{
		GameValues.g_bGamePause = false;
		CWAICtrl.g_bAIStop = false;

        g_bOnce = false;

		base.Close();
	}

	protected override void Init()
	{
		GameValues.g_bGamePause = true;
		CWAICtrl.g_bAIStop = true;

		if (CWGuidManager.g_bFirstQuest)
		{
			CWGuidManager.g_bQuestHelp = true;
		}
		CWGuidManager.g_bFirstQuest = false;

		base.Init();
	}

	float m_fRate = 0;
	public override void Run()
	{
		if (m_kScrollbar.value < m_fRate)
		{
			m_kScrollbar.value = m_fRate;
			m_fRate = 0;
		}

		base.Run();

	}

	public override bool OnceRun()
	{
		MakeList();

		return base.OnceRun();
	}
}
