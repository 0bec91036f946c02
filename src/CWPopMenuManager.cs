/*
 * The PvP popups: m_PvpAskSend asks the player whether to challenge a user and sends the challenge;
 * m_PvpResult tells the outcome of a fight with a user.
 */
using UnityEngine;

public class CWPopMenuManager : CWSingleton<CWPopMenuManager>
{
    public class PvpAskSend
    {
        int m_nUserID;

        public void Begine(int nUserID)
        {
            m_nUserID = nUserID;
            CWSingleton<CWPopupManager>.GetInstance.MessageBoxOK("PvpAskTitle", "PvpAskText", null, null, Send);
        }

        void Send()
        {
            CWSingleton<CWClientManager>.GetInstance.SendPvpAsk(m_nUserID, 0);
        }
    }

    public class PvpResult
    {
        // The fight with user nUserID ended, won or lost; nCash, nCount and nScore are its reward figures.
        public void Begin(int nUserID, int nCash, bool bWin, int nCount, int nScore)
        {
            string szName = string.Empty;
            CWClientUser kUser = CWSingleton<CWUserManager>.GetInstance.GetUser(nUserID);
            if (kUser != null && kUser.m_szUserName != null)
                szName = kUser.m_szUserName;
            string szText = string.Format("{0} {1} {2} {3} {4}", CWLocalization.GetString(bWin ? "PvpWin" : "PvpLose"),
                                          szName, nCash, nCount, nScore);
            CWSingleton<CWPopupManager>.GetInstance.MessageBox(szText);
        }
    }

    public PvpAskSend m_PvpAskSend = new PvpAskSend();
    public PvpResult m_PvpResult = new PvpResult();
}
