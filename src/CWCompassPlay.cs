/*
 * While active, keeps this object at the fixed height m_fHeight above the hero's X and Z and
 * turned to look at the hero. Scene fog is off from Init until Close turns it back on.
 */
using UnityEngine;
using CyraLio;

public class CWCompassPlay : CWBehaviour {
    private Vector3 m_vPos;

    public float m_fHeight;

    private void Begin() {
        RenderSettings.fog = false;
    }

    protected override void Close() {
        RenderSettings.fog = true;
        base.Close();
    }

    public override void Run() {
        m_vPos = CWGame.g_gHero.transform.position;
        m_vPos.y = m_fHeight;
        transform.position = m_vPos;
        transform.LookAt(CWGame.g_gHero.transform);
        base.Run();
    }

    protected override void Init() {
        Begin();
        base.Init();
    }
}
