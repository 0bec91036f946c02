/*
 * Drives the detail panel for one saved ship slot. CWLoadInven.OnSelect hands it the chosen
 * CWLoadSlot through UpdateData, which stores the slot in m_nSelect and fills the labels, toggles
 * and repair prices from the slot's StMyShipData and from CWGame. The button handlers act on that
 * stored slot through the native CWExport library: they load a living ship, restore a dead one for
 * gold, for cash or through the repair path, or delete it. All three restore paths end the same
 * way: a native restore, clearing the slot's dead flag, redrawing the slot and the panel, passing
 * 0 to the native die flag, and setting full HP on the ship manager.
 */
using System.Runtime.InteropServices;
using UnityEngine;
using CyraLio;


//------------------------------------------------
public class CWLoadInfo : CWBehaviour
{
	public UILabel m_kTitle;
	public UILabel m_kBlockCount;
	public UILabel m_kPrice;
	public UILabel m_kPriceCash;
	public UILabel m_kHP;

	public UITexture m_kTexture;
	public GameObject m_gRestore;
	public GameObject m_kDelete;
	public GameObject m_kSelect;

	public UILabel m_kGold;
	public UILabel m_kCash;

	/// <summary>
	/// The slot currently shown. Only UpdateData(CWLoadSlot) sets it, and it is null until the
	/// first selection, which is why most button handlers check it first.
	/// </summary>
	private CWLoadSlot m_nSelect;

	public GameObject m_gDead;

	public UILabel m_kGoldBtText;
	public UILabel m_kCashBtText;
	public UILabel m_kRepairItemCount;
	public UILabel m_kRepairPrice;
	public UILabel m_kRepairCash;
	public UILabel m_kRepairAddCount;


	/// <summary>
	/// Native entry points in CWExport. The dead checks here compare their results against 1, and
	/// CBUpdateGold takes a signed delta, so a purchase passes a negative amount.
	/// </summary>
	[DllImport("CWExport")]
	private static extern int CBDieCheck();

	[DllImport("CWExport")]
	private static extern float CBGetHPRate();

	[DllImport("CWExport")]
	private static extern int CBGetGold();

	[DllImport("CWExport")]
	private static extern void CBUpdateGold(int nGold) ;

	[DllImport("CWExport")]
	private static extern void CBDieMyShip(int nflag);

	[DllImport("CWExport")]
	private static extern int CBDeleteMyShip(int nSlot);

	[DllImport("CWExport")]
	private static extern  void CBSelectMyShipLoad(int nSlot);

	[DllImport("CWExport")]
	private static extern void CBRestoreMyShip(int nSlot);

	[DllImport("CWExport")]
	private static extern void CBSaveShip();

	//------------------------------------


	//------------------------------------
	public void OnOut()
	{
		// Leaving is blocked while the native side reports the current ship as dead (1); the
		// player only gets the message box.
		if( CBDieCheck() == 1 ){
			CWSingleton<CWPopupManager>.GetInstance.MessageBox("DeadMyshipMessage",null);
			return;
		}
		 
		ShipMainUI.ShowGame( ShipMainUI.GAMETYPE.WAIT );
	}


	public void OnSelect()
	{
		if(m_nSelect == null)
			return;

		// This checks the selected slot's own dead flag, not the native current-ship check that
		// OnOut uses.
		if(m_nSelect.m_kData.m_nDead == 1 ){
			CWSingleton<CWPopupManager>.GetInstance.MessageBox("DeadMyshipMessage",null);
			return ;
		}

		// Order matters: the native load must run before CBGetHPRate so that the rate read belongs
		// to the newly loaded ship, which the ship manager then applies. The save runs after
		// switching to the WAIT view.
		CBSelectMyShipLoad(m_nSelect.m_nSlot);
		float fHP = CBGetHPRate();
		CWGame.m_ShipManager.SetHPLoad( fHP );

		ShipMainUI.ShowGame( ShipMainUI.GAMETYPE.WAIT );
		CBSaveShip();
	}


	/// <summary>
	/// Redraws the panel for the same slot, for example after gold or cash changes. It passes
	/// m_nSelect straight on, so a slot must already be selected.
	/// </summary>
	public void UpdateData()
	{
		UpdateData( m_nSelect );
	}



	/// <summary>
	/// Same restore sequence as OkRestore, but with no gold or cash charge. It reads m_nSelect
	/// directly, so a slot must already be selected.
	/// </summary>
	public void OkRestoreByRepair()
	{
		CBRestoreMyShip( m_nSelect.m_nSlot );
		// The managed copy of the dead flag is cleared by hand, so the slot's dead sprite and this
		// panel's buttons update without rereading the data from the native side.
		m_nSelect.m_kData.m_nDead = 0;
		m_nSelect.UpdateData( true );
		UpdateData( m_nSelect );

		CBDieMyShip( 0 );
		CWGame.m_ShipManager.SetHPLoad( 1.0f );
	}


	void OkRestore()
	{
		// The gold cost comes from the ship's price through CWGame.GetRepairPrice. If native gold
		// is below that cost, nothing is charged or restored; an equal amount passes, so a cost of
		// 500 with 500 gold succeeds.
		int nPrice = CWGame.GetRepairPrice( m_nSelect.m_kData.m_nPrice );
		int nGold = CBGetGold( );

		if( nPrice > nGold ){
			CWSingleton<CWPopupManager>.GetInstance.MessageBox("Not enough money!",null);
			return ;
		}

		// Gold is deducted before the restore by passing the negated cost as a delta.
		CBUpdateGold( -nPrice );
		CBRestoreMyShip( m_nSelect.m_nSlot );
		m_nSelect.m_kData.m_nDead = 0;
		m_nSelect.UpdateData( true );
		UpdateData( m_nSelect );

		CBDieMyShip( 0 );
		CWGame.m_ShipManager.SetHPLoad( 1.0f );
	}


	void OkRestoreCash()
	{
		int nPrice = CWGame.GetRepairPrice( m_nSelect.m_kData.m_nPrice );
		// The cash cost is derived from the gold repair cost and compared with the CWGame cash
		// balance, not with native gold.
		int nCashPrice = CWGame.GetCashPricebyAdd(nPrice);
		int nCash = CWGame.GetCash( );

		if( nCashPrice > nCash ){
			CWSingleton<CWPopupManager>.GetInstance.MessageBox("Not enough money!",null);
			return ;
		}

		// The cash charge goes through CWGame.BuyCashLog with code 5 and a negative amount,
		// instead of through CBUpdateGold.
		CWGame.BuyCashLog(5,-nCashPrice);
		CBRestoreMyShip( m_nSelect.m_nSlot );
		m_nSelect.m_kData.m_nDead = 0;
		m_nSelect.UpdateData( true );
		UpdateData( m_nSelect );

		CBDieMyShip( 0 );
		CWGame.m_ShipManager.SetHPLoad( 1.0f );
	}


	// Restore
	public void OnRestore()
	{
		if(m_nSelect == null)
			return;

		// Opens a confirmation box. OkRestore runs only from its OK callback, so the gold check
		// happens after the player confirms.
		CWSingleton<CWPopupManager>.GetInstance.MessageBoxOK("복구"
			,"RestoreMyship"
			,"복구",null,OkRestore,null);

	}



	// Restore
	public void OnRestoreCash()
	{
		if(m_nSelect == null)
			return;

		// Same confirmation box as OnRestore, but its callback is the cash variant.
		CWSingleton<CWPopupManager>.GetInstance.MessageBoxOK("복구"
			,"RestoreMyship"
			,"복구",null,OkRestoreCash,null);

	}


	/// <summary>
	/// Deletes the slot natively, then the owning CWLoadInven rebuilds every slot object from the
	/// native ship count. That rebuild destroys the existing slot objects, including the selected
	/// one.
	/// </summary>
	public void OnDeleteFile()
	{
		if(m_nSelect == null)
			return;

		// Delete
		CBDeleteMyShip( m_nSelect.m_nSlot );

		// Update Slot	
		m_nSelect.m_kLoadInven.UpdateData();
		   
	}

	/// <summary>
	/// Fills every panel widget for gSlot and remembers it as the selection; gSlot must not be
	/// null. The gold and cash totals are shown first, for every kind of slot.
	/// </summary>
	public void UpdateData( CWLoadSlot gSlot )
	{
		int nGold = CBGetGold( );
		// The "#,0" pattern with the invariant culture groups thousands with commas whatever the
		// device locale, so 1234567 shows as 1,234,567.
		m_kGold.text = nGold.ToString("#,0",System.Globalization.CultureInfo.InvariantCulture);

		int nCash =CWGame.GetCash();
		m_kCash.text = nCash.ToString("#,0",System.Globalization.CultureInfo.InvariantCulture);

		m_nSelect = gSlot;
		int nSlot = gSlot.m_nSlot;

		if( gSlot.m_kTexture != null )
		{
			m_kTexture.mainTexture = gSlot.m_kTexture.mainTexture;
		}

		StMyShipData kData = gSlot.m_kData;

		// The add-plus slot has no ship data, so all action buttons are hidden and only the title
		// is set before returning. The price, HP and repair labels keep whatever the previous slot
		// left in them.
		if( gSlot.m_bAddPlus ){
			m_gRestore.SetActive(false);
			m_kDelete.SetActive(false);
			m_kSelect.SetActive(false);
			m_kTitle.text = CWLocalization.GetString("추가");
			return;
		}

		// Defaults for a live ship: select shown, delete hidden. The dead branch below flips
		// these, so a dead ship can be restored or deleted but not loaded.
		m_gRestore.SetActive(true);
		m_kDelete.SetActive(false);
		m_kSelect.SetActive(true);

		if( kData.m_nDead == 0 ){
			m_gDead.SetActive(false);
			m_gRestore.SetActive(false);
		}
		else{
			m_gDead.SetActive(true);
			m_gRestore.SetActive(true);
			m_kDelete.SetActive(true);
			m_kSelect.SetActive(false);
		}

		m_kTitle.text = string.Format("Slot -{0}",nSlot);
		m_kBlockCount.text = string.Format("{0}",kData.m_nBlockcount.ToString("#,0",System.Globalization.CultureInfo.InvariantCulture));
		int nCashPrice = CWGame.GetCashPrice( kData.m_nPrice );
		m_kPrice.text = string.Format("{0}",kData.m_nPrice.ToString("#,0",System.Globalization.CultureInfo.InvariantCulture));
		m_kPriceCash.text = string.Format("{0}",nCashPrice.ToString("#,0",System.Globalization.CultureInfo.InvariantCulture));

		//Restore Btn Update

		string strText = CWLocalization.GetString("Load_Price");
		// Repair costs are computed the same way as in OkRestore and OkRestoreCash, so the
		// displayed prices match what those handlers charge.
		int nRPrice = CWGame.GetRepairPrice( kData.m_nPrice );
		int nRCashPrice = CWGame.GetCashPricebyAdd(nRPrice);
		int nRCount = CWGame.GetADCount(nRPrice);

		// Stores the count from CWGame.GetADCount in a CWGame static, then shows it below as
		// g_nRepairAddcount/max.
		CWGame.g_nRepairAddMaxcount = nRCount;

		m_kRepairPrice.text = string.Format("{0}",nRPrice.ToString("#,0",System.Globalization.CultureInfo.InvariantCulture));
		m_kRepairCash.text = string.Format("{0}",nRCashPrice.ToString("#,0",System.Globalization.CultureInfo.InvariantCulture));

		// The localized Load_Price text is used as a format string, with the already formatted
		// price inserted at {0}.
		m_kGoldBtText.text = string.Format(strText,m_kRepairPrice.text);
		m_kCashBtText.text = string.Format(strText,m_kRepairCash.text);

		m_kRepairAddCount.text = string.Format("{0}/{1}",CWGame.g_nRepairAddcount,nRCount);

		// Current HP is max HP times the stored rate, truncated toward zero. Max 250 at rate 0.5
		// shows 125/250, and at rate 0.333 it shows 83/250.
		int nMaxhp = (int)(kData.m_nMaxhp * kData.m_fHpRate);
		m_kHP.text = string.Format("{0}/{1}",nMaxhp,kData.m_nMaxhp);
	}



	//------------------------------------
	protected override void Init()
	{
		base.Init();
	}

}
