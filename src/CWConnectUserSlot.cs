/*
 * A slot of the list of the players connected around: CWBuyUserSlot shown for player m_nSlot of the
 * native connected-user list (its name); a click selects it in its CWConnectUserList and shows the
 * player's ship in the players dialog as CONNECTUSER.
 */
using System;
using System.Runtime.InteropServices;

public class CWConnectUserSlot : CWBuyUserSlot
{
    [DllImport("CWExport")]
    static extern int CBGetConnectUser(int num, ref int nUserID, ref int nLevel, ref int nScore);
    [DllImport("CWExport")]
    static extern IntPtr CBGetConnectUserName(int num);

    public CWConnectUserList m_kConnectList = null;

    void Start()
    {
        int nLevel = 0, nScore = 0;
        if (CBGetConnectUser(m_nSlot, ref m_nUserID, ref nLevel, ref nScore) == 0)
            return;
        if (m_kTitle != null)
            m_kTitle.text = Marshal.PtrToStringAnsi(CBGetConnectUserName(m_nSlot));
    }

    public new void OnClick()
    {
        if (m_kConnectList.m_kSelect != null) m_kConnectList.m_kSelect.NormalView();
        m_kConnectList.m_kSelect = this;
        SelectView();
        CWShipInfo.GetInstance.SetType(CWShipInfo.DLGTYPE.CONNECTUSER);
        CWShipInfo.GetInstance.SelectShip(m_nUserID);
    }
}
