/*
 * Drives a follow camera behind the ship that can switch to first person. Init reads start points
 * from a CWDummyCamera on the same object to place the look and follow targets, keeping their
 * direction and distance; without that component follow positioning stays off. Each Run, the
 * slider sets how far the follow target sits along that direction and selects first person at
 * zero. FollowRun then either snaps the camera to the target or eases position and rotation toward
 * it. Run does nothing once a positive m_fLifeTimer has elapsed since Init, and while paused it
 * only keeps the camera aimed.
 */
using UnityEngine;
using CyraLio;

public class CWShipCamera : CWBehaviour
{

    public GameObject m_gFollowTarget;
    public GameObject m_gLookTarget;
    public UISlider m_Slider;
    public bool m_bLink;

    public float m_followSpeed = 1;
    public float m_followRotate = 1f;

    public GameObject m_gCamera;
    public GameObject m_gCameraDetect;
    public GameObject m_gHeroBody;
    Vector3 m_vPos;
    Quaternion m_qRot;
    Vector3 m_vDir;
    public float m_fDist;
    bool m_bSetFollow;
    float m_fStartTimer;
    public float m_fLifeTimer;
    protected override void Close()
    {        
        base.Close();
    }

    protected override void Init()
    {

        CWDummyCamera cWDummyCamera = base.GetComponent<CWDummyCamera>();
        if (cWDummyCamera == null)
        {
            m_bSetFollow = false;
            return;
        }
        m_bSetFollow = true;
        SetFirsonCamera(false);
        m_gLookTarget.transform.localPosition = cWDummyCamera.m_vStart;
        m_gFollowTarget.transform.localPosition = cWDummyCamera.m_vFollowStart;
        // m_vDir points from the look target to the follow target, and m_fDist is their starting
        // distance; both are reused by SetCameraPos every frame.
        m_vDir = cWDummyCamera.m_vFollowStart - cWDummyCamera.m_vStart;
        m_fDist = Vector3.Distance(cWDummyCamera.m_vStart, cWDummyCamera.m_vFollowStart);
        m_vDir.Normalize();

        m_gHeroBody.SetActive(true);
        m_fStartTimer = UnityEngine.Time.time;
    }

    public void SetCameraPos()
    {
        if(!m_bSetFollow)
        {
            return;
        }

        // Example: m_fDist 20 and slider 0.5 give 5 + 20 × 0.5 = 15 units; a slider below 0.256
        // clamps to 0.256, giving 5 + 5.12 = 10.12.
        float fx = Mathf.Clamp(m_Slider.value, 0.256f, 1.0f);
        float fTarget = 5 + m_fDist * fx;

        // Only exactly zero selects first person; other low values merely hit the clamp above.
        if(m_Slider.value == 0)
        {
            SetFirsonCamera(true);
        }
        else
        {
            SetFirsonCamera(false); 
        }
        m_gFollowTarget.transform.localPosition = m_gLookTarget.transform.localPosition + (m_vDir * fTarget);

    }

    public void SetFirsonCamera(bool bflag)
    {
        // Global flag that FollowRun reads to choose snapping over easing.
        GameValues.g_bFirsonCamera = bflag;
        if (bflag)
        {
            m_gHeroBody.SetActive(false);
            m_gCameraDetect.SetActive(true);
        }
        else
        {
            m_gHeroBody.SetActive(true);
            m_gCameraDetect.SetActive(false);
        }
    }

    private void FollowRun()
    {
        if (m_bLink || GameValues.g_bFirsonCamera)
        {
            m_gCamera.transform.position = m_gFollowTarget.transform.position;
            m_gCamera.transform.LookAt(m_gLookTarget.transform);
        }
        else
        {
            // Lerp by deltaTime × speed moves a fraction of the remaining gap each frame; at speed
            // 1 and 60 fps that is about 1/60 of it.
            m_gCamera.transform.position = Vector3.Lerp(m_gCamera.transform.position, m_gFollowTarget.transform.position, Time.deltaTime * m_followSpeed);

            Vector3 targetrot = m_gLookTarget.transform.position - m_gCamera.transform.position;
            m_qRot = Quaternion.LookRotation(targetrot);
            m_gCamera.transform.rotation = Quaternion.Lerp(m_gCamera.transform.rotation, m_qRot, Time.deltaTime * m_followRotate);
        }
    }

    public override bool OnceRun()
    {

        m_gCamera.transform.LookAt(m_gLookTarget.transform);
        m_qRot = m_gCamera.transform.rotation;
        m_vPos = m_gCamera.transform.position;
        
        return base.OnceRun();
    }

    /// <summary>
    /// Turns the camera toward GameValues.m_gMyKillEnumy at a rate of 3 × deltaTime per frame, so
    /// that object must be set before this runs.
    /// </summary>
    void SmoothLookAtTarget()
    {
        Transform thisCameraTransform = m_gCamera.transform;
        Vector3 _lookDirection = GameValues.m_gMyKillEnumy.transform.position - thisCameraTransform.position;
        Quaternion _rot = Quaternion.LookRotation(_lookDirection, Vector3.up);
        thisCameraTransform.rotation = Quaternion.Lerp(thisCameraTransform.rotation, _rot, 3f * Time.deltaTime);
    }

    public override void Run()
    {
        // A zero or negative life timer means no time limit.
        if(m_fLifeTimer > 0 && (UnityEngine.Time.time - m_fStartTimer) > m_fLifeTimer)
        {
            return;
        }
        if (GameValues.g_bGamePause)
        {
            m_gCamera.transform.LookAt(m_gLookTarget.transform);
            return;
        }

        SetCameraPos();
        FollowRun();
        
        base.Run();
    }
}
