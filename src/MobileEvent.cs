/*
 * Turns touch input on Android and iOS into block actions and camera turns, driven from Update
 * through Run each frame. A press released quickly calls BlockWork.BeginAction1. A press held
 * still past the long delay calls BlockWork.BeginAction2 once. Movement beyond the drag threshold
 * between frames turns the camera instead. The press start time, the pressed and long flags and
 * the previous position persist across frames and are reset when a new press begins.
 */
using UnityEngine;

using System.Runtime.InteropServices;

public class MobileEvent : MonoBehaviour
{
    [DllImport("CWExport", CallingConvention = CallingConvention.Cdecl)]
    static extern void CBCameraDeltaYaw(float fyaw);

    /// <summary>
    /// Seconds; a release sooner than this after the press counts as a short press.
    /// </summary>
    public float g_fShortTimeDelay = 0.2f;
    public float g_fLongTimeDelay = 0.6f;
    /// <summary>
    /// Pixel distance moved in one frame above which that frame counts as a drag.
    /// </summary>
    public float g_fDragSenser = 1.0f;
    public float sensitivityYaw = 0.5f;
    public float sensitivityPitch = 0.05f;

    string g_str = " ";
    string g_str2 = " ";

    float g_fTime;
    float g_fStartTime;	
    bool m_bLongflag;
    bool m_bPressed;

    Vector3 m_vPrevPos;
    Vector3 m_vRet;

    //하나의 이벤트에 대하여 하나의 이벤트만 수행해야한다
    //따라서 한번 이벤트 생겼으면 다른 이벤트 체크 하지 않아야한다
    void LongPressEvent()
    {
        BlockWork.BeginAction2();
    }

    void ShortPressEvent()
    {
        BlockWork.BeginAction1();
    }

    void DragRun()
    {
        CWCamera.CameraPitch(-m_vRet.y * sensitivityPitch * Time.deltaTime);
        float yaw = m_vRet.x * sensitivityYaw * Time.deltaTime;
        CBCameraDeltaYaw(yaw);
    }

    void ProssFuc()
    {
        // Example: pressed at 1.0 s and still held at 1.7 s gives 0.7, above the 0.6 default, so
        // the long action fires; drag frames skip this check, but the time keeps counting from the
        // press start.
        g_fTime = Time.time - g_fStartTime;
        if (g_fTime > g_fLongTimeDelay)
            LongAction();
    }

    void UpFuc()
    {
        g_fTime = Time.time - g_fStartTime;

        if (g_fTime < g_fShortTimeDelay)
        {
            ShortAction();
        }
        else if (m_bLongflag)
        {
            BlockWork.EndAction2();
        }
    }

    void ShortAction()
    {
        g_str = "ShortAction() " + ncount1.ToString();
        ncount1++;
        ShortPressEvent();
    }

    void LongAction()
    {
        // The flag keeps the long action to once per press; Run clears it when a new touch begins.
        if (!m_bLongflag)
        {
            g_str = "LongAction() " + ncount2.ToString();
            m_bLongflag = true;
            ncount2++;
            LongPressEvent();
        }
    }

    int ncount1;
    int ncount2;

    void Run()
    {	
        bool bdrag = false;
        if (Input.touchCount > 0)
        {
            if (m_bPressed == false)
            {			
                // On the first frame of a press, seeding the previous position with the current
                // one makes the first delta zero, so a press never starts as a drag.
                m_bLongflag = false;
                g_fStartTime = Time.time;
                m_vPrevPos = Input.mousePosition;
            }

            Vector3 MousePos = Input.mousePosition;
            m_vRet = MousePos - m_vPrevPos;
            float dist = Vector3.Distance(MousePos, m_vPrevPos);

            if (dist > g_fDragSenser)
            {
                bdrag = true;
                g_str2 = "dist " + dist.ToString();
            }
                
            m_vPrevPos = Input.mousePosition;

            if (dist > g_fDragSenser)
            {
                bdrag = true;
                g_str2 = "dist " + dist.ToString();
            }               
            m_vPrevPos = Input.mousePosition;

            m_bPressed = true;

            if (bdrag == false)
            {
                ProssFuc();
            }
        }
        else
        {
            // bdrag is always false in this branch, so every release is reported; UpFuc ends the
            // long action when one fired during the press.
            if (m_bPressed && (bdrag == false))
            {	
                UpFuc();
            }

            m_bPressed = false; 
        }

        if (m_bPressed && bdrag)
        {
            DragRun();
        }
    }
    // Use this for initialization
    void Start()
    {
        m_vPrevPos = Input.mousePosition;
    }

    void OnGUI()
    {
        if (Application.platform == RuntimePlatform.Android
            || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            g_str2 = "boxline " + BoxLine.g_pos.ToString();

            GUI.Label(new Rect(0f, 70f, 300f, 100f), g_str2);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (Application.platform == RuntimePlatform.Android
            || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Run();
        }
    }
}
