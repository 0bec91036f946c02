/*
 * Represents one 256×256 map made of an 8×8 grid of 32-unit cells. Init calls Create, which
 * creates the map natively, builds all 64 CWMapSell objects, reads the map data, spawns a stage
 * object for type 6 and starts a coroutine. The coroutine calls Run on one cell per frame, so each
 * cell loads or unloads its own block data and mesh based on the hero's distance. When the map is
 * destroyed it frees every cell's native data.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CyraLio;
using System.Runtime.InteropServices;
using CodeStage.AntiCheat.ObscuredTypes;

public class CWMap : CWBehaviour 
{
	const int			MAPSELLSIZE = 32;

	public GameObject m_gPrefab;
	public GameObject m_gStagePrefab;
	/// <summary>
	/// Holds 8×8 = 64 cells, indexed z * 8 + x. Create fills every entry, and RunCoroutine relies
	/// on none being null.
	/// </summary>
	CWMapSell [] m_MapSell = new CWMapSell[64];
	public int m_nMapStarX;				//맵의 스타트 지점
	public int m_nMapStarZ;
	public int m_nMapNumber;
	GameObject m_gStage;

	public bool m_bDelete;

	public CWStruct.STRUCTCCWMap m_kMapData = new CWStruct.STRUCTCCWMap();


	[DllImport("CWExport")]
	static extern void CBCreateMap(int nMapNumber, int nStartX, int nStartZ);
	[DllImport("CWExport")]
	static extern void CBGetMapData(int nID, ref CWStruct.STRUCTCCWMap pkMapData);

	/// <summary>
	/// Compares the truncated local position with (x, z). The manager places maps at whole-number
	/// offsets, so an exact match works.
	/// </summary>
	public bool IsPos(int x, int z)
	{
		if ((int)transform.localPosition.x == x)
		{
			if ((int)transform.localPosition.z == z)
			{
				return true;
			}
		}
		return false;
	}

	public void UpdateMapData()
	{
		CBGetMapData(m_nMapNumber, ref m_kMapData);
	}

	/// <summary>
	/// Needs m_nMapNumber and the start coordinates already set, as CWMapManager.CreateMap does,
	/// because every native call and every cell uses them.
	/// </summary>
	void Create()
	{
		CBCreateMap(m_nMapNumber, m_nMapStarX, m_nMapStarZ);

		for (int	z = 0; z < 8; z++)
		{
			for (int x = 0; x < 8; x++)
			{
				int nx = x * MAPSELLSIZE;
				int nz = z * MAPSELLSIZE;
				// For example, x = 3 and z = 2 give index 19 and local position (96, 0, 64).
				int nSell = z * 8 + x;
				// The cell's world-space corner, which CWMapSell.Run measures the hero's distance
				// from.
				Vector3 vPos = new Vector3(nx + transform.position.x, 0, nz + transform.position.z);
				Vector3 vLocalPos = new Vector3(nx, 0, nz);
				m_MapSell[nSell] = new CWMapSell();
				m_MapSell[nSell].Create(this, vPos, vLocalPos, m_nMapStarX, m_nMapStarZ, x, z);
			}
		}

		CBGetMapData(m_nMapNumber, ref m_kMapData);
		// Type 6 replaces any earlier stage object with a new one from m_gStagePrefab at a fixed
		// local offset.
		if (m_kMapData.m_nType == 6)
		{
			if (m_gStage != null)
			{
				Destroy(m_gStage);
			}
			GameObject gstage = Instantiate(m_gStagePrefab);
			gstage.transform.parent = transform;
			gstage.transform.localPosition = new Vector3(88.45f, 0, 138.13f);
			m_gStage = gstage;
		}


		StartCoroutine("RunCoroutine");

	}


	/// <summary>
	/// Visits one cell per frame plus one extra frame, so a full sweep of the 64 cells takes 65
	/// frames.
	/// </summary>
	IEnumerator 	RunCoroutine()
	{
		while(true)
		{
			for (int i = 0; i < m_MapSell.Length; i++)
			{
				m_MapSell[i].Run();
				yield return null;
			}
			yield return null;
		}
	}


	protected override void Init()
	{
		Create();
		base.Init();


	}

	// The cells are plain classes: the engine calls no OnDestroy of theirs, so the map frees their block data.
	void OnDestroy()
	{
		foreach (CWMapSell kSell in m_MapSell)
		{
			if (kSell != null)
			{
				kSell.OnDestroy();
			}
		}
	}

}
