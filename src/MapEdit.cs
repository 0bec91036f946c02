/*
 * Sets up a map-editing scene backed by functions in the native CWExport library. OnceRun reuses
 * or creates the shared temp objects in GameValues, and makes this object both the world map and
 * the center map. It then builds a "BuildList" child filled with one empty named GameObject per
 * building entry read from the native map data. Finally it loads the map and places the hero above
 * the grid centre. SaveBuildDir goes the other way: it clears the native list, adds each BuildList
 * child's name and position as ints, and saves.
 */
using System.Runtime.InteropServices;
using CyraLio;
using UnityEngine;

public class MapEdit : CWBehaviour
{
#region 1) Unity Elements
    public string m_szMapName;
    private string m_szFilename;

    private GameObject m_gBuildList;
    public GameObject m_gBuildPrefab;
	#endregion

#region 2) DLL Function
    [DllImport("CWExport", EntryPoint = "CBGetMapXmlDir")]
    private static extern System.IntPtr CBGetMapXmlDir();

    /// <summary>
    /// This one takes a UTF-16 string (LPWStr), while the other imports pass ANSI strings (LPStr).
    /// </summary>
    [DllImport("CWExport", EntryPoint = "CBDelPathString")]
    private static extern System.IntPtr CBDelPathString([In][MarshalAs(UnmanagedType.LPWStr)] string szname);

    [DllImport("CWExport", EntryPoint = "CBGetBlockListDir")]
    private static extern System.IntPtr CBGetBlockListDir();

    [DllImport("CWExport", EntryPoint = "CBLoadMapXML")]
    private static extern void CBLoadMapXML([In][MarshalAs(UnmanagedType.LPStr)] string pszName);

    [DllImport("CWExport", EntryPoint = "CBSaveNpcMap")]
    private static extern void CBSaveNpcMap([In][MarshalAs(UnmanagedType.LPStr)] string szname);

    [DllImport("CWExport", EntryPoint = "CBGetMapBlockListCount")]
    private static extern int CBGetMapBlockListCount([In][MarshalAs(UnmanagedType.LPStr)] string szname);

    /// <summary>
    /// The name comes back as a pointer, and the block's integer coordinates come back through the
    /// three ref arguments.
    /// </summary>
    [DllImport("CWExport", EntryPoint = "CBGetMapBlockListName")]
    private static extern System.IntPtr CBGetMapBlockListName([In][MarshalAs(UnmanagedType.LPStr)] string szname, int num, ref int x, ref int y, ref int z);

    [DllImport("CWExport", EntryPoint = "CBMapBlockListAllDelete")]
    private static extern void CBMapBlockListAllDelete([In][MarshalAs(UnmanagedType.LPStr)] string szname);

    [DllImport("CWExport", EntryPoint = "CBMapBlockListAdd")]
    private static extern void CBMapBlockListAdd([In][MarshalAs(UnmanagedType.LPStr)] string szName, [In][MarshalAs(UnmanagedType.LPStr)] string szBlockList, int x, int y, int z);
#endregion

#region 3) 생성
    private void LoadBuildDir(string szMapName)
    {
        CBLoadMapXML(szMapName);
        int nCount = CBGetMapBlockListCount(szMapName);
        // Each entry j from 0 to count - 1 becomes an empty child named after the entry, at its
        // integer coordinates in BuildList's local space.
        for (int j = 0; j < nCount; j++)
        {
            int nX = 0;
            int nY = 0;
            int nZ = 0;
            System.IntPtr pNamePtr = CBGetMapBlockListName(szMapName, j, ref nX, ref nY, ref nZ);
            // The native string is read as ANSI text.
            string szName = Marshal.PtrToStringAnsi(pNamePtr);

            GameObject gBuild = new GameObject(szName);
            gBuild.transform.parent = m_gBuildList.transform;
            gBuild.transform.localPosition = new Vector3(nX, nY, nZ);
        }
    }

    private void SaveBuildDir(string szMapName)
    {
        CBMapBlockListAllDelete(szMapName);

        Transform kTransform = m_gBuildList.transform;
        // Each child's world position is cast to int, which truncates toward zero, so 2.9 becomes
        // 2 and -1.7 becomes -1.
        for (int i=0; i<kTransform.childCount; i++)
        {
            Transform kChild = kTransform.GetChild(i);
            CBMapBlockListAdd(szMapName, kChild.name, (int)kChild.position.x,
                (int)kChild.position.y, (int)kChild.position.z);
        }
        CBSaveNpcMap(szMapName);
	}
#endregion

#region 4) 컴포넌트
	public override bool OnceRun()
    {
		if(GameValues.g_MapTempObject == null)
		{
        	// MapDir is reused if present, but UserDir below is always created fresh on each call.
        	GameValues.g_MapTempObject = new GameObject("MapDir");
		}
        GameValues.g_UserTempObject = new GameObject("UserDir");
		GameValues.g_WorldMapDir = base.gameObject;
		GameValues.g_gCenterMap = base.gameObject;

        m_gBuildList = new GameObject("BuildList");
        m_gBuildList.transform.parent = this.transform;
        // BuildList sits at world origin under this object.
        m_gBuildList.transform.position = new Vector3(0, 0, 0);
        LoadBuildDir(m_szMapName);

        CWGame.MapLoad(m_szMapName);
		// The hero is placed at the centre of the world grid, 30 units up. Integer division halves
		// an odd size downward, so 257 gives 128.
		CWGame.g_gHero.transform.position = new Vector3(CWGame.g_nWORLDMAPGRIDSIZE/2, 30, CWGame.g_nWORLDMAPGRIDSIZE/2);
        return base.OnceRun();
	}

	public override void Run ()
	{
        base.Run();
	}
#endregion

#region 5) 멤버
    private void ClearBuild()
    {
    }
#endregion

#region Gui
    void OnGUI()
    {
    }
	#endregion
}
