/*
 * One row of the quest list. Start fills it from the CWAchievement singleton by slot index and
 * enables the button matching its state. Clicking opens the parent's detail dialog and applies
 * guide flags. The reward button grants the quest's item, advances the quest chain and rebuilds
 * the parent list.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class CWAchieveSlot : MonoBehaviour
{
	[DllImport("CWExport", EntryPoint = "CBQuestSetEnd")]
	private static extern void CBQuestSetEnd();

	[DllImport("CWExport", EntryPoint = "CBAddEquipInvenID")]
	private static extern int CBAddEquipInvenID(int nGItemID);

	public CWAchieveList.QTYPE m_nState;
    
    public int m_nSlot;
    public UITexture m_kTexture;

    public GameObject[] m_gButtons;

	public UILabel m_kTitle;
	public UILabel m_kSubTitle;
	public UITexture m_kItemTexture;
	public UILabel m_kRewardcash;

	public CWAchieveList m_kParent;

	public void OnClick()
	{
		m_kParent.OnHelpdlg(m_nSlot, (Texture2D)m_kTexture.mainTexture, (Texture2D)m_kItemTexture.mainTexture, m_kTitle.text, m_kSubTitle.text);

		CWGuidManager.g_bQuestHelp = false;

		CWSingleton<CWAchievement>.GetInstance.QuestGuid();
    }

    /// <summary>
    /// The item is granted only when its name resolves to a positive entity ID. Cash and advancing
    /// happen in QuestEndTask either way, after which the parent is rebuilt and the dialog hidden.
    /// </summary>
    public void OnReward()
	{
		if (m_nSlot < CWSingleton<CWAchievement>.GetInstance.m_szItems.Length)
		{
			string str = CWSingleton<CWAchievement>.GetInstance.m_szItems[m_nSlot];

			int num = CyraLio.CWLib.FndEntityName("CCWGItem", str);

			if (num > 0)
			{
				CBAddEquipInvenID(num);
				string strText = CWLocalization.GetString("QuestItem");

				string strMessage = string.Format(strText, str);


				CWGame.MessageText(strMessage, Color.yellow, 60.0f, null);

			}
		}
		CWSingleton<CWAchievement>.GetInstance.QuestEndTask();

		m_kParent.UpdateData();

		CWAchievement.HideDlg();
	}

    void Start()
    {
		int nindex = (int)m_nState;

		// The state's numeric value picks the button, so m_gButtons needs an entry for each QTYPE
		// value.
		m_gButtons[nindex].SetActive(true);

		m_kTexture.mainTexture = CWAchievement.GetTexture(m_nSlot);


		// Past these bounds the slot keeps only its button and image, leaving the labels as the
		// prefab set them.
		if (CWAchievement.m_nQuestmaxcount <= m_nSlot)
		{

			return;
		}
		if (CWSingleton<CWAchievement>.GetInstance.m_szItems.Length <= m_nSlot)
		{

			return;
		}
		m_kTitle.text = CWSingleton<CWAchievement>.GetInstance.m_kAchieveCSV.GetTitle(m_nSlot);
		m_kSubTitle.text = CWSingleton<CWAchievement>.GetInstance.m_kAchieveCSV.GetHint(m_nSlot);

		string str = CWSingleton<CWAchievement>.GetInstance.m_szItems[m_nSlot];

		m_kItemTexture.mainTexture = CWPrefabList.GetPrefabTexture(str);

		m_kRewardcash.text = string.Format("X{0}", CWSingleton<CWAchievement>.GetInstance.m_nCashReword[m_nSlot]);

	}

	// Update is called once per frame
	void Update()
	{

	}
}
