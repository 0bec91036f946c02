/*
 * Tracks one 32-unit cell of a CWMap and loads or unloads it based on the hero's distance. On each
 * Run, a hero inside the create distance makes the native block data on the first pass. On later
 * passes the cell spawns a CWBlockMesh object inside the mesh distance and removes it outside. A
 * hero beyond the create distance frees both the data and the mesh. The cell is a plain class, so
 * its parent map drives Run and OnDestroy.
 */
using UnityEngine;
using System.Runtime.InteropServices;
using CyraLio;

public class CWMapSell 
{
	CWMap m_gParent;
	GameObject m_gObject;

	public int m_nMapStartX;		//맵의 스타트 위치
	public int m_nMapStartZ;
	public int m_nSellX;			//서브 부분 스타트 위치
	public int m_nSellZ;

	/// <summary>
	/// True while native block data exists for this cell. It stops the data from being created
	/// twice or freed twice.
	/// </summary>
	bool m_bSellflag;
	public int m_nMapID;

	Vector3 m_vPos = new Vector3();
	Vector3 m_vLocalPos = new Vector3();

	[DllImport("CWExport")]
	static extern int CBMakeSellData(int nMapID, int nStartX, int nStartZ, int mx, int mz);
	[DllImport("CWExport")]
	static extern void CBDeleteBlockData(int nStartX, int nStartZ, int mx, int mz);

	public void OnDestroy()
	{
		DeleteBlockSellData();
	}


	/// <summary>
	/// Copies the parent's map number now, so the parent must have m_nMapNumber set before its
	/// cells are created.
	/// </summary>
	public void Create(CWMap gParent, Vector3 vPos, Vector3 vLocalPos, int mapx, int mapz, int nselx, int nselz)
	{
		m_gParent = gParent;
		m_vPos = vPos;
		m_vLocalPos = vLocalPos;
		
		m_nMapStartX = mapx;
		m_nMapStartZ = mapz;
		m_nSellX = nselx;
		m_nSellZ = nselz;

		m_nMapID = gParent.m_nMapNumber;
	}

	void DeleteBlockSellData()
	{
		if (!m_bSellflag)
		{
			return;
		}
		m_bSellflag = false;
		CBDeleteBlockData(m_nMapStartX, m_nMapStartZ, m_nSellX, m_nSellZ);

		DeleteBlockMesh();
	}

	/// <summary>
	/// Does nothing if a mesh object already exists. The new object is parented to the map and
	/// placed at the cell's local position.
	/// </summary>
	void CreateBlockMesh()
	{
		if (m_gObject!=null)
		{
			return;
		}

		m_gObject = Object.Instantiate(m_gParent.m_gPrefab);
		m_gObject.transform.parent = m_gParent.transform;
		m_gObject.transform.localPosition = m_vLocalPos;
		CWBlockMesh blockmesh = m_gObject.GetComponent<CWBlockMesh>();
		if (blockmesh != null)
		{
			blockmesh.Create(m_nMapID,m_nMapStartX,m_nMapStartZ,m_nSellX,m_nSellZ);
		}

	}

	void DeleteBlockMesh()
	{
		if (m_gObject==null)
		{
			return;
		}
		// Destroying the object runs CWBlockMesh.OnDestroy, which frees the mesh it created.
		Object.Destroy(m_gObject);
		m_gObject = null;
	}

	public void Run()
	{
		// Squared distances are compared so no square root is needed.
		float fdist = CWMath.VectorDistSQ(CWGame.g_gHero.transform.position, m_vPos);
		if (fdist < CWGame.m_nCreateSellDist * CWGame.m_nCreateSellDist)
		{
			// Making the data uses up this pass, so the mesh appears no earlier than the cell's
			// next visit, one map sweep later.
			if (!m_bSellflag)
			{
				m_bSellflag = true;
				CBMakeSellData(m_nMapID, m_nMapStartX, m_nMapStartZ, m_nSellX, m_nSellZ);
			}
			else if (fdist < CWGame.m_nCreateMeshDist * CWGame.m_nCreateMeshDist)
			{
				CreateBlockMesh();
			}
			else
			{
				DeleteBlockMesh();
			}
		}
		else
		{
			DeleteBlockSellData();
		}
	}
}
