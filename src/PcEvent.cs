/*
 * Handles mouse input in the Windows editor and player. Each frame, Run sets the hero speed,
 * measures cursor movement, routes button presses and releases to the build, delete and rotate
 * roles, and moves the hero with the scroll wheel. Which button plays each role is set per
 * instance through the KEYENUM fields, and one button may hold several roles.
 */
using UnityEngine;
using System.Runtime.InteropServices;

using CyraLio;

public class PcEvent : MonoBehaviour
{
    public enum KEYENUM
    {
        LEFT = 0,
        RIGHT = 1,
        MIDDLE = 2
    }
    /// <summary>
    /// Enum values match the Input.GetMouseButton indices 0, 1 and 2 that EventCheck passes in.
    /// </summary>
    public KEYENUM BUILDKEY;
    public KEYENUM DELETEKEY;
    public KEYENUM ROTATEKEY;

    Vector3 m_vPrevPos;
    Vector3 m_vRet;

    bool m_bRoate = false;
    bool m_bBuildflag = false;

    [DllImport("CWExport", CallingConvention = CallingConvention.Cdecl)]
    static extern void SetHeroSpeed(float fSpeed);

    [DllImport("CWExport", CallingConvention = CallingConvention.Cdecl)]
    static extern void CBCameraDeltaYaw(float fyaw);

    [DllImport("CWExport", CallingConvention = CallingConvention.Cdecl)]
    static extern void CBTransrateHero(Vector3 vDir, float fSpeed);

    string g_str = " ";

    public float sensitivityYaw = 0.5f;
    public float sensitivityPitch = 4f;
    public float g_fDragSenser = 1.0f;
    public float m_fWheelSpeed = 10.0f;
    public float m_fMoveSpeed = 20.0f;
    /// <summary>
    /// Last box-line position acted on during a build press; its y fixes the height that building
    /// stays on.
    /// </summary>
    Vector3 m_vPrevBoxLine;

    void Start()
    {
        if (Application.platform == RuntimePlatform.WindowsEditor
            || Application.platform == RuntimePlatform.WindowsPlayer)
        {            
            string[] delObjName = { "UpKey", "RightKey", "LeftKey", "DownKey" };
            foreach (string name in delObjName)
            {
                GameObject DelObj = CWLib.FindChild(gameObject, name);
                if (DelObj)
                    DelObj.SetActive(false);
            }
        }
    }

    void OnGUI()
    {
        if (Application.platform == RuntimePlatform.WindowsEditor
                || Application.platform == RuntimePlatform.WindowsPlayer)
        {
            GUI.Label(new Rect(0f, 70f, 300f, 100f), "PC");
            GUI.Label(new Rect(0f, 100f, 300f, 100f), g_str);
        }
    }
    void Update()
    {
        if (Application.platform == RuntimePlatform.WindowsEditor
            || Application.platform == RuntimePlatform.WindowsPlayer)
            Run();
    }

    //Create block
    void BuildRun()
    {
        if (m_bBuildflag == false)
            return;
        // Example: pressing with g_pos at (5,3,7) stores (0,3,0), so the first frame differs,
        // places a block and stores (5,3,7); moving to (6,3,7) places another, while (6,4,7) is
        // ignored until the button is pressed again.
        if (BoxLine.g_pos == m_vPrevBoxLine)
            return;

        //if same height
        if (m_vPrevBoxLine.y != BoxLine.g_pos.y)
            return;

        m_vPrevBoxLine = BoxLine.g_pos;
        BlockWork.EndAction1();
    }

    //camera rotate
    void DragRun()
    {
        CWCamera.CameraPitch(-m_vRet.y * sensitivityPitch * Time.deltaTime);
        float yaw = m_vRet.x * sensitivityYaw * Time.deltaTime;
        CBCameraDeltaYaw(yaw);
    }

    //key check
    void UpEventCheck(KEYENUM nKey)
    {
        if (ROTATEKEY == nKey)
            m_bRoate = false;
        if (BUILDKEY == nKey)
        {
            m_bBuildflag = false;
            m_vPrevBoxLine = Vector3.zero;
        }
        if (DELETEKEY == nKey)
        {
            BlockWork.EndAction2();
        }
    }

    void DownEventCheck(KEYENUM nKey)
    {
        if (BUILDKEY == nKey)
        {
            m_bBuildflag = true;
            // x and z start at zero so that the first position under the cursor at this height
            // counts as new.
            m_vPrevBoxLine = Vector3.zero;
            m_vPrevBoxLine.y = BoxLine.g_pos.y;
        }
        if (DELETEKEY == nKey)
        {
            BlockWork.BeginAction2();
        }
        if (ROTATEKEY == nKey)
        {
            m_bRoate = true;
        }
    }

    void EventCheck(bool bdrag)
    {

        // While auto play runs or Left Control is held, no button changes or building are
        // processed this frame.
        if (BEUiMain.g_AutoPlay)
            return;

        if (Input.GetKey(KeyCode.LeftControl))
            return;


        if (Input.GetMouseButtonDown(0))
        {
            DownEventCheck(KEYENUM.LEFT);
        }
        if (Input.GetMouseButtonUp(0))
        {
            UpEventCheck(KEYENUM.LEFT);
        }

        if (Input.GetMouseButtonDown(1))
        {
            DownEventCheck(KEYENUM.RIGHT);
        }
        if (Input.GetMouseButtonUp(1))
        {
            UpEventCheck(KEYENUM.RIGHT);
        }

        if (Input.GetMouseButtonDown(2))
        {
            DownEventCheck(KEYENUM.MIDDLE);
        }
        if (Input.GetMouseButtonUp(2))
        {
            UpEventCheck(KEYENUM.MIDDLE);
        }

        BuildRun();     
    }

    void Run()
    {
        SetHeroSpeed(m_fMoveSpeed);
        Vector3 mousePos = Input.mousePosition;

        m_vRet = mousePos - m_vPrevPos;

        float dist = Vector3.Distance(mousePos, m_vPrevPos);

        bool bdrag = false;
        if (dist > g_fDragSenser)
        {
            bdrag = true;
        }

        EventCheck(bdrag);

        if (m_bRoate && bdrag)
        {
            DragRun();
        }

        // This is updated after the drag test and before the wheel handling, which can return
        // early, so the next frame's delta is always measured from this frame.
        m_vPrevPos = Input.mousePosition;

        float move = Input.GetAxis("Mouse ScrollWheel");
        if (move == 0f)
            return;
        Vector3 vDir = new Vector3();

        if (CWMainCamera.g_Main != null)
        {
            Ray ray = CWMainCamera.g_Main.ScreenPointToRay(mousePos);
            Vector3 vOri = ray.origin;
            Vector3 vRayDir = ray.direction;
            // The target is the point 1000 units along the ray from the camera through the cursor;
            // scrolling up passes a positive speed and scrolling down a negative one, and nothing
            // moves when no main camera exists.
            vDir = vOri + vRayDir * 1000f;

            if (move > 0f)
            {
                CBTransrateHero(vDir, m_fWheelSpeed);
            }
            else if (move < 0f)
            {
                CBTransrateHero(vDir, -m_fWheelSpeed);
            }

        }
        
    }        
}
