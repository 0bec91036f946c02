/*
 * The list of the players connected around (the native connected-user list), a page of the players
 * dialog as CWFriendList is: a slot for each, and the dialog as CONNECTUSER (its PvP button shows).
 * GetUserGroup tells a player's group from the level and ranking score that the server holds, as
 * CWGame.GetlevelGroup does for the player.
 */
using System.Runtime.InteropServices;
using UnityEngine;

public class CWConnectUserList : CyraLio.CWBehaviour
{
    public GameObject m_gPreb = null;
    public int m_Height = 64;
    public CWConnectUserSlot m_kSelect = null;

    [DllImport("CWExport")]
    static extern int CBGetConnectUserCount();
    [DllImport("CWExport")]
    static extern int CBGetUserInfo(int nUserID, ref int nLevel, ref int nScore);

    void MakeList()
    {
        foreach (CWConnectUserSlot kOld in GetComponentsInChildren<CWConnectUserSlot>(true))
            Destroy(kOld.gameObject);
        int nCount = CBGetConnectUserCount();
        for (int i = 0; i < nCount; i++)
        {
            GameObject gSlot = Instantiate(m_gPreb) as GameObject;
            gSlot.name = "UserSlot-" + i.ToString();
            gSlot.transform.parent = transform;
            gSlot.transform.localPosition = new Vector3(0.0f, -(float)(i * m_Height), 0.0f);
            gSlot.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            CWConnectUserSlot kSlot = gSlot.GetComponent<CWConnectUserSlot>();
            kSlot.m_kConnectList = this;
            kSlot.m_nSlot = i;
        }
    }

    protected override void Init()
    {
        m_kSelect = null;
        MakeList();
        CWShipInfo.GetInstance.SetType(CWShipInfo.DLGTYPE.CONNECTUSER);
        base.Init();
    }

    public CWGame.USERGROUP GetUserGroup(int nUserID)
    {
        int nLevel = 0, nScore = 0;
        CBGetUserInfo(nUserID, ref nLevel, ref nScore);
        if (nLevel <= 5)
            return CWGame.USERGROUP.BEGINNER;
        if (nLevel <= 10)
            return CWGame.USERGROUP.UNRANKER;
        if (nScore <= CWGame.GetGroupScore(CWGame.USERGROUP.SILVER))
            return CWGame.USERGROUP.BRONZE;
        if (nScore <= CWGame.GetGroupScore(CWGame.USERGROUP.GOLD))
            return CWGame.USERGROUP.SILVER;
        return CWGame.USERGROUP.GOLD;
    }
}
