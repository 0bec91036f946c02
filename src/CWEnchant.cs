/*
 * Combines a base item with a gem into an upgraded item and previews the change in stats. Init
 * loads the base item from m_nGItemnumber and picks the first gem held. Gem clicks set
 * m_nGGemnumber and redraw through Display, which also looks up the result item by name and stores
 * it in m_kGResulttem. OnOK then spends the gem and the base item through the native inventory
 * calls and equips the result on the current ship.
 */
using UnityEngine;
using CyraLio;
using System.Runtime.InteropServices;

public class CWEnchant : CWBehaviour {
	public int m_nGItemnumber = 0;
	public int m_nGGemnumber = 0;
	public UITexture m_kTexture;
	public UITexture m_kGemTexture;
	public UITexture m_kResultTexture;
	
	public UILabel m_kAttack;
	public UILabel m_kSpeed;
	public UILabel m_kFuel;
	public UILabel m_kRange;
	public UILabel m_kAttack2;
	public UILabel m_kSpeed2;
	public UILabel m_kFuel2;
	public UILabel m_kRange2;
	
	public UILabel m_kCount_E;
	public UILabel m_kCount_R;
	public UILabel m_kCount_D;
	
	CWStruct.STRUCTCCWGItem m_kGItem = new CWStruct.STRUCTCCWGItem();
	CWStruct.STRUCTCCWGItem m_kGGemItem = new CWStruct.STRUCTCCWGItem();
	CWStruct.STRUCTCCWGItem m_kGResulttem = new CWStruct.STRUCTCCWGItem();
	
	public GameObject m_gBkE;
	public GameObject m_gBkR;
	public GameObject m_gBkD;
	
	[DllImport("CWExport")]
	private static extern void CBGetGItem(int number, ref CWStruct.STRUCTCCWGItem gItem);
	[DllImport("CWExport")]
	private static extern void CBGetGItembyname([In, MarshalAs(UnmanagedType.LPStr)] string szstr, ref CWStruct.STRUCTCCWGItem gItem);
	[DllImport("CWExport")]
	private static extern void CBGetWeaponData(int nID, ref CWStruct.STRUCTCCWWeapon kData);
	[DllImport("CWExport")]
	private static extern int CBFindInvenItembyNumber(int nGnumber);
	[DllImport("CWExport")]
	private static extern void CBDelInvenItem(int nGItemnumber);
	[DllImport("CWExport")]
	private static extern int CBAddEquipInven(int nEntity, int nGItemNumber);
	
	private int m_nCount = 0;
	
	/// <summary>
	/// Maps a rotation index to a gem item number: 0, 1 and 2 give 40, 100 and 99, and anything
	/// else gives 0.
	/// </summary>
	int GetEnumGem(int i) {
		if(i == 0) {
			return 40;
		}
		
		if(i == 1) {
			return 100;
		}
		
		if(i == 2) {
			return 99;
		}
		//jem-emerald 100
		//jem-rooby 99
		//jem-diamond 40
		return 0;
	}

	/// <summary>
	/// Checks the three gems in rotation, starting at m_nCount, and returns the first one with a
	/// positive inventory count, or 0 if none is held; with m_nCount 1 the order is 100, 99, then
	/// 40.
	/// </summary>
	int GetGItem() {
		for(int i=m_nCount; i<(m_nCount+3); ++i) {
			int d = i % 3;
			if(CBFindInvenItembyNumber(GetEnumGem(d)) > 0) {
				return GetEnumGem(d);
			}
		}
		return 0;
	}

	/// <summary>
	/// Builds the result item name from the weapon name and a gem suffix: gem 99 with weapon X
	/// gives X_R, and an unknown gem leaves the suffix empty, giving X_.
	/// </summary>
	string GetMakeString(string szWeapon, int nGem) {
		string level = string.Empty;
		if(nGem == 40)	{
			level = "D";
		}
		
		if(nGem == 100)	{
			level = "E";
		}

		if(nGem == 99)	{
			level = "R";
		}
		
		return string.Format("{0}_{1}", szWeapon, level);
	}

	public void OnGemClick_Dia() {
		if(CBFindInvenItembyNumber(40) == 0) {
			CWGame.MessageText("Unable to find Gem",Color.red, 5f, transform);
			m_nGGemnumber = 0;
			return;
		}
		
		m_nGGemnumber = 40;
		
		Display();
	}

	public void OnGemClick_Emerald() {
		
		if(CBFindInvenItembyNumber(100) == 0) {
			CWGame.MessageText("Unable to find Gem");
			m_nGGemnumber = 0;
			return;
		}
		
		m_nGGemnumber = 100;
		
		Display();
	}

	public void OnGemClick_Ruby() {
		if(CBFindInvenItembyNumber(99) == 0) {
			m_nGGemnumber = 0;
			CWGame.MessageText("Unable to find Gem");
			return;
		}
		
		m_nGGemnumber = 99;
		
		Display();
	}
	
	/// <summary>
	/// Moves the rotation start before searching, so repeated clicks cycle through the gems held;
	/// when only one is held, it keeps returning that one.
	/// </summary>
	public void OnGemClick() {
		m_nCount++;
		m_nCount %= 3;
		m_nGGemnumber = GetGItem();
		Display();
		
		
	}

	/// <summary>
	/// Relies on m_kGResulttem as filled by the last Display with a nonzero gem; the gem and base
	/// item are removed before the result is added.
	/// </summary>
	public void OnOK() {
		if(0 == m_nGGemnumber) {
			CWGame.MessageText("Unable to find Gem");
			return;
		}
		CBDelInvenItem(m_nGGemnumber);
		CBDelInvenItem(m_nGItemnumber);
		CBAddEquipInven(CWGame.m_ShipManager.m_nShipNumber, m_kGResulttem.m_nNumber);
		
		ShipMainUI.InvenUpdate();
		
		gameObject.SetActive(false);
		CWGame.MessageText("completed the enchant", Color.yellow, 6f, transform);
	}

	/// <summary>
	/// Redraws the panel from m_nGGemnumber and m_kGItem, so Init must have loaded m_kGItem; every
	/// stat label is blanked first, so a zero gem shows no stats.
	/// </summary>
	void Display() {
		CBGetGItem(m_nGGemnumber, ref m_kGGemItem);
		string szWeapon = CWLib.GetEntityName(m_kGItem.m_nMappingitem);
		m_kTexture.mainTexture = CWPrefabList.GetPrefabTexture(szWeapon);
		
		m_kAttack.text = string.Empty;
		m_kSpeed.text = string.Empty;
		m_kFuel.text = string.Empty;
		m_kRange.text = string.Empty;
		m_kAttack2.text = string.Empty;
		m_kSpeed2.text = string.Empty;
		m_kFuel2.text = string.Empty;
		m_kRange2.text = string.Empty;
		
		if(m_nGGemnumber > 0) {		
			string szEquipName = GetMakeString(szWeapon, m_nGGemnumber);
			
			// Each gem count label is refreshed, and its background object is shown only when that
			// count is 0.
			int nGemCount = CBFindInvenItembyNumber(100);
			m_kCount_E.text = nGemCount.ToString();
			if(0 == nGemCount) {
				m_gBkE.SetActive(true);
			} else {
				m_gBkE.SetActive(false);
			}
			
			nGemCount = CBFindInvenItembyNumber(99);
			m_kCount_R.text = nGemCount.ToString();
			if(0 == nGemCount) {
				m_gBkR.SetActive(true);
			} else {
				m_gBkR.SetActive(false);
			}
			
			nGemCount = CBFindInvenItembyNumber(40);
			m_kCount_D.text = nGemCount.ToString();
			if(0 == nGemCount) {
				m_gBkD.SetActive(true);
			} else {
				m_gBkD.SetActive(false);
			}
			
			CBGetGItembyname(szEquipName, ref m_kGResulttem);
			m_kResultTexture.mainTexture = CWPrefabList.GetPrefabTexture(szEquipName);
			szWeapon = CWLib.GetEntityName(m_kGGemItem.m_nMappingitem);
			m_kGemTexture.mainTexture = CWPrefabList.GetPrefabTexture(szWeapon);
			
			// The left labels show the base weapon's stats and the right ones show the result's;
			// speed is cast to int, so 7.9 shows as 7.
			CWStruct.STRUCTCCWWeapon kData = new CWStruct.STRUCTCCWWeapon();
			CBGetWeaponData(m_kGItem.m_nWeapon, ref kData);
			
			CWStruct.STRUCTCCWWeapon kDataResult = new CWStruct.STRUCTCCWWeapon();
			CBGetWeaponData(m_kGResulttem.m_nWeapon, ref kDataResult);
			
			
			m_kAttack.text = string.Format("{0}", kData.m_nDamage);
			m_kSpeed.text = string.Format("{0}", (int)kData.m_fSpeed);
			m_kFuel.text = string.Format("{0} ", kData.m_nUseenergy);
			m_kRange.text = string.Format("{0}", kData.m_nColrange);
			
			m_kAttack2.text = string.Format("{0}", kDataResult.m_nDamage);
			m_kSpeed2.text = string.Format("{0}", (int)kDataResult.m_fSpeed);
			m_kFuel2.text = string.Format("{0}", kDataResult.m_nUseenergy);
			m_kRange2.text = string.Format("{0}", kDataResult.m_nColrange);
		} else {
			m_kGemTexture.mainTexture = null;
			m_kResultTexture.mainTexture = null;	
		}
	}
	
	void Closefuc() {
		gameObject.SetActive(false);
	}
	
	/// <summary>
	/// When no gem is held, the message box receives Closefuc, which hides the panel, but loading
	/// and drawing still run below.
	/// </summary>
	protected override void Init() {
		m_nGGemnumber = GetGItem();
		
		if(0 == m_nGGemnumber) {
			CWSingleton<CWPopupManager>.GetInstance.MessageBox("GemNotFoundError", Closefuc);
		}
		
		CBGetGItem(m_nGItemnumber, ref m_kGItem);
		Display();
		
		base.Init();
	}
	
}
