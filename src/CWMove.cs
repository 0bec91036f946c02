/*
 * Homing move: an object that leaves in a start direction and turns toward a target at an angular
 * speed (degrees per second) while it flies at m_fSpeed. GetMove gives this frame's step, or zero
 * once the target is reached.
 */
using UnityEngine;

public class CWMove
{
    const float ARRIVEDIST = 1f;

    public float m_fSpeed;

    Transform m_tActor;
    Transform m_tTarget;
    Vector3 m_vDir;
    float m_fASpeed;

    public CWMove(Transform tActor, Transform tTarget, Vector3 vStartDir, float fSpeed, float fASpeed)
    {
        m_tActor = tActor;
        m_tTarget = tTarget;
        m_vDir = vStartDir.normalized;
        m_fSpeed = fSpeed;
        m_fASpeed = fASpeed;
    }

    public Vector3 GetMove()
    {
        if (m_tActor == null || m_tTarget == null)
            return Vector3.zero;
        Vector3 vTo = m_tTarget.position - m_tActor.position;
        float fDist = vTo.magnitude;
        if (fDist < ARRIVEDIST)
            return Vector3.zero;
        Vector3 vToDir = vTo / fDist;
        float fAngle = Vector3.Angle(m_vDir, vToDir);
        if (fAngle > 0f)
        {
            float fRate = Mathf.Min(1f, m_fASpeed * Time.deltaTime / fAngle);
            m_vDir = (Quaternion.Slerp(Quaternion.identity, Quaternion.FromToRotation(m_vDir, vToDir), fRate) * m_vDir).normalized;
        }
        float fStep = Mathf.Min(m_fSpeed * Time.deltaTime, fDist);
        return m_vDir * fStep;
    }
}
