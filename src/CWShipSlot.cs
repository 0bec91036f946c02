/*
 * Drives one slot of the ship shop list, which shows store ships, the player's saved slots or
 * downloaded ranking ships depending on the owning inventory's m_nType. UpdateSlot reads the
 * slot's record from the native CWExport library by slot index and fills the title, price, rank
 * badge and thumbnail. SelectClick loads that ship into a ship manager and highlights the slot.
 * The static g_csSelectSlot holds the one selected slot across all instances, so a new selection
 * restores the previous slot's background color, and Close clears it.
 */
using System;
using System.Runtime.InteropServices;
using CWStruct;
using CyraLio;
using UnityEngine;

public class CWShipSlot : CWBehaviour
{
    public UILabel m_kPrice = null;
    public UILabel m_kTitle = null;
    public UILabel m_kRanking = null;

    public GameObject m_kSample = null;
    public UITexture m_kTexture = null;

    public UISprite m_kBkSprite = null;

    public UISprite m_kCoinImage = null;

    /// <summary>
    /// Filled in place by the native getters through ref; for ranking slots m_dwId stays 0 until
    /// the data is present, and CWStoreInven's download coroutine waits on that.
    /// </summary>
    public STRUCTCCWShipItem m_kSItem = new STRUCTCCWShipItem();
    /// <summary>
    /// Background color read in Init after UpdateSlot, and written back to the previously selected
    /// slot when another slot is selected.
    /// </summary>
    Color m_ogColor = new Color();
    public int m_nSlot = 0;

	public CWStoreInven m_StoreInven=null;
	public UISprite m_kRank=null;
	public int m_nPrice=0;
	public int m_nRankingScore=0;
	public bool m_bDelete=false;
	public GameObject m_gDeletePan;
	public string m_szName;

	/// <summary>
	/// Deletes the Store-folder file of g_csSelectSlot's item, tells the native side, shows the
	/// delete overlay and marks this slot deleted so SelectClick ignores it. It then moves the
	/// selection to the first slot not deleted.
	/// </summary>
	public void DeleteAir()
	{
		string path=String.Format("{0}/Store/",Application.persistentDataPath);
		string fname=CWLib.GetEntityName(g_csSelectSlot.m_kSItem.m_nFilename);
		CWLib.DeleteFile(path,fname);
		m_gDeletePan.SetActive(true);
		CBDeleteMyShipStore(g_csSelectSlot.m_kSItem.m_nFilename);
		m_bDelete=true;
		m_StoreInven.SelectFirst();
	}
	public int GetItemID()
	{
		return m_kSItem.m_dwId;
	}
	public string GetRankingFile()
	{
		// Ranking ship data lives at persistentDataPath/<id>_Shipdata.pck; for id 42 that is
		// .../42_Shipdata.pck, the same name MakeIconFile downloads.
		string fname=String.Format("{0}_Shipdata",m_kSItem.m_dwId);
		string sztemppath=String.Format("{0}/{1}.pck",Application.persistentDataPath,fname);
		return sztemppath;
	}
	/// <summary>
	/// Loads the downloaded ranking ship into the store's ship manager and counts its blocks before
	/// reading the manager's cash price. That price becomes this slot's price.
	/// </summary>
	public void RankingShipLoad()
	{
		string fname=String.Format("{0}_Shipdata",m_kSItem.m_dwId);
		string sztemppath=String.Format("{0}/{1}.pck",Application.persistentDataPath,fname);
		m_StoreInven.m_kShipStore.GetShipManager().LoadExShipFile(sztemppath);
		m_StoreInven.m_kShipStore.GetShipManager().SetCaptureLayer();
		m_StoreInven.m_kShipStore.GetShipManager().CalBlockCount();
		m_nPrice=m_StoreInven.m_kShipStore.GetShipManager().GetShipPrice_cash();
		SetPrice(m_nPrice);
	}
	public void SetPrice(int nPrice)
	{
		m_kSItem.m_nPrice=nPrice;
		// '#,#' with the invariant culture groups thousands with commas, so 12500 becomes 12,500;
		// a price of 0 formats as an empty string.
		string pricestring=String.Format("{0}",m_kSItem.m_nPrice.ToString("#,#",System.Globalization.CultureInfo.InvariantCulture));
		// The NGUI color tag [ff0000] paints the price red when it is higher than the native gold
		// amount.
		if(this.m_kSItem.m_nPrice>CBGetGold())
		{
			m_kPrice.text=String.Format("[ff0000]{0}",pricestring);
		}
		else
		{
			m_kPrice.text=String.Format("{0}",pricestring);
		}
	}
	public void SetTextue(Texture2D tex)
	{
		m_kTexture.mainTexture=tex;
	}
    public static CWShipSlot g_csSelectSlot = null;
    public void SelectClick()
    {
		// Clicks are ignored until MakeInven has attached the owning inventory, and after the slot
		// is deleted.
		if(m_StoreInven==null)	return;
		if(this.m_bDelete) return;

        if(g_csSelectSlot != null)
            g_csSelectSlot.m_kBkSprite.color = g_csSelectSlot.m_ogColor;

        g_csSelectSlot = this;

        // Saved slots load MySlot-<slot>.pck into the global CWGame ship manager and fall back to
        // the starter ship if that fails. This branch returns early, so the highlight and
        // UpdateData below are skipped.
        if (m_StoreInven.m_nType == CWBaseInven.STORETYPE.MYSHIP)
        {
            CBSelectMyShip(m_nSlot);
            string szshippath = String.Format("{0}/MySlot-{1}.pck" , Application.persistentDataPath , m_nSlot);
            if (!CWGame.m_ShipManager.LoadExShipFile(szshippath))
            {
                CWGame.m_ShipManager.LoadGamefile("starter_part1.pck");
            }
            return;
        }
		else if(m_StoreInven.m_nType==CWBaseInven.STORETYPE.SHIPRANKING)
		{
			RankingShipLoad();
			m_kSItem.m_nUser=1;
		}
        else
        {
            string szName = CWLib.GetEntityName(m_kSItem.m_nFilename);
            m_StoreInven.m_kShipStore.GetShipManager().LoadGamefile(szName);
        }

        // The highlight color (19,150,176) marks the selection, and UpdateData then refreshes the
        // store panel for the newly loaded ship.
        g_csSelectSlot.m_kBkSprite.color = new Color(19f / 255f, 150f / 255f, 176f / 255f, 1f);
        m_StoreInven.m_kShipStore.UpdateData();
    }

    /// <summary>
    /// Each store type reads its own native record by slot index. szName is an entity name for
    /// store and saved ships, but for ranking ships it is the ANSI string returned by the native
    /// call, shown in the title.
    /// </summary>
    public void UpdateSlot()
    {
		if(m_StoreInven==null)	return;
        string szName = string.Empty;

        if(this.m_StoreInven.m_nType == CWBaseInven.STORETYPE.SHIP)
        {
            CBGetShipDataByNumber(this.m_nSlot, ref this.m_kSItem);
            szName = CWLib.GetEntityName(this.m_kSItem.m_nFilename);
        }
        if (m_StoreInven.m_nType == CWBaseInven.STORETYPE.MYSHIP)
        {
            CBGetMyShipDataByNumber(this.m_nSlot, ref this.m_kSItem);
            szName = CWLib.GetEntityName(this.m_kSItem.m_nFilename);
            this.m_kSItem.m_nUser = 1;
        }
		if(this.m_StoreInven.m_nType == CWBaseInven.STORETYPE.SHIPRANKING)
		{
			int nscore=0;
			IntPtr intptr=CBGetRankingDataByNumber(this.m_nSlot, ref this.m_kSItem,ref nscore);
			szName = Marshal.PtrToStringAnsi(intptr);
			this.m_nRankingScore=nscore;
			if(m_kRanking!=null)
			{
				m_kRanking.text = String.Format("{0}",nscore);
			}
		}
        
		string pricestring=String.Format("{0}",this.m_kSItem.m_nPrice.ToString("#,#",System.Globalization.CultureInfo.InvariantCulture));

		if(m_StoreInven.m_nType==CWBaseInven.STORETYPE.MYSHIP)
		{
			// Saved slots are numbered from 1, so slot 0 shows "Slot 1".
			int index=this.m_nSlot+1;
			m_kTitle.text = String.Format("Slot {0}",index);
		}
		else if(this.m_StoreInven.m_nType == CWBaseInven.STORETYPE.SHIPRANKING)
		{
			m_kTitle.text = String.Format("Lv.{0} [00ffff]{1}", this.m_kSItem.m_nLevel,szName);
			m_kCoinImage.spriteName="cash1";
		}
		else
		{
			m_kTitle.text = String.Format("Lv.{0}", this.m_kSItem.m_nLevel);
            m_kCoinImage.spriteName="cash1";
			// Only plain store ships get their thumbnail here (a ship players put up: its picture in
			// Store/, which the store loads); saved and ranking slots get theirs from CWStoreInven's
			// capture or download coroutines.
			m_kTexture.mainTexture = CWPrefabList.GetPrefabTexture(szName) ?? m_StoreInven.m_kShipStore.GetTexture(szName?.Replace(".pck", ""));
		}
		m_szName=m_kTitle.text;

		if( m_StoreInven.m_nType == CWBaseInven.STORETYPE.SHIPRANKING)
		{
			// The price turns red when it is higher than CWGame's cash.
			if(this.m_kSItem.m_nPrice>CWGame.GetCash())
			{
				m_kPrice.text = String.Format("[ff0000]{0}", pricestring);
			}
			else
			{
		        m_kPrice.text = String.Format("{0}", pricestring);
			}
		}
		else
		{
			if(this.m_kSItem.m_nPrice>CWGame.GetCash())
			{
				m_kPrice.text = String.Format("[ff0000]{0}", pricestring);
			}
			else
			{
		        m_kPrice.text = String.Format("{0}", pricestring);
			}
		}
		if(this.m_StoreInven.m_nType == CWBaseInven.STORETYPE.SHIPRANKING)
		{
            // Ranking slots 0 to 2 show the Rank_1 to Rank_3 badge, and slot 3 onward hides it.
            if (this.m_nSlot == 0)
			{
				if(m_kRank!=null)
				{
					m_kRank.gameObject.SetActive(true);
					m_kRank.spriteName="Rank_1";
				}
			}
            else if (this.m_nSlot == 1)
            {
				if(m_kRank!=null)
				{
					m_kRank.gameObject.SetActive(true);
					m_kRank.spriteName="Rank_2";
				}
            }
            else if (this.m_nSlot == 2)
            {
				if(m_kRank!=null)
				{
					m_kRank.gameObject.SetActive(true);
					m_kRank.spriteName="Rank_3";
				}
            }
			else
			{
				if(m_kRank!=null)				m_kRank.gameObject.SetActive(false);
			}
		}		
    }
    /// <summary>
    /// UpdateSlot runs first so m_ogColor is read before any highlight. Slot 0 then selects itself,
    /// which does nothing unless m_StoreInven is already set.
    /// </summary>
    protected override void Init()
    {
        UpdateSlot();
        m_ogColor = m_kBkSprite.color;

        if(m_nSlot == 0)  SelectClick();

        base.Init();
    }

    public override bool OnceRun()
    {
        return base.OnceRun();
    }

    protected override void Close()
    {
        // Clears the shared selection so that the next selection does not recolor this slot's
        // sprite.
        g_csSelectSlot = null;
        base.Close();
    }

    [System.Runtime.InteropServices.DllImport("CWExport")]
    static extern int CBCalRestoreShipDataPrice(int nEntity);

    [System.Runtime.InteropServices.DllImport("CWExport")]
    static extern void CBSelectMyShip(int nSlot);

    [System.Runtime.InteropServices.DllImport("CWExport")]
    static extern void CBGetShipDataByNumber(int num, ref CWStruct.STRUCTCCWShipItem nData);

    [System.Runtime.InteropServices.DllImport("CWExport")]
    static extern void CBGetMyShipDataByNumber(int num, ref CWStruct.STRUCTCCWShipItem nData);

    [System.Runtime.InteropServices.DllImport("CWExport")]
    static extern System.IntPtr CBGetRankingDataByNumber(int num, ref CWStruct.STRUCTCCWShipItem nData,ref int nScore);

    [System.Runtime.InteropServices.DllImport("CWExport")]
    static extern int CBMyShipPrice(int nEntity);

	[System.Runtime.InteropServices.DllImport("CWExport")]
	static extern int CBGetGold();

	[System.Runtime.InteropServices.DllImport("CWExport")]
	static extern int CBGetCash();

	[System.Runtime.InteropServices.DllImport("CWExport")]
	static extern void CBDeleteMyShipStore(int nFilename);
}
