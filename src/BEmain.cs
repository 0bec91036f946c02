/*
 * Hosts the build editor scene. It waits for CWGame.g_bGameStart, then runs a one-time native
 * start and map load. From the next frame on it forwards picking and key releases to the native
 * selection exports each frame. ClearModel and SaveModel walk the children of the game's model
 * object, and BEUiMain calls them before its file operations.
 */
using UnityEngine;
using System;
using System.Runtime.InteropServices;

using CyraLio;
 

public class BEmain : MonoBehaviour
{
    [DllImport("CWExport")]
    private static extern void CBGlobalOption(int nDongFileload);

    [DllImport("CWExport")]
    private static extern void CBSelectKeyEvent(int nKey, int ctrkey);

    [DllImport("CWExport")]
    private static extern void CBSelectIncMove(int x, int y, int z);

    [DllImport("CWExport")]
    private static extern void CBBeginMark();

    [DllImport("CWExport")]
    private static extern void CBEndMark();

    [DllImport("CWExport")]
    private static extern void CBBlockRotate();

    [DllImport("CWExport")]
    private static extern void CBSaveModelBegin();
    [DllImport("CWExport")]
    private static extern void CBSaveModel(Vector3 vPos, Quaternion vRot, [In][MarshalAs(UnmanagedType.LPStr)]string strfile);
    [DllImport("CWExport")]
    private static extern void CBSaveModelEnd();

    [DllImport("CWExport")]
    private static extern void CBSingleStart();

    bool m_bOnce;

    [DllImport("CWExport")]
    private static extern void CBSetTextureFromUnity(IntPtr texture);
    
    public  GameObject          BeginMark;
    public  GameObject          EndMark;

    AssetBundle     ABFBX;

    public  void    ClearModel()
    {
        Transform gameModels = CWGame.GetModelObject().transform;

        int nchildcnt = gameModels.childCount;
        
        // Destroy is deferred to the end of the frame, so childCount and the child indices stay
        // valid while this loop runs.
        for (int i = 0; i < nchildcnt; i++)
        {
            Transform child = gameModels.GetChild(i);
            Destroy(child.gameObject);
        }
    }

    public  void    SaveModel()
    {
        // Each child's world position, rotation and name go out in one CBSaveModel call, bracketed
        // by the begin and end calls.
        CBSaveModelBegin();
        Transform gameModels = CWGame.GetModelObject().transform;
        
        int nchildcnt = gameModels.childCount;

        for (int i = 0; i < nchildcnt; i++)
        {
            Transform child = gameModels.GetChild(i);

            string name = child.name;

            CBSaveModel(child.position, child.rotation, name);
        }

        CBSaveModelEnd();
    }

    private	void	Awake()
    {
        // Raised in Awake so it is set before any Update runs.
        CWGame.g_bSpashStart = true;
    }

    void Update () 
	{
		if ( !CWGame.g_bGameStart ) return;
		
        if ( !m_bOnce )
		{
            // OnceRun always returns true, so setup happens once, and the return keeps Run out of
            // that same frame.
            m_bOnce = OnceRun();
            return;
        }

        Run();
    }
    
    public  bool OnceRun()
    {
		CBSingleStart();
		CWGame.MapLoad( "BuildEdit" );
		CBGlobalOption(1);
        return true;
	}
	
	public  void Run()
	{
		CWLib.PickingBlock();

		// Each key action fires on release and is skipped while CWGame.g_bInput is set.
		if ( Input.GetKeyUp( KeyCode.R ) && !CWGame.g_bInput )
		{
			CBBlockRotate();
		}
		
		
		if ( Input.GetKeyUp( KeyCode.B ) && !CWGame.g_bInput )
		{
			CBBeginMark();
			// The marker object is moved to BoxLine.g_pos after the native mark call.
			BeginMark.transform.position = BoxLine.g_pos; 
			
        }
		
		if ( Input.GetKeyUp( KeyCode.E ) && !CWGame.g_bInput )
		{
			CBEndMark();
			EndMark.transform.position = BoxLine.g_pos; 
        }
	
		// nctrl is 1 while left Control is held, and it travels with every select key event.
		int nctrl = 0;
		if ( Input.GetKey( KeyCode.LeftControl ))
		{
			nctrl = 1;			
		}
	
		if ( Input.GetKeyUp( KeyCode.LeftArrow ) && !CWGame.g_bInput )
		{
			// Select key codes: left 0, right 1, up 2, down 3, Delete 4, Home 5, End 6.
			CBSelectKeyEvent( 0, nctrl );
		}
		
		if ( Input.GetKeyUp( KeyCode.RightArrow ) && !CWGame.g_bInput )
		{
			CBSelectKeyEvent( 1, nctrl );
		}

		if ( Input.GetKeyUp( KeyCode.UpArrow ) && !CWGame.g_bInput )
		{
			CBSelectKeyEvent( 2, nctrl );
		}

		if ( Input.GetKeyUp( KeyCode.DownArrow ) && !CWGame.g_bInput )
		{
			CBSelectKeyEvent( 3, nctrl );
		}
		
		if ( Input.GetKeyUp( KeyCode.Delete ) && !CWGame.g_bInput )
		{
			CBSelectKeyEvent( 4, nctrl );
		}

		if ( Input.GetKeyUp( KeyCode.Home ) && !CWGame.g_bInput )
		{
			CBSelectKeyEvent( 5, nctrl );
		}
		
		if ( Input.GetKeyUp( KeyCode.End ) && !CWGame.g_bInput )
		{
			CBSelectKeyEvent( 6, nctrl );
		}

		if ( Input.GetKeyUp( KeyCode.PageDown ) && !CWGame.g_bInput )
		{
			// The page keys move the selection one step along y instead of sending a key code.
			CBSelectIncMove( 0, -1, 0 );
		}

		if ( Input.GetKeyUp( KeyCode.PageUp ) && !CWGame.g_bInput )
		{
			CBSelectIncMove( 0, 1, 0 );
		}
		
	}
}
