/*
 * Keeps a mesh's UVs in step with the selected quick-inventory block, polling on each Run and
 * rewriting the UVs only when a nonzero block id differs from the last one applied.
 */
using UnityEngine;
using CyraLio;
using System.Runtime.InteropServices;

public class	BEMakeBlockTexture : CWBehaviour
{
	[DllImport("CWExport")]
	private static extern void	CBGetUVData(int nBlock, ref Vector2[] uv );
	[DllImport("CWExport")]
	private static extern int	CBGetSelectQuickInvenBlock( );
	
	int					m_nBlock;
	
	void	ChangeBlock()
	{
		int nblock = CBGetSelectQuickInvenBlock();
		if ( nblock == 0 ) return;
		if ( m_nBlock == nblock ) return;
		m_nBlock = nblock;
		Mesh		mesh = GetComponent<MeshFilter>().sharedMesh;
		int npointsize = mesh.uv.Length;

		// Sized to the mesh's current UV count, which is the buffer the native call fills.
		Vector2[]   uvs = new Vector2[npointsize];
		CBGetUVData( nblock, ref uvs );

		// The shared mesh is written, so every object using that mesh shows the new UVs.
		mesh.uv = uvs;
		mesh.RecalculateNormals();
	}

	void Start () {
	}
	
	public	override	void	Run()
	{
		ChangeBlock();
	}
}
