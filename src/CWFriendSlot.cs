/*
 * A slot of the friend list: CWBuyUserSlot shown for friend m_nSlot of the native friend list
 * (its name); a click selects it in its CWFriendList and shows the friend's ship.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

public class CWFriendSlot : CWBuyUserSlot
{
    [DllImport("CWExport")]
    static extern int CBGetFriendList(int num, ref int nUserID, ref int nLevel, ref int nScore, ref int nOnline);
    [DllImport("CWExport")]
    static extern IntPtr CBGetFriendName(int num);

    public new CWFriendList m_kRankinglist = null;

    void Start()
    {
        int nLevel = 0, nScore = 0, nOnline = 0;
        if (CBGetFriendList(m_nSlot, ref m_nUserID, ref nLevel, ref nScore, ref nOnline) == 0)
            return;
        IntPtr ptr = CBGetFriendName(m_nSlot);
        if (m_kTitle != null && ptr != IntPtr.Zero)
            m_kTitle.text = Marshal.PtrToStringAnsi(ptr);
    }

    public new void OnClick()
    {
        if (m_kRankinglist == null) return;
        if (m_kRankinglist.m_kSelect != null) m_kRankinglist.m_kSelect.NormalView();
        m_kRankinglist.m_kSelect = this;
        SelectView();

        if (CWShipInfo.GetInstance != null)
        {
            CWShipInfo.GetInstance.SelectShip(m_nUserID);
        }
    }
}
