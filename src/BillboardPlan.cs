/*
 * Turns this object every frame so that its forward axis points from the main camera toward it,
 * keeping the plane facing the viewer; it does nothing while no main camera is set.
 */
using UnityEngine;

public class BillboardPlan : MonoBehaviour
{
    Camera m_Cam;
    Vector3 m_Scale;
    public float m_fDist = 10f;

    void Start()
    {
        m_Cam = CWMainCamera.g_Main;
        m_Scale = transform.localScale;
    }

    void Update()
    {
        if (m_Cam == null)
        {
            return;
        }

        Vector3 vPos = transform.position;
        Vector3 cPos = m_Cam.transform.position;

        Vector3 diff = vPos - cPos;
        diff.Normalize();

        transform.forward = diff;
    }

}
