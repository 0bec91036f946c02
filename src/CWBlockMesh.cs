/*
 * Turns one 32-unit cell of natively held block data into a Unity mesh and keeps that mesh up to
 * date. Create records the map origin and cell index, names the object and starts a polling
 * coroutine. On the first pass, or whenever the native side reports a change, the coroutine runs
 * these steps one frame apart: build the buildings (once only), rebuild the native mesh, copy its
 * buffers into a new Mesh, then close the native build. The component owns the Mesh it creates and
 * destroys it in Delete, which also runs from OnDestroy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CyraLio;
using System.Runtime.InteropServices;

public class CWBlockMesh : CWBehaviour 
{
	/// <summary>
	/// Every native call here takes the map origin plus the cell index, so all of them act on the
	/// same cell that Create recorded.
	/// </summary>
	[DllImport("CWExport")]
	static extern void CBBuildBuilding(int nStartX, int nStartZ, int mx, int mz); //건물 미리 빌드

	[DllImport("CWExport")]
	static extern int CBGetVertexCount(int nStartX, int nStartZ, int mx, int mz);
	[DllImport("CWExport")]
	static extern int CBGetIndexCount(int nStartX, int nStartZ, int mx, int mz);
	[DllImport("CWExport")]
	static extern void CBGetMeshBuffer(int nStartX, int nStartZ, int mx, int mz, ref Vector3[] vv, ref Vector2[] uv, ref int [] nIndex, ref Color [] color);
	[DllImport("CWExport")]
	static extern void CBMakeMesh(int nUpdated, int nStartX, int nStartZ, int mx, int mz); 
	[DllImport("CWExport")]
	static extern void CBMakeMesh_Close(int nStartX, int nStartZ, int mx, int mz); 
	[DllImport("CWExport")]
	static extern int CBCheckUpdateSell(int nStartX, int nStartZ, int x, int z); 


	public int m_nMapStartX;		//큰섹터의 스타트 위치
	public int m_nMapStartZ;
	public int m_nSellX;			//서브 부분 스타트 위치 (서브의 인덱스임)
	public int m_nSellZ;
	
	/// <summary>
	/// Stays false until the first full build finishes, which makes the coroutine build once even
	/// when the native side reports no update; Init sets it back to false.
	/// </summary>
	bool m_bInitflag = false;
	/// <summary>
	/// Set before CBBuildBuilding so buildings are built only once for this component, even when
	/// later updates rebuild the mesh.
	/// </summary>
	public bool BuildBuilding_flag;
	int m_nMapID;

	public void Create(int nMapID, int mapx, int mapz, int nselx, int nselz)
	{
		m_nMapID = nMapID;
		m_nMapStartX = mapx;
		m_nMapStartZ = mapz;
		m_nSellX = nselx;
		m_nSellZ = nselz;

		// For example, map origin (256, 512) and cell (3, 5) give the name "256_512_3_5".
		this.name = string.Format("{0}_{1}_{2}_{3}",m_nMapStartX, m_nMapStartZ,m_nSellX,m_nSellZ);

		StartCoroutine("RunCoroutine");

	}

	void OnDestroy()
	{
		Delete();
	}

	public void Delete()
	{
		// A mesh made from script is its own object and is not destroyed with the GameObject, so
		// it is freed here and the filter is emptied.
		if (GetComponent<MeshFilter>().sharedMesh != null)
		{
			DestroyImmediate(GetComponent<MeshFilter>().sharedMesh);
		}
		GetComponent<MeshFilter>().sharedMesh = null;
	}

	/// <summary>
	/// Fills kMesh from the native buffers for cell (mx, mz). It returns false when kMesh is null,
	/// when there are no vertices, or when there are more than 65535 vertices.
	/// </summary>
	bool MakeMesh(int mx, int mz, Mesh kMesh)
	{
		if (kMesh == null)
		{
			return false;
		}

		// The mesh is cleared first, so a false return leaves it empty rather than showing old
		// geometry.
		kMesh.Clear();

		int vertexCount = CBGetVertexCount(m_nMapStartX, m_nMapStartZ, mx, mz);
		int indexCount = CBGetIndexCount(m_nMapStartX, m_nMapStartZ, mx, mz);

		if (vertexCount == 0)
		{
			return false;
		}

		// 65535 is the most vertices a default 16-bit index buffer can address.
		if (vertexCount > 65535)
		{
			Debug.Log("Over Data " + vertexCount.ToString());
			return false;
		}

		// The arrays are sized from the two native counts, and CBGetMeshBuffer fills them in
		// place, so it relies on those counts matching what it writes.
		Vector3[] vertices = new Vector3[vertexCount];
		Vector2[] uv = new Vector2[vertexCount];
		Color [] color = new Color[vertexCount];
		int[] indices = new int[indexCount];
		CBGetMeshBuffer(m_nMapStartX, m_nMapStartZ, mx, mz, ref vertices, ref uv, ref indices, ref color);

		// Vertices go in before triangles because Unity checks every index against the vertex
		// count that is already set.
		kMesh.vertices = vertices;
		kMesh.uv = uv;
		kMesh.triangles = indices;
		kMesh.colors = color;
		// The native buffers carry no normals, so they are computed from the triangles.
		kMesh.RecalculateNormals();


		uv = null;
		vertices = null;
		color = null;
		indices = null;

		
		return true;
	}

	/// <summary>
	/// Replaces the filter's mesh with a new one on every call and destroys the old one. It does
	/// nothing when there is no MeshFilter.
	/// </summary>
	public void MakeMeshFuction()
	{
		if (GetComponent<MeshFilter>() == null)
		{
			return;
		}
		if (GetComponent<MeshFilter>().sharedMesh != null)
		{
			DestroyImmediate(GetComponent<MeshFilter>().sharedMesh);
		}
		GetComponent<MeshFilter>().sharedMesh = new Mesh();
		MakeMesh(m_nSellX, m_nSellZ, GetComponent<MeshFilter>().sharedMesh);
	}

	public void EndCreateMesh()
	{
		CBMakeMesh_Close(m_nMapStartX, m_nMapStartZ, m_nSellX, m_nSellZ);
	}

	/// <summary>
	/// Polls every 0.2 s. For example, on the first pass nUpdated is 0 but m_bInitflag is false, so
	/// the full build runs. After that, a build runs only when CBCheckUpdateSell returns more than
	/// 0.
	/// </summary>
	IEnumerator 	RunCoroutine()
	{
		while(true)
		{
			int nUpdated = CBCheckUpdateSell(m_nMapStartX, m_nMapStartZ, m_nSellX, m_nSellZ);
			if (!m_bInitflag || nUpdated>0)
			{
				if (!BuildBuilding_flag)
				{
					BuildBuilding_flag = true;
					CBBuildBuilding(m_nMapStartX, m_nMapStartZ, m_nSellX, m_nSellZ);
				}


				// Each yield puts the next native step on a later frame, so one rebuild takes
				// about four frames instead of one.
				yield return null;
				CBMakeMesh(nUpdated, m_nMapStartX, m_nMapStartZ, m_nSellX, m_nSellZ);

				yield return null;
				MakeMeshFuction();

				yield return null;
				// The flag is set only after the mesh has been copied, so a build that stops
				// partway is run again from the start on the next poll.
				if (!m_bInitflag)
				{
					m_bInitflag = true;
				}

				// The native build is closed only after MakeMeshFuction has read its buffers.
				EndCreateMesh();
				yield return null;
			}

			yield return new WaitForSeconds(0.2f);
		}

	}

	protected override void Init()
	{
		m_bInitflag = false;
		base.Init();
	}
}
