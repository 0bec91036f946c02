/*
 * Editor scene controller that hands the placed turret and building to the native CWExport library
 * so they become part of the map. BuildUpdate reads the turret and building GameObjects, clears
 * turrets from all cells of the 8 by 8 map grid and registers the current ones. CWBuildMap.MapLoad
 * calls it after the map's cells exist and before buildings and meshes are built. Two on-screen
 * buttons reload the map through CWBuildMap.ResetMap or ask the native side to save its entity
 * data.
 */
using UnityEngine;
using System.Security.Cryptography;
using System;
using System.Runtime.InteropServices;

public class CWBuildEditMain : CWSingleton<CWBuildEditMain> 
{
    [DllImport("CWExport", EntryPoint="CBSaveEntityData" ) ]
    static extern void   CBSaveEntityData();

    [DllImport("CWExport", EntryPoint = "CBFindNameEx")]
    static extern int  CBFindNameEx([In, MarshalAs(UnmanagedType.LPStr)] string szClass, [In, MarshalAs(UnmanagedType.LPStr)] string szname);

    [DllImport("CWExport", EntryPoint="CBAddBuildData" ) ]
    static extern void   CBAddBuildData( int nStartX, int nStartZ, int mx, int mz, float x, float y, float z, int nID, int nResBlock, int nResCount, int nBonusBlock ,int nLevel);

    [DllImport("CWExport", EntryPoint = "CBTurretClear")]    
    static extern void CBTurretClear(int x, int z);

    [DllImport("CWExport", EntryPoint="CBClearGround" ) ]
    static extern void   CBClearGround(int mode);

    [DllImport("CWExport", EntryPoint="CBBlockFullFuc" ) ]
    static extern void   CBBlockFullFuc(int nTargetBlock, int nFullblock);

    [DllImport("CWExport", EntryPoint="CBEditBlockListPlay" ) ]
    static extern void  CBEditBlockListPlay();

    [DllImport("CWExport", EntryPoint="CBEditBlockListStop" ) ]
    static extern void  CBEditBlockListStop();

    [DllImport("CWExport", EntryPoint="CBUpdateBlockImage" ) ]
    static extern void  CBUpdateBlockImage();

    [DllImport("CWExport", EntryPoint="CBGetBlockListDir" ) ]
    static extern System.IntPtr  CBGetBlockListDir();

    [DllImport("CWExport", EntryPoint="CBSaveBlockListFuc" ) ]
    static extern int   CBSaveBlockListFuc([In, MarshalAs(UnmanagedType.LPWStr)] string szName );

    [DllImport("CWExport", EntryPoint="CBFileDialog" ) ]
    static extern System.IntPtr   CBFileDialog( string strpath);

    [DllImport("CWExport", EntryPoint="CBSaveFileDialog" ) ]
    static extern System.IntPtr   CBSaveFileDialog( string strpath);

    [DllImport("CWExport", EntryPoint="CBBuildBuilding" ) ]
    static extern void   CBBuildBuilding(int nStartX, int nStartZ, int mx, int mz);

    [DllImport("CWExport", EntryPoint="CBAddTurret" ) ]
    static extern void   CBAddTurret(int nStartX, int nStartZ, int mx, int mz, int x, int z, int nlevel, int nStarCount,int nMaxHP,int nRenderMesh, float fAngle, [In, MarshalAs(UnmanagedType.LPStr)] string szFile, [In, MarshalAs(UnmanagedType.LPStr)] string szTurret);

    /// <summary>
    /// Map whose ResetMap reruns the full load, which in turn calls BuildUpdate.
    /// </summary>
    public CWBuildMap m_kMap;
    /// <summary>
    /// ID of the last building registered by BuildUpdate, found by name in the native block list.
    /// </summary>
    public int m_nBuildID;
    public GameObject m_gTurret;
    public GameObject m_gBuilding;
    string m_szFilename = "NoName";

    void Start()
    {
        CWGame.g_bGameStart = true;

    }
    /// <summary>
    /// Registers placements in the native map. Turrets are cleared from all 64 cells first, so one
    /// from an earlier load does not remain next to the current one.
    /// </summary>
    public void BuildUpdate()
    {
        //터렛은 단일 시스템
        int nSize = 8;
        for (int z = 0; z < nSize; z++)
            for (int x = 0; x < nSize; x++)
                CBTurretClear(x, z);

        // Only an active turret whose name has more than one character is registered.
        if(m_gTurret.activeInHierarchy )
        {
            CWBlockBuild kComp = m_gTurret.GetComponent<CWBlockBuild>();
            if(kComp != null && kComp.m_szName.Length>1)
            {
                // Positions are truncated to whole blocks and divided by the 32-block cell width,
                // so x = 70.9 becomes 70 and cell 2; the cell indices are also stored back on the
                // component.
                int nx = (int)kComp.transform.position.x;
                int nz = (int)kComp.transform.position.z;
                int star = kComp.m_nStarCnt;

                float ang = kComp.m_fRotateSpeed;
                kComp.m_nSellX = nx / 32;
                kComp.m_nSellZ = nz / 32;

                GameObject go = kComp.gameObject;
                 string filename = string.Empty;
                  filename =  kComp.m_szName;
                    
                  string szcode = kComp.m_szTurret ;
                //터렛 등록
                CBAddTurret(kComp.m_nStartX, kComp.m_nStartZ, kComp.m_nSellX, kComp.m_nSellZ, nx, nz, 0, star, 100, 0, ang, filename,szcode);
            }
        }
        if(m_gBuilding.activeInHierarchy)
        {
            BuildData kComp = m_gBuilding.GetComponent<BuildData>();

            if(kComp != null && kComp.m_szName.Length>1)
            {
                    
                    int nx = (int)kComp.transform.position.x;
                    int nz = (int)kComp.transform.position.z;
                    int ny = (int)kComp.transform.position.y;
                // The building is looked up by name in the native CCWBlockList table; an ID of 0
                // means not found and ends BuildUpdate without registering it.
                kComp.nID = CBFindNameEx("CCWBlockList", kComp.m_szName);

                    if (kComp.nID == 0)
                        return;

                    m_nBuildID = kComp.nID;
                    // The cell indices passed are the ones already stored on the BuildData
                    // component, not computed here; the height is passed along with x and z.
                    CBAddBuildData(kComp.m_nStartX, kComp.m_nStartZ, kComp.m_nSellX, kComp.m_nSellZ, nx, ny, nz, kComp.nID,(int)kComp.nResBlock,kComp.nResCount, (int)kComp.nBonusBlock,(int)kComp.nBuildColor);

            }
        }
    }
    public void LoadFuc()
    {
        m_kMap.ResetMap();
    }
    public void SaveFuc()
    {
    }

    /// <summary>
    /// Two 100 by 100 buttons at the top left: Load rebuilds the whole map, Save calls the native
    /// entity save.
    /// </summary>
    void OnGUI()
    {
        if (GUI.Button(new Rect(0, 0, 100, 100), "Load"))
        {
            LoadFuc();
        }
        if (GUI.Button(new Rect(0, 100, 100, 100), "Save"))
        {
            CBSaveEntityData();
        }
    }

    void Update()
    {
    }

}
