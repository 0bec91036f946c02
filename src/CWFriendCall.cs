/*
 * Button that calls a friend's ship to a point 8 units ahead of the player's ship, with a cooldown
 * shown on a fill sprite. A coroutine started in Init refreshes the fill every 0.2 s.
 */
using UnityEngine;
using System.Collections;

public class CWFriendCall : CyraLio.CWBehaviour
{
    public UISprite m_Sprite = null;
    public UILabel m_Label = null;
    public UILabel m_kCount = null;
    float m_fStartTime = 0.0f;
    public float m_fCooltimeStart = 0.0f;
    public float m_fLifetime = 3f;
    public float m_fCooltime =5f;
    Color m_kTextColor = new Color32(101,91,233,255);
    /// <summary>
    /// Shows "nofriend" when no friend can be used. Otherwise it starts the cooldown, asks
    /// CWFriendManager for a slot, id and target, and passes them with the spawn point to
    /// CWUserManager.
    /// </summary>
    void OnClick()
    {
        if( CWSingleton<CWFriendManager>.GetInstance.GetUseCount() == 0)
        {
            CWGame.MessageText("nofriend");           
            return;
        }
        // The first click always passes because the start is 0. With a 5 s cooldown, a click at 12
        // s blocks any further click until 17 s.
        if (m_fCooltimeStart != 0.0f && Time.time - m_fCooltimeStart < m_fCooltime)
            return;
        m_fCooltimeStart = Time.time;
        Vector3 vPos = CWGame.m_ShipManager.gameObject.transform.position;
        Vector3 vDir = CWGame.m_ShipManager.gameObject.transform.forward;
        vDir.x += 0.01f;
        vDir.z += 0.01f;
        int nslot = 0;
        string szID = string.Empty;
        int nTerget = 0;
        CWSingleton<CWFriendManager>.GetInstance.GetFriend(ref nslot, ref szID, ref nTerget);
        
        // The offset is 8 times the nudged forward vector, so it is slightly longer than 8 units
        // when facing along x or z.
        vPos = vPos + (vDir * 8.0f);
        CWSingleton<CWUserManager>.GetInstance.CallFriend(nslot, GameValues.g_nTargetPvpUserID, szID, vPos, nTerget);
    }
    void CWDisable()
    {
        if(m_Label == null)
        {
            return;
        }
        m_Sprite.enabled = false;
        m_Label.color = Color.gray;
    }
    void CWActive()
    {
        if (m_Label == null)
        {
            return;
        }
        m_Sprite.enabled = true;
        m_Label.color = m_kTextColor;
    }
    /// <summary>
    /// For example, 2 s into a 5 s cooldown gives a fill of 1 − 0.4 = 0.6.
    /// </summary>
    void Cooltime()
    {
        if (m_fCooltimeStart == 0.0f)
            return;
        float fTemp = (Time.time - m_fCooltimeStart);
        m_Sprite.fillAmount = 1f- (fTemp / m_fCooltime);
    }
    /// <summary>
    /// Updates the cooldown every tick and calls Run only while within m_fLifetime of a nonzero
    /// m_fStartTime, then clears it once that time has passed.
    /// </summary>
    void RunFuction()
    {
        Cooltime();
        if (m_fStartTime == 0.0f)
            return;

        float fTimer = Time.time - m_fStartTime;
        if (fTimer > m_fLifetime)
        {
            m_fStartTime = 0.0f;
            return;
        }
        Run();
    }
    IEnumerator RunCoroutine()
    {
        while (true)
        {
            RunFuction();
            yield return new WaitForSeconds(0.2f);
        }
    }
    protected override void Init()
    {
        m_kCount.text = string.Empty;
        StartCoroutine("RunCoroutine");
        base.Init();
    }
}
