/*
 * Keeps a 3×3 block of 256-unit maps loaded around the hero and sets the hero's current group.
 * Init sets the world globals, spawns the water object, creates the world natively from the saved
 * position, moves the ship there and starts a coroutine. Each frame the coroutine snaps the water
 * to a 500-unit grid, then calls Load. Load marks every child map for deletion, keeps or creates
 * the nine maps around the hero, sets the group from the centre map, and destroys maps that are
 * still marked.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CyraLio;
using System.Runtime.InteropServices;
using CodeStage.AntiCheat.ObscuredTypes;

public class CWMapManager : CWBehaviour 
{
	/// <summary>
	/// One map is 8 cells × 32 units, which matches CWMap's grid.
	/// </summary>
	const int			MAPSIZE = 256;
	const int			MAPSELLSIZE = 32;

	public GameObject	m_gPrefab;
	public GameObject   m_gWaterPrab;
	GameObject m_gWater;

	public static int g_nSellCount = 0;
	public static int g_nMeshCount = 0;
	public static CWGame.USERGROUP g_NowGroup;

	[DllImport("CWExport")]
	static extern void CBGetSavePos(ref int x, ref int z);
	[DllImport("CWExport")]
	static extern void CBCreateWorld(int nTutorial, int nDefaultmap, int nInvenLoad,[In,  MarshalAs(UnmanagedType.LPStr)] string szWorldName);
	[DllImport("CWExport")]
	static extern int CBWorldMapGetNumber(int x, int z);
	[DllImport("CWExport")]
	static extern void CBSetActiveEntityName(int nNumber, [In,  MarshalAs(UnmanagedType.LPStr)] string strName);


	public int GetMapNumber(int x, int z)
	{
		return CBWorldMapGetNumber(x, z);
	}

	/// <summary>
	/// Snaps the hero position to the map grid by integer division. For example, x = 700 gives 700
	/// / 256 * 256 = 512. Division truncates toward zero, so x = -100 gives 0.
	/// </summary>
	void GetPos(ref int x, ref int z)
	{
		int tx = (int)CWGame.g_gHero.transform.position.x;
		int tz = (int)CWGame.g_gHero.transform.position.z;
		
		x = tx / MAPSIZE * MAPSIZE;
		z = tz / MAPSIZE * MAPSIZE;
	}

	/// <summary>
	/// Scans the children one by one. It returns null when no map sits at exactly (x, z).
	/// </summary>
	CWMap GetMap(int x, int z)
	{
		for (int i = transform.childCount, n = 0; n < i; n++)
		{
			Transform c = transform.GetChild(n);
			CWMap gmap = c.GetComponent<CWMap>();
			if (gmap != null)
			{
				if (gmap.IsPos(x, z))
				{
					return gmap;
				}
			}
		}

		return null;
	}

	void ClearCheckMap()
	{
		for (int i = transform.childCount, n = 0; n < i; n++)
		{
			Transform c = transform.GetChild(n);
			CWMap gmap = c.GetComponent<CWMap>();
			if (gmap != null)
			{
				gmap.m_bDelete = true;
			}
		}	
	}

	/// <summary>
	/// Each child is destroyed after a 0.01 s delay, not right away.
	/// </summary>
	public void DeleteALL()
	{
		for (int i = transform.childCount, n = 0; n < i; n++)
		{
			Transform c = transform.GetChild(n);
			Destroy(c.gameObject, 0.01f);
		}	
	}

	/// <summary>
	/// A map number of 0 means there is no map at that position, so nothing is instantiated and
	/// null is returned.
	/// </summary>
	CWMap CreateMap(int sx, int sz)
	{
		int nMapNum = GetMapNumber(sx, sz);

		if (nMapNum==0)
		{
			return null;
		}

		GameObject gobj = Instantiate(m_gPrefab);
		gobj.transform.parent = transform;
		gobj.transform.localPosition = new Vector3(sx, 0, sz);

		// For example, map number 12 is registered under the name "Map_12".
		string szPrifefix = "Map_" + nMapNum.ToString();
		CBSetActiveEntityName(nMapNum,szPrifefix);


		CWMap gMap = gobj.GetComponent<CWMap>();
		if (gMap != null)
		{
			// The number and origin are copied onto the map here, and UpdateMapData reads its data
			// using that number.
			gMap.m_nMapNumber = nMapNum;
			gMap.m_nMapStarX = sx;
			gMap.m_nMapStarZ = sz;
			gMap.UpdateMapData();
		}

		return gMap;
	}

	void DeleteMap()
	{
		for (int i = transform.childCount, n = 0; n < i; n++)
		{
			Transform c = transform.GetChild(n);
			CWMap gMap = c.GetComponent<CWMap>();
			if (gMap != null)
			{
				if (gMap.m_bDelete)
				{
					Destroy(c.gameObject, 0.01f);
				}
			}
		}	
	}

	/// <summary>
	/// A null map leaves the group unchanged. A map with id 0, or type 6, uses the level group;
	/// types 1–5, 8, 10 and 11 each set a fixed group. Any other type keeps the previous group.
	/// </summary>
	void CheckGroupMap(CWMap cmap)
	{
		if (cmap == null)
		{
			return;
		}

		if (cmap.m_kMapData.m_dwId == 0)
		{
			g_NowGroup = CWGame.GetlevelGroup();
			return;
		}
		if (cmap.m_kMapData.m_nType == 6)
		{
			g_NowGroup = CWGame.GetlevelGroup();
		}
		if (cmap.m_kMapData.m_nType == 1)
		{
			g_NowGroup = CWGame.USERGROUP.BEGINNER;
		}
		if (cmap.m_kMapData.m_nType == 2)
		{
			g_NowGroup = CWGame.USERGROUP.UNRANKER;
		}
		if (cmap.m_kMapData.m_nType == 3)
		{
			g_NowGroup = CWGame.USERGROUP.BRONZE;
		}
		if (cmap.m_kMapData.m_nType == 4)
		{
			g_NowGroup = CWGame.USERGROUP.SILVER;
		}
		if (cmap.m_kMapData.m_nType == 5)
		{
			g_NowGroup = CWGame.USERGROUP.GOLD;
		}
		if (cmap.m_kMapData.m_nType == 8)
		{
			g_NowGroup = CWGame.USERGROUP.PlATINUM;
		}
		if (cmap.m_kMapData.m_nType == 10)
		{
			g_NowGroup = CWGame.USERGROUP.MASTER;
		}
		if (cmap.m_kMapData.m_nType == 11)
		{
			g_NowGroup = CWGame.USERGROUP.GRANDMASTER;
		}
	}

	/// <summary>
	/// Works by mark and sweep. ClearCheckMap flags every map, the 3×3 loop unflags the maps it
	/// finds or creates, and DeleteMap removes the maps still flagged.
	/// </summary>
	void Load()
	{
		int centerX = 0;
		int centerZ = 0;

		GetPos(ref centerX, ref centerZ);

		ClearCheckMap();

		for (int z = (-1); z <= 1; z++)
		{
			for (int x = (-1); x <= 1; x++)
			{
				// For example, a centre of (512, 512) covers map origins from 256 to 768 on each
				// axis.
				int mapsx = centerX + x * MAPSIZE;
				int maperz = centerZ + z * MAPSIZE;
			
				CWMap gmap = GetMap(mapsx, maperz);
				if (gmap != null)
				{
					gmap.m_bDelete = false;
				}
				else
				{
					gmap = CreateMap(mapsx, maperz);
				}
				if (x == 0 && z == 0)
				{
					// Only the centre map sets the group. If no map exists there, CreateMap
					// returns null and the group stays as it was.
					CheckGroupMap(gmap);
				}
			}
		}

		DeleteMap();
	}

	/// <summary>
	/// Snaps both the water and the hero to a 500-unit grid. For example, hero x = 1234 gives 1000.
	/// The water moves, to height 2.3, only when the hero enters a different grid square.
	/// </summary>
	void Waterfuc()
	{
		GameObject gwater = m_gWater;
		if (gwater!=null)
		{
			int x = (int)gwater.transform.position.x;
			int z = (int)gwater.transform.position.z;
			x = x / 500 * 500;
			z = z / 500 * 500;
			int x2 = (int)CWGame.g_gHero.transform.position.x / 500 * 500;
			int z2 = (int)CWGame.g_gHero.transform.position.z / 500 * 500;

			if (x!=x2 || z!=z2)
			{
				gwater.transform.position = new Vector3(x2, 2.3f, z2);
			}
		}
	}
	

	IEnumerator 	RunCoroutine()
	{

		while(true)
		{
			Waterfuc();
			Load();

			yield return null;
		}

	}

	protected override void Init()
	{
		GameValues.g_nEnemyCount = 0;
		GameValues.g_WorldMapDir = this.gameObject;
		GameValues.g_bDungeonmap = false;
		GameValues.g_bNoStage = false;

		if (m_gWaterPrab!=null)
		{
			m_gWater = Instantiate(m_gWaterPrab);
			m_gWater.transform.parent = transform;
		}

		int terrainmapindex = 0;
		string szMapName = "World";

		int x = 1024;
		int z = 1024;
		// 1024 is used only if CBGetSavePos leaves x and z unchanged.
		CBGetSavePos(ref x, ref z);

		int tutorial = 0;
		int nDefaultMap = 1;


		CWWarGame.SetDungeon();

		CBCreateWorld(tutorial, terrainmapindex,nDefaultMap,szMapName);

		// 꼼수긴 하지만 맵 생성한 다음에 Ship을 움직이게 한다.
		// 플레이어 위치를 강제로 블럭 위치로 하기 때문에
		// 저장된 Ship 위치로 이동할 수 있도록 한번 더 해줌

		if (CWGame.m_ShipManager!=null)
		{
			CWGame.m_ShipManager.SetPostion(new Vector3(x,30,z));
		}

		StartCoroutine("RunCoroutine");

		// Set once the world exists and the loading coroutine has started.
		GameValues.g_bWorldStart = true;

		base.Init();
	}

}
