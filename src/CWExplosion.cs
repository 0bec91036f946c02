/*
 * A short-lived object (an explosion, or a bare timer) that calls its close event with its actor
 * when its time is up, then removes itself.
 */
using UnityEngine;

public class CWExplosion : MonoBehaviour
{
    public delegate void DgCloseEvent(GameObject gActor);

    GameObject m_gActor;
    DgCloseEvent m_fuc;
    float m_fEndTime;

    public void Begin(GameObject gActor, float fLifetime, DgCloseEvent fuc)
    {
        m_gActor = gActor;
        m_fuc = fuc;
        m_fEndTime = Time.time + fLifetime;
    }

    void Update()
    {
        if (Time.time < m_fEndTime)
            return;
        enabled = false;
        if (m_fuc != null)
            m_fuc(m_gActor);
        Destroy(gameObject);
    }
}
