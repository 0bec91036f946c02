/*
 * A drone: flies to the points it is sent to (AIMove), turns to where it shoots (AIAttack) and is
 * removed when it dies. m_kDroneData is its record (the weapon record of its drone type);
 * m_nClientID the id the server gave it. With SetAI(true) this client runs it: it follows
 * m_gFollow, if set.
 */
using UnityEngine;
using CWStruct;

public class CWDrone : MonoBehaviour
{
    public STRUCTCCWWeapon m_kDroneData;
    public int m_nClientID;
    public float m_fSpeed = 8f;
    public float m_fFollowDist = 6f;
    public GameObject m_gFollow;

    bool m_bAI;
    bool m_bMove;
    Vector3 m_vTarget;

    public void SetAI(bool bflag)
    {
        m_bAI = bflag;
    }

    public void AIMove(float x, float y, float z)
    {
        m_vTarget = new Vector3(x, y, z);
        m_bMove = true;
    }

    public void AIAttack(float x, float y, float z)
    {
        Vector3 vDir = new Vector3(x, y, z) - transform.position;
        if (vDir != Vector3.zero)
            transform.forward = vDir;
    }

    public void Die()
    {
        Destroy(gameObject);
    }

    void Update()
    {
        if (m_bAI && m_gFollow != null)
        {
            Vector3 vFollow = m_gFollow.transform.position;
            if (Vector3.Distance(vFollow, transform.position) > m_fFollowDist)
            {
                m_vTarget = vFollow;
                m_bMove = true;
            }
        }
        if (!m_bMove)
            return;
        Vector3 vPos = Vector3.MoveTowards(transform.position, m_vTarget, m_fSpeed * Time.deltaTime);
        if (vPos != transform.position)
            transform.forward = vPos - transform.position;
        transform.position = vPos;
        if (vPos == m_vTarget)
            m_bMove = false;
    }
}
