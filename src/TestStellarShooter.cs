/*
 * Test stand that registers itself as the hero and circles g_tTarget at m_fDist and height
 * fHeight. Each frame it faces the centre and publishes its position as GameValues.g_HeroPos.
 */
using UnityEngine;
using CWStruct;
using CyraLio;
public class TestStellarShooter : TestShooter {
    public float m_fDist = 5.0f;
    public float m_fSpeed = 10.0f;
    public float fHeight = 10.0f;
    private float fYaw = 0;

    private void DetectEvent(GameObject gg , int hit)
    {
        Debug.Log("detect!!");
    }
    void Start()
    {
        GameValues.g_gHeroObject = this.gameObject;
    }
    void Update()
    {
        Vector3 vCenter = g_tTarget.position;
        Vector3 vDir = CWMath.CalYaw(fYaw, Vector3.forward);
        Vector3 vPos = vCenter + vDir * m_fDist;
        // fYaw grows by m_fSpeed per second, and CWMath.CalYaw turns it into a direction.
        fYaw += Time.deltaTime * m_fSpeed;

        vPos.y = fHeight;
        vCenter.y = vPos.y;
        transform.position = vPos;
        transform.LookAt(vCenter);

        GameValues.g_HeroPos = this.transform.position;
    }
}
