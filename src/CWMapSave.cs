/*
 * Runs a map editor scene over a native map library and mirrors a named map's terrain, turrets and
 * build blocks as Unity objects. Every load path goes through MapLoad. MapLoad clears the scene
 * and has the native side build each 32-unit cell. It then copies each cell's mesh into a terrain
 * object and recreates the build block objects from native data. Apply pushes edited turret and
 * build block objects back through BuildUpdate and then reloads, so scene edits reach native data
 * only through Apply. MapSave writes the cells and entity data out, and the buttons and the batch
 * coroutine chain these steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;
using CyraLio;
using CWStruct;
using CWDefine;
using CWEnum;

public class CWMapSave : CWBehaviour {

    /// <summary>
    /// The map entity name. MapLoad looks the map up by this name and also checks it for dungeon
    /// data, so a name with no CCWMap entry leaves an emptied scene.
    /// </summary>
    public String m_szName;     //파일이름 
    /// <summary>
    /// LOAD reads each cell's saved data, while CREATE and APPLAY regenerate it. APPLAY alone also
    /// pushes the scene's turrets and build blocks back before the buildings are made.
    /// </summary>
    enum LOADTYPE //어떤작업을 할건지 ector
    {
        LOAD,
        APPLAY,
        CREATE
    };
    private LOADTYPE m_Type; //어떤작업을 할건지 심볼
    
    
    /// <summary>
    /// The world size of one square map cell. Map width divided by this gives the cells per side;
    /// for example, width 256 gives 8 by 8 cells.
    /// </summary>
    private const float m_nSelWidth = 32.0f;

    /// <summary>
    /// These are never assigned, so both stay 0 and every native call passes a map origin of 0,0.
    /// </summary>
    private int m_nStartX;  //맵의 위치
    private int m_nStartZ;  //맵의 위치
    private int m_nMapID;
    public STRUCTCCWMap m_kMapData; //맵 구조체

    public String ImageMarkName; //맵배경 이미지 이름
    public String TilesetName; // 맵 배경 타일이름
    public MAPTYPE m_MapType; //맵 타입

    public GameObject m_gStart; //nCurWave 꺼내서 위치 적용*
    public GameObject m_gEnd; //적 웨이브 무기 캐릭터 체크엔드 되면 코어 블록 날림*
   
    public GameObject m_gTerrain; //지형 오브젝트
    public GameObject m_gBuildSample; //빌드블록 */
    /// <summary>
    /// Found or created as "GamePullData" in OnceRun. ClearMap hides its active children, so
    /// OnceRun must run before any load.
    /// </summary>
    private GameObject m_gPullParent; //어차피 지형중 맨아래 판때기 여서 이 오브젝트 제거를 할수 없음 없는거 취급으로 해줌
    /// <summary>
    /// The folder of turret objects. BuildUpdate sends its active children to the native map and
    /// AutoTurretLevel sets their levels. ClearMap reads a CWTurretManager from it without a null
    /// check, so it must be assigned.
    /// </summary>
    public GameObject m_gTurretDir; //블록을 넣을 부모(터렛 정리 폴더)
    /// <summary>
    /// Rebuilt by GetBuildDir at the end of each load, with one child object per native build
    /// entry.
    /// </summary>
    private GameObject m_gBuildDir; //블록을 넣을 부모(블록 정리 폴더)

    //자자동 세팅시 나오는 값
    public BuildData.COLORDATA m_kAutoJobColor;
    /// <summary>
    /// AutojobWork writes these values onto every active build block. The count is drawn between
    /// Min and Max inclusive, and a Max of 0 skips the block pass.
    /// </summary>
    public BuildData.RESBLOCK m_kAutoJobResBlock;
    public BuildData.RESBLOCK m_kAutoJobBonusBlock;
    public int m_nAutoJobCount_Max = 6;
    public int m_nAutoJobCount_Min = 3;

    //터렛 배치
    void AutoTurretLevel()
    {
        // Sets the level range for the map type. Types not listed keep 0 to 0, so every matched
        // turret gets level 0. Levels set here change only scene objects; they reach the native
        // map when Apply runs BuildUpdate.
        float fLow = 0;
        float fHigh = 0;

        if (m_MapType == MAPTYPE.BIGNNER)
        {
            fLow = 1;
            fHigh = 5;
        }
        if (m_MapType == MAPTYPE.UNRANKER)
        {
            fLow = 7;
            fHigh = 13;
        }
        if (m_MapType == MAPTYPE.BRONZE)
        {
            fLow = 10;
            fHigh = 18;
        }
        if (m_MapType == MAPTYPE.SILVER)
        {
            fLow = 14;
            fHigh = 22;
        }
        if (m_MapType == MAPTYPE.GOLD)
        {
            fLow = 22;
            fHigh = 32;
        }
        if (m_MapType == MAPTYPE.PLATINUM)
        {
            fLow = 40;
            fHigh = 60;
        }
        if (m_MapType == MAPTYPE.DUNGEON)
        {
            // Dungeon maps take their range from the map's own level; for example, level 8 gives 8
            // to 11.
            fLow = m_kMapData.m_nLevel;
            fHigh = m_kMapData.m_nLevel + 3;
        }

        // Each turret kind known by name gets a fixed fraction of the range, truncated. On a GOLD
        // map (22 to 32), a fraction of 0.35 gives 22 + 3.5 = 25.5, so level 25. Names not matched
        // keep their level.
        Transform tfParent = m_gTurretDir.transform;
        for (int i = 0; i < tfParent.childCount; ++i)
        {
            Transform tfChild = tfParent.GetChild(i);
            if (tfChild.gameObject.activeSelf == false)
                continue;
            CWBlockBuild BlockObj = tfChild.GetComponent<CWBlockBuild>();            
            if (BlockObj != null)
            {
                if (BlockObj.m_szName == "Pb_batower_part3")
                {
                    BlockObj.m_nLevel = (int)fLow;
                }
                //레이저 건
                if (BlockObj.m_szName == "Pb_warship_lv1")
                {
                    BlockObj.m_nLevel = (int)(fLow + (fHigh - fLow) * 0.2f);
                }
                //충격타워
                if (BlockObj.m_szName == "Pb_A_cmtower_part1")
                {
                    BlockObj.m_nLevel = (int)(fLow + (fHigh - fLow) * 0.35f);
                }
                //코어
                if (BlockObj.m_szName == "Pb_A_commandercenter_part2")
                {
                    BlockObj.m_nLevel = (int)(fLow + (fHigh - fLow) * 0.5f);
                }
                //드론제작기
                if (BlockObj.m_szName == "Pb_A_cmndcenter_drone_part1")
                {
                    BlockObj.m_nLevel = (int)(fLow + (fHigh - fLow) * 0.6f);
                }
                //원형 중앙지휘 본부
                if (BlockObj.m_szName == "Pb_A_commandercenter_part1")
                {
                    BlockObj.m_nLevel = (int)(fLow + (fHigh - fLow) * 0.6f);
                }
                //선형 중앙지휘 본부
                if (BlockObj.m_szName == "Pb_warship_lv1_top")
                {
                    BlockObj.m_nLevel = (int)(fLow + (fHigh - fLow) * 0.7f);
                }
                //빠르지만 리틀약한 타워
                if (BlockObj.m_szName == "Pb_warship_1")
                {
                    BlockObj.m_nLevel = (int)(fLow + (fHigh - fLow) * 0.8f);
                }                
            }
        }
    }

    /// <summary>
    /// Sets turret levels and the auto job values, then reapplies the map so both reach native
    /// data. With m_nAutoJobCount_Max at 0 it only retunes the turret objects and does not apply.
    /// </summary>
    void AutojobWork()
    {
        AutoTurretLevel();

        if (m_nAutoJobCount_Max == 0)
            return;
        Transform tfParent = m_gBuildDir.transform;
        for (int i = 0; i < tfParent.childCount; ++i)
        {
            Transform tfChild = tfParent.GetChild(i);
            if (tfChild.gameObject.activeSelf == false)
                continue;
            BuildData BlockObj = tfChild.GetComponent<BuildData>();
            if (BlockObj != null)
            {
                BlockObj.nBuildColor = m_kAutoJobColor;
                BlockObj.nResBlock = m_kAutoJobResBlock;
                BlockObj.nBonusBlock = m_kAutoJobBonusBlock;
                // Random.Range with int bounds excludes the upper one, hence the + 1. The defaults
                // 3 and 6 give counts from 3 to 6.
                BlockObj.nResCount = UnityEngine.Random.Range(m_nAutoJobCount_Min, m_nAutoJobCount_Max + 1);
            }
        }

        Apply();
    }


    /*
     * MakeMesh
     * 만들어진 지형 데이터를 오브젝트 메쉬에 삽입.
     */

    //버텍스 버퍼 정보 구간
    #region [MakeMesh]

    [DllImport("CWExport")]
    private static extern void CBGetMapData(int nID, ref STRUCTCCWMap pkMapData);

    /// <summary>
    /// Native entry points. Most take a map origin (nStartX, nStartZ) and a cell index (mx, mz) and
    /// work on that one cell.
    /// </summary>
    [DllImport("CWExport")]
    private static extern void CBSetMapData(int nID, STRUCTCCWMap pkMapData);

    [DllImport("CWExport")]
    private static extern int CBGetBlockItemNumber(int nID);

    [DllImport("CWExport")]
    private static extern int CBGetDungeonData([In, MarshalAs(UnmanagedType.LPStr)] string szName, ref STRUCTCCWDungeon kdata);

    [DllImport("CWExport")] //던젼 배경
    private static extern void CBDungeonMap(int nflag);

    [DllImport("CWExport")]
    private static extern void CBBuildBuilding_DungeonMaker(int nStartX, int nStartZ, int mx, int mz, int nBuildColor, int nResBlock, int nBonusBlock);

    [DllImport("CWExport")]
    private static extern void CBMapEditMode();

    [DllImport("CWExport")]
    private static extern int CBBuildDataCount(int nStartX, int nStartZ, int mx, int mz);

    [DllImport("CWExport")]
    private static extern void CBBuildGetData(int nStartX, int nStartZ, int mx, int mz, int nIndex, ref float x, ref float y, ref float z, ref int nID, ref int nResBlock, ref int nResCount, ref int nBonusBlock, ref int nLevel);

    [DllImport("CWExport")]
    private static extern void CBAddBuildData(int nStartX, int nStartZ, int mx, int mz, float x, float y, float z, int nID, int nResBlock, int nResCount, int nBonusBlock, int nLevel);

    [DllImport("CWExport")]
    private static extern void CBBlockDontAddTurret(int nApply);

    [DllImport("CWExport")]
    private static extern void CBCloseMap(); //원래 있던 블록 삭제

    [DllImport("CWExport")]
    private static extern int CBMakeEntity([In, MarshalAs(UnmanagedType.LPStr)] string szClass, [In, MarshalAs(UnmanagedType.LPStr)] string szname);

    [DllImport("CWExport")]
    private static extern void CBTurretClear(int x, int z);

    [DllImport("CWExport")]
    private static extern void CBSaveEntityData();

    [DllImport("CWExport")] //턱렛 추가
    private static extern void CBAddTurret(int nStartX, int nStartZ, int mx, int mz, int x, int z, int nlevel, int nStarCount, int nMaxHP, int nRenderMesh, float fAngle,
        [In, MarshalAs(UnmanagedType.LPStr)] string szFile, [In, MarshalAs(UnmanagedType.LPStr)] string szTurret);

    [DllImport("CWExport")]
    private static extern int CBFindNameEx([In, MarshalAs(UnmanagedType.LPStr)] string szClass, [In, MarshalAs(UnmanagedType.LPStr)] string szname);

    [DllImport("CWExport")]
    private static extern void CBBuildBuilding(int nStartX, int nStartZ, int mx, int mz);

    [DllImport("CWExport")]
    private static extern void CBMakeMesh_Close(int nStartX, int nStartZ, int mx, int mz);

    [DllImport("CWExport")]
    private static extern int CBGetVertexCount(int nStartX, int nStartZ, int mx, int mz);

    [DllImport("CWExport")]
    private static extern int CBGetIndexCount(int nStartX, int nStartZ, int mx, int mz);

    [DllImport("CWExport")]
    private static extern void CBGetMeshBuffer(int nStartX, int nStartZ, int mx, int mz, ref Vector3[] vv, ref Vector2[] uv, ref int[] nIndex, ref Color[] color);
    #endregion [MakeMesh]
    //버택스 버퍼 정보 구간끝


    

	//맵 데이터 생성 입니다. 
    [DllImport("CWExport")]
    private static extern void CBCreateMap(int nMapNumber, int nStartX, int nStartZ);

    [DllImport("CWExport")]
    private static extern int CBMapLoad([In, MarshalAs(UnmanagedType.LPStr)] string szname);

    [DllImport("CWExport")]
    private static extern int CBMakeSellData(int nMapID, int nStartX, int nStartZ, int mx, int mz);

    [DllImport("CWExport")]
    private static extern int CBCreateSellData(int nMapID, int nStartX, int nStartZ, int mx, int mz);

	[DllImport("CWExport")]
	private static extern void CBMakeMesh(int nUpdated, int nStartX, int nStartZ, int mx, int mz, int nFaceType);

    [DllImport("CWExport")]
    private static extern int CBSaveSellData(int nMapID, int mx, int mz);

    [DllImport("CWExport")]
    private static extern int CBLoadSellData(int nMapID, int mx, int mz);

    [DllImport("CWExport")]
    private static extern void CBSaveMesh(int nMapID, int nStartX, int nStartZ, int x, int z);

    [NonSerialized]
    public static bool m_bMapLoad = false;


    /*
     * Awake
     * 맵 초기화 로직.
     */
    void Awake()
    {
        CWGame.g_bSpashStart = true;
    }
        
    /*
     * GetBuildDir
     * 빌드 블록 오브젝트 가져오기
     */
    void GetBuildDir()
    {
        // Destroy is deferred to the end of the frame, so the old folder and its blocks remain
        // until then while the new folder fills.
        if( m_gBuildDir != null )
            Destroy(m_gBuildDir);
        m_gBuildDir = new GameObject("AddBuildingDir");
        m_gBuildDir.transform.position = new Vector3(0.0f, 0.0f, 0.0f);

        int len = m_kMapData.m_nWidth / (int)m_nSelWidth;
        for (int z = 0; z < len; ++z)
        {
            for (int x = 0; x < len; ++x )
            {
                // Each cell is asked for its build entry count. Each entry is then read by index
                // and given a copy of m_gBuildSample at its position.
                int nNamber = CBBuildDataCount(0, 0, x, z);
                float fx = 0.0f;
                float fy = 0.0f;
                float fz = 0.0f;
                int nID = 0;
                int nResBlock = 0;
                int nResCount = 0;
                int nBonusBlock = 0;
                int nColor = 0;

                for (int i = 0; i < nNamber; ++i)
                {
                    // The last out value fills nColor: the slot the native side names nLevel
                    // carries the build color. BuildUpdate sends the color back in the same slot.
                    CBBuildGetData(0, 0, x, z, i, ref fx, ref fy, ref fz, ref nID, ref nResBlock, ref nResCount, ref nBonusBlock, ref nColor);
                    GameObject gnew = (GameObject)Instantiate(m_gBuildSample);
                    gnew.transform.parent = m_gBuildDir.transform;
                    gnew.transform.position = new Vector3(fx,fy,fz);
                    BuildData bd = gnew.GetComponent<BuildData>();
                    bd.m_nStartX = 0;
                    bd.m_nStartZ = 0;
                    bd.m_nSellX = x;
                    bd.m_nSellZ = z;
                    bd.fx = fx;
                    bd.fy = fy;
                    bd.fz = fz;
                    bd.nID = nID;
                    bd.nResBlock = (BuildData.RESBLOCK)nResBlock;
                    bd.nResCount = nResCount;
                    bd.nBuildColor = (BuildData.COLORDATA)nColor;
                    bd.nBonusBlock = (BuildData.RESBLOCK)nBonusBlock;
                    // The object name and the BuildData name come from the entity ID. BuildUpdate
                    // later turns this name back into the ID.
                    gnew.name = CWLib.GetEntityName(nID);
                    bd.m_szName = gnew.name;
                }
            }
        }
    }

    /*
     * GetTurretDir
     * 턱렛 오브젝트 가져오기.
     */
    void GetTurretDir()
    {
        if (m_gTurretDir != null)
            Destroy(m_gTurretDir);

        m_gTurretDir = new GameObject("TurretDir");
        m_gTurretDir.transform.position = new Vector3(0.0f, 0.0f, 0.0f);


        Transform tfParent = m_gPullParent.transform;
        for (int i = 0; i < tfParent.childCount; ++i)
        {
            Transform tfChild = tfParent.GetChild(i);
            if (tfChild.gameObject.activeSelf == false)
                continue;
            CWBlockBuild BlockObj = tfChild.GetComponent<CWBlockBuild>();
            if (BlockObj != null)
            {
                DestroyCheck kDesCheck = BlockObj.GetComponent<DestroyCheck>();

                GameObject new_BuildBlockPre      //빈 오브젝트 생성(블록 복사)
            = Instantiate(BlockObj.gameObject) as GameObject;
                new_BuildBlockPre.transform.parent = m_gTurretDir.transform;
                new_BuildBlockPre.transform.position = tfChild.position; //위치 이동

                new_BuildBlockPre.name = kDesCheck.m_szName;
                BlockObj.m_szName = new_BuildBlockPre.name;
            }
        }
    }

    /*
 * CreateMap
 * 맵생성.
 */
    void CreateMap()
    {
        // Registers a new CCWMap entity under m_szName and resolves the image mark and tileset
        // names to entity IDs. It then stores the map data and loads it in CREATE mode, so fresh
        // cell data is made.
        m_Type = LOADTYPE.CREATE;
        m_nMapID = CBMakeEntity("CCWMap", m_szName);
        m_kMapData.m_nImagemark = CBFindNameEx("CCWImageMark", ImageMarkName);
        m_kMapData.m_nTileset = CBFindNameEx("CCWTileset", TilesetName);
        m_kMapData.m_dwId = m_nMapID;
        CBSetMapData(m_nMapID, m_kMapData);
        MapLoad();
        
    }


    /*
     * ClearMap
     * 맵안에 내요을 비운다.
     */
    void ClearMap()
    {
        CWTurretManager.Clear();
        // m_gTurretDir must be assigned here, since GetComponent is called on it directly.
        CWTurretManager kTurret = m_gTurretDir.GetComponent<CWTurretManager>();
        if (kTurret != null)
        {
            kTurret.StopAllCoroutines();
        }

        // Only active children are passed to CWPrefabList.HideObject; the parent object itself is
        // kept.
        Transform tfParent = m_gPullParent.transform;
        for (int i = 0; i < tfParent.childCount; ++i)
        {
            Transform tfChild = tfParent.GetChild(i);
            if (tfChild.gameObject.activeSelf == false)
                continue;
            CWPrefabList.HideObject(tfChild.gameObject);
        }

        CBCloseMap();   //턱렛 또는 블록삭제

        //리스트에 저장된 메쉬 지우기


        for (int i = 0; i < transform.childCount; ++i)
        {
            Transform tfChild = transform.GetChild(i);
            // The child count holds steady during the loop because Destroy waits until the frame
            // ends. Each mesh is freed at once with DestroyImmediate, since a created mesh is not
            // destroyed along with its object.
            DestroyImmediate(tfChild.GetComponent<MeshFilter>().sharedMesh);
            Destroy(tfChild.gameObject);
        }
    }

    /* 
     * MapLoad
     * 조건에 맞게 세이브 로드 어플라이 작업.
     */
    void MapLoad()
    {
        // Block item numbers used only for dungeon maps, read from the dungeon data's three block
        // entries.
        int nIndex1 = 0;
        int nIndex2 = 0;
        int nIndex3 = 0;

        ClearMap();

        if (m_Type == LOADTYPE.APPLAY)
        {
            CBBlockDontAddTurret(1);
        }
        else
        {
            CBBlockDontAddTurret(0);
        }

        bool bDungenon = false;

        CWStruct.STRUCTCCWDungeon sd = new STRUCTCCWDungeon();
        // A positive result marks m_szName as a dungeon. Its three block numbers then drive
        // CBBuildBuilding_DungeonMaker for every cell.
        if (CBGetDungeonData(m_szName, ref sd) > 0)
        {
            //던젼 배경 수행.
            bDungenon = true;
            CBDungeonMap(1);
            nIndex1 = CBGetBlockItemNumber(sd.m_nBlock_1);
            nIndex2 = CBGetBlockItemNumber(sd.m_nBlock_2);
            nIndex3 = CBGetBlockItemNumber(sd.m_nBlock_3);
        }
        else
        {
            CBDungeonMap(0);
        }
            

        //맵 지형 데이터 로드 진행.
        int nMyID = CBFindNameEx("CCWMap", m_szName);

        // An ID of 0 means no map has that name. The scene has already been cleared, m_bMapLoad is
        // left as it was, and no terrain is made.
        if( nMyID == 0 )
        {
            Debug.LogError(m_szName + " file not found!");
            return;
        }

        m_nMapID = nMyID;

        CBCreateMap(m_nMapID, m_nStartX, m_nStartZ);
        
        Vector3 vStart = new Vector3();
        Vector3 vEnd = new Vector3();

        // The map type read here decides the level ranges in AutoTurretLevel.
        CBGetMapData(m_nMapID, ref m_kMapData);
        this.m_MapType = (MAPTYPE)m_kMapData.m_nType;
        
        // vStart and vEnd are zero vectors, so both markers go to the world origin.
        m_gStart.transform.position = vStart;
        m_gEnd.transform.position = vEnd;

        ImageMarkName = CWLib.GetEntityName(m_kMapData.m_nImagemark);
        TilesetName = CWLib.GetEntityName(m_kMapData.m_nTileset);

        // Cells per side; for example, width 128 gives 4, so 16 cells. A width under 32 gives 0
        // and skips all cell loops.
        int nlen = m_kMapData.m_nWidth / (int)m_nSelWidth;
        GameObject[,] mapSample = new GameObject[nlen,nlen];


        //지형 메쉬를 tick 컴포넌트에 갱신함.
        for (int z = 0; z < nlen; ++z)
        {
            for (int x = 0; x < nlen; ++x)
            {
                // CREATE and APPLAY regenerate the cell from the map data at the origin, while
                // LOAD reads the cell's saved data.
                if (m_Type == LOADTYPE.CREATE || m_Type == LOADTYPE.APPLAY)
                {
                    CBCreateSellData(nMyID, m_nStartX, m_nStartZ, x, z);
                }
                else
                {
                    CBLoadSellData(nMyID, x, z);
                }

                GameObject new_TerrainPre      //빈 오브젝트 생성(터레인 프리팹을 복사)
                    = Instantiate(m_gTerrain) as GameObject;
                new_TerrainPre.transform.parent = transform;
                // Each terrain object sits at its cell's corner; for example, cell (2,1) is at
                // local (64, 0, 32). Its name gives the origin and the cell.
                new_TerrainPre.transform.localPosition
                    = new Vector3(x * m_nSelWidth, 0.0f, z * m_nSelWidth); //위치 이동
                new_TerrainPre.name = string.Format("0_0_{0}_{1}", x, z); //이름지정

                mapSample[z, x] = new_TerrainPre;
            }
        }

        //소환 어플라이시 먼저 빌드블록 만들기
        if (m_Type == LOADTYPE.APPLAY)
        {
            //블록 만들기 전 터렛 강제 삭제하기
            BuildUpdate();
        }

        //블록 오브젝트 스크립터 으로 연결
        for (int z = 0; z < nlen; ++z)
        {
            for (int x = 0; x < nlen; ++x)
            {
                // This pass runs after BuildUpdate, so on APPLAY the native side already holds the
                // edited turrets and build blocks when buildings are made.
                if (bDungenon)
                {
                    CBBuildBuilding_DungeonMaker(m_nStartX, m_nStartZ, x, z, nIndex1, nIndex2, nIndex3);
                }
                else
                {
                    CBBuildBuilding(m_nStartX, m_nStartZ, x, z);
                }
            }
        }
        


        for (int z = 0; z < nlen; ++z)
        {
            for (int x = 0; x < nlen; ++x)
            {
                // Each cell's native mesh is built and copied into its terrain object's mesh,
                // which is created on first use. It is then released on the native side with
                // CBMakeMesh_Close.
                CBMakeMesh(1, m_nStartX, m_nStartZ, x, z, 0); //나와 아래 위 를 그리기
                GameObject mapobj = mapSample[z, x];

                if (mapobj.GetComponent<MeshFilter>().sharedMesh == null)
                {
                    mapobj.GetComponent<MeshFilter>().sharedMesh = new Mesh();
                }

                bool bMakeMesh = MakeMesh(x, z, mapobj.GetComponent<MeshFilter>().sharedMesh);
                CBMakeMesh_Close(m_nStartX, m_nStartZ, x, z); //데이터 삭제하기
            }
        }

        // Build block objects are recreated only after all buildings exist, and m_bMapLoad is set
        // only when a load reaches this point.
        GetBuildDir(); //빌드블록 오브젝트 가져오기
        m_bMapLoad = true;
    }

    /*
     * 맵 블록, 터렛 오브젝트 박아주기.
     */
    void BuildUpdate()
    {
        // Native turrets are cleared in every cell before the scene's active turret objects and
        // build blocks are re-added one by one.
        int len = m_kMapData.m_nWidth / (int)m_nSelWidth;
        //기존 오브젝트 삭제
        for (int z = 0; z < len; ++z)
        {
            for (int x = 0; x < len; ++x)
            {
                CBTurretClear(x, z);
            }
        }
        Vector3 vecPos = new Vector3();
        Transform tfParent = m_gTurretDir.transform;
        for (int i = 0; i < tfParent.childCount; ++i)
        {
            Transform tfChild = tfParent.GetChild(i);
            if (tfChild.gameObject.activeSelf == false)
                continue;
            CWBlockBuild BlockObj = tfChild.GetComponent<CWBlockBuild>();
            if (BlockObj != null)
            {
                int nStartX;
                int nStartZ;
                int nlevel;
                float fy;

                string szFile = string.Empty;
                string szTurret;
                // The position is truncated to whole units and the cell is found by dividing by
                // 32; for example, x 70.6 gives 70 and cell 2.
                nStartX = (int)BlockObj.transform.position.x;
                nStartZ = (int)BlockObj.transform.position.z;
                nlevel = BlockObj.m_nLevel;
                // The turret's m_fRotateSpeed is passed as the angle argument. HP is fixed at 100
                // and the render mesh argument at 0.
                fy = BlockObj.m_fRotateSpeed;
                BlockObj.m_nSellX = nStartX / (int)m_nSelWidth;
                BlockObj.m_nSellZ = nStartZ / (int)m_nSelWidth;


                GameObject new_BuildBlockPre      //빈 오브젝트 생성(블록 복사)
            = tfChild.gameObject;

                szFile = BlockObj.m_szName;

                szTurret = BlockObj.m_szTurret;
                CBAddTurret(BlockObj.m_nStartX, BlockObj.m_nStartZ, BlockObj.m_nSellX, BlockObj.m_nSellZ, nStartX, nStartZ, nlevel, BlockObj.m_nStarCnt, 100, 0, fy, szFile, szTurret);
            }
        }

        tfParent = m_gBuildDir.transform;
        for (int i = 0; i < tfParent.childCount; ++i)
        {
            Transform tfChild = tfParent.GetChild(i);

            if (tfChild.gameObject.activeSelf == false)
                continue;
            BuildData BlockObj = tfChild.GetComponent<BuildData>();
            if (BlockObj != null)
            {
                int nStartX;
                int nStartZ;
                float fy;
                //맵은 32로 나눈다.          
                nStartX = (int)BlockObj.transform.position.x;
                nStartZ = (int)BlockObj.transform.position.z;
                fy = (int)BlockObj.transform.position.y;

                //이름을 nID값으로 보내준다.
                BlockObj.nID = CBFindNameEx("CCWBlockList", BlockObj.m_szName);
                if (BlockObj.nID == 0)          //nID값을 못찾는다면
                    continue;

                // The y value goes in the middle argument, matching the x, y, z order of
                // CBBuildGetData. The build color goes in the last slot.
                CBAddBuildData(BlockObj.m_nStartX, BlockObj.m_nStartZ, BlockObj.m_nSellX, BlockObj.m_nSellZ, nStartX, fy, nStartZ, BlockObj.nID, (int)BlockObj.nResBlock, BlockObj.nResCount, (int)BlockObj.nBonusBlock, (int)BlockObj.nBuildColor);
            }
        }
    }

    /*
     * MakeMesh
     * 만들어진 지형 데이타를 UNITY 디바이스에 그려줍니다.
     */
    bool MakeMesh(int mx, int mz, Mesh kMesh)
    {
        // Copies one cell's native mesh into kMesh. It returns false with the mesh cleared when
        // the cell has no vertices or more than 65535, the most a mesh with Unity's default 16-bit
        // indices can address.
        if (kMesh == null)
            return false;

        kMesh.Clear();

        int nVCount = CBGetVertexCount(this.m_nStartX, this.m_nStartZ, mx, mz);
        int nINdexCount = CBGetIndexCount(this.m_nStartX, this.m_nStartZ, mx, mz);
       
        if (nVCount == 0)
            return false;

        if (nVCount > 65535)
        {
            Debug.Log("Over Data " + nVCount);
            return false;
        }
        
        // The arrays are sized from the native counts so CBGetMeshBuffer can fill them in place.
        Vector3[] vetex = new Vector3[nVCount];
        Vector2[] uv = new Vector2[nVCount];
        Color[] color = new Color[nVCount];

        int[] idx = new int[nINdexCount];

        CBGetMeshBuffer(this.m_nStartX, this.m_nStartZ, mx, mz, ref vetex, ref uv, ref idx, ref color);

        // Vertices are set before triangles because Unity checks triangle indices against the
        // current vertex array. Normals are recalculated because the buffer supplies none.
        kMesh.vertices = vetex;
        kMesh.uv = uv;
        kMesh.triangles = idx;
        kMesh.colors = color;
        kMesh.RecalculateNormals();

        uv = null;
        vetex = null;

        color = null;
        idx = null;
        return true;
    }

    IEnumerator AllSaveCoroutine() 
    {
        int[] ll = {1,6,12};

        // A batch pass over 40 maps named Level_1_0 to Level_4_9. Each map is loaded, given turret
        // levels, applied and saved, with a frame yielded between steps.
        for (int nLevel = 1; nLevel <= 4; ++nLevel)
        {
            for (int nCount = 0; nCount < 10; ++nCount)
            {
                m_szName = string.Format("Level_{0}_{1}",nLevel, nCount);
            
                Load();
                yield return null;

                AutoTurretLevel();
                Apply();
                yield return null;

                MapSave();
                yield return null;
            }
        }
        
        yield return null;

        Debug.Log("End Task!!");
        yield return null; 
    }
    /// <summary>
    /// Writes every cell's data and then the entity data for the current map. It does nothing if no
    /// create or load has set a map ID.
    /// </summary>
    void MapSave()
    {
        if (m_nMapID == 0)
        {
            return;
        }

        int nlen = m_kMapData.m_nWidth / (int)m_nSelWidth;

        for (int z = 0; z < nlen; ++z)
        {
            for (int x = 0; x < nlen; ++x)
            {
                CBSaveSellData(m_nMapID, x, z);
            }
        }

        CBSaveEntityData();
        Debug.Log(m_szName + " Save !!");
    }

    /// <summary>
    /// Turns on edit mode in both CWBlockBuild and the native library and makes sure the
    /// GamePullData parent exists. It then loads m_szName before the base run.
    /// </summary>
    public override bool OnceRun()
    {
        CWBlockBuild.g_bEditMode = true;
        CBMapEditMode();

        m_gPullParent = UnityEngine.GameObject.Find("GamePullData");

        if (m_gPullParent == null )
        {
            m_gPullParent = new UnityEngine.GameObject("GamePullData");
        }
        m_Type = LOADTYPE.LOAD;
        MapLoad();

        return base.OnceRun();
    }

    void Load()
    {
        m_Type = LOADTYPE.LOAD;
        MapLoad();
        Debug.Log(m_szName + " Load !!");
    }
    /// <summary>
    /// Re-resolves the image mark and tileset names so edits to them take effect and stores the map
    /// data. It then reloads in APPLAY mode, which is when scene edits reach the native map.
    /// </summary>
    void Apply()
    {
        m_kMapData.m_nImagemark = CBFindNameEx("CCWImageMark", ImageMarkName);
        m_kMapData.m_nTileset = CBFindNameEx("CCWTileset", TilesetName);
        CBSetMapData(m_nMapID, m_kMapData);
        m_Type = LOADTYPE.APPLAY;
        MapLoad();
        Debug.Log(m_szName + " Apply !!");
    }

    /// <summary>
    /// Seven 100-pixel buttons stacked down the left edge. AllSave starts the batch coroutine by
    /// name, so it keeps running across frames.
    /// </summary>
    void OnGUI() 
    {
        if(GUI.Button(new Rect(0,0,100,100), "CreateMap"))
        {
		    CreateMap();
        }
        if(GUI.Button(new Rect(0,100,100,100), "Load") )
        {
		    Load();
        }
        if(GUI.Button(new Rect(0,200,100,100), "Apply") )
        {
		    Apply();
        }
        if(GUI.Button(new Rect(0,300,100,100), "Save") )
        {
		    MapSave();
        }
        if(GUI.Button(new Rect(0,400,100,100), "AllSave") )
        {
            StartCoroutine("AllSaveCoroutine");
        }
        if(GUI.Button(new Rect(0,500,100,100), "터렛 조정 ") )
        {
            AutoTurretLevel();
        }
        if(GUI.Button(new Rect(0,600,100,100), "자동세팅") )
        {
		    AutojobWork();
        }
    }
}
