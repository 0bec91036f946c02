/*
 * Shows another user's ship and lets the player buy it, rent it, send a friend request or send a
 * PvP request. SelectShip stores the user ID and restarts LoadCoroutine, which deletes the cached
 * ship file, downloads a fresh one, loads it into m_kShipManager and sets m_nPrice and both price
 * labels. The button handlers then act on that shared m_nUserID and m_nPrice. OnPrice and OnRental
 * open confirmation popups whose callbacks spend cash and save through the native CWExport calls.
 * SetType decides which buttons are visible, and OnEnable polls the native friend-request list to
 * toggle an alert object.
 */
using UnityEngine;
using System;
using System.Runtime.InteropServices;
using UnityEngine.UI;
using Random = UnityEngine.Random;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

using Hashtable = System.Collections.Hashtable;
using Debug = UnityEngine.Debug;
using Transform = UnityEngine.Transform;
using Time = UnityEngine.Time;

public class CWShipInfo : CWSingleton< CWShipInfo >
{
    /// <summary>
    /// Context the dialog was opened from. SetType maps it to button visibility: the friend button
    /// is hidden for FRIEND and FRIENDREQUEST, and the PvP button is shown only for CONNECTUSER.
    /// </summary>
    public enum DLGTYPE
    {
        PVPLIST = 0,
        RANKING,
        CONNECTUSER,
        FRIEND,
        FRIENDREQUEST,
        BUYUSER
    }

    public   DLGTYPE           m_nType;
    /// <summary>
    /// ID of the user whose ship is shown. OnPvpAsk, OnFrienAsk, OnRental and OnPrice all do
    /// nothing while it is 0.
    /// </summary>
    private  int               m_nUserID;
    /// <summary>
    /// Cash price of the shown ship, set only by LoadCoroutine. The purchase charge and the rental
    /// charge are both derived from it.
    /// </summary>
    private  int               m_nPrice;

    public CWShipManager m_kShipManager;
    public UILabel       m_kPrice;
    public UILabel       m_kPriceRental;
    public CWRentalTimr  m_kRentaltimer;

    public GameObject[]  m_gCloseObject;
    public GameObject    m_gFriendbtt;
    public GameObject    m_gPvpbtt;

    public CWConnectUserList m_kConnectList;
    public GameObject m_gRequestFriendAram;
    
    [DllImport("CWExport", EntryPoint = "CBSaveNowShip")]
    static private extern void CBSaveNowShip();

    [DllImport("CWExport", EntryPoint = "CBSaveMainData")]
    static private extern void CBSaveMainData();

    [DllImport("CWExport", EntryPoint = "CBAskFriend")]
    static private extern void CBAskFriend(int nID);

    [DllImport("CWExport", EntryPoint = "CBAddShipFile")]
    static private extern int CBAddShipFile(int nFiletype, [In, MarshalAs(UnmanagedType.LPStr)] string szFilename, [In, MarshalAs(UnmanagedType.LPStr)] string szjpg);
    
    [DllImport("CWExport", EntryPoint = "CBSaveShip")]
    static private extern void CBSaveShip();

    [DllImport("CWExport", EntryPoint = "CBAskFriendRequestlist")]
    static private extern void CBAskFriendRequestlist();

    [DllImport("CWExport", EntryPoint = "CBGetFriendRequestList_OK")]
    static private extern int CBGetFriendRequestList_OK();

    [DllImport("CWExport", EntryPoint = "CBGetFriendRequestList_Count")]
    static private extern int CBGetFriendRequestList_Count();
    
    [DllImport("CWExport", EntryPoint = "CBSendShipPriceToOwner")]
    static private extern void CBSendShipPriceToOwner(int nPrice, int nOwnerID, int nRental);

    /// <summary>
    /// The rental charge is m_nPrice times this rate, truncated, with a minimum of 1. For example,
    /// 1,000 gives 20, and 30 gives 0.6, which truncates to 0 and is raised to 1.
    /// </summary>
    private float m_fRentalRate  = 0.02f;
    
    /// <summary>
    /// User IDs that have already been sent a PvP request. Entries are only ever added, so a repeat
    /// request to the same user is refused for this component's lifetime.
    /// </summary>
    private List< int >  m_kPvplist  = new List< int >( );
    void AskFriendFuc( )
    {
        CBAskFriend( m_nUserID );
    }

    public void SetType( DLGTYPE ntype )
    {
        m_nType = ntype;

        if( m_nType == DLGTYPE.FRIEND || m_nType == DLGTYPE.FRIENDREQUEST )
        {
            m_gFriendbtt.SetActive( false);
        }
        else
        {
            m_gFriendbtt.SetActive( true );
        }

        if (m_nType == DLGTYPE.CONNECTUSER)
        {
            m_gPvpbtt.SetActive( true );
        }
        else
        {
            m_gPvpbtt.SetActive(false);
        }
    }
    public void OnPvpAsk()
    {
        if( m_nUserID == 0)
        {
            return;
        }

        foreach (  int t in m_kPvplist )
        {
            if( t == m_nUserID)
            {
                CWGame.MessageBox("You can apply only once to the same user.", Color.yellow, 0 );

                return;
            }
        }

        // The request goes out only if the target's level group, looked up through the
        // connected-user list, equals the local player's group.
        if(  m_kConnectList.GetUserGroup( m_nUserID) == CWGame.GetlevelGroup() )
        {
            CWSingleton<CWPopMenuManager>.GetInstance.m_PvpAskSend.Begine(m_nUserID);
            m_kPvplist.Add( m_nUserID );
        }
        else
        {
            CWGame.MessageBox("The rank level is not the same.", Color.yellow, 0);
        }
    }
    public void OnFrienAsk()
    {
        if( m_nUserID == 0)
        {
            return;
        }

        if(  CWSingleton<CWFriendManager>.GetInstance.IsFriend(m_nUserID ) == true )
        {
            CWGame.MessageBox("Already a friend.", Color.yellow, 0 );

            return;
        }

        // AskFriendFuc runs only on accept, and it sends the request for whatever m_nUserID holds
        // at that moment.
        CWSingleton<CWPopupManager>.GetInstance.MessageBoxOK("Friend request", "Would you like to request a friend?", "Request",
                  "Cancel", AskFriendFuc, null);
    }
    public void OnRental()
    {
        if( m_nUserID == 0)
        {
            return;
        }
        CWSingleton<CWPopupManager>.GetInstance.MessageBoxOK("ShipRangkingTitle", "ShipRangkingText", null, null, okfuctionRental, null);
    }

    public void SelectShip( int nID )
    {
        m_nUserID = nID;

        // An ID of 0 clears both price labels and the previewed ship, and hides the friend and PvP
        // buttons.
        if( m_nUserID == 0 )
        {
            m_kPrice.text = string.Empty;
            m_kPriceRental.text = string.Empty;
            m_kShipManager.Clearfile();
            m_gFriendbtt.SetActive( false );
            m_gPvpbtt.SetActive(false);

            return;
        }

        // Unity cannot start a coroutine on an inactive object, so the ID is stored but nothing is
        // loaded until the dialog is active.
        if( gameObject.activeSelf == false ) return;
        if( gameObject.activeInHierarchy == false ) return;

        // Stopping by name first cancels a download still running for a previous selection, so
        // only the latest user's ship is loaded.
        StopCoroutine( "LoadCoroutine" );
        StartCoroutine( "LoadCoroutine" );
    }
    void okfuctionRental( )
    {
        // This is the same rental formula LoadCoroutine uses for the label, so the amount charged
        // matches the amount shown.
        int nRentalPrice = (int)(m_nPrice * m_fRentalRate);

        if (nRentalPrice == 0)
        {
            nRentalPrice = 1;
        }

        if ( nRentalPrice > CWGame.GetCash() )
        {
            string szText = "Cash is not enough!";
            CWSingleton<CWPopupManager>.GetInstance.MessageBoxOK( szText, "BuyGems?", "BuyGems", null, BuyGemsfuction, null );

            return;
        }

        CWGame.BuyCashLog( 7 , -nRentalPrice );
        
        // The current ship is saved before LoadExShipFile replaces the game's active ship with the
        // file LoadCoroutine downloaded to GetRankingFile's path.
        CBSaveShip( );

        string szfilename = GetRankingFile( );
       
        CWGame.m_ShipManager.LoadExShipFile( szfilename );

        m_kShipManager.Reset( );

        GameValues.g_bMoveEffecting = false;

        CWGame.MessageText( "purchase", Color.yellow, 60 );
     
       // The owner is credited a tenth of the charge by integer division, so 20 sends 2 and 5
       // sends 0. The final argument is 1 here and 0 in okfuction.
       CBSendShipPriceToOwner(  nRentalPrice/10, m_nUserID,1 );

        for( int i=0; i< m_gCloseObject.Length; ++i )
        {
            m_gCloseObject[ i ].SetActive( false );
        }

        // Persists the ship and the main data after the charge, then restarts the rental timer.
        CBSaveNowShip( );

        CBSaveMainData( );

        m_kRentaltimer.Reset();

    }
    void BuyGemsfuction( )
    {
        ShipMainUI.GetInstance.CashMenu( );
    }
	void okfuction( )
	{
        // Only on a successful purchase does it credit the owner, switch to the edit screen and
        // close the listed objects.
        if( BuyItem( ) )
        {
            CWGame.MessageText("purchase", Color.yellow, 60);

            CBSendShipPriceToOwner( m_nPrice/10, m_nUserID,0);

            ShipMainUI.ShowGame(ShipMainUI.GAMETYPE.EDIT);

            for( int i=0; i< m_gCloseObject.Length; ++i )
            {
                m_gCloseObject[ i ].SetActive( false );
            }
        }
	}
    /// <summary>
    /// Compares the purchase price with cash. When cash is short it offers the gem shop instead and
    /// returns false.
    /// </summary>
    bool IsBuy( )
    {
        if( m_nPrice > CWGame.GetCash() )
        {
            string szText = "Cash is not enough!";
            CWSingleton<CWPopupManager>.GetInstance.MessageBoxOK( szText, "BuyGems?", "BuyGems", null, BuyGemsfuction, null );

            return false;
        }

        return true;
    }
    /// <summary>
    /// Builds the same path LoadCoroutine downloads to; user 42 gives
    /// "&lt;persistentDataPath&gt;/42_Shipdata.pck".
    /// </summary>
    public string GetRankingFile( )
    {
        string szFile = string.Format("{0}_Shipdata", m_nUserID );
       
        string szpath = string.Format("{0}/{1}.pck", Application.persistentDataPath, szFile );

        return szpath;
    }

    bool BuyItem()
	{
        if( IsBuy() == false ) 
        {
            return false;
        }

        CWGame.BuyCashLog( 8 , -m_nPrice );

        string szFile       = string.Format("{0}_Shipdata", m_nUserID );
        string szjpg        = string.Format("{0}_Img.jpg", m_nUserID  );

        // Registers the ship with file type 0, using bare names without a directory or the .pck
        // extension.
        CBAddShipFile( 0, szFile, szjpg );

        m_kShipManager.Reset( );

        CBSaveShip();

        CBSaveMainData();
        
        GameValues.g_bMoveEffecting = false;

        return true;
    }
    public void OnPrice()
    {
        if( m_nUserID == 0 )
        {
            return;
        }

        // A purchase is refused while the client manager reports an active rental.
        if( CWSingleton<CWClientManager>.GetInstance.IsRental() )
        {
            CWGame.MessageBox("You can not purchase during rental", Color.yellow, 0 );

            return;
        }

        CWSingleton<CWPopupManager>.GetInstance.MessageBoxOK("ShipRangkingTitle", "ShipRangkingText", null, null, okfuction, null);
    }
	private IEnumerator LoadCoroutine()
    {
        // Waits while the ID is 0; SelectShip only starts this coroutine for a nonzero ID.
        while( m_nUserID == 0 )
        {
            yield return null;
        }

        string szFile = string.Format("{0}_Shipdata.pck", m_nUserID );

        // Deletes the cached copy so the download below always supplies the file that gets loaded.
        CyraLio.CWLib.DeleteFile(Application.persistentDataPath,szFile);

    
        yield return null;

        yield return StartCoroutine( CWSingleton<CWWebManager>.GetInstance.DownLoadFuc_Cor(szFile) );
        
        string szpath = string.Format("{0}/{1}", Application.persistentDataPath, szFile );

        m_kShipManager.LoadExShipFile( szpath );
        m_kShipManager.CalBlockCount();

        m_nPrice = m_kShipManager.GetShipPrice_cash();
        // The "#,#" format groups thousands, so 1234567 shows as "1,234,567", while 0 shows as an
        // empty string.
        m_kPrice.text = m_nPrice.ToString("#,#", CultureInfo.InvariantCulture);

        int nRentalPrice = (int)(m_nPrice * m_fRentalRate);

        if (nRentalPrice == 0)
        {
            nRentalPrice = 1;
        }
        
        m_kPriceRental.text = nRentalPrice.ToString("#,#", CultureInfo.InvariantCulture);

        yield return null;
    }
    /// <summary>
    /// Does nothing before the game has started or while the client is not ready. Otherwise it
    /// requests the friend-request list and lets RunCoroutine wait for the reply.
    /// </summary>
    private void OnEnable()
    {
        if( CWGame.g_bGameStart == false ) return;

        if( CWSingleton<CWClientManager>.GetInstance.IsReady() == false )
        {
            return;
        }

        CBAskFriendRequestlist();

        StartCoroutine( "RunCoroutine" );
    }
    IEnumerator RunCoroutine()
    {
        // Polls once per frame until the native side reports that the list has arrived.
        while( CBGetFriendRequestList_OK( ) == 0 )
        {
            yield return null;
        }

        int  tcnt = CBGetFriendRequestList_Count();

        if( tcnt > 0 )
        {
            m_gRequestFriendAram.SetActive( true );
        }
        else
        {
            m_gRequestFriendAram.SetActive( false );
        }

        yield return null;
    }
    void Start()
    {
        // Creates a default ship only when the manager has no ship number yet.
        if( m_kShipManager.m_nShipNumber == 0 )
        {
            m_kShipManager.Create( "User","Hero", false );
        }
    }
}
