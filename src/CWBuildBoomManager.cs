/*
 * Holds one CWBuildBoom per configured block-list name, keyed by its native entity id. The
 * coroutine from Start polls once a second until the game starts, then loads them. Begin starts
 * the matching entry with m_fPower.
 */
using System.Collections;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using ICSharpCode.SharpZipLib.Zip;

using UnityEngine;

public class CWBuildBoomManager : CWSingleton<CWBuildBoomManager>
{
	[DllImport("CWExport")]
	private static extern  int CBFindEntityID([In][MarshalAs(UnmanagedType.LPStr )]string szClass, [In][MarshalAs(UnmanagedType.LPStr )]string szName  );
	
	public	string[]		m_szBuild;
	public	GameObject		m_gBlockBoom;
	public	float			m_fPower = 3.0f;

	Dictionary<int, CWBuildBoom>	m_mkData = new Dictionary<int, CWBuildBoom>();

	void	LoadBuild()
	{
		for ( int i=0; i<m_szBuild.Length; i++)
		{
			int id = CBFindEntityID( "CCWBlockList", m_szBuild[i] );	
			// Names that give no id above 0 are skipped; two names giving the same id make Add
			// throw.
			if ( id > 0 )
			{
				CWBuildBoom		boom = new CWBuildBoom();
				GameObject		buildParent = new GameObject("block"+i );
				buildParent.transform.parent = transform;
				boom.LoadBuild( buildParent, id, m_gBlockBoom );
				m_mkData.Add( id,  boom );
			}
		}
	}

	public void		Begin( int nID, Vector3 vPos)
	{
		if ( m_mkData.ContainsKey( nID ) )
		{
			// Shifts x and z by -16, e.g. (100,5,40) becomes (84,5,24); an unknown id does
			// nothing.
			Vector3 vNPos = new Vector3( vPos.x-16, vPos.y, vPos.z-16 );
			m_mkData[nID].Begin( vNPos, m_fPower );
		}
	}
	
	void	Start()
	{
		StartCoroutine( "RunCoroutine" );
	}
	
	IEnumerator		RunCoroutine()
	{
		while ( !CWGame.g_bGameStart )
		{
			yield return new WaitForSeconds(1);
		}

		LoadBuild();
	}
}
