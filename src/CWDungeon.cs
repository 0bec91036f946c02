/*
 * Loads a dungeon map through the native CWExport library, lays out an 8 by 8 grid of terrain tile
 * objects and fills each tile with mesh data copied from native buffers. Run keeps calling Begin
 * until it succeeds. Begin fades in the backdrop, optionally starts the dungeon UI, creates the
 * native dungeon, builds every tile through MapLoad, points the ship from the map's start toward
 * its end, and starts a coroutine that rebuilds only the tiles the native side flags as changed.
 * Native mesh work for a tile always runs as CBMakeMesh, then the buffer copy, then
 * CBMakeMesh_Close.
 */
using UnityEngine;
using System.Collections;
using System.Runtime.InteropServices;
using CWStruct;

public class CWDungeon : CyraLio.CWBehaviour
{

    /// <summary>
    /// Tile objects indexed [z, x]. MapLoad fills this and UpdateMeshList reads it.
    /// </summary>
    private GameObject[,]   m_gArray;
	public string m_szName;
    private CWDungeonUI     m_mDungeonUI;
    const int       m_nMapWidth = 256;
	/// <summary>
	/// World size of one tile along x and z, so tile (3, 5) sits at local position (96, 0, 160).
	/// </summary>
	const int m_nSelWidth = 32;
    /// <summary>
    /// Grid origin passed to every native tile call. Nothing in this class changes it from 0.
    /// </summary>
    int             m_nStartX = 0;
    int             m_nStartZ = 0;
    int             m_nMapID = 0; 
    public GameObject[]     m_gWaterPrab;
    GameObject      m_gWater;
    UISprite        m_kBackSprite;
    bool            m_bBegin;
    public Vector3       m_vStart;
    public Vector3       m_vEnd;
    public GameObject m_gTerrain;
    public bool     m_bDungeonUI;
    /// <summary>
    /// Set by CWDungeonInfoUI.SelectSlot and passed to the dungeon UI when Begin runs.
    /// </summary>
    public static int m_nDungeonID = 0;

    [DllImport ( "CWExport" )]
    private static extern void CBDungeonMap(int nflag);
    [DllImport ( "CWExport" )]
    private static extern void CBGetMapPostion ( int nID, ref Vector3 vStart, ref Vector3 vEnd );
    [DllImport ( "CWExport" )]
    static extern int   CBCheckUpdateSell ( int nStartX, int nStartZ, int x, int z );
    [DllImport ( "CWExport" )]
    static extern void CBCreateDungeon ( int nInvenLoad, [In,MarshalAs(UnmanagedType.LPStr)] string szWorldname );
    [DllImport ( "CWExport" )]
    static extern void CBMakeMesh_Close ( int nStartX, int nStartZ, int mx,  int mz );
    [DllImport ( "CWExport" )]
    static extern void CBMakeMesh(int nUpdated, int nStartX, int nStartZ, int mx,  int mz );
    [DllImport ( "CWExport" )]
    static extern void CBBuildBuilding(int nStartX, int nStartZ, int mx, int mz );
    [DllImport ( "CWExport" )]
    static extern int   CBMakeSellData ( int nMapID, int nStartX, int nStartZ, int mx, int mz );
    [DllImport ( "CWExport" )]
    static extern void CBCreateMap ( int nMapNumber, int nStartX, int nStartZ  );
    [DllImport ("CWExport")]
    static extern int CBFindNameEx([In,MarshalAs(UnmanagedType.LPStr)] string szClass,[In,MarshalAs(UnmanagedType.LPStr)] string szname);
    [DllImport ( "CWExport" )]
    static extern int   CBGetVertexCount  ( int nStartX, int nStartZ, int mx, int mz );
    [DllImport ( "CWExport" )]
    static extern int   CBGetIndexCount  ( int nStartX, int nStartZ, int mx, int mz );
    [DllImport ( "CWExport" )]
    static extern void CBGetMeshBuffer(int nStartX, int nStartZ, int mx, int mz,ref Vector3[] vv, ref Vector2[] uv, ref int[] nIndex, ref Color[] color );
    [DllImport ( "CWExport" )]
    static extern void CBCloseMap ( );

    public void DeleteALL()
    {
        if ( m_mDungeonUI != null )
        {
            m_mDungeonUI.gameObject.SetActive ( false );
        }
        CWPrefabList.DeleteAll ( );
        ClearMap ( );
    }

    void Destroy()
    {
        ClearMap ( );

        m_kBackSprite.gameObject.SetActive ( false );
    }

    /// <summary>
    /// Returns false when the back image or its TweenAlpha is missing, so Run retries on its next
    /// call. Nothing after that check has run yet at that point.
    /// </summary>
    bool Begin()
    {
        GameValues.g_bAutoMove = false;
        m_kBackSprite = CWWarGame.GetBackImage ( );
        if ( m_kBackSprite == null )
        {
            return false;
        }

        TweenAlpha kAlpha = m_kBackSprite.gameObject.GetComponent <TweenAlpha>( );
        if ( kAlpha == null )
        {
            return false;
        }

        if ( kAlpha != null )
        {
            kAlpha.ResetToBeginning ( );
            kAlpha.PlayForward ( );
        }
        m_kBackSprite.gameObject.SetActive ( true );

        if (m_bDungeonUI)
        {
            m_mDungeonUI = ShipMainUI.GetDungeon ( );

            m_mDungeonUI.gameObject.SetActive ( true );
            m_mDungeonUI.Begin ( m_szName, m_nDungeonID );
        }
        else
        {
            m_mDungeonUI = null;
        }

        // The native dungeon must exist before MapLoad looks up the map and builds tiles from it.
        CBCreateDungeon ( 0, m_szName );
        MapLoad ( );
        if (CWGame.m_ShipManager != null)
        {
            int n = CBFindNameEx ("CCWMap", m_szName);

            // Only non-PVP maps place the ship and start the scripted approach.
            if(!CWPvpManager.GetInstance.IsPVPMap())
            {
            CBGetMapPostion ( n, ref m_vStart, ref m_vEnd );
            CWGame.m_ShipManager.SetPostion ( m_vStart);
            CWSimpleMove mSimpleMove = CWGame.m_ShipManager.gameObject.AddComponent < CWSimpleMove> ( );
            if ( mSimpleMove != null )
            {
                mSimpleMove.m_gActor = CWGame.m_ShipManager.gameObject;
                    // Height is dropped from both points so the ship turns only about the vertical
                    // axis. A start of (0, 5, 0) and an end of (10, 0, 0) give forward (1, 0, 0).
                    Vector3 vTar = m_vEnd;
                    Vector3 vSrc = m_vStart;
                    vTar.y = 0;
                    vSrc.y = 0;
                    Vector3 vDir = vTar - vSrc;
                    vDir.Normalize ( );
                    CWGame.m_ShipManager.gameObject.transform.forward = vDir;
                mSimpleMove.m_gTargetPosition = m_vEnd;
                mSimpleMove.m_fSpeed = 4.0f;
                mSimpleMove.m_nType = CWSimpleMove.DESTORYTYPE.THISSCRIPTFILE;
                // The move component is removed after 3 seconds whether or not the ship has
                // reached the end. OnMoveHero later adds a faster one with no timer.
                Destroy ( mSimpleMove, 3.0f );
                }
            }
        }
        // Keeps polling for changed tiles for as long as this object runs.
        StartCoroutine( "UpdateMeshList" );
        return true;
    }

    public override void Run()
    {
        if ( !m_bBegin )
        {
            // m_bBegin stays false until Begin returns true, so setup repeats on every Run until
            // the back image is available.
            m_bBegin = Begin ( );
        }
        base.Run ( );
    }

    protected override void Close()
    {
        m_bBegin = false;
        base.Close ( );
    }

    /// <summary>
    /// Clears the begin flag so the next Run performs the full setup again, and switches the game
    /// and the native side into dungeon map mode.
    /// </summary>
    protected override void Init()
    {
        m_bBegin = false;
        GameValues.g_bDungeonmap = true;
        CBDungeonMap(1);

		ShipMainUI.ShowWarNoMove ( );
        base.Init ( );
    }

    public void OnMoveHero()
    {
        CWSimpleMove mSimpleMove = CWGame.m_ShipManager.gameObject.AddComponent < CWSimpleMove> ( );
        if ( mSimpleMove != null )
        {
            mSimpleMove.m_gActor = CWGame.m_ShipManager.gameObject;
            mSimpleMove.m_gTargetPosition = m_vEnd;
            mSimpleMove.m_fSpeed = 20.0f;
            mSimpleMove.m_nType = CWSimpleMove.DESTORYTYPE.THISSCRIPTFILE;
        }
    }

    public override bool OnceRun()
    {
        return base.OnceRun ( );
    }

    /// <summary>
    /// Every 0.2 seconds, scans all 64 tiles and rebuilds those the native side reports as changed.
    /// After CBMakeMesh it waits one frame before copying, so at most one tile is copied per frame.
    /// </summary>
    IEnumerator UpdateMeshList()
    {
        while ( true )
        {
            const int       nSize = 8;
            for ( int z = 0; z < nSize; ++z )
            {
                for ( int x = 0; x < nSize; ++x )
                {
                    if ( CBCheckUpdateSell ( m_nStartX, m_nStartZ, x, z ) > 0 )
                    {
                        CBMakeMesh ( 1, m_nStartX, m_nStartZ, x, z );
                        yield return null;
                        GameObject gg = m_gArray[ z, x ];
                        if ( gg.GetComponent <MeshFilter> ( ).sharedMesh == null )
                        {
                            gg.GetComponent <MeshFilter> ( ).sharedMesh = new Mesh ( );
                        }
                        MakeMesh ( x, z, gg.GetComponent<MeshFilter>().sharedMesh );
                        CBMakeMesh_Close ( m_nStartX, m_nStartZ, x, z );
                    }
                }
            }
            yield return new WaitForSeconds ( 0.2f );
        }
    }

    /// <summary>
    /// Refills kMesh from the native buffers of tile (mx, mz). Returns false for a null mesh, for
    /// zero vertices, or for more than 65535 vertices, which is the limit of Unity's default 16-bit
    /// index format. The managed arrays are sized from the native counts, and the native side
    /// writes into them.
    /// </summary>
    private bool MakeMesh ( int mx, int mz, Mesh kMesh )
    {
        if ( kMesh == null )
        {
            return false;
        }

        kMesh.Clear ( );
        //// 버텍스 버퍼와 인덱스 버퍼 갯수를 구해낸다.
        int   nVertexCount = CBGetVertexCount (  m_nStartX, m_nStartZ, mx, mz );
        int   nIndexCount = CBGetIndexCount (  m_nStartX, m_nStartZ, mx, mz );
        if ( nVertexCount == 0 )
        {
            return false;
        }

        if ( nVertexCount > 65535 )
        {
            Debug.Log ( "Over Data " + nVertexCount.ToString() );
            return false;
        }

        if ( nIndexCount > 65535 )
        {
        }

        //// 버퍼를 준비한다
        //// 버텍스 갯수만큼 준비한다
        Vector3[] vv = new Vector3[nVertexCount];
        Vector2[] uv = new Vector2[nVertexCount];
        Color[] color = new Color[nVertexCount];
        int[] nSub = new int[nIndexCount];
        //// 버퍼를 얻어낸다
        CBGetMeshBuffer ( m_nStartX, m_nStartZ, mx, mz, ref vv, ref uv, ref nSub, ref color );
        //// 얻어낸 버퍼를 생성하여 준다.
        kMesh.vertices = vv;
        kMesh.uv = uv;
        kMesh.triangles = nSub;
        kMesh.colors = color;
        //// 노멀을 새로 계산하여준다. 
        //// 버텍스가 증가될경우 해줘야된다.
        //// 데이터를 무지하게 많이 차지하기 때문에 주의해서 쓸것
        //// 사실 노멀 GPU 안써주는 추세라서 꼭 쓸 필요는 없다
        kMesh.RecalculateNormals ( );
        uv = null;
        vv = null;
        color = null;
        nSub = null;
        return true;
    }
    
    /// <summary>
    /// Destroy is deferred until the end of the frame, so childCount stays fixed and the index loop
    /// visits every child. The Water child's mesh is skipped because it comes from a prefab rather
    /// than being created here.
    /// </summary>
    void ClearMap()
    {
        CBCloseMap ( );

        for (int i = 0; i < this.transform.childCount; i++)
        {
            Transform child = this.transform.GetChild ( i );
			if (child.name != "Water")
			{
                DestroyImmediate( child.GetComponent<MeshFilter>().sharedMesh);
			}
            Destroy ( child.gameObject );
            }
        }

    /// <summary>
    /// Builds the whole map. First it creates the water, then one pass over all 64 tiles makes the
    /// native cell data and the tile objects, a second pass builds buildings, and a third pass
    /// makes and copies every mesh. If the map name is not found, it stops after creating the water
    /// and leaves no tiles.
    /// </summary>
    void MapLoad()
    {
        ClearMap ( );
        
        if (m_mDungeonUI != null)
        {
            STRUCTCCWDungeon info = m_mDungeonUI.GetData();
            int n =info.m_nWatertype;
            // The dungeon's water type indexes m_gWaterPrab directly. Without a dungeon UI, the
            // first water prefab is used.
            m_gWater = (GameObject)Instantiate(m_gWaterPrab[n]);
        }
        else
        {
            m_gWater = (GameObject)Instantiate(m_gWaterPrab[0]);
        }
        m_gWater.name = "Water";
        m_gWater.transform.parent = transform;
        int nID = CBFindNameEx ("CCWMap", m_szName);
        if (nID == 0)
        {
            Debug.LogError(m_szName + " file not found!");
            return;
        }
        m_nMapID = nID;
        CBCreateMap ( m_nMapID, 0, 0 );

        m_gWater.transform.position = Vector3.zero;
        
        const int nCount = 8;
        m_gArray = new GameObject[nCount, nCount];
        for ( int z = 0; z < nCount; z ++ )
        {
            for ( int x = 0; x < nCount; x ++ )
            {
                CBMakeSellData ( m_nMapID, 0, 0, x, z );
                GameObject kGG = (GameObject)Instantiate ( m_gTerrain );
                kGG.transform.parent = transform;
                kGG.transform.localPosition = new Vector3 ( x * m_nSelWidth, 0, z * m_nSelWidth );
                // Tile names take the form 0_0_x_z, for example 0_0_3_5.
                kGG.name = string.Format ( "0_0_{0}_{1}", x, z );
                m_gArray[ z, x ] = kGG;
            }
        }

        for ( int z = 0; z < nCount; z ++ )
        {
            for ( int x = 0; x < nCount; x ++ )
            {
                CBBuildBuilding ( m_nStartX, m_nStartZ, x, z );
            }
        }

        for ( int z = 0; z < nCount; z ++ )
        {
            for ( int x = 0; x < nCount; x ++ )
            {
                CBMakeMesh ( 1, m_nStartX, m_nStartZ, x, z );
                GameObject gg1 = m_gArray[ z, x ];
                if ( gg1.GetComponent <MeshFilter> ( ).sharedMesh == null )
                {
                    gg1.GetComponent <MeshFilter> ( ).sharedMesh = new Mesh ( );
                }
                MakeMesh ( x, z, gg1.GetComponent<MeshFilter>().sharedMesh);
                CBMakeMesh_Close ( m_nStartX, m_nStartZ, x, z );
            }
        }
    }

}
