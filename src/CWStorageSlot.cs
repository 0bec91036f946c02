/*
 * Shows one storage slot. Slots whose index is within the native storage inventory count show the
 * stored item's icon and count, and higher slots stay locked behind a key. Clicking a locked slot
 * opens a popup whose confirm callback spends 30 cash, unlocks storage natively and redraws the
 * slot.
 */
using System;
using CyraLio;
using UnityEngine;
using CWStruct;

public class CWStorageSlot : CWBehaviour
{
	public int m_nSlot; 
	public UILabel m_Text;
	public int m_nGItemNumber;
	public GameObject m_gKey;
	bool m_bSecure;
	public CWStruct.STRUCTCCWGItem m_gItem = new CWStruct.STRUCTCCWGItem();

	protected override void Init()
	{
		UpdateSlot();
		base.Init();
	}

	void BuySecure()
	{
		// Unlocking costs 30 cash; with less, the purchase stops with a message and nothing
		// changes.
		if(CWGame.GetCash()<30)		
		{
			CWGame.MessageText("Not enough cash!");
			return;
		}

		CWGame.UpdateCash(-30);
		CBStorageOpen();
		UpdateSlot();
	}
	
	void OnClick()
	{
		if(m_bSecure)
		{
		    CWSingleton<CWPopupManager>.GetInstance.MessageBoxOK("자물쇠를 푸시겠습니까?", "비용 캐시 30", 
											"구매", "취소", BuySecure, null);
		}
	}

	public void UpdateSlot()
	{
		
		Transform tChild = transform.Find("Texture");
		if(tChild == null)
			return;
		
		tChild.gameObject.SetActive(true);
		
		int count = CBStorageInvenCount();
		// count >= m_nSlot decides whether a slot is open, so with a count of 3, slots 0 to 3 are
		// open and slot 4 is locked.
		if(count>=m_nSlot)
		{
			m_bSecure=false;
			m_gKey.SetActive(false);
			m_Text.gameObject.SetActive(true);
			// An open slot with no item hides its texture, clears its label and disables its
			// button.
			if(!CreateIcon(tChild))
			{
				tChild.gameObject.SetActive(false);
				m_Text.text=String.Empty;
				UIButton button = GetComponent<UIButton>();
				button.enabled=false;
			}
		}
		else
		{
			m_bSecure=true;
			m_Text.gameObject.SetActive(false);
		}
	}

	bool CreateIcon(Transform tChild)
	{
		int nGameID=0;
		int nCount=0;
		CBGetStorageGItem(m_nSlot,ref nGameID,ref nCount);
		// A game id of 0 means the slot is empty.
		if(nGameID==0)	return false;
		CBGetGItem(nGameID, ref m_gItem);
		m_nGItemNumber=nGameID;
		string szName = CWLib.GetEntityName(m_gItem.m_dwId);

		UITexture uiTex = tChild.GetComponent<UITexture>();
		if(uiTex == null)
			return false;
		
		uiTex.mainTexture = CWPrefabList.GetPrefabTexture(szName);
		Transform tLabel = transform.Find("Label");
		if(nCount>=1)
		{
			// The count turns red when it equals the native per-slot maximum and cyan otherwise; a
			// count below 1 dims the icon to half-transparent gray.
			if(nCount==CBGetStorageSlotMaxCount())
			{
				m_Text.color=Color.red;
			}
			else
			{
				m_Text.color=new Color(34.0f/255.0f,233.0f/255.0f,242.0f/255.0f);
			}
			m_Text.text=String.Format("{0}", nCount);
		}
		else
		{
			uiTex.color=new Color(0.5f,0.5f,0.5f,0.5f);
			m_Text.text=String.Format("{0}", nCount);
		}

		return true;
	}
	[System.Runtime.InteropServices.DllImport("CWExport")]
	static extern int CBStorageInvenCount();

	[System.Runtime.InteropServices.DllImport("CWExport")]
	static extern void CBStorageOpen();

	[System.Runtime.InteropServices.DllImport("CWExport")]
	static extern int CBGetStorageSlotMaxCount();
	
	[System.Runtime.InteropServices.DllImport("CWExport")]
	static extern void CBGetStorageGItem(int nSlot,ref int nGameID,ref int nCount);
	
	[System.Runtime.InteropServices.DllImport("CWExport")]
	static extern void CBGetGItem(int nGItemnumber, ref CWStruct.STRUCTCCWGItem gItem);
}
