/*
 * Friend list panel with the player's PvP record. Init pauses the game and AI, asks the native
 * side for the friend list and starts a coroutine that polls each frame until the list is ready.
 * MakeList then replaces the slots with one per friend and fills the score and ranking labels. The
 * first slot created becomes the selection and is clicked; with no slots, ship 0 is selected
 * instead. Close releases the pause and restores the selected slot's view.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using CWStruct;
using CyraLio.SceneObject;
using CyraLio.SceneObject.Unit;
using CyraLio;
using CyraLio.Net;
using CyraLio.Blockman;
using CyraLio.Space;
using CyraLio.SceneObject.Common;
using CyraLio.SceneObject.Unit.Community;
using CyraLio.Core;
using CyraLio.Device;
using CyraLio.Item;
using CyraLio.UI;
using CyraLio.ItemAttr;

public class CWFriendList : CyraLio.CWBehaviour
{
    public UILabel m_kCount = null;
    public UILabel m_kRanking = null;
    public GameObject m_gPreb = null;
    public UIScrollBar m_kScrollbar = null;
    public int m_Height = 64;
    public static bool g_bPvpFlag = false;
    public CWFriendSlot m_kSelect = null;
    [DllImport("CWExport")]
    extern static private int CBGetPVPWin();
    [DllImport("CWExport")]
    extern static private int CBGetPVPFail();
    [DllImport("CWExport")]
    extern static private int CBMyPvpRanking();
    [DllImport("CWExport")]
    extern static private int CBRankingScore();
    [DllImport("CWExport")]
    extern static private void CBAskFriendlist();

    [DllImport("CWExport")]
    extern static private int CBGetFriendList_Count();

    [DllImport("CWExport")]
    extern static private int CBGetFriendList_OK();
    
    /// <summary>
    /// Returns null if instantiation fails. The first slot made after Init cleared m_kSelect
    /// becomes the selection.
    /// </summary>
    CWFriendSlot MakeSlot(Vector3 vPos, int num)
    {
        GameObject gSlot = GameObject.Instantiate(m_gPreb) as GameObject;
        if (gSlot == null)
        {
            return null;
        }
        gSlot.name = "AchieveSlot-" + num.ToString();
        gSlot.transform.parent = this.transform;
        gSlot.transform.localPosition = vPos;
        gSlot.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        CWFriendSlot kSlot = gSlot.GetComponent<CWFriendSlot>();
        if (kSlot != null)
        {
            kSlot.m_kRankinglist = this;
            kSlot.m_nSlot = num;
            if (m_kSelect == null)
                m_kSelect = kSlot;            
        }
        return kSlot;
    }
    /// <summary>
    /// Removes only children carrying a CWFriendSlot. Destroy takes effect at the end of the frame,
    /// so the child count does not change while the loop runs.
    /// </summary>
    void Clear()
    {
        for (int i = 0; i < this.transform.childCount; i++)
        {
            Transform kTransform = this.transform.GetChild(i);
            CWFriendSlot kSlot = kTransform.GetComponent<CWFriendSlot>();
            if (kSlot != null)
                GameObject.Destroy(kTransform.gameObject);
        }
    }

    void MakeList()
    {
        Clear();

        int nCount = CBGetFriendList_Count();
        int nWinCnt = 0;
        for (int i = 0; i < nCount; i++)
        {
            // Slots stack downward; for example, slot 2 with a height of 64 sits at y = −128.
            float fYpos = (float)i *m_Height;
            Vector3 vPos = new Vector3(0.0f, -fYpos, 0.0f);            
            CWFriendSlot kSlot = MakeSlot(vPos, i);
            if (i == 0)
            {
                kSlot.OnClick();
            }
        }
        nWinCnt = CBGetPVPWin();
        int nFailCnt = CBGetPVPFail();
        string szString = CWLocalization.GetString("MyScoreList");
        // The localized format receives the ranking score, wins and losses as arguments 0, 1 and
        // 2.
        m_kCount.text = string.Format(szString, CBRankingScore() ,nWinCnt,nFailCnt);

        int nRanking = CBMyPvpRanking();
        szString = CWLocalization.GetString("Rankingstring");
        m_kRanking.text = string.Format(szString, nRanking);

        // The parent scroll view is refreshed so the scrollbars match the new content.
        UIScrollView kScroll = this.GetComponentInParent<UIScrollView>();
        if (kScroll != null)
        {
            kScroll.UpdatePosition();
            kScroll.UpdateScrollbars(true);
        }
    }
    
    protected override void Close()
    {
        m_bBeginflag = false;
        GameValues.g_bGamePause = false;
        CWAICtrl.g_bAIStop = false;
        if (m_kSelect != null)
        {
            m_kSelect.NormalView();
        }
        
        base.Close();
    }
    bool m_bBeginflag = false;
    int m_nLastCount = 0;

    /// <summary>
    /// Resets the scrollbar and selection before requesting the list, so MakeSlot picks the first
    /// new slot.
    /// </summary>
    protected override void Init()
    {
        m_bBeginflag = true;
        GameValues.g_bGamePause = true;
        CWAICtrl.g_bAIStop = true;

        m_kScrollbar.value = 0.0f;
        m_kSelect = null;
        CBAskFriendlist();
        StartCoroutine("RunCoroutine");
        CWSingleton<CWShipInfo>.GetInstance.SetType(CWShipInfo.DLGTYPE.FRIEND);
        base.Init();
    }
    IEnumerator RunCoroutine()
    {
        // Waits frame by frame until the native side reports the list is ready.
        while (CBGetFriendList_OK() == 0)
        {
            yield return null;
        }
        MakeList();
        // Waits one frame after building the list; by then the Destroy calls from Clear have taken
        // effect.
        yield return null;
        if(m_kSelect != null)
        {
            m_kSelect.OnClick();
        }
        else
        {
            CWSingleton<CWShipInfo>.GetInstance.SelectShip(0);
        }       
    }
}
