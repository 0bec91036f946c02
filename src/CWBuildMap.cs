/*
 * Loads a named map through the native CWExport library and shows it as an 8 by 8 grid of terrain
 * children, one mesh per 32-block cell. MapLoad clears the old grid, creates the native map,
 * spawns a terrain copy per cell, lets CWBuildEditMain register placements, builds buildings into
 * each cell and then fetches each cell's mesh. MakeMesh copies native vertex, UV, index and color
 * buffers into a Unity Mesh, and UpdateMeshList repeats that for cells the native side reports as
 * changed. ClearMap closes the native map and destroys the children and their meshes, both on
 * reload and on destroy.
 */
using UnityEngine;
using System.Collections;
using System.Runtime.InteropServices;
using CyraLio;

public class CWBuildMap : CWBehaviour
{
    /// <summary>
    /// Terrain objects indexed [z, x], filled by MapLoad.
    /// </summary>
    GameObject[,] m_gArray;
    public static int m_nDungeonID = 0;
    public string m_szName;
    public GameObject m_gTerrain ;

    /// <summary>
    /// 256 / 32 gives the 8 cells per side used as nSize in every loop.
    /// </summary>
    const int m_nMapWidth = 256;
    const int m_nSelWidth=32;
    /// <summary>
    /// These are not assigned in this class, so they stay 0, the same origin MapLoad passes to
    /// CBCreateMap and CBMakeSellData.
    /// </summary>
    int m_nStartX;
    int m_nStartZ;
    int m_nMapID;
    bool m_bBegin;

    [DllImport("CWExport", EntryPoint = "CBCheckUpdateSell")]
    static extern int CBCheckUpdateSell(int nStartX, int nStartZ, int x, int z);
    [DllImport("CWExport", EntryPoint = "CBMakeMesh_Close")]
    static extern void CBMakeMesh_Close(int nStartX, int nStartZ, int mx, int mz);
    [DllImport("CWExport", EntryPoint = "CBMakeMesh")]
    static extern void CBMakeMesh(int nUpdated , int nStartX, int nStartZ, int mx, int mz);
    [DllImport("CWExport", EntryPoint = "CBBuildBuilding")]
    static extern void CBBuildBuilding(int nStartX, int nStartZ, int mx, int mz);

    [DllImport("CWExport", EntryPoint = "CBMakeSellData")]
    static extern int   CBMakeSellData(int nMapID,  int nStartX, int nStartZ, int mx, int mz);

    [DllImport("CWExport", EntryPoint = "CBCreateMap")]
    static extern void   CBCreateMap(int nMapNumber, int nStartX, int nStartZ);

    [DllImport("CWExport", EntryPoint = "CBFindNameEx")]
    static extern int CBFindNameEx([In, MarshalAs(UnmanagedType.LPStr)] string szClass, [In, MarshalAs(UnmanagedType.LPStr)] string szname);

    [DllImport("CWExport", EntryPoint = "CBGetVertexCount")]
    static extern int   CBGetVertexCount(int nStartX, int nStartZ, int mx, int mz);

    [DllImport("CWExport", EntryPoint = "CBGetIndexCount")]
    static extern int   CBGetIndexCount(int nStartX, int nStartZ, int mx, int mz);

    [DllImport("CWExport", EntryPoint = "CBGetMeshBuffer")]
    static extern void CBGetMeshBuffer(int nStartX, int nStartZ, int mx, int mz, ref Vector3[] vv, ref Vector2[] uv, ref int[] nIndex,ref Color[] color);

    [DllImport("CWExport", EntryPoint = "CBCloseMap")]
    static extern void CBCloseMap();


    public void ResetMap()
    {
        MapLoad();
    }

    void OnDestroy()
    {
        ClearMap();

    }
    protected override void Close()
    {
        m_bBegin = false;
        base.Close();
    }
    protected override void Init()
    {
        MapLoad();
        base.Init();
    }

    public override bool OnceRun()
    {
        return base.OnceRun();
    }
    /// <summary>
    /// Every 0.2 s, checks all 64 cells and rebuilds only those the native side reports as changed.
    /// The frame yield after CBMakeMesh spreads several rebuilds over frames; CBMakeMesh_Close
    /// follows the copy for the same cell.
    /// </summary>
    IEnumerator UpdateMeshList()
    {
        while (true)
        {
            int nSize = 8;
            //영역 갱신리스트..
            for (int z = 0; z < nSize; z++)
                for (int x = 0; x < nSize; x++)
                {
                    if (CBCheckUpdateSell(m_nStartX, m_nStartZ, x, z) > 0)
                    {
                        CBMakeMesh(1, m_nStartX, m_nStartZ, x, z);// 업데이트 
                        yield return null;
                        GameObject  gg = m_gArray[z, x];
                        // The terrain copy may have no mesh yet; one is created on first use and
                        // reused afterwards.
                        if (gg.GetComponent<MeshFilter>().sharedMesh == null)
                        {
                            gg.GetComponent<MeshFilter>().sharedMesh = new Mesh();
                        }

                        MakeMesh(x, z, gg.GetComponent<MeshFilter>().sharedMesh);
                        CBMakeMesh_Close( m_nStartX, m_nStartZ, x, z);
                    }
                }
            yield return new WaitForSeconds(0.2f);
        }
    }

    /// <summary>
    /// Returns false and leaves the mesh cleared when the cell has no vertices or more than 65535,
    /// the limit of Unity's default 16-bit index format.
    /// </summary>
    bool MakeMesh(int mx,int mz,Mesh kMesh)
    {
        if (kMesh == null)
            return false;

        kMesh.Clear();
        int nvertexCnt = CBGetVertexCount(m_nStartX, m_nStartZ, mx, mz);
        int nIndexCnt =  CBGetIndexCount(m_nStartX, m_nStartZ, mx, mz);

        if (nvertexCnt == 0)
            return false;


        if (nvertexCnt > 65535)
        {
            Debug.Log ( "Over Data " + nvertexCnt.ToString() );
            return false;
        }
        // Buffers are sized from the native counts, and CBGetMeshBuffer fills them in place.
        Vector3[] vertices = new Vector3[nvertexCnt];
        Vector2[] uvs = new  Vector2[nvertexCnt];
        Color[] colors = new Color[nvertexCnt];

        int[] triangles =new int[nIndexCnt];

        CBGetMeshBuffer( m_nStartX, m_nStartZ, mx, mz, ref vertices, ref uvs, ref triangles, ref colors);

        // Vertices are set before triangles, because Unity checks triangle indices against the
        // current vertex count.
        kMesh.vertices = vertices;
        kMesh.uv = uvs;
        kMesh.triangles = triangles;
        kMesh.colors = colors;
        kMesh.RecalculateNormals();
        uvs = null;
        vertices = null;
        colors = null;
        triangles = null;
        return true;
    }
    /// <summary>
    /// Destroy only removes objects at the end of the frame, so childCount and GetChild(i) stay
    /// stable through the loop. Each mesh is destroyed separately because a Mesh made with new Mesh
    /// is not freed along with its GameObject.
    /// </summary>
    void ClearMap()
    {
        CBCloseMap();
        for (int i = 0; i < this.transform.childCount; i++)
        {
            Transform realChild = this.transform.GetChild(i);
            DestroyImmediate(realChild.GetComponent<MeshFilter>().sharedMesh);
            Destroy(realChild.gameObject);
        }

    }
    
    void MapLoad()
    {
        ClearMap();
        int nMapID = CBFindNameEx("CCWMap", m_szName);
        
        // On an unknown name the old grid has already been cleared, so the map is left empty.
        if ( nMapID == 0 )
        {
            Debug.LogError ( m_szName + " file not found!");
            return ;
        }
        
        m_nMapID = nMapID;
        CBCreateMap(m_nMapID,0,0);//맵 테이블을 설정시킨다.( 데이터 초기화..)

        int nSize = 8;
        m_gArray = new GameObject[nSize, nSize];

        for (int z = 0; z < nSize; z++)
            for (int x = 0; x < nSize; x++)
            {
                // Each cell's native data is prepared before its terrain object is placed at x*32,
                // z*32, so cell (2, 5) sits at local (64, 0, 160).
                CBMakeSellData(m_nMapID, 0, 0, x, z);//영역 데이터 설정 
                GameObject gg = Instantiate(m_gTerrain) as GameObject;
                gg.transform.parent = this.transform;
                gg.transform.localPosition = new Vector3(x * m_nSelWidth, 0, z * m_nSelWidth);
                gg.name = string.Format("0_0_{0}_{1}", x, z);
                m_gArray[z, x] = gg;
            }

        // Placements are registered only after all cells exist; buildings are then built into
        // every cell, and meshes are generated in a final pass.
        CWBuildEditMain kbuild = CWBuildEditMain.GetInstance;


         kbuild.BuildUpdate();

        for (int z = 0; z < nSize; z++)
            for (int x = 0; x < nSize; x++)
            {
                CBBuildBuilding(m_nStartX, m_nStartZ, x, z);
            }

        for (int z = 0; z < nSize; z++)
            for (int x = 0; x < nSize; x++)
            {
                CBMakeMesh(1, m_nStartX,m_nStartZ,x,z);
                GameObject gg = m_gArray[z, x];
                if (gg.GetComponent<MeshFilter>().sharedMesh == null)
                {
                    gg.GetComponent<MeshFilter>().sharedMesh = new Mesh();
                }

                MakeMesh(x, z, gg.GetComponent<MeshFilter>().sharedMesh);
                CBMakeMesh_Close( m_nStartX, m_nStartZ, x, z);
            }

    }
}
