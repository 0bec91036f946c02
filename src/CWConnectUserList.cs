/*
 * The list of the players connected around: GetUserGroup tells the level group of one of them
 * (levels 1 to 5 beginner, 6 to 10 unranked, above that bronze: their scores are not known here).
 */
using UnityEngine;

public class CWConnectUserList : MonoBehaviour
{
    public CWGame.USERGROUP GetUserGroup(int nUserID)
    {
        CWClientUser kUser = CWSingleton<CWUserManager>.GetInstance.GetUser(nUserID);
        int nLevel = kUser != null ? kUser.m_nLevel : 0;
        if (nLevel <= 5)
            return CWGame.USERGROUP.BEGINNER;
        if (nLevel <= 10)
            return CWGame.USERGROUP.UNRANKER;
        return CWGame.USERGROUP.BRONZE;
    }
}
