/*
 * One selectable dungeon level in the list. It shows the level's map picture, dimmed while the
 * level is locked, and highlights itself when picked. Selecting a slot clears every slot's
 * highlight through the list, marks this one cyan, records it in the static g_csSelectSlot and
 * tells the info panel to show this level.
 */
using UnityEngine;
using CWStruct;
using CyraLio;
using System.Runtime.InteropServices;

public class CWDungeonSlot : CWBehaviour
{
    public CWDungeonInfoUI m_gInfoUI;
    public static CWDungeonSlot g_csSelectSlot = null;
    public UISprite    m_kBkSprite;
    public int m_nSlot;
    public UITexture m_kTexture;
    public CWDungeonInven m_kInven;
    [DllImport ( "CWExport" )]
    static extern int CBGetDugeonLevel ( int nType );
    [DllImport ( "CWExport" )]
    static extern void CBGetDungeonInfo ( int nType, int nSlot, ref STRUCTCCWDungeon kInfo );
    STRUCTCCWDungeon m_kInfo = new STRUCTCCWDungeon ( );
    public void UpdateSlot()
    {
        CBGetDungeonInfo ( GameValues.g_nDungeonType, m_nSlot, ref m_kInfo );
        string szName = CWLib.GetEntityName ( m_kInfo.m_dwId );
        m_kTexture.mainTexture = CWPrefabList.GetPrefabTexture (szName);

        int nType = GameValues.g_nDungeonType;
        int nLevel = CBGetDugeonLevel ( nType );
        // With level 2 cleared, slots 1 to 3 are white and later slots are dimmed to dark grey.
        if ( nLevel + 1 >= m_nSlot )
        {
            m_kTexture.color = Color.white;
        }
        else
        {
            m_kTexture.color = new Color ( 0.2f, 0.2f, 0.2f );
        }
    }

    protected override void Init()
    {
        UpdateSlot ( );

        base.Init ( );
    }

    public void Clear()
    {
        m_kBkSprite.color = Color.white;
    }

    public void SelectClick()
    {
        m_kInven.Clear ( );
        g_csSelectSlot = this;
        m_kBkSprite.color = Color.cyan;
        m_gInfoUI.SelectSlot ( m_nSlot );
    }

}
