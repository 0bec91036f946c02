/*
 * Fetches and shows the leaderboard for one dungeon level. Select asks the native side for
 * rankings, then a coroutine polls every 0.2 seconds until the native side reports the answer has
 * arrived. It then fills the rank labels, the player's score and the three reward amounts. The top
 * score goes to CWDungeonUI.g_nHighScore, and the player's score is handed to
 * CWDungeonInfoUI.CheckInblock.
 */
using UnityEngine;
using System.Collections;
using CyraLio;
using System.Runtime.InteropServices;

public class CWDungeonRanking : CWBehaviour
{
   
    int             m_nDungeonID;
    public UILabel[]       m_kTexts;
    public UILabel         m_kMyScore;
    public UILabel          m_kReward1;
    public UILabel          m_kReward2;
    public UILabel          m_kReward3;
    bool                    m_bflag;

    [DllImport ( "CWExport" )]
    static extern void      CBAskDungeonRanking ( int nType, int nDungeonID );
    [DllImport ( "CWExport" )]
    static extern int CBDungeonRankingEnd();
    [DllImport ( "CWExport" )]
    static extern System.IntPtr CBDungeonRankingName ( int num );
    [DllImport ( "CWExport" )]
    static extern int CBDungeonRankingScore ( int num );
    [DllImport ( "CWExport" )]
    private static extern int CBDungeonMyRankingScore();
    
    /// <summary>
    /// While a request is pending, later calls only record the ID; the pending request's end asks for it.
    /// </summary>
    public      void   Select(int nID)
    {
        m_nDungeonID = nID;
        
        if ( m_bflag )
        {
            return;
        }
        m_bflag = true;
        CBAskDungeonRanking ( GameValues.g_nDungeonType, m_nDungeonID );
        StopAllCoroutines ( );
        StartCoroutine ( "RunCoroutine" );
    }

    /// <summary>
    /// Returns true, meaning keep waiting, until CBDungeonRankingEnd returns 1.
    /// </summary>
    bool    Wait()
    {
        if ( CBDungeonRankingEnd ( ) == 1 )
        {
            return false;
        }
        return true;
    }

    void    Display()
    {
        int nMyscore = CBDungeonMyRankingScore ( );
        m_kMyScore.text = nMyscore.ToString ( );
        for ( int i = 0; i < m_kTexts.Length; i ++ )
        {
            string szName = Marshal.PtrToStringAnsi ( CBDungeonRankingName ( i ) );
            int nScore = CBDungeonRankingScore ( i );
            if ( i == 0 )
            {
                CWDungeonUI.g_nHighScore = nScore;
            }
            // NGUI colour tags show the name in white and the score in yellow, for example "1.
            // [ffffff]Name  [ffff00]900".
            m_kTexts[i].text = string.Format ( "{0}. [ffffff]{1}  [ffff00]{2}",i + 1, szName, nScore );
        }
        m_kReward1.text = CWDungeonUI.g_nRewardcash1.ToString ( );
        m_kReward2.text = CWDungeonUI.g_nRewardcash2.ToString ( );
        m_kReward3.text = CWDungeonUI.g_nRewardcash3.ToString ( );
    }

    /// <summary>
    /// Clearing the flag here and in Init means a request left pending at close does not block the
    /// next Select.
    /// </summary>
    protected override void Close()
    {
        m_bflag = false;
        base.Close ( );
    }

    protected override void Init()
    {
        m_bflag = false;
        base.Init ( );
    }

    IEnumerator RunCoroutine()
    {
        int nAskedID = m_nDungeonID;
        while ( Wait ( ) )
        {
            yield return new WaitForSeconds ( 0.2f );
        }
        Display ( );
        int nMyscore = CBDungeonMyRankingScore ( );
        CWDungeonInfoUI.GetInstance.CheckInblock ( nMyscore );

        m_bflag = false;
        if ( nAskedID != m_nDungeonID )
        {
            Select ( m_nDungeonID );
        }
        yield return null;
    }

}
