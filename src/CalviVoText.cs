/*
 * Panel showing the player's ship stats. UpdateUIBlockCount reads engine, block, booster, weapon
 * and pick counts with their maximums, plus HP, from the ship manager. It reads defence, bomb,
 * turbo-booster counts, energy, speed and price from the native CWExport library, all for the
 * current ship number. Init calls it with bType false, which only refreshes the numbers and hides
 * the selection panel. When bType is true, the selection panel is shown and filled with the
 * localized name, texture and help text of the item CWSelectBox reports as selected. GetHelpfile
 * maps an entity name to its localized help string, grouping weapon and ship-iron variants under
 * one key.
 */
using System.Globalization;
using UnityEngine;
using System.Runtime.InteropServices;
using CyraLio;

public class CalviVoText : CWBehaviour
{
	//---------------------------------------------------------------------------------

	public UILabel m_kUIBlockCountInfo;
	public UILabel m_kUIEngineCountInfo;
	public UILabel m_kUIWeaponCountInfo;
	public UILabel m_kUIBusterCountInfo;
	public UILabel m_kUIPickCountInfo;
	public UILabel m_kUIDefenceCountInfo;

	public UILabel m_kUIBombCountInfo;
    public UILabel m_kUICompassCountInfo;
	public UILabel m_kUITuboBusterCountInfo;
	public UILabel m_kPrice;

	public UILabel m_kUIHP;

	public UILabel m_kUIEnergy;
	public UILabel m_kUISpeed;
	


	public GameObject m_gSelectInfo;
	public UITexture m_kTexture;
	public UILabel m_kSelectName; 
	public UILabel m_kBlockHelpText;

	[DllImport("CWExport")]
		private static extern int CBMyShipPrice(int nEntity); 
	
	[DllImport("CWExport")]
		private static extern int CBGetStopBusterCount(int nEntity); 

	[DllImport("CWExport")]
		private static extern int CBGetTuboBusterCount(int nEntity);

	[DllImport("CWExport")]
		private static extern int CBGetBombCount(int nEntity);

	[DllImport("CWExport")]
		private static extern int CBGetCompassCount(int nEntity);
	
	[DllImport("CWExport")]
		private static extern int CBGetDefenceCount(int nEntity);

	[DllImport("CWExport")]
		private static extern void CBGetGItem(int number, ref CWStruct.STRUCTCCWGItem gItem);

	[DllImport("CWExport")]
		private static extern int CBGetNowEnergy(int nEntity);

	[DllImport("CWExport")]
		private static extern int CBGetMaxEnergy(int nEntity);

	[DllImport("CWExport")]
		private static extern float CBGetSpeed(int nEntity);
	
	//---------------------------------------------------------------------------------
	string GetHelpfile(string szname)
	{
		string szEntityName = szname;
		
		// The checks run in order and later matches win, so a name containing both "Weapon_A" and
		// "ShipIron" maps to "ShipIron". A name like "Weapon_A_02" becomes the key
		// "Weapon_A_help".
		if(szname.Contains("Weapon_A"))
		{
			szEntityName = "Weapon_A";
		}
		if(szname.Contains("Weapon_B"))
		{
			szEntityName = "Weapon_B";
		}
        if (szname.Contains("ShipIron"))
        {
            szEntityName = "ShipIron";
        }
    

		string szfile = string.Format("{0}_help", szEntityName);
		
		return CWLocalization.GetString(szfile);
	}
	//---------------------------------------------------------------------------------
	protected override void Init()
	{

		UpdateUIBlockCount(false);
	

		base.Init();
	}

	//----------------------------------------------------------------------------------
	public void UpdateUIBlockCount( bool bType)
	{
		// The selection panel's visibility simply follows bType.
		if (m_gSelectInfo != null)
		{
			if (bType)
			{
				m_gSelectInfo.SetActive(true);
			}
			else
			{
				m_gSelectInfo.SetActive(false);
			}
		}

		int nCount = 0;
		int nMax = 0;


		nCount = CWGame.m_ShipManager.GetEngineNowCount();
		nMax = CWGame.m_ShipManager.GetEngineMaxCount();
		// Capped items show as "now/max", for example "3/5".
		m_kUIEngineCountInfo.text = nCount.ToString() + "/" + nMax.ToString();
	
		nCount = CWGame.m_ShipManager.GetBlockNowCount();
		nMax = CWGame.m_ShipManager.GetBlockMaxCount();
		m_kUIBlockCountInfo.text = nCount.ToString() + "/" + nMax.ToString();
		
		nCount = CWGame.m_ShipManager.GetBusterNowCount();
		nMax = CWGame.m_ShipManager.GetBusterMaxCount();
		m_kUIBusterCountInfo.text = nCount.ToString() + "/" + nMax.ToString();
	
		// Defence, bomb and turbo-booster counts come from the native library and are shown
		// without a maximum.
		nCount = CBGetDefenceCount(CWGame.m_ShipManager.m_nShipNumber);
		m_kUIDefenceCountInfo.text = nCount.ToString();

		nCount = CBGetBombCount(CWGame.m_ShipManager.m_nShipNumber);
		m_kUIBombCountInfo.text = nCount.ToString();
	
		nCount = CBGetTuboBusterCount(CWGame.m_ShipManager.m_nShipNumber);
		m_kUITuboBusterCountInfo.text = nCount.ToString();


		nCount = CWGame.m_ShipManager.GetWeaponNowCount();
		nMax = CWGame.m_ShipManager.GetWeaponMaxCount();
		m_kUIWeaponCountInfo.text = nCount.ToString() + "/" + nMax.ToString();

		nCount = CWGame.m_ShipManager.GetPickNowCount();
		nMax = CWGame.m_ShipManager.GetPickMaxCount();
		m_kUIPickCountInfo.text = nCount.ToString() + "/" + nMax.ToString();

		int nhp = CWGame.m_ShipManager.GetHP();
		int nmax = CWGame.m_ShipManager.GetMaxHP();
		m_kUIHP.text = string.Format("{0}/{1}",nhp,nmax);

		nhp = CBGetNowEnergy(CWGame.m_ShipManager.m_nShipNumber);
		nmax = CBGetMaxEnergy(CWGame.m_ShipManager.m_nShipNumber);
		m_kUIEnergy.text = string.Format("{0}/{1}", nhp, nmax);

		// The cast truncates toward zero, so a speed of 12.9 displays as 12.
		nhp = (int)CBGetSpeed(CWGame.m_ShipManager.m_nShipNumber);
		m_kUISpeed.text = string.Format("{0}", nhp);



		int nPrice = CBMyShipPrice(CWGame.m_ShipManager.m_nShipNumber);
		// The price is grouped with commas regardless of device locale, e.g. 1500 shows as
		// "1,500".
		m_kPrice.text = nPrice.ToString("#,0", CultureInfo.InvariantCulture);
		

		if (bType)
		{
			int number = CWSelectBox.GetSelectGItemNumber();
			// Item numbers of 1 or less load nothing, leaving whatever the selection panel last
			// showed.
			if(number > 1)
			{
				CWStruct.STRUCTCCWGItem gItemData = new CWStruct.STRUCTCCWGItem();
				CBGetGItem(number, ref gItemData);

			    string szEntityName  = CWLib.GetEntityName(gItemData.m_dwId);
				if(szEntityName != null)
				{
					m_kSelectName.text = CWLocalization.GetString(szEntityName);
					m_kTexture.mainTexture = CWPrefabList.GetPrefabTexture(szEntityName);
					m_kBlockHelpText.text = GetHelpfile(szEntityName);						
				}
				else
				{
					// When the id has no entity name, only the texture is cleared; the name and
					// help labels keep their previous text.
					m_kTexture.mainTexture =  null;
				}
			}
		}
	}

}
