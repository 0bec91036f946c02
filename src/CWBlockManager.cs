/*
 * Streams a terrain map around the player's ship as a grid of 32-unit cells, each backed by a
 * BlockTerrain instance whose mesh is filled from the native CWExport library. MapStart creates
 * the native map, reads its settings, registers UpdateMesh as a native callback and starts the
 * endless _MAIN coroutine. Each frame _MAIN turns the ship position into a cell. When that cell
 * changes, MakeMeshList builds the missing cells near it and frees the ones it no longer reaches;
 * otherwise UpdateMeshList rebuilds visible cells that the native side flags. mkData is the shared
 * record of loaded cells.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CyraLio;

public class CWBlockManager : CWBehaviour
{
	const int m_nMaxBuffer = 400000;
	/// <summary>
	/// Width of one cell in world units; local positions are divided by it to get cell indices.
	/// </summary>
	const float m_nSelWidth = 32.0f;

	public int m_nMapNumber;
	/// <summary>
	/// Cell the ship is in, set by ConvertPos; -1 until the first conversion.
	/// </summary>
	int m_nNowX = -1;
	int m_nNowZ = -1;
	/// <summary>
	/// Last cell seen by SubCheckArea, kept so that a change of cell can be detected.
	/// </summary>
	int m_nfx;
	int m_nfz;
	int m_nRadius = 4;
	/// <summary>
	/// Cells per side, set by SetMapSize; indices outside 0 to m_n32MapSize - 1 count as off the
	/// map.
	/// </summary>
	int m_n32MapSize = 8;
	GameObject m_gBlockTerrain;
	bool g_bStartflag = false;
	int m_nStartX, m_nStartZ;
	public int m_nSeed;
	public int m_nMapWidth;
	public float m_fAmp;
	public float m_WaterAmp;
	public float m_MaxHeight;
	public int m_ImageMark;
	public int m_TileSet;
	public Vector3 m_vCenter = new Vector3();
	public string ImageMarkName;
	public string TilesetName;
	/// <summary>
	/// Static, so it is shared by every instance. While it is true, _MAIN starts no MakeMeshList
	/// pass but still runs UpdateMeshList.
	/// </summary>
	public static bool g_bWaitflag;
	private IntPtr cbfucPtr_UpdateMesh;
	public delegate void CallBack_UpdateMesh(int nStartX, int nStartZ, int x, int z);
	/// <summary>
	/// Kept in a field so the delegate stays alive while the native side holds the function pointer
	/// made from it; a collected delegate would leave that pointer dangling.
	/// </summary>
	CallBack_UpdateMesh cbfuc1;

	/// <summary>
	/// Loaded cells keyed by CWLib.GetNumber(mx, 0, mz); adding or removing an entry moves
	/// GameValues.g_nSellCount with it.
	/// </summary>
	Dictionary<Int64, MapObject> mkData = new Dictionary<Int64, MapObject>();

	public static float g_fWaitSeceonds = 0.01f;

	[System.Runtime.InteropServices.DllImport("CWExport")]
	extern static int CBFindNameEx([System.Runtime.InteropServices.In][System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)] string szClass, [System.Runtime.InteropServices.In][System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)] string szname);

	[System.Runtime.InteropServices.DllImport("CWExport")]
	extern static int CBGetIDFromActive(int nActiveNumber);

	[System.Runtime.InteropServices.DllImport("CWExport")]
	extern static void CBBuildBuilding(int nStartX, int nStartZ, int mx, int mz);

	[System.Runtime.InteropServices.DllImport("CWExport")]
	extern static void CBGetMapInfo(Int32 nMapNumber, ref int nLevel, ref int nSeed, ref int nMapWidth, ref float famp, ref float fWaterAmp, ref float nMaxHeight, ref int nImageMark, ref int nTileset, ref int nColor, ref Vector3 kstart, ref Vector3 kend);

	[System.Runtime.InteropServices.DllImport("CWExport")]
	extern static void CBGetMeshBuffer(int nStartX, int nStartZ, int mx, int mz, ref Vector3[] vv, ref Vector2[] uv, ref int[] nIndex, ref Color[] color);

	[System.Runtime.InteropServices.DllImport("CWExport")]
	extern static void CBGetRoundNumber(int nIndex, ref int x, ref int z);

	[System.Runtime.InteropServices.DllImport("CWExport")]
	extern static void CBDeleteMap(int nMapNumber);

	[System.Runtime.InteropServices.DllImport("CWExport")]
	extern static int CBMapSize();
	
	[System.Runtime.InteropServices.DllImport("CWExport")]
	extern static int CBIsUpdate();

	[System.Runtime.InteropServices.DllImport("CWExport")]
	extern static void CBSetStart(int sx, int sy);

	[System.Runtime.InteropServices.DllImport("CWExport")]
	extern static int CBIsUpdateSell(int nStartX, int nStartZ, int x, int z);

	[System.Runtime.InteropServices.DllImport("CWExport")]
	extern static void CBMakeMesh_Close(int nStartX, int nStartZ, int mx, int mz);

	[System.Runtime.InteropServices.DllImport("CWExport")]
	extern static int CBUpdateMesh(int nStartX, int nStartZ, int mx, int mz);

	[System.Runtime.InteropServices.DllImport("CWExport")]
	extern static void CBMakeMesh(int nUpdated, int nStartX, int nStartZ, int mx, int mz);

	[System.Runtime.InteropServices.DllImport("CWExport")]
	extern static void CBBlockManagerSetPos(int x, int z);

	[System.Runtime.InteropServices.DllImport("CWExport")]
	extern static void CBUpdateMeshFuc(IntPtr pCallBack);

	[System.Runtime.InteropServices.DllImport("CWExport")]
	extern static int CBMakeSellData(int nMapID, int nStartX, int nStartZ, int mx, int mz);

	[System.Runtime.InteropServices.DllImport("CWExport")]
	extern static void CBCreateMap(int nMapNumber, int nStartX, int nStartZ);

	[System.Runtime.InteropServices.DllImport("CWExport")]
	extern static void CBDeleteBlockData(int nStartX, int nStartZ, int mx, int mz);

	[System.Runtime.InteropServices.DllImport("CWExport")]
	extern static int CBGetVertexCount(int nStartX, int nStartZ, int mx, int mz);

	[System.Runtime.InteropServices.DllImport("CWExport")]
	extern static int CBGetIndexCount(int nStartX, int nStartZ, int mx, int mz);

	[System.Runtime.InteropServices.DllImport("CWExport")]
	extern static int CBGetMeshData(int nStartX, int nStartZ, int mx, int mz, ref Vector3[] vv, ref Vector2[] uv, ref int[] pkIndex);

	[System.Runtime.InteropServices.DllImport("CWExport")]
	extern static void CBResetBlockData(int nMapID, int nStartX, int nStartZ);

	/// <summary>
	/// One loaded cell. mx and mz hold its world offset, which is the cell index times 32 and is
	/// divided back by 32 for native calls. m_bIs tells whether the current MakeMeshList pass still
	/// wants the cell; DeleteMeshList removes entries left false.
	/// </summary>
	private class MapObject
	{
		public int mx;
		public int mz;
		public bool m_bIs;
		public GameObject m_gObject;

		public MapObject(GameObject gg)
		{
			m_bIs = true;
			m_gObject = gg;
		}
		public void SetValues(bool b)
		{
			m_bIs = b;
		}
	}

	private struct POINT2
	{
		public int x;
		public int y;
	}

	/// <summary>
	/// Must run first: it fixes the origin and the native map number that later native calls pass.
	/// Resetting g_bStartflag makes the first _MAIN pass build cells unconditionally.
	/// </summary>
	public void MapStart()
	{
		m_nNowX = -1;
		m_nNowZ = -1;
		g_bStartflag = false;

		// The origin is truncated to whole units, so x = 12.7 becomes 12.
		m_nStartX = (int)transform.position.x;
		m_nStartZ = (int)transform.position.z;
		m_nMapNumber = CBFindNameEx("CCWMap", "BuildEdit");
		CBCreateMap(m_nMapNumber, m_nStartX, m_nStartZ);

		int nColor = 0;
		Vector3 s = new Vector3();
		Vector3 e = new Vector3();
		int nLevel = 0;

		CBGetMapInfo(m_nMapNumber, ref nLevel, ref m_nSeed, ref m_nMapWidth, ref m_fAmp, ref m_WaterAmp, ref m_MaxHeight, ref m_ImageMark, ref m_TileSet, ref nColor, ref s, ref e);

		ImageMarkName = CWLib.GetEntityName(m_ImageMark);
		TilesetName = CWLib.GetEntityName(m_TileSet);
		// On Stage maps the candidate centre is this map's corner plus 128 on x and z. It replaces
		// GameValues.g_vCenterStage only when it is nearer the ship, so across several maps the
		// nearest one wins.
		if(ImageMarkName == "Stage")
		{
			Vector3 vNew = new Vector3(transform.position.x + 128, 0, transform.position.z + 128);
			float f1 = CWMath.VectorDistSQ(vNew, CWGame.m_ShipManager.transform.position);
			float f2 = CWMath.VectorDistSQ(GameValues.g_vCenterStage, CWGame.m_ShipManager.transform.position);
			if(f1 < f2)
			{
				GameValues.g_vCenterStage = vNew;
			}
		}
		SetMapSize(m_nMapWidth);

		m_vCenter = transform.position;
		// Uses integer division of the width, so a width of 256 puts the centre 128 units in on
		// both axes.
		m_vCenter.x += m_nMapWidth / 2;
		m_vCenter.z += m_nMapWidth / 2;

		cbfuc1 = new CallBack_UpdateMesh(UpdateMesh);
		cbfucPtr_UpdateMesh = System.Runtime.InteropServices.Marshal.GetFunctionPointerForDelegate(cbfuc1);
		CBUpdateMeshFuc(cbfucPtr_UpdateMesh);


		StartCoroutine("_MAIN");
	}

	protected override void Init()
	{
		base.Init();
	}


	/// <summary>
	/// Turns a width in units into cells: 256 gives 8, a width from 1 to 31 gives 0, and zero or a
	/// negative width falls back to 6.
	/// </summary>
	public void SetMapSize(int nSize)
	{
		if (nSize > 0)
		{
			m_n32MapSize = nSize / 32;
		}
		else
		{
			m_n32MapSize = 6;
		}
	}
	/// <summary>
	/// True only when the cell is loaded and its Renderer is currently seen by a camera; an
	/// unloaded cell reports false.
	/// </summary>
	private bool IsView(int mx, int my, int mz)
	{
		Int64 id = CWLib.GetNumber(mx, my, mz);
		if (mkData.ContainsKey(id))
		{
			GameObject gg = mkData[id].m_gObject;
			Renderer rr = gg.GetComponent<Renderer>();

			return rr.isVisible;
		}
		return false;
	}

	/// <summary>
	/// True for a cell off the grid or already in mkData; false only for an in-range cell that is
	/// not loaded yet.
	/// </summary>
	private bool IsArea(int mx, int my, int mz)
	{
		if (mx < 0) { return true; }
		if (mz < 0) { return true; }
		if (mx >= m_n32MapSize) { return true; }
		if (mz >= m_n32MapSize) { return true; }

		Int64 id = CWLib.GetNumber(mx, my, mz);
		if (mkData.ContainsKey(id))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// With no ship it returns early, leaving m_nNowX and m_nNowZ at the last known cell.
	/// </summary>
	private void ConvertPos()
	{
		if (CWGame.m_ShipManager == null) { return; }
		float px, pz;
		px = CWGame.m_ShipManager.transform.position.x - transform.position.x;
		pz = CWGame.m_ShipManager.transform.position.z - transform.position.z;

		// Adding half a cell before dividing rounds to the nearest cell origin. For example, px =
		// 40 gives (40 + 16) / 32 = 1.75, which truncates to cell 1, while px = 50 gives cell 2.
		m_nNowX = (int)((px + m_nSelWidth * 0.5f) / m_nSelWidth);
		m_nNowZ = (int)((pz + m_nSelWidth * 0.5f) / m_nSelWidth);
	}

	private bool SubCheckArea(int cx, int cz)
	{
		if (cx != m_nfx || cz != m_nfz)
		{
			m_nfx = cx;
			m_nfz = cz;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Walks the first m_nRadius * m_nRadius ring offsets from CBGetRoundNumber around the ship
	/// cell, looking at cells that IsArea reports as in range but not loaded.
	/// </summary>
	private bool CheckSellArea()
	{
		int i;
		int x = 0, z = 0;
		for (i = 0; i < m_nRadius * m_nRadius; i++)
		{
			CBGetRoundNumber(i, ref x, ref z);
			int nx, nz;
			nx = m_nNowX + x;
			nz = m_nNowZ + z;
			if (IsArea(nx, 0, nz) == false)
			{
				if (IsView(nx, 0, nz))
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// The first call after MapStart returns true so the initial cells get built; after that, a
	/// change of ship cell triggers a rebuild.
	/// </summary>
	private bool CheckArea(int cx, int cz)
	{
		if (g_bStartflag == false)
		{
			g_bStartflag = true;
			return true;
		}

		if (SubCheckArea(cx, cz))
		{
			return true;
		}
		if (CheckSellArea())
		{
			return true;
		}

		return false;
	}


	/// <summary>
	/// Works like IsArea, but also sets m_bIs on a loaded cell so the closing DeleteMeshList keeps
	/// it. Off-grid cells count as handled, so no object is created for them.
	/// </summary>
	private bool CheckAreaObject(int mx, int mz)
	{
		if (mx < 0) { return true; }
		if (mz < 0) { return true; }
		if (mx >= m_n32MapSize) { return true; }
		if (mz >= m_n32MapSize) { return true; }

		Int64 id = CWLib.GetNumber(mx, 0, mz);
		if (mkData.ContainsKey(id))
		{
			mkData[id].m_bIs = true;
			return true;
		}
		return false;
	}
	/// <summary>
	/// Returns null for a cell that is already loaded or when instantiation fails; otherwise the
	/// new entry is already in mkData and parented under this map.
	/// </summary>
	private MapObject GetNewMyObject(int mx, int mz)
	{
		Int64 id = CWLib.GetNumber(mx, 0, mz);
		if (mkData.ContainsKey(id))
		{
			return null;
		}
		if (m_gBlockTerrain == null)
		{
			m_gBlockTerrain = (GameObject)Resources.Load("BlockTerrain");
		}
		GameObject gg = (GameObject)Instantiate(m_gBlockTerrain);
		if (gg == null) { return null; }
		MapObject mp = new MapObject(null);
		// Stored as a world offset: cell 3 is kept as 96 and becomes 3 again through the /32 in
		// native calls.
		mp.mx = mx * 32;
		mp.mz = mz * 32;
		mp.m_gObject = gg;
		mkData.Add(id, mp);
		GameValues.g_nSellCount++;
		gg.name = string.Format("0_0_{0}_{1}", mx, mz);

		gg.transform.parent = transform;
		return mp;
	}
	/// <summary>
	/// Frees every cell that MakeMeshList left unmarked: it destroys the mesh, hides the object
	/// through CWPrefabList, frees the native block data and lowers both counters.
	/// </summary>
	private void DeleteMeshList()
	{
		// When the radius covers the whole map, nothing is ever freed.
		if (m_nRadius >= m_n32MapSize) { return; }
		if (mkData.Count == 0) { return; }
		List<Int64> keyDel = new List<Int64>();
		foreach (KeyValuePair<Int64, MapObject> kv in mkData)
		{
			if (kv.Value.m_bIs == false)
			{
				if (kv.Value.m_gObject != null)
				{
					if (kv.Value.m_gObject.GetComponent<MeshFilter>().sharedMesh != null)
					{
						DestroyImmediate(kv.Value.m_gObject.GetComponent<MeshFilter>().sharedMesh, true);
						GameValues.g_nMeshCount--;
					}
					CWPrefabList.HideObject(kv.Value.m_gObject);
				}
				keyDel.Add(kv.Key);
				CBDeleteBlockData(m_nStartX, m_nStartZ, kv.Value.mx / 32, kv.Value.mz / 32);
				GameValues.g_nSellCount--;
			}
		}
		// Keys are removed after the loop because removing from a Dictionary while enumerating it
		// throws InvalidOperationException.
		foreach (Int64 item in keyDel)
		{
			mkData.Remove(item);
		}
	}

	/// <summary>
	/// Also serves as the native callback registered in MapStart. Cells not in mkData are ignored,
	/// and the existing shared mesh is refilled in place.
	/// </summary>
	private void UpdateMesh(int nStartX, int nStartZ, int mx, int mz)
	{
		GameObject gg;
		Int64 id = CWLib.GetNumber(mx, 0, mz);
		if (!mkData.ContainsKey(id)) { return; }
		gg = mkData[id].m_gObject;
		Mesh mesh = gg.GetComponent<MeshFilter>().sharedMesh;
		MakeMesh(mx, mz, mesh);
	}

	/// <summary>
	/// Returns false for a null mesh, a cell with no vertices, or a cell with too many; in the last
	/// two cases the mesh has already been cleared.
	/// </summary>
	private bool MakeMesh(int mx, int mz, Mesh kMesh)
	{
		if (kMesh == null) { return false; }
		kMesh.Clear();
		int vc = CBGetVertexCount(m_nStartX, m_nStartZ, mx, mz);
		int ntc = CBGetIndexCount(m_nStartX, m_nStartZ, mx, mz);

		if (vc == 0) { return false; }
		// A mesh with Unity's default 16-bit index format can address at most 65535 vertices, so a
		// larger cell is left empty.
		if (vc > 65535)
		{
			Debug.Log("Over Data " + vc.ToString());
			return false;
		}

		Vector3[] vv = new Vector3[vc];
		Vector2[] uv = new Vector2[vc];
		Color[] color = new Color[vc];
		int[] kIndex = new int[ntc];
		CBGetMeshBuffer(m_nStartX, m_nStartZ, mx, mz, ref vv, ref uv, ref kIndex, ref color);
		// Vertices are assigned before triangles because Unity checks triangle indices against the
		// current vertex count.
		kMesh.vertices = vv;
		kMesh.uv = uv;
		kMesh.triangles = kIndex;
		kMesh.colors = color;
		kMesh.RecalculateNormals();
		uv = null;
		vv = null;
		color = null;
		kIndex = null;
		
		return true;
	}

	private void ChildDelete()
	{
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform t = transform.GetChild(i);
			CWPrefabList.HideObject(t.gameObject);
		}
	}
	/// <summary>
	/// Tears down the whole map: hides the children, deletes the native map, frees each cell's mesh
	/// and native data along with the counters, then empties mkData.
	/// </summary>
	public void Delete()
	{
		ChildDelete();
		CBDeleteMap(m_nMapNumber);
		foreach (KeyValuePair<Int64, MapObject> kv in mkData)
		{
			Vector3 v = kv.Value.m_gObject.transform.localPosition;

			if (kv.Value.m_gObject != null)
			{
				DestroyImmediate(kv.Value.m_gObject.GetComponent<MeshFilter>().sharedMesh, true);
				GameValues.g_nMeshCount--;
				CWPrefabList.HideObject(kv.Value.m_gObject);
			}
			CBDeleteBlockData(m_nStartX, m_nStartZ, kv.Value.mx / 32, kv.Value.mz / 32);
			GameValues.g_nSellCount--;
		}
		mkData.Clear();
	}

	/// <summary>
	/// Remeshes each visible cell that the native side flags, one cell per frame; cells that are
	/// not visible wait for a later pass.
	/// </summary>
	IEnumerator UpdateMeshList()
	{
		foreach (KeyValuePair<Int64, MapObject> kv in mkData)
		{
			Vector3 v = kv.Value.m_gObject.transform.localPosition;
			if (kv.Value.m_gObject == null) { continue; }
			// The cell index is recovered from the object's position, so a local x of 96 gives
			// cell 3.
			int mx = (int)(v.x / m_nSelWidth);
			int mz = (int)(v.z / m_nSelWidth);
			if(IsView(mx, 0, mz) == false) { continue; }
			if (CBIsUpdateSell(m_nStartX, m_nStartZ, mx, mz) > 0)
			{
				int nResult = CBUpdateMesh(m_nStartX, m_nStartZ, mx, mz);
				if (nResult == 1)
				{
					UpdateMesh(m_nStartX, m_nStartZ, mx, mz);
				}
				CBMakeMesh_Close(m_nStartX, m_nStartZ, mx, mz);
				yield return null;
			}
		}
		yield return null;
	}

	/// <summary>
	/// One rebuild pass around the ship cell. It unmarks all cells, re-marks those still in range,
	/// creates the missing ones over several frames, then frees whatever is left unmarked.
	/// </summary>
	IEnumerator MakeMeshList()
	{
		int x = 0;
		int z = 0;
		int number = 0;
		int ttCount = 0;
		foreach (KeyValuePair<Int64, MapObject> kv in mkData)
		{
			kv.Value.m_bIs = false;
		}

		POINT2 pp = new POINT2();
		List<POINT2> lList = new List<POINT2>();
		// The count is twice the radius, squared: with m_nRadius = 4, the first 64 ring offsets
		// are scanned.
		int nRadius = m_nRadius * 2 * (m_nRadius * 2);
		while (number < nRadius)
		{
			ttCount++;
			CBGetRoundNumber(number, ref x, ref z);
			int mx, mz;
			mx = m_nNowX + x;
			mz = m_nNowZ + z;

			if (CheckAreaObject(mx, mz))
			{
				number++;
				continue;
			}
			pp.x = mx;
			pp.y = mz;
			lList.Add(pp);
			number++;
		}

		// Each new cell goes through native cell data, object creation, native mesh build, mesh
		// fill, close and buildings, with a frame yielded between steps. The list was fixed before
		// the first yield, so ship movement during the pass does not change it.
		foreach (POINT2 point in lList)
		{
			int mx, mz;
			mx = point.x;
			mz = point.y;

			CBMakeSellData(m_nMapNumber, m_nStartX, m_nStartZ, mx, mz);
			yield return null;

			#region MakeMesh
			MapObject Mb = GetNewMyObject(mx, mz);
			if (Mb == null) { continue; }
			GameObject gg = Mb.m_gObject;
			if (gg == null) { continue; }
			gg.transform.localPosition = new Vector3(mx * m_nSelWidth, 0, mz * m_nSelWidth);
			CBMakeMesh(1, m_nStartX, m_nStartZ, mx, mz);
			yield return null;

			if (gg.GetComponent<MeshFilter>().sharedMesh == null)
			{
				gg.GetComponent<MeshFilter>().sharedMesh = new Mesh();
			}

			if (MakeMesh(mx, mz, gg.GetComponent<MeshFilter>().sharedMesh))
			{
				GameValues.g_nMeshCount++;
			}
			else
			{
				// A cell that produced no usable mesh stays unmarked, and DeleteMeshList frees it
				// below.
				Mb.m_bIs = false;
			}
			#endregion
			CBMakeMesh_Close(m_nStartX, m_nStartZ, mx, mz);
			yield return null;
			CBBuildBuilding(m_nStartX, m_nStartZ, mx, mz);
			yield return null;
		}
		lList.Clear();
		lList = null;
		DeleteMeshList();
		yield return null;
	}

	/// <summary>
	/// Never exits: each frame it runs either a MakeMeshList pass after a cell change or an
	/// UpdateMeshList pass when the native side reports updates.
	/// </summary>
	IEnumerator _MAIN()
	{
		while (true)
		{
			ConvertPos();
			if (g_bWaitflag == false && CheckArea(m_nNowX, m_nNowZ))
			{
				// Yielding the nested coroutine waits for the whole pass to finish, so passes
				// never overlap.
				yield return StartCoroutine("MakeMeshList");
			}
			else
			{
				if (CBIsUpdate() == 1)
				{
					yield return StartCoroutine("UpdateMeshList");
				}
			}
			yield return null;
		}
	}

	public Mesh GetMesh(int x, int z)
	{
		Int64 id = CWLib.GetNumber(x, 0, z);
		if (mkData.ContainsKey(id))
		{
			return mkData[id].m_gObject.GetComponent<MeshFilter>().sharedMesh;
		}
		return null;
	}

	/// <summary>
	/// Rebuilds every loaded cell's mesh within one frame, without the per-cell yields that
	/// MakeMeshList uses.
	/// </summary>
	private void ResetMeshList()
	{
		foreach (KeyValuePair<Int64, MapObject> kv in mkData)
		{
			Vector3 v = kv.Value.m_gObject.transform.localPosition;
			int mx = (int)(v.x / m_nSelWidth);
			int mz = (int)(v.z / m_nSelWidth);
			CBMakeMesh(1, m_nStartX, m_nStartZ, mx, mz);
			UpdateMesh(m_nStartX, m_nStartZ, mx, mz);
		}
	}

	private void ResetData()
	{
		ResetMeshList();
		
	}

	/// <summary>
	/// Resets this map's native block data, then remeshes all loaded cells to match it.
	/// </summary>
	public void ResetBlockData()
	{
		CBResetBlockData(m_nMapNumber, m_nStartX, m_nStartZ);
		ResetData();
	}
}
