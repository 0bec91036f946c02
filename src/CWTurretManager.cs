/*
 * Gives static access to one scene instance, stored in Awake, which creates turrets from named
 * prefabs and tracks them by build number. Every half second a coroutine destroys each turret
 * whose CWBlockBuild fails CheckDist. Apart from Clear, the static calls use the instance without
 * a null check, so they need Awake to have run.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class CWTurretManager : MonoBehaviour 
{
	public	GameObject[]	m_gPrefab;
	public	GameObject[]	m_gObectPrefabs;
	public	float			m_fMaxDist;

	static	CWTurretManager		m_kThis;
	Dictionary<string,GameObject> m_kData = new Dictionary<string,GameObject>();

	public	static	void	Clear()
	{
		if ( m_kThis == null ) return;

		foreach( KeyValuePair<string,GameObject> kV in m_kThis.m_kData  )
		{
			Destroy( kV.Value );
		}
		
		m_kThis.m_kData.Clear();
		
		CWBlockBuild.ClearTurret();
	}
	
	public	static	float	GetMaxDist()
	{
		return m_kThis.m_fMaxDist;
	}
	
	public	static	void		DeleteTurret( string szName )
	{
		if ( m_kThis.m_kData.ContainsKey( szName ) )
		{
			if ( m_kThis.m_kData[szName] != null )
				Destroy( m_kThis.m_kData[szName] );
			m_kThis.m_kData.Remove( szName );
		}
	}
	
	public	static	GameObject		GetTurret( string szName )
	{
		if ( m_kThis.m_kData.ContainsKey( szName ) )
		{
			return m_kThis.m_kData[szName];
		}
		
		return null;
	}
	
	public	static	GameObject		GetPrefab( string szName )
	{
		foreach( GameObject gb in m_kThis.m_gObectPrefabs )
		{
			if ( gb == null ) continue;
			if ( szName.Equals( gb.name,  StringComparison.CurrentCultureIgnoreCase) )
			{
				return gb;
			}
		}
		
		return null;
	}
	
	void	Awake()
	{
		m_kThis = this;
	}
	
	GameObject	SubCreateTurret( string szName, int nBuildNumber, Vector3 vPos, Quaternion vRot )
	{
		foreach( GameObject gb in m_gPrefab )
		{
			if ( gb == null ) continue;
			// The first prefab whose name matches wins, with case ignored under the current
			// culture.
			if ( szName.Equals( gb.name,  StringComparison.CurrentCultureIgnoreCase) )
			{
				GameObject temp = Instantiate(gb) as GameObject;
				temp.transform.position = vPos; 
				// Set before parenting; assigning a parent keeps the world pose, so vRot acts as a
				// world rotation.
				temp.transform.localRotation = vRot; 
				temp.transform.localScale = new Vector3(1,1,1); 
				// The build number becomes both the name and the dictionary key; a repeated number
				// makes Add throw after the copy is made.
				temp.name = nBuildNumber.ToString();
				temp.transform.parent = transform;
				m_kData.Add( temp.name, temp );
				return temp;
			}
		}

		return null;
		
	}
	
	public	static	GameObject	CreateTurret( string szName, int nBuildNumber, Vector3 vPos, Quaternion vRot )
	{
		// No turret is made where CWBlockBuild already reports one at vPos.
		if ( CWBlockBuild.FindTurret( vPos ) )
		{
			Debug.Log("already turret " +szName );
			return null;
		}
		
		return m_kThis.SubCreateTurret( szName, nBuildNumber, vPos, vRot );
	}
	
	void	Start()
	{
		StartCoroutine( "RunCoroutine" );
	}
	
	IEnumerator		RunCoroutine()
	{
		while ( true )
		{
			List<string>  kDelete = new List<string>();
			
			foreach( KeyValuePair<string,GameObject> kV in m_kData )
			{
				// Each tracked object must carry a CWBlockBuild component.
				CWBlockBuild		block = kV.Value.GetComponent<CWBlockBuild>();
				if ( !block.CheckDist() )
				{
					Destroy( kV.Value );
					kDelete.Add( kV.Key );
				}
			}
			
			// Keys are removed after the loop because changing a Dictionary while enumerating it
			// throws.
			foreach( string  kV in kDelete )
			{
				m_kData.Remove( kV );
			}
			
			kDelete.Clear();
			
			yield return new WaitForSeconds(0.5f);
		}
	}
}
