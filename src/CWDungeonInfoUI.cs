/*
 * Shows the detail panel for one dungeon level: its map picture, three reward block pictures, the
 * entry block and its count, the cash values and the level number, all read from native dungeon
 * info for the current dungeon type. SelectSlot loads that info, redraws the panel and asks the
 * ranking view for the level's leaderboard; the ranking view then calls CheckInblock. DungeonOK
 * checks that the player holds the entry blocks, takes them, and loads the dungeon.
 */
using UnityEngine;
using CWStruct;
using CyraLio;
using System.Runtime.InteropServices;

public class CWDungeonInfoUI : CWSingleton<CWDungeonInfoUI>
{
    public GameObject m_gReward;
    public UITexture m_gMapImage;
    public UITexture m_gResBlock1;
    public UITexture m_gResBlock2;
    public UITexture m_gResBlock3;
    public UITexture m_gInBlock;
    public UILabel m_gInText;
    public UILabel m_gRewardCount;
    public UIButton m_gOKButton;
    public UILabel m_gCashCount;
    public UILabel m_kTopUser;
    public UILabel m_kLevelText;
    public CWDungeonRanking m_kRanking;
    int             m_nSlot;

    [DllImport ( "CWExport" )]
    static extern int CBDungeonMyRankingScore ( );
    [DllImport ( "CWExport" )]
    static extern int CBGetDugeonLevel ( int nType );
    [DllImport ( "CWExport" )]
    static extern void CBDelEquipInven ( int nEntity, int nGItemNumber, int nCount );
    [DllImport ( "CWExport" )]
    static extern int CBDungeonInBlock ( int nBlock, int nBlockCount );
    [DllImport ( "CWExport" )]
    static extern int CBCheckDungeonInBlock ( int nBlock, int nBlockCount );

    [DllImport ( "CWExport" )]
    static extern void CBGetDungeonInfo ( int nType, int nSlot, ref STRUCTCCWDungeon kInfo );
    /// <summary>
    /// Filled in place by CBGetDungeonInfo on every SelectSlot.
    /// </summary>
    STRUCTCCWDungeon m_kInfo = new STRUCTCCWDungeon ( );

    /// <summary>
    /// Levels are numbered from 1, and values of 0 or below are ignored. The chosen level is also
    /// stored in CWDungeon.m_nDungeonID for when the dungeon starts.
    /// </summary>
    public void SelectSlot ( int nSlot )
    {
        if ( nSlot <= 0 )
        {
            return;
        }
        CWDungeon.m_nDungeonID = nSlot;
        m_nSlot = nSlot;
        CBGetDungeonInfo ( GameValues.g_nDungeonType, m_nSlot, ref m_kInfo );
        Display ( );
        m_kRanking.Select ( nSlot );
    }

    /// <summary>
    /// Changes only the local copy: a score of 601 sets the entry count to 5, while 600 leaves it
    /// unchanged. The next SelectSlot reloads the native value.
    /// </summary>
    public void CheckInblock ( int nScore )
    {
        if ( nScore > 600 )
        {
            m_kInfo.m_nInblockcount = 5;
        }
        Display ( );
    }

    void Display()
    {
        string szName = CWLib.GetEntityName( m_kInfo.m_dwId );
        m_gMapImage.mainTexture = CWPrefabList.GetPrefabTexture (szName );
        szName = CWLib.GetEntityName ( m_kInfo.m_nBlock_1 );
        m_gResBlock1.mainTexture = CWPrefabList.GetPrefabTexture(szName);
        szName = CWLib.GetEntityName ( m_kInfo.m_nBlock_2 );
        m_gResBlock2.mainTexture = CWPrefabList.GetPrefabTexture(szName);
        szName = CWLib.GetEntityName ( m_kInfo.m_nBlock_3 );
        m_gResBlock3.mainTexture = CWPrefabList.GetPrefabTexture(szName);
        szName = CWLib.GetEntityName ( m_kInfo.m_nInblock );
        m_gInBlock.mainTexture = CWPrefabList.GetPrefabTexture(szName);
        m_gInText.text = string.Format ( "X{0}", m_kInfo.m_nInblockcount.ToString ( ) );
        m_gRewardCount.text = string.Format ( "X{0}", CWDungeonUI.g_nMyRewardcash );
        m_gCashCount.text = string.Format ( "X{0}", m_kInfo.m_nIncash.ToString ( ) );
        m_kLevelText.text = string.Format ( "Level - {0}", m_nSlot );
        
        int nType = GameValues.g_nDungeonType;
        int nLevel = CBGetDugeonLevel ( nType );
        // With cleared level L, slots up to L + 1 can be entered. For L = 3, slot 4 is enabled and
        // slot 5 is disabled.
        if ( m_nSlot > nLevel + 1 )
        {
            m_gOKButton.enabled = false;
            m_gOKButton.SetState ( UIButtonColor.State.Disabled, true );
        }
        else
        {
            m_gOKButton.enabled = true;
            m_gOKButton.SetState ( UIButtonColor.State.Normal, true );
        }
        m_gInText.color = Color.white;
        // The count turns red when entry blocks are required but the native check says the player
        // lacks them.
        if ( m_kInfo.m_nInblockcount > 0 && CBCheckDungeonInBlock ( m_kInfo.m_nInblock, m_kInfo.m_nInblockcount ) == 0 )
        {
            m_gInText.color = Color.red;
        }
    }

    public void DungeonClose()
    {
        ShipMainUI.ShowWait_NoMove_Static ( );
    }

    /// <summary>
    /// Takes the entry blocks only after the check passes, refreshes the inventory, loads the
    /// dungeon by its map entity name and hides the popup.
    /// </summary>
    public void DungeonOK()
    {
        if ( CBCheckDungeonInBlock ( m_kInfo.m_nInblock, m_kInfo.m_nInblockcount ) == 0 )
        {
            CWPopupManager.GetInstance.MessageBox ( "InBlockError", null );
            return;
        }

        CBDungeonInBlock ( m_kInfo.m_nInblock, m_kInfo.m_nInblockcount );

        ShipMainUI.InvenUpdate ( );
        string szName = CWLib.GetEntityName ( m_kInfo.m_dwId );
        CWWorldmanager.GetInstance.LoadDungeon ( szName, 256, 0.5f ); 
        ShipMainUI.StaticShowDungeonPopup ( false );
    }

}
