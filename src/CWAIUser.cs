/*
 * The AI of another player's ship that this client may run (collecting users, called friends):
 * a CWAICtrl on the user's object that hunts the "Hero"-tagged ship with the user's ship and
 * speed. While SetAI(true) holds it runs here (m_bAIStop false); otherwise the moves and shots the
 * server relays (AIMove, AIAttack) drive the ship. A called friend (SetEnemy) runs here against the
 * opponent it was called against, wherever it is, and its shots hit it (FriendShoot).
 */
using UnityEngine;

class CWAIUser : CWAICtrl
{
    const float ATTACKRANGE = 48f;
    const float SEARCHSIGHT = 64f;
    const float SHOOTDELAY = 1f;

    public bool m_bAIStop = true;

    CWShipManager m_kShip;
    CWClientUser m_kUser;

    public void Create(int nID, CWClientUser kUser, CWShipManager kShip, float fSpeed)
    {
        m_kShip = kShip;
        m_kUser = kUser;
        if (kUser.m_nType == CWClientUser.USERTYPE.FRIENDUSER)
            m_nAIType = AITYPE.FRIENDUSER;
        else
            m_nAIType = AITYPE.COLLECTUSER;
        Begin(kUser.gameObject, "Hero", false, ATTACKRANGE, AttackFuc, SendMoveFuc, true, SHOOTDELAY,
              0, 0, SEARCHSIGHT, fSpeed);
    }

    public void SetAI(bool bflag)
    {
        m_bAIStop = !bflag;
    }

    // The opponent a called friend is sent against: its AI runs here from now on.
    public new void SetEnemy(GameObject gEnemy)
    {
        base.SetEnemy(gEnemy);
        SetAutoAttack();
        SetAI(true);
    }

    // Shoots whatever it holds without the range and sight checks.
    public void SetAutoAttack()
    {
        m_bNoCheckAttack = true;
    }

    public void AIMove(float x, float y, float z)
    {
        SetMove(new Vector3(x, y, z));
    }

    public void AIAttack(float x, float y, float z)
    {
        if (m_kShip != null)
            m_kShip.UserShoot(0, new Vector3(x, y, z));
    }

    bool AttackFuc(GameObject gEnemy)
    {
        if (gEnemy == null || m_kShip == null)
            return false;
        if (m_kUser.m_bCallFriend)
            m_kShip.FriendShoot(gEnemy, m_kUser.m_nEnemyID);
        else
            m_kShip.UserShoot(0, gEnemy.transform.position);
        return true;
    }

    // Moves chosen here are only kept here.
    void SendMoveFuc(float x, float y, float z)
    {
    }
}
