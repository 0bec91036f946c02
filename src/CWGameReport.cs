/*
 * Shows an end-of-round report popup built from data that the native CWExport library supplies.
 * Init starts RunCoroutine, which polls CBGetReport every half second until it returns nonzero. It
 * then fills the death, kill and gem labels and compacts the per-block counts into m_kBlockItem.
 * Last, it calls MakeInven to lay those counts out as a grid of slot copies under m_gInven.
 * OnClose hides the popup and adds the computed gems to the player's cash when they are nonzero.
 * OnInvenStore closes the popup the same way, then shows the store object.
 */
using UnityEngine;
using System.Runtime.InteropServices;
using System.Collections;
using System.Collections.Generic;
using CyraLio;

public class CWGameReport : CWPopupBehaviour
{
	//-------------------------------------------------------------------------------
	public UILabel m_kLabel = null;
	public GameObject m_gSlot = null;
	public GameObject m_gInven = null;
	private int m_nDieCount = 0;
	private int m_nKillCount = 0;
	public UILabel m_kDieCount = null;
	public UILabel m_kKillCount = null;
	public UILabel m_kDieText = null;
	public UILabel m_kKillText = null;
	public UILabel m_kGemText = null;
	private int m_nGems = 0;
	public GameObject m_gInvenStore = null;

	[DllImport("CWExport")]
		private static extern int CBGetMaxInvenDepth();

	[DllImport("CWExport")]
		private static extern int CBGetMaxInvenCount();

	[DllImport("CWExport")]
		private static extern int CBGetBlockItemID(int nBlock);

	[DllImport("CWExport")]
		private static extern int CBGetReport(ref int nDieCount, ref int nKillCount, ref int[] pkBlockArray);

	[DllImport("CWExport")]
		private static extern int CBDaychek();

	[DllImport("CWExport")]
		private static extern int CBRepairItemCount();
	
	/// <summary>
	/// Indexed by block number (0 to 255), each entry holding how many of that block the report
	/// lists; CBGetReport writes into it.
	/// </summary>
	private int[] m_kBlockArray = new int[256];
	private struct BLOCKTIMEDATA
	{
		public int m_nBlock;
		public int m_nCount;
	};

	/// <summary>
	/// Compacted list of blocks with a nonzero count, in block-number order; every entry after the
	/// last filled one has count zero, and MakeInven treats that zero as the end marker.
	/// </summary>
	private BLOCKTIMEDATA[] m_kBlockItem = new BLOCKTIMEDATA[256];
	private List<GameObject> m_kSlotList = new List<GameObject>();

	/// <summary>
	/// MakeInven indexes m_kBlockItem with y * m_nWidth + x, so width times height must stay within
	/// its 256 entries.
	/// </summary>
	public int m_nWidth = 12;
	public int m_nHeight = 2;

	//-----------------------------------------------------------------------------
	public void OnInvenStore()
	{
		OnClose();
		m_gInvenStore.SetActive(true);
	}
	//-----------------------------------------------------------------------------
	protected override void Init()
	{
		m_nGems = 0;
		StartCoroutine("RunCoroutine");

		base.Init();
	}

	//-----------------------------------------------------------------------------
	string GetTexture(int num)
	{
		// Returns the entity name for the block's item id, or null when the id is not positive;
		// MakeInven uses the name as the texture key.
		int nID = CBGetBlockItemID(num);
		if(nID > 0)
		{
			return CWLib.GetEntityName(nID);	
		}

		return null;
	}
	//-----------------------------------------------------------------------------
	void MakeInven()
	{
		Vector3 kPos = m_gSlot.transform.localPosition;
		float Const_X = 42.0f;
		float Const_Y = 54.0f;
		// The template m_gSlot itself is reused as the first slot and is never added to this list,
		// so only the copies are destroyed here.
		foreach (GameObject gOld in m_kSlotList)
		{
			Destroy(gOld);
		}
		m_kSlotList.Clear();
		// With no blocks reported, the template slot is hidden and the loops below place nothing.
		m_gSlot.SetActive(m_kBlockItem[0].m_nCount > 0);
		for (int y = 0; y < m_nHeight; ++y)
		{
			for (int x = 0; x < m_nWidth; ++x)
			{
				int nPos = y * m_nWidth + x;

				// This break only leaves the x loop, but because entries are compacted every later
				// index is zero too, so each following row breaks at its first cell.
				if (m_kBlockItem[nPos].m_nCount == 0)
				{
					break;
				}

				GameObject gSlot = null;
				if (x == 0 && y == 0)
				{
					gSlot = m_gSlot;
				}
				else
				{
					gSlot = Instantiate(m_gSlot) as GameObject;
					m_kSlotList.Add(gSlot);
				}

				gSlot.transform.parent = m_gInven.transform;
				// Slots step right by 42 and down by 54 from the template's position; for example
				// x = 2, y = 1 lands at (kPos.x + 84, kPos.y - 54).
				gSlot.transform.localPosition = new Vector3(kPos.x + Const_X * x, kPos.y - Const_Y * y, 0);
				gSlot.transform.localScale = new Vector3(1, 1, 1);

				Transform kTexture = gSlot.transform.Find("Texture");
				if (kTexture != null)
				{
					UITexture uiTex = kTexture.GetComponent<UITexture>();
					if (uiTex != null)
					{
						string sztemp = GetTexture(m_kBlockItem[nPos].m_nBlock);
						uiTex.mainTexture = CWPrefabList.GetPrefabTexture(sztemp);
					}
				}

				UILabel kLabel = gSlot.GetComponentInChildren<UILabel>();
				if (kLabel != null)
				{
					kLabel.text = m_kBlockItem[nPos].m_nCount.ToString();
				}
			}
		}
	}
	//-----------------------------------------------------------------------------
	public void OnClose()
	{
		gameObject.SetActive(false);

		if (m_nGems != 0)
		{
			CWGame.UpdateCash(m_nGems);
		}

		CWSingleton<CWAchievement>.GetInstance.QuestShow();
	}

	
	//-----------------------------------------------------------------------------
	public IEnumerator RunCoroutine()
	{
		bool bflag = true;

		while (bflag)
		{
			int nRet = CBGetReport(ref m_nDieCount, ref m_nKillCount, ref m_kBlockArray);

			// A zero result means the report is not ready yet, so the loop waits and asks again.
			if (nRet == 0)
			{
				yield return new WaitForSeconds(0.5f);
			}
			else
			{
				bflag = false;
				m_kDieCount.text = m_nDieCount.ToString();
				m_kKillCount.text = m_nKillCount.ToString();
				m_kKillText.text = string.Format("2 X {0} = +{1}",m_nKillCount, m_nKillCount*2);
				m_kDieText.text = string.Format("1 X {0} = -{1}", m_nDieCount, m_nDieCount);
				// Each kill earns 2 gems and each death costs 1: 5 kills and 3 deaths give 10 - 3
				// = 7, shown as "+7"; 1 kill and 4 deaths give -2, which the plain format already
				// shows with its minus sign.
				m_nGems = (m_nKillCount * 2) - m_nDieCount;
				if (m_nGems > 0)
				{
					m_kGemText.text = string.Format("+{0}",m_nGems);
				}
				else
				{
					m_kGemText.text = string.Format("{0}", m_nGems);
				}
			}

			// Even after the report arrives, this wait runs once more before the loop condition
			// ends it.
			yield return new WaitForSeconds(0.5f);
		}

		int nCount = 0;
		// Clearing first zeroes every count, so entries left over from an earlier fill cannot
		// appear past nCount.
		System.Array.Clear(m_kBlockItem, 0, m_kBlockItem.Length);
		for (int i = 0; i < 256; i++)
		{
			if (m_kBlockArray[i] > 0)
			{
				m_kBlockItem[nCount].m_nBlock = i;
				m_kBlockItem[nCount].m_nCount = m_kBlockArray[i];			       
	
				++nCount;
			}
		}

		MakeInven();

		yield return null;

	}	
}
