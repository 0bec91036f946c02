/*
 * Swings m_gActor around the point m_gTargetPosition by m_fAngle degrees (about the vertical axis)
 * over m_fLifetime seconds, keeping it turned to the point, then removes itself.
 */
using UnityEngine;

public class CWRoundRotate : MonoBehaviour
{
    public Vector3 m_gTargetPosition;
    public GameObject m_gActor;
    public float m_fAngle = 360f;
    public float m_fLifetime = 1f;

    float m_fDone;

    void Update()
    {
        if (m_gActor == null)
        {
            Destroy(this);
            return;
        }
        float fStep = m_fLifetime > 0f ? m_fAngle * Time.deltaTime / m_fLifetime : m_fAngle;
        if (Mathf.Abs(m_fDone + fStep) >= Mathf.Abs(m_fAngle))
            fStep = m_fAngle - m_fDone;
        m_gActor.transform.RotateAround(m_gTargetPosition, Vector3.up, fStep);
        m_gActor.transform.LookAt(m_gTargetPosition);
        m_fDone += fStep;
        if (Mathf.Abs(m_fDone) >= Mathf.Abs(m_fAngle))
            Destroy(this);
    }
}
