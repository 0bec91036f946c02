/*
 * Offers to repair the current ship for gold or for cash. UpdateData, run from Init, prices the
 * damage from the gap between the ship's full price and its current price and fills the cost and
 * ad-count labels. Restore and CashRestore then charge that stored cost, repair the ship, save
 * ship and world data and close the popup; a zero cost ends either path with a message instead.
 */
using UnityEngine;
using System.Runtime.InteropServices;
using System.Globalization;

public class CWRepairShipUI : CWPopupBehaviour 
{
	int m_nRepairGameMoney;
	public UILabel m_RepairCost;
	public UILabel m_CashCost;
	public UILabel m_kAddCount;
	[DllImport("CWExport")]
	private static extern float CBGetHPRate();
	[DllImport("CWExport")]
	private static extern void CBSetHP(float fRate);
	[DllImport("CWExport")]
	private static extern void CBWorldampSave();
	[DllImport("CWExport")]
	private static extern void CBSaveShip();
	[DllImport("CWExport")]
	private static extern int CBCalGoldbyCash();
	[DllImport("CWExport")]
	private static extern int CBGetBackupBlockCount();
	[DllImport("CWExport")]
	private static extern int CBGetShipBlockCount();
	[DllImport("CWExport")]
	private static extern int CBCalRestoreShipDataPrice(int nEntity);
	[DllImport("CWExport")]
	private static extern int CBRestoreShipData_ForGame(int nEntity);
	[DllImport("CWExport")]
	private static extern int CBMyShipPrice(int nEntity);
	[DllImport("CWExport")]
	private static extern int CBCalNowShipDataPrice(int nEntity);
	[DllImport("CWExport")]
	private static extern int CBGetGold();
	[DllImport("CWExport")]
	private static extern void CBUpdateGold(int nGold);
	
	public void CashRestore()
	{
		int nUsingMoney = m_nRepairGameMoney;
		
		// Both repair paths rely on m_nRepairGameMoney from the latest UpdateData; a zero cost
		// reloads ship data at full rate and shows a message.
		if(nUsingMoney==0)
		{
			CWGame.m_ShipManager.GetShipMakeData(1.0f);
			CWGame.MessageText("Not found Erro block");
			return;
		}
		
		int nUsingCashMoney=CWGame.GetCashPrice(m_nRepairGameMoney);
		if(nUsingCashMoney > CWGame.GetCash() )
		{
			CWGame.MessageText("Not enough cash!");
			return;
		}

		// Cash is logged as a negative amount, then HP is set to full in both the ship manager and
		// native code before saving.
		CWGame.BuyCashLog(4, -nUsingCashMoney);
		CWGame.m_ShipManager.SetHPLoad(1f);
		CBSetHP(1f);
		CBSaveShip();
		CBWorldampSave();
		gameObject.SetActive(false);
		ShipMainUI.PlayTweenScale(1);
	}

	public void Restore()
	{
		int nPrice = CBGetGold();
		int nUsingMoney = m_nRepairGameMoney;

		if( nUsingMoney == 0 )
		{
			CWGame.m_ShipManager.GetShipMakeData(1f);
			CWGame.MessageText("Not found Erro block");
			return;
		}
		
		if( nUsingMoney > nPrice )
		{
			CWGame.MessageText("Not enough money!");
			return;
		}
		
		// Gold is taken before the native restore, and the ship manager reloads afterwards so it
		// holds the restored blocks before they are saved.
		CBUpdateGold(-nUsingMoney);
		
		CBRestoreShipData_ForGame(CWGame.m_ShipManager.m_nShipNumber);

		CWGame.m_ShipManager.Load();

		CBSaveShip();
		CBWorldampSave();
		ShipMainUI.PlayTweenScale(1);
		gameObject.SetActive(false);
	}

	public void UpdateData()
	{
		float fHP=CBGetHPRate();
		CWGame.m_ShipManager.SetHPLoad(fHP);

		int nPrice=CBMyShipPrice(CWGame.m_ShipManager.m_nShipNumber);
		int nNowPrice=CBCalNowShipDataPrice(CWGame.m_ShipManager.m_nShipNumber);

		// Repair cost is twice the repair price of the lost value, e.g. full price 1000 and
		// current 700 pass 300 to GetRepairPrice.
		m_nRepairGameMoney=CWGame.GetRepairPrice(nPrice-nNowPrice)*2;

		if(m_nRepairGameMoney==0)
		{
			m_CashCost.text=string.Empty;
			m_kAddCount.text=string.Format("{0}/0",CWGame.g_nRestoreAddcount) ;
			m_RepairCost.text=string.Empty;
			return;
		}

		m_RepairCost.text=m_nRepairGameMoney.ToString("#,#",CultureInfo.InvariantCulture);

		int nCashPrice=CWGame.GetCashPricebyAdd(m_nRepairGameMoney);
		CWGame.g_nRestoreAddMaxcount = CWGame.GetADCount(m_nRepairGameMoney);
		// The ad count shown is capped at six.
		if(CWGame.g_nRestoreAddMaxcount>6)
		{
			CWGame.g_nRestoreAddMaxcount=6;
		}
		
		m_CashCost.text=nCashPrice.ToString("#,#",CultureInfo.InvariantCulture);
		m_kAddCount.text=string.Format("{0}/{1}",CWGame.g_nRestoreAddcount,CWGame.g_nRestoreAddMaxcount) ;
	}
	
	protected override void Init()
    {
		UpdateData();
		base.Init();
	}
}
