/*
 * Moves the hero across the XZ plane from presses on a compass widget. A press is measured from
 * the screen centre and scaled by m_v3DDist into a world offset from the hero. Each Run, MoveRun
 * steps the hero toward that point at the ship's speed until it arrives. CalAreaText shows the
 * ship's position relative to the native world-map start.
 */
using UnityEngine;
using System.Runtime.InteropServices;
using CyraLio;

public class CWCampassCtrl : CWBehaviour {
    private Vector2 m_vDir;
    private Vector2 m_vStart;
    private Vector2 m_vPos;
    private Vector2 m_vMousePos = Vector2.zero;
    public Vector2 m_v3DDist;
    private float m_fDist;
    private float m_fPreDist = 0.0f;
    private bool m_bMoveflag = false;
    private Vector2 m_vTarget = Vector3.zero;
    public UILabel m_kPosText;       // 현재맵 위치

    [DllImport("CWExport")]
    private static extern void CBGetWorldMapStart(ref int sx, ref int sz);

    private void CalAreaText() {
        if (CWGame.m_ShipManager == null)
            return;
        int sx = 0;
        int sz = 0;
        int nX = (int)CWGame.m_ShipManager.transform.position.x;
        int nZ = (int)CWGame.m_ShipManager.transform.position.z;
        CBGetWorldMapStart(ref sx, ref sz);
        // Example: a ship at x 1050 with a map start of 1000 shows 50.
        int nPosX = nX - sx;
        int nPosZ = nZ - sz;
        m_kPosText.text = string.Format("{0},{1}", nPosX, nPosZ);
    }

    public GameObject m_gImageBar;
    /// <summary>
    /// Skipped entirely when no UI camera exists yet; otherwise the press marker is centred and
    /// hidden.
    /// </summary>
    protected override void Init() {
        if (UICamera.currentCamera == null)
            return;

        m_gImageBar.transform.localPosition = Vector3.zero;
        m_gImageBar.SetActive(false);
        base.Init();
    }

    private void SetScreenMove(Vector2 vPos) {
        float nScreenX = Screen.width / 2;
        float nScreenY = Screen.height / 2;
        // Example: on a 1920-wide screen, a press 480 pixels right of centre with m_v3DDist.x of
        // 100 gives 480 * 100 / 960 = 50 world units.
        float nValX = (vPos.x * m_v3DDist.x) / nScreenX;
        float nValY = (vPos.y * m_v3DDist.y) / nScreenY;

        SetMove(nValX, nValY);
    }

    private void SetMove(float x, float y) {
        // m_vPos.y holds the world z coordinate, because this controller works in the XZ plane.
        m_vPos.x = CWGame.g_gHero.transform.position.x;
        m_vPos.y = CWGame.g_gHero.transform.position.z;

        m_vTarget.x = x + m_vPos.x;
        m_vTarget.y = y + m_vPos.y;
        m_bMoveflag = true;
        m_fPreDist = 0.0f;
        // The distance is taken before the direction is normalized, so m_fDist is the full length
        // of the move.
        m_vDir = m_vTarget - m_vPos;
        m_fDist = Vector2.Distance(m_vTarget, m_vPos);
        m_vDir.Normalize();
    }

    private void AttachHero() {
        Vector3 vTarget = Vector3.zero;
        Vector3 vPos = Vector3.zero;
        vPos.x = m_vPos.x;
        vPos.z = m_vPos.y;
        vPos.y = CWGame.g_gHero.transform.position.y;
        CWGame.g_gHero.transform.position = vPos;
        vTarget.x = m_vDir.x;
        vTarget.z = m_vDir.y;
        vTarget.y = 0.0f;
        // The hero turns to face the direction of travel, kept level by a y of 0.
        CWGame.g_gHero.transform.forward = vTarget;
    }

    private void MoveRun() {
        if (m_bMoveflag == false)
            return;

        float fTDist = Vector2.Distance(m_vTarget, m_vPos);
        // Arrival rule: once the previous distance is under 3 and the distance stops shrinking
        // (the hero has passed the target), m_vPos snaps to the target and the move ends. On the
        // first step m_fPreDist is 0, so this check is skipped.
        if ((m_fPreDist < 3.0f && m_fPreDist > 0.0f) && fTDist >= m_fPreDist) {
            m_vPos = m_vTarget;
            m_fPreDist = 0.0f;
            m_bMoveflag = false;
            return;
        }

        float nSpeed = CWGame.m_ShipManager.GetSpeed();
        // Each frame advances the position by speed times frame time along the unit direction.
        m_vPos = m_vPos + (m_vDir * (Time.deltaTime * nSpeed));

        AttachHero();
        m_fPreDist = fTDist;
    }

    public override void Run() {
        MoveRun();
        CalAreaText();
        base.Run();
    }

    private void ClickEvent() {
        SetScreenMove(m_vMousePos);
    }

    private void OnRelease() {
        m_gImageBar.SetActive(false);
    }

    public void OnPress(bool pressed) {
        if (pressed) {
            m_gImageBar.SetActive(true);
            // The touch point is shifted to be relative to the screen centre, and the same value
            // places the marker and sets the move.
            m_vMousePos.x = UICamera.lastTouchPosition.x - Screen.width / 2;
            m_vMousePos.y = UICamera.lastTouchPosition.y - Screen.height / 2;
            m_gImageBar.transform.localPosition = m_vMousePos;
            m_vStart = m_vMousePos;
            m_fDist = 0.0f;
            ClickEvent();
        } else {
            m_fDist = 0.0f;
            m_gImageBar.SetActive(false);
        }
    }

    public void OnClick() {

    }
}
