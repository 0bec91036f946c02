/*
 * Places a guide cursor 5 units above the current target turret. Update retries Begin every frame
 * until it succeeds, which needs the AI running and an object named "NGUICamera". Begin parents a
 * new cursor to that camera, destroys it after 10 s and starts a per-frame coroutine that moves
 * it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class CWHelpCursor : MonoBehaviour
{
    public GameObject m_gCursorPreb = null;

    Camera m_gCamera2D = null;

    GameObject m_gCursor = null;
    /// <summary>
    /// Converts to screen pixels with the main camera, then shifts the result so the screen centre
    /// is the origin. On a 1920×1080 screen, point (960, 540) becomes (0, 0).
    /// </summary>
    public static Vector3 WorldToUI(Vector3 point)    
    {        
        Vector3 vPoint = CWMainCamera.g_Main.WorldToScreenPoint(point);        
        vPoint.z = 0.0f;
        vPoint.x -= (Screen.width / 2);
        vPoint.y -= (Screen.height / 2);
        return vPoint;        
    }
    void RunFuction()
    {
        CWBlockBuild kTurret = CWBlockBuild.GetTargetTurret();
        
       
        if (kTurret == null)
        {           
            return;
        }
        // After the timed Destroy, Unity's equality check treats the cursor as null, so
        // positioning stops.
        if (m_gCursor == null)
        {
            return;
        }
        m_gCursor.SetActive(true);
        Vector3 vPoint = kTurret.transform.position;
        vPoint.y += 5.0f;
        m_gCursor.transform.localPosition = WorldToUI(vPoint);
    }

    public IEnumerator RunCoroutine()
    {
        while (true)
        {
            RunFuction();
            yield return null;
        }
    }
    void Start()
    {

    }
    bool m_bBegin = false;
    /// <summary>
    /// Returns false while the AI is stopped or the camera object is missing, so Update tries again
    /// on the next frame.
    /// </summary>
    bool Begin()
    {
        if (CWAICtrl.g_bAIStop == true)
        {            
            return false;
        }

        GameObject gCamera2D = GameObject.Find("NGUICamera");
        if (gCamera2D == null)
        {
            return false;
        }
        m_gCamera2D = gCamera2D.GetComponent<Camera>();

        m_gCursor = GameObject.Instantiate(m_gCursorPreb);
        m_gCursor.transform.parent = gCamera2D.transform;
        m_gCursor.transform.localPosition = Vector3.zero;
        Destroy(m_gCursor, 10.0f);
        StartCoroutine("RunCoroutine");

        return true;
    }
    void Update()
    {
        if (m_bBegin == false)
        {
            m_bBegin = Begin();
        }
    }
}
