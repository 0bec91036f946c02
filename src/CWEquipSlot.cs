/*
 * Drives one equipment slot in the UI. It asks the native CWExport library which item sits in this
 * slot's block type and slot index for the current ship, then shows that item's texture, count and
 * star marker and turns the slot's button and add button on or off. CreateEquip is the entry
 * point: OnceRun calls it once, UpdateData calls it again, and AddButtonClick calls it after each
 * add. It delegates to CreateIcon, which fills m_gItem, m_nGItemNumber, m_nCount and
 * m_bEnergyflag. SlotClick and AddButtonClick read those fields, so they reflect the last refresh,
 * while AddCount and DelCount change the shown count without querying the native side.
 */
using UnityEngine;
using System.Runtime.InteropServices;
using CWEnum;
using CWStruct;
using CyraLio;

public class CWEquipSlot : CWBehaviour
{
	public GameObject	m_gSpriteImage_Prefab;
	public GameObject	m_gAddButton;
	GameObject			m_gSpriteImage;

	public EMITEMEQUIPTYPE		m_nBlockType;
	public int				m_nSlot;
	public UILabel			m_Text;
	public int				m_nGItemNumber;

	public GameObject	m_gStar;

	[DllImport("CWExport")]
	private static extern void	CBGetWeaponData(int nID,ref STRUCTCCWWeapon kData);
	
	[DllImport("CWExport")]
	private static extern int	CBEnergyAddBlock(int nEntity, int nGItemNumber);

	[DllImport("CWExport")]
	private static extern void	CBGoldAddBlockbySell(int nEntity, int nGItemNumber);

	[DllImport("CWExport")]
	private static extern void	CBGetGItem( int number, ref STRUCTCCWGItem gItem);
	public STRUCTCCWGItem		m_gItem = new STRUCTCCWGItem();

	[DllImport("CWExport")]
	private static extern void CBGetGItemSlot(int nEntity, int nBlocktype, int nSlot, ref int nGameID, ref int nCount);
	
	/// <summary>
	/// Item count from the last CreateIcon call, forced to 255 for super users; AddCount and
	/// DelCount then change it locally.
	/// </summary>
	int m_nCount;
	/// <summary>
	/// Set by CreateIcon only while the game type is GAME and keeps its earlier value otherwise; it
	/// selects which native add call AddButtonClick makes.
	/// </summary>
	bool	m_bEnergyflag;

	public void AddCount()
	{
		// The label shows a number only when more than one is held, so going from 1 to 2 shows "2"
		// while a count of 1 or less leaves it blank.
		int cur_count = ++m_nCount;
		if (cur_count > 1)
		{
			m_Text.text = cur_count.ToString();
		}
		else
		{
			m_Text.text = string.Empty;
		}
	}
	
	public void DelCount()
	{
		int cur_count = --m_nCount;
		if (cur_count > 1)
		{
			m_Text.text = cur_count.ToString();
		}
		else
		{
			m_Text.text = string.Empty;
		}

		// At zero or below the slot is visually emptied and its button disabled; the count is not
		// clamped, so further calls keep lowering it.
		if (cur_count <= 0)
		{
			Transform cObj = transform.Find("Background");
			cObj.gameObject.SetActive(false);
			m_Text.text = string.Empty;

			
			UIButton btn = GetComponent<UIButton>();
			btn.enabled = false;

			
		}
	}
	
	
	/// <summary>
	/// Returns false when the native slot is empty (ID 0) or the child has no UITexture, and the
	/// caller then hides the slot. The previous icon object is destroyed and the star hidden first,
	/// so each refresh starts from a blank state.
	/// </summary>
	bool CreateIcon(Transform tChild)
	{
		if (m_gSpriteImage != null)
			Destroy(m_gSpriteImage);
		int nID = 0;
		int nCount = 0;

		m_gStar.SetActive(false);
		

		CBGetGItemSlot(CWGame.m_ShipManager.m_nShipNumber, (int)m_nBlockType, m_nSlot, ref nID, ref nCount);
		if (nID == 0)
			return false;

		if(GameValues.g_SuperUser)
			nCount = 255;

		CBGetGItem(nID, ref m_gItem);
		
		m_nGItemNumber = nID;
		m_nCount = nCount;


		// The star appears only for items that reference weapon data whose type is 0.
		if(m_gItem.m_nWeapon > 0)
		{
			STRUCTCCWWeapon kData = new STRUCTCCWWeapon();
			CBGetWeaponData(m_gItem.m_nWeapon, ref kData);

			if(kData.m_nType == 0)
			{
				m_gStar.SetActive(true);
			}
		}

		string szImage = CWLib.GetEntityName(m_gItem.m_dwId);
		

		UITexture cTexture = tChild.GetComponent<UITexture>();
		if(cTexture == null)
			return false;
	
		cTexture.mainTexture = CWPrefabList.GetPrefabTexture(szImage);

		// A zero count still shows the icon, dimmed to 30% alpha, and a count of exactly 1 shows
		// no number.
		if(nCount == 0)
		{
			m_Text.text = string.Empty;

			cTexture.color = new Color(1f,1f,1f,0.3f);
		}
		else if (nCount > 1)
		{
			m_Text.text = nCount.ToString();
		}
		else
		{
			m_Text.text = string.Empty;
		}
		
		if( ShipMainUI.GetGameType() == ShipMainUI.GAMETYPE.GAME)
		{
			if(m_nBlockType == EMITEMEQUIPTYPE.ENERGYBLOCK)
			{
				m_bEnergyflag = true;
			}
			else
			{
				m_bEnergyflag = false;
			}
		}
		return true;
	}
	
	public override bool OnceRun ()
	{
		CreateEquip();
		return base.OnceRun ();
	}
	
	public void CreateEquip()
	{
		Transform tChild = transform.Find("Texture");
		if(tChild == null)
			return;

		// On failure the texture child, label and both buttons are turned off, and on success they
		// are turned back on, so the same slot can switch between the two states on each refresh.
		bool bOk = CreateIcon(tChild);
		if(bOk == false)
		{
			tChild.gameObject.SetActive(false);
			m_Text.text = string.Empty;

			UIButton btn = GetComponent<UIButton>();
			btn.enabled = false;
			if(m_gAddButton != null)
				m_gAddButton.SetActive(false);
		}
		else
		{
			tChild.gameObject.SetActive(true);
			GetComponent<UIButton>().enabled = true;
			if (m_gAddButton != null)
			{
				m_gAddButton.SetActive(true);
			}
		}
	}
	
	/// <summary>
	/// Runs one of two native add routines for this item on the current ship, then re-reads the
	/// slot so the shown count follows the native state.
	/// </summary>
	public void AddButtonClick()
	{
		if (m_bEnergyflag)
		{
			CBEnergyAddBlock(CWGame.m_ShipManager.m_nShipNumber, m_nGItemNumber);
		}
		else
		{
			CBGoldAddBlockbySell(CWGame.m_ShipManager.m_nShipNumber, m_nGItemNumber);
		}


		CreateEquip();
	}

	public void UpdateData()
	{
		CreateEquip();
	}

	/// <summary>
	/// In EDIT mode a non-empty slot makes its item the editor selection through CWSelectBox; in
	/// GAME mode it opens the equip dialog with the count and the parent's CWEquipInven.
	/// </summary>
	public void SlotClick()
	{
		if (ShipMainUI.GetGameType() == ShipMainUI.GAMETYPE.EDIT)
		{
			if(m_nCount == 0)
				return;

			int nID = m_gItem.m_nNumber;
			CWSelectBox.SelectGItem(nID);
		}
		else if( ShipMainUI.GetGameType() == ShipMainUI.GAMETYPE.GAME)
		{
			CWEquipInven cInvenData = transform.parent.GetComponent<CWEquipInven>();
			
			ShipMainUI.ShowSelectEquip(m_nGItemNumber, m_nCount, cInvenData);
		}
	}

}
