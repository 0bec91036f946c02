/*
 * The PvP match on a PvP map (the native side knows whether one is on). It tracks the opponents
 * that died (DelUser) until none is left, tells the player when an opponent leaves, and closes the
 * match when the stage is entered or the connection was renewed.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;

public class CWPvpManager : CWSingleton<CWPvpManager>
{
    [DllImport("CWExport")]
    static extern int CBGetPVPING();

    [DllImport("CWExport")]
    static extern void CBClosePVP();

    List<int> m_kDeadUsers = new List<int>();

    public bool IsPVPMap()
    {
        return CBGetPVPING() != 0;
    }

    // Opponent nID died; when every other player on the map is dead the match is won.
    public void DelUser(int nID)
    {
        if (!m_kDeadUsers.Contains(nID))
            m_kDeadUsers.Add(nID);

        foreach (int nUser in CWSingleton<CWUserManager>.GetInstance.m_mkUser.Keys)
        {
            if (!m_kDeadUsers.Contains(nUser))
                return;
        }
        CWSingleton<CWPopupManager>.GetInstance.MessageBox("PvpWin");
        Close();
    }

    // Player nID leaves the map.
    public void CheckCloseUser(int nID, string szName)
    {
        if (!IsPVPMap())
            return;
        m_kDeadUsers.Remove(nID);
        CWGame.MessageText(string.Format("{0} {1}", szName, CWLocalization.GetString("PvpUserOut")), Color.yellow);
    }

    // After a reconnect the match that was on is over.
    public void ReConnect()
    {
        Close();
    }

    public void Close()
    {
        m_kDeadUsers.Clear();
        if (IsPVPMap())
            CBClosePVP();
    }
}
