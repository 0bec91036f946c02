/*
 * Store screen for buying ships, driven by whichever slot CWShipSlot.g_csSelectSlot currently
 * holds. Init hides the world, saves, clears the selection and swaps the game's ship for the
 * preview m_gShipManager. For non-ranking types it also loads the Store textures and starts a
 * half-second label refresh; Close reverses the swap. StartGame opens a confirmation whose
 * callback runs BuyItem. BuyItem checks the price through IsBuy, then charges gold, charges cash
 * or calls the native buy, and on success the callback writes an icon, registers the file and
 * loads it into the game. UpdateUIBlockCount also sets m_nLowCost, which BuyItem_Low charges.
 */
using UnityEngine;
using System;
using System.Runtime.InteropServices;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Hashtable = System.Collections.Hashtable;
using Debug = UnityEngine.Debug;
using Transform = UnityEngine.Transform;
using Time = UnityEngine.Time;

public class CWShipStore : CyraLio.CWBehaviour
{
	public enum SHIPTYPE
	{
	  SHIP = 0,
	  MYSHIP,
      SHIPRANKING
    };

	/// <summary>
	/// Chooses the pricing path in BuyItem, which confirmation StartGame shows, and whether Init
	/// loads textures and starts the refresh.
	/// </summary>
	public SHIPTYPE m_nType;

	public  UILabel     m_kUIHPInfo; 
    public  UILabel     m_kUIBlockCountInfo;
    public  UILabel     m_kUIEngineCountInfo;
    public  UILabel     m_kUIWeaponCountInfo;
    public  UILabel     m_kUIBusterCountInfo;

	public  UILabel     m_kUILevel;
   
    public  UILabel     m_kUIPrice;
    public  UILabel     m_kMyBuyPrice;
    public  UILabel     m_kUILowCost;
    public  UILabel     m_kRankInfo;
    
    public  CWShipManager m_gShipManager;
	public  GameObject  m_gGoldImage;
	public  GameObject  m_gCashImage;

	/// <summary>
	/// Textures owned by this component. LoadTexture destroys and rebuilds them, and GetTexture
	/// looks them up by file name.
	/// </summary>
	private List<Texture2D> m_TxList = new List<Texture2D>();
	public  UILabel m_kBuyShipText;
    [DllImport("CWExport", EntryPoint = "CBGetHPRate")]
    static private extern float CBGetHPRate();

    [DllImport("CWExport", EntryPoint = "CBAddShipFile")]
    static private extern int CBAddShipFile(int nFiletype, [In, MarshalAs(UnmanagedType.LPStr)] string szFilename, [In, MarshalAs(UnmanagedType.LPStr)] string szjpg);

    [DllImport("CWExport", EntryPoint = "CBSelectFileLoad")]
    static private extern void CBSelectFileLoad();

    [DllImport("CWExport", EntryPoint = "CBUseShipPrice")]
    static private extern void    CBUseShipPrice();

    [DllImport("CWExport", EntryPoint = "CBGetTempPrice")]
    static private extern int     CBGetTempPrice();

    [DllImport("CWExport", EntryPoint = "CBSendShipPriceToOwner")]
    static private extern void CBSendShipPriceToOwner(int nPrice, int nOwnerID);

    [DllImport("CWExport", EntryPoint = "CBRestoreShipData")]
    static private extern int CBRestoreShipData(int nEntity);
    
    [DllImport("CWExport", EntryPoint = "CBChangeLowBlock")]
    static private extern void CBChangeLowBlock();

    [DllImport("CWExport", EntryPoint = "CBStartRanking")]
    static private extern void CBStartRanking();

    [DllImport("CWExport", EntryPoint = "CBUpdateGold")]
    static private extern void CBUpdateGold(int nGold);
    
    [DllImport("CWExport", EntryPoint = "CBSaveShip")]
    static private extern void CBSaveShip();

    [DllImport("CWExport", EntryPoint = "CBReturnInvenShipData")]
    static private extern void CBReturnInvenShipData();

    [DllImport("CWExport", EntryPoint = "CBGetGold")]
    static private extern int CBGetGold();

    [DllImport("CWExport", EntryPoint = "CBGetLevel")]
    static private extern int CBGetLevel();

    [DllImport("CWExport", EntryPoint = "CBBuyShip")]
    static private extern int CBBuyShip(int nID );

    public  CWShipManager                 GetShipManager() 
    { 
        return m_gShipManager; 
    }
	/// <summary>
	/// Appends ".png" and compares case-insensitively, so "Ship01" matches a texture named
	/// "ship01.PNG". Returns null when nothing matches.
	/// </summary>
	public  Texture2D GetTexture( string szname )
	{
		string szname2 = szname +".png";

		foreach (Texture2D t in m_TxList)
		{
			if (szname2.Equals( t.name, StringComparison.CurrentCultureIgnoreCase ) == true)
			{
				return t;
			}
		}

		return null;
	}

    /// <summary>
    /// A quarter of the preview's current block count, set on each UpdateUIBlockCount call and 0
    /// before the first one.
    /// </summary>
    private   int       m_nLowCost;
    
    private Vector3     m_vPos = new Vector3( );

    /// <summary>
    /// Copies the selected slot's texture into a new texture, encodes it as PNG and writes it as
    /// "&lt;clientID&gt;_Img.jpg" in persistentDataPath. It returns the bare file name without a
    /// directory, which okfuction passes to CBAddShipFile. A write failure is only logged, and the
    /// name is still returned.
    /// </summary>
    string MakeShipIconFuc()
    {
        string sspath = string.Format( "{0}/{1}_Img.jpg", Application.persistentDataPath, CWGame.m_ShipManager.m_nClientID);

        Texture2D t2dTexture = CWShipSlot.g_csSelectSlot.m_kTexture.mainTexture as Texture2D;
        
        Texture2D kTex = new Texture2D(t2dTexture.width, t2dTexture.height);
        kTex.SetPixels32( t2dTexture.GetPixels32( ) );
        kTex.Apply( false );
  
        
        byte[] aryTextureData = kTex.EncodeToPNG( );

        try
        {
            File.WriteAllBytes( sspath, aryTextureData );
        }
        catch( Exception )
        {
            Debug.Log("exception " + sspath );
        }

        sspath = CWGame.m_ShipManager.m_nClientID.ToString() +"_Img.jpg";
       
        return sspath;
    }

	public void DeleteAir()
    {
        CWShipSlot.g_csSelectSlot.DeleteAir( ); 
    }
    public void okfuction_Low()
    {
    }

	void okfuction()
	{
        if( BuyItem( ) )
        {
           // The file name is resolved only after BuyItem has succeeded, from the entity name of
           // the selected slot's file ID.
           string szFile = CyraLio.CWLib.GetEntityName(CWShipSlot.g_csSelectSlot.m_kSItem.m_nFilename);
            
            CWGame.MessageText("InsertMyshp", Color.yellow, 60);

            string sspath = MakeShipIconFuc();
           
            CBAddShipFile(1, szFile, sspath);


            // Loads the bought ship into the game's own ship manager, then switches to the wait
            // screen and saves.
            CWGame.m_ShipManager.LoadGamefile(szFile);

            GameValues.g_bMoveEffecting = false;
            ShipMainUI.ShowGame(ShipMainUI.GAMETYPE.WAIT);
           
            CBSaveShip();
        }
	}
    /// <summary>
    /// Credits the price held natively to cash, tells the native side it has been used, and resets
    /// the label to "0".
    /// </summary>
    void okfuction_MyShipprice()
    {
        int nPrice = CBGetTempPrice();

        CWGame.UpdateCash( nPrice );

        CBUseShipPrice( );

        CWSingleton<CWPopupManager>.GetInstance.MessageBox("GetMyshipPrice", null);

        m_kMyBuyPrice.text = "0";
    }
    public void GetMyShipPrice()
    {
        // A held price of 0 means there is nothing to collect, so a message is shown instead of
        // the confirmation.
        if( CBGetTempPrice( ) == 0 )
        {
            CWGame.MessageText( "DontBuyMyship");

            return;
        }

        CWSingleton<CWPopupManager>.
            GetInstance.MessageBoxOK("MyshipPriceTitle", "MyshipPriceText", null,null, okfuction_MyShipprice );
    }
    public void StartGame_Low( )
    {
        if( CWShipSlot.g_csSelectSlot == null )  return;

        // Refuses the player's own ship by comparing the client ID with the slot item's ID.
        if( CWGame.m_ShipManager.m_nClientID == CWShipSlot.g_csSelectSlot.m_kSItem.m_dwId )
        {
            CWGame.MessageText("sameId");

            return;
        }

        CWSingleton<CWPopupManager>.
            GetInstance.MessageBoxOK("ShipRangkingTitleLow", "ShipRangkingTextLow", null,null, okfuction_Low );
    }
    /// <summary>
    /// Only SHIPRANKING and SHIP open a confirmation here; for MYSHIP the method returns without
    /// action.
    /// </summary>
    public void StartGame()
    {
        if( CWShipSlot.g_csSelectSlot == null )  return;

        if( m_nType == SHIPTYPE.SHIPRANKING )
        {
            CWSingleton<CWPopupManager>.GetInstance.MessageBoxOK("ShipRangkingTitle", "ShipRangkingText", null, null, okfuction);
            return;
        }

        if( m_nType == SHIPTYPE.SHIP )
		{     
			CWSingleton<CWPopupManager>.GetInstance.MessageBoxOK( "ShipTitle", "ShipText", null,null, okfuction );

			return;
		}
    }
    /// <summary>
    /// Reloads the selected file natively, reapplies its HP rate to the game ship, and returns to
    /// the previous screen.
    /// </summary>
    public void OutStore()
    {
        CBSelectFileLoad();

        float fHp = CBGetHPRate();
        CWGame.m_ShipManager.SetHPLoad( fHp );
        
        CWStage.g_bMoveShow = false;
        ShipMainUI.ShowPrevStatic( );
    }
    public void UpdateData()
    {
        UpdateUIBlockCount();
    }
    protected override void Close()
    {
        // Reverses the swap made in Init: hides the preview, shows the game's ship again and shows
        // the world.
        m_gShipManager.gameObject.SetActive( false );
        CWGame.m_ShipManager.gameObject.SetActive( true );
        CWSingleton<CWWorldmanager>.GetInstance.ShowHideWorld(true);

        base.Close();
    }

    bool BuyItem_Low( )
    {
        // Checks gold against m_nLowCost, then credits the owner a tenth by integer division, so a
        // cost of 250 sends 25.
        if (CBGetGold() < m_nLowCost)
        {
            CWGame.MessageText("Not enough money!");
            return false;
        }

        CBUpdateGold( -m_nLowCost);

        CBSendShipPriceToOwner( m_nLowCost/10, CWShipSlot.g_csSelectSlot.m_kSItem.m_dwId );

        CWGame.MessageText("purchase", Color.yellow, 60);

        return true;

    }
    bool BuyItem()
    {
        if( CWShipSlot.g_csSelectSlot == null ) return false;

        string szMsg= string.Empty;

        if( IsBuy( CWShipSlot.g_csSelectSlot.m_kSItem, ref szMsg ) == false )
        {
            CWGame.MessageText(szMsg, Color.red, 60);
  
            return false;
        }
        
       // With this flag set, IsBuy has checked only the level, and the ship is granted without any
       // charge.
       if( GameValues.g_bGiveAirflag )
        {
            return true;
        }

        
        // MYSHIP and SHIPRANKING deduct gold locally and credit the owner a tenth. SHIP goes
        // through CBBuyShip, where -1 means failure and any other returned value is logged as cash
        // spent.
        if( m_nType == SHIPTYPE.MYSHIP || m_nType == SHIPTYPE.SHIPRANKING)
        {
            CBUpdateGold(-CWShipSlot.g_csSelectSlot.m_kSItem.m_nPrice);

            CWGame.MessageText("purchase", Color.yellow, 60);

            CBSendShipPriceToOwner( CWShipSlot.g_csSelectSlot.m_kSItem.m_nPrice/10, CWShipSlot.g_csSelectSlot.m_kSItem.m_dwId);
        }
        else
        {
            int nTemp = CBBuyShip(CWShipSlot.g_csSelectSlot.m_kSItem.m_dwId);

            if ( nTemp == -1 )
            {
                CWGame.MessageText( "Buy Fail!", Color.red, 60 );

                return false;
            }

            CWGame.BuyCashLog( 3, -nTemp );

            CWGame.MessageText( "purchase", Color.yellow, 60 );
        }

        return true;
    }
    /// <summary>
    /// With the give flag set, only the level is checked. Otherwise an item whose m_nUser is 1 is
    /// priced in gold and any other item in cash, and the level is checked afterwards. szMsg
    /// receives the reason for a refusal.
    /// </summary>
    bool IsBuy( CWStruct.STRUCTCCWShipItem nData, ref string szMsg )
    {
        if( GameValues.g_bGiveAirflag )
        {
            if (nData.m_nLevel > CBGetLevel())
            {
                szMsg = "Low level";
                return false;
            
            }
            return true;
        }

        if( nData.m_nUser == 1 )
        {
            if( nData.m_nPrice > CBGetGold())
            {
                szMsg = "Not enough money!"; 
                return false;
            }
        }
        else if (nData.m_nPrice > CWGame.GetCash())
        {
            szMsg = "Cash is not enough!";
            return false;
        }
        
        if (nData.m_nLevel > CBGetLevel())
        {
            szMsg = "Low level";
            return false;
        }

        return true;
    }
    private void UpdateUIBlockCount()
    {
        if( CWShipSlot.g_csSelectSlot == null ) return;

        if(m_nType == SHIPTYPE.SHIPRANKING)
        {
            string totalText = CWLocalization.GetString( "RankingInfo" );
            // The displayed rank is the slot index plus one, so slot 0 shows as rank "1". The
            // localized text supplies the {0} rank and {1} score placeholders.
            int    nRanking  = CWShipSlot.g_csSelectSlot.m_nSlot + 1;
            string str1      = nRanking.ToString( );
            string str2      = CWShipSlot.g_csSelectSlot.m_nRankingScore.ToString("#,#", CultureInfo.InvariantCulture);

            if( m_kRankInfo != null )
            {
                m_kRankInfo.text = string.Format( totalText, str1, str2 );
            }
        }
      
        if( CWShipSlot.g_csSelectSlot.m_kSItem.m_nUser == 1 )
        {
            m_gCashImage.SetActive( false );
            m_gGoldImage.SetActive( true );
        }
        else
        {
            m_gCashImage.SetActive( true );
            m_gGoldImage.SetActive( false );
        }

        string szText = string.Empty;
        if( IsBuy( CWShipSlot.g_csSelectSlot.m_kSItem, ref szText ) )
        {
            m_kUIPrice.text = CWShipSlot.g_csSelectSlot.m_kPrice.text;
            m_kUILevel.text = CWShipSlot.g_csSelectSlot.m_szName;

            if( m_kMyBuyPrice != null )
            {
                m_kMyBuyPrice.text = m_kUIPrice.text;
            }
        }
        else
        {
            // The same price text gets a red color prefix when IsBuy refuses the item, for a
            // reason of money or of level.
            m_kUIPrice.text = "[ff0000]" + CWShipSlot.g_csSelectSlot.m_kPrice.text;
            m_kUILevel.text = CWShipSlot.g_csSelectSlot.m_szName;

            if( m_kMyBuyPrice != null )
            {
                m_kMyBuyPrice.text = m_kUIPrice.text;
            }
        }
        int nNow = 0;
        int nMax = 0;

        nMax = m_gShipManager.GetHP( );
        m_kUIHPInfo.text =  nMax.ToString();

        nNow = m_gShipManager.GetEngineNowCount();
        nMax = m_gShipManager.GetEngineMaxCount();
        m_kUIEngineCountInfo.text = nNow.ToString() + "/" + nMax.ToString();

        nNow = m_gShipManager.GetBlockNowCount();
        nMax = m_gShipManager.GetBlockMaxCount();
        // The low cost is the block count divided by 4 with integer division, so 10 blocks give 2.
        int TempLow = nNow/4;

        m_nLowCost = TempLow;
        
        if( m_kUILowCost != null )
        {
            m_kUILowCost.text   = TempLow.ToString("#,#", CultureInfo.InvariantCulture);
        }

        m_kUIBlockCountInfo.text = nNow.ToString() + "/" + nMax.ToString();

        nNow = m_gShipManager.GetBusterNowCount();
        nMax = m_gShipManager.GetBusterMaxCount();
        m_kUIBusterCountInfo.text = nNow.ToString() + "/" + nMax.ToString();
        
        nNow = m_gShipManager.GetWeaponNowCount();
        nMax = m_gShipManager.GetWeaponMaxCount();
        m_kUIWeaponCountInfo.text = nNow.ToString() + "/" + nMax.ToString();
    }

	/// <summary>
	/// Refreshes the labels every half second for as long as the object stays active.
	/// </summary>
	private IEnumerator RunCoroutine()
	{
	    while( true )
		{
            UpdateUIBlockCount();

			yield return new WaitForSeconds( 0.5f);
		}
	}

	/// <summary>
	/// Destroys the previous textures first, then loads every file in persistentDataPath/Store
	/// whose name contains ".png". The Store folder must exist, or GetFiles throws.
	/// </summary>
	private void LoadTexture()
	{
		string fileDocumentsPath = Application.persistentDataPath;
		string fullpath = fileDocumentsPath +"/Store";

		DirectoryInfo dir = new DirectoryInfo( fullpath );
	
		foreach (Texture2D t in m_TxList)
		{
			DestroyImmediate( t );
		}
	
		m_TxList.Clear( );
	
		FileInfo[] info = dir.GetFiles( );

		if (info != null)
		{
			for (int i = 0; i < info.Length; i++)
			{
				if (info[ i ] != null)
				{
				   if( info[ i ].Name.Contains(".png") )
				   {
				      byte[] data = File.ReadAllBytes( info[ i ].FullName );
                      // LoadImage resizes the texture to the image's own size. The name is set to
                      // the file name so that GetTexture can match it.
                      Texture2D kTexture2D = new Texture2D( 128, 128 );
    	              kTexture2D.LoadImage( data );
					  kTexture2D.name = info[ i ].Name;
					  m_TxList.Add( kTexture2D );
				   }

					info[ i ] = null;
				}
			}

			info = null;
		}
	}
	protected override void Init()
    {
		CWSingleton<CWWorldmanager>.GetInstance.ShowHideWorld(false);

        CBSaveShip();

        // Clearing the selection makes UpdateUIBlockCount, BuyItem and StartGame return early
        // until a slot is chosen.
        CWShipSlot.g_csSelectSlot = null;

        m_gShipManager.gameObject.SetActive( true );
        CWGame.m_ShipManager.gameObject.SetActive( false );

        m_gShipManager.Create("Empty", "Hero", false);

        m_vPos = CWGame.m_ShipManager.transform.position;

        if( GameValues.g_bGiveAirflag )
        {
            m_kBuyShipText.text = CWLocalization.GetString("NocashShip");
        }
        else
        {
            m_kBuyShipText.text = CWLocalization.GetString("buycashShip");
        }

        // The ranking store skips texture loading and the periodic label refresh.
        if( m_nType == SHIPTYPE.SHIPRANKING )
        {
        }
        else
        {
            LoadTexture();
            StartCoroutine( "RunCoroutine" );
        }

        base.Init();
    }
    public override bool OnceRun()
    {
        return base.OnceRun();
    }
}
