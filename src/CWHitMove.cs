/*
 * Gives a brief knock-back shake. HitBegin records the start position and direction, then each
 * Update runs one of three equal time phases: push along vDir, hold, then drift back. After that
 * it snaps to the recorded position. Passing bShoot halves both the power and each phase's length.
 */
using UnityEngine;

public class CWHitMove : MonoBehaviour
{
    public float m_fPower = 1.3f;
    public float m_fLifeTime = 0.0315f;
    private float m_fAcceleration = 100f;

    private bool m_bflag = false;
    private Vector3 m_vDir;
    private Vector3 m_vFirst;
    private Vector3 m_vStart;
    private float m_fStartTime;

    private float m_fLocalPower;
    private float m_fLocalLifeTime;

    public void HitBegin(Vector3 vDir, bool bShoot=false)
    {
        // A hit arriving while a shake is still running is ignored.
        if(m_bflag == true)
        {
            return;
        }
        m_bflag = true;
        m_vDir  = vDir;
        m_vStart = transform.position;
        m_fStartTime = Time.time;

        if (bShoot == true)
        {
            m_fLocalPower = m_fPower / 2f;
            m_fLocalLifeTime = m_fLifeTime / 2f;
        }
        else
        {
            m_fLocalPower = m_fPower;
            m_fLocalLifeTime = m_fLifeTime;
        }
        m_vFirst = transform.position;
    }
    private void Move()
    {
        if(m_bflag == false)
        {
            return;
        }
        float fTemp = Time.time - m_fStartTime;
        if (fTemp < m_fLocalLifeTime)
        {
            // dist is the distance since HitBegin, and this frame's full value is added to the
            // position. Example with defaults at 0.01 s: 1.3*0.01 + 0.5*100*0.0001 = 0.018.
            float dist = m_fLocalPower * fTemp + (0.5f * m_fAcceleration * (fTemp * fTemp));
            transform.position += m_vDir * dist;
        }
        else if (fTemp < (m_fLocalLifeTime * 2f))
        {
            m_vStart = transform.position;
        }
        else if (fTemp < m_fLocalLifeTime * 3f)
        {
            // Drifts back along vDir at m_fLocalPower units per second during the third phase.
            transform.position -= m_vDir * Time.deltaTime * m_fLocalPower;
        }
        else
        {
            m_bflag = false;
            // Restoring m_vFirst ends the shake exactly where it began, whatever the phases moved.
            transform.position = m_vFirst;
        }
    }

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        Move();

    }
}
