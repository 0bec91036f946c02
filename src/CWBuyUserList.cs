/*
 * Builds a scrollable list of buyer entries supplied by the native library. Init pauses the game
 * and AI, sends the list request and starts a coroutine that polls every frame until the native
 * side reports the data ready. It then rebuilds one slot per entry, fills the player's PvP score
 * and ranking labels and selects the first slot. Slots read their own row data and report clicks
 * back through m_kSelect. Close lifts the pause and unhighlights the selection.
 */
using UnityEngine;
using System.Collections;
using CWEnum;
using System.Runtime.InteropServices;
using CyraLio;

public class CWBuyUserList : CWBehaviour 
{
	public UILabel m_kCount;
	public UILabel m_kRanking;

    public GameObject m_gPreb;
    public UIScrollBar m_kScrollbar;
    public CWBuyUserSlot m_kSelect = null;
    
    public int m_Height = 64;
    bool m_bBeginflag = false;
	int m_nLastCount = 0;
	public static bool g_bPvpFlag = false;


	[DllImport("CWExport")]
	static extern int CBGetPVPWin();
	[DllImport("CWExport")]
	static extern int CBGetPVPFail();
	[DllImport("CWExport")]
	static extern int CBMyPvpRanking();
	[DllImport("CWExport")]
	static extern int CBRankingScore();
    
    [DllImport("CWExport")]
    static extern void CBAskBuyUserlist();

	[DllImport("CWExport")]
    static extern int  CBGetBuyUserList_Count();     
	[DllImport("CWExport")]
    static extern int CBGetBuyUserList_OK();     
     
   /// <summary>
   /// Each slot keeps a back-reference to this list and its row index; the first slot created after
   /// Init becomes the default selection.
   /// </summary>
   CWBuyUserSlot MakeSlot(Vector3 vPos, int num)
    {
        GameObject gg = Instantiate(m_gPreb) as GameObject;
        if (gg == null) return null;

        gg.name = "AchieveSlot-" + num.ToString();
        gg.transform.parent = transform;
        gg.transform.localPosition = vPos;
        gg.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

        CWBuyUserSlot kSlot = gg.GetComponent<CWBuyUserSlot>();
        if (kSlot != null)
        {
            kSlot.m_kRankinglist = this;
            kSlot.m_nSlot = num;
            if (m_kSelect == null) m_kSelect = kSlot;
        }
        return kSlot;
    }

    void Clear()
    {
        int nCount = transform.childCount;
        for (int i = 0; i < nCount; i++)
        {
            Transform child = transform.GetChild(i);
            CWBuyUserSlot kSlot = child.GetComponent<CWBuyUserSlot>();
            // Only children carrying a CWBuyUserSlot are destroyed; other children such as labels
            // remain.
            if (kSlot != null) Destroy(child.gameObject);
        }
    }

    void MakeList()
    {
        Clear();

        int nCount = CBGetBuyUserList_Count();
        {
            int nWin = 0;

            for(int i = 0; i < nCount; i++)
            {
                // Rows stack downward; e.g. with m_Height 64, row 3 sits at y = -192.
                int nYpos = i * m_Height;
                Vector3 vPos = new Vector3(0, -(float)nYpos, 0);
                 CWBuyUserSlot kSlot = MakeSlot(vPos, i);
            }
            nWin = CBGetPVPWin();

            int nLost = CBGetPVPFail();

			string szText = CWLocalization.GetString("MyScoreList");
			// The localized template receives ranking score, wins and losses in that order.
			m_kCount.text = string.Format(szText , CBRankingScore() , nWin , nLost );


			int nRanking = CBMyPvpRanking();
			szText = CWLocalization.GetString("Rankingstring");
			m_kRanking.text = string.Format(szText , nRanking );

            // 내부 강제 갱신
            UIScrollView scr = GetComponentInParent<UIScrollView>();
            if (scr != null)
            {
                scr.UpdatePosition();
                scr.UpdateScrollbars(true);
            }
        }
    }
    
    protected override void Close()
    {
        m_bBeginflag = false;
        GameValues.g_bGamePause = false;
        CWAICtrl.g_bAIStop = false;

		if (m_kSelect != null) m_kSelect.NormalView();

		base.Close();
    }

    protected override void Init()
    {
		CWShipInfo.GetInstance.SetType(CWShipInfo.DLGTYPE.BUYUSER);

        m_bBeginflag = true;
        GameValues.g_bGamePause = true;
        CWAICtrl.g_bAIStop = true;

        m_kScrollbar.value = 0;
        // Cleared so that MakeSlot picks the first new slot as the default.
        m_kSelect = null;
        CBAskBuyUserlist();

        StartCoroutine("RunCoroutine");

        base.Init();
    }


    IEnumerator RunCoroutine()
    {
        while (true)
        {
            // Nonzero means the requested list has arrived; until then the coroutine resumes once
            // per frame.
            if (CBGetBuyUserList_OK() != 0) break;
            yield return null;

        }

        MakeList();
        // Waiting a frame lets each new slot run Start, which reads its user id, before the
        // default slot is clicked.
        yield return null;
        if (m_kSelect != null) m_kSelect.OnClick();
        else CWShipInfo.GetInstance.SelectShip(0);      
    }

}
