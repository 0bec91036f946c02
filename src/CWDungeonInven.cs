/*
 * Builds the row of dungeon level slots for the current dungeon type, one per level the native
 * side reports, each placed m_nWidth further along x. Every slot gets its 1-based level number,
 * this list and the shared info panel. The slot for the next level to play, which is the cleared
 * level plus one, is selected and shown in the info panel.
 */
using UnityEngine;
using System.Runtime.InteropServices;
using CyraLio;

public class CWDungeonInven : CWBehaviour
{
    public CWDungeonInfoUI m_gInfoUI;
    public GameObject m_gSlot;
    public int m_nWidth;

    
    [DllImport ( "CWExport" )]
    static extern int CBGetDugeonLevel ( int nType );

    [DllImport ( "CWExport" )]
    static extern int   CBGetDungeonCount  (int nType);

    protected override void Close()
    {
        // Destroy is deferred until the end of the frame, so the index loop still reaches every
        // child.
        for ( int i = 0; i < transform.childCount; i ++)
        {
            GameObject gg = transform.GetChild ( i ).gameObject;
            Destroy ( gg );
        }
        base.Close ( );
    }

    protected override void Init()
    {
        MakeInven ( );
        base.Init ( );
    }

    public void SelectFirst()
    {
        Transform trans = this.transform;
        for ( int i = 0; i < trans.childCount; i ++)
        {
            Transform child = trans.GetChild ( i );
            CWDungeonSlot mSlot = child.GetComponent<CWDungeonSlot>();
            if ( mSlot != null )
            {
                mSlot.SelectClick ( );
                return;
            }
        }
    }

    public void Clear()
    {
        Transform trans = this.transform;
        for ( int i = 0; i < trans.childCount; i ++)
        {
            Transform child = trans.GetChild ( i );
            CWDungeonSlot mSlot = child.GetComponent<CWDungeonSlot>();
            if ( mSlot != null )
            {
                mSlot.Clear ( );
            }
        }
    }

    void MakeInven()
    {
        Close ( );

        int nSlot = CBGetDungeonCount ( GameValues.g_nDungeonType );
        // If level 2 is cleared, this is 3, so slot 3 is selected.
        int nLevel = CBGetDugeonLevel ( GameValues.g_nDungeonType ) + 1;
        for ( int i = 0; i < nSlot; i ++ )
        {
            GameObject gg = (GameObject)Instantiate ( m_gSlot );
            gg.name = "ESlot-" + i.ToString();
            gg.transform.parent = gameObject.transform;
            gg.transform.localPosition = new Vector3 ( m_nWidth * i, 0, 0 );
            gg.transform.localScale = new Vector3 ( 1, 1, 1 );
            CWDungeonSlot mSlot = gg.GetComponent <CWDungeonSlot>();
            if ( mSlot != null )
            {
                mSlot.m_kInven = this;
                mSlot.m_nSlot = i + 1;
                mSlot.m_gInfoUI = m_gInfoUI;
                if ( mSlot.m_nSlot == nLevel )
                {
                    mSlot.SelectClick ( );
                }
            }
        }
        // Runs even when no slot matched nLevel, so the panel always shows the next level.
        m_gInfoUI.SelectSlot(nLevel);
    }
}
