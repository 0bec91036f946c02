/*
 * A weapon that spawns shooter objects for a shot. CreateShoot loads the shooter prefab from
 * "Shooter/" plus the model name held natively. ShootFuc records the target, then SubShootFuc
 * checks the cooldown, finds the muzzle dummy, starts the cooldown, gets a shooter object, and may
 * spawn a drone. It then starts every CWBaseShooter on that object and on its direct children with
 * the weapon data. AutoShoot fires with no owner or direction when an auto target is set.
 */
using UnityEngine;
using System.Runtime.InteropServices;
using CyraLio;

public class CWWeapon : CWBehaviour {

	const int m_nParticleMaxCount = 3;

	public CWStruct.STRUCTCCWWeapon m_kWeaponData = new CWStruct.STRUCTCCWWeapon();
	public GameValues.DETECTTYPE m_nDetectType;
	
	public int m_nNowShotCount;
	public int m_nCapacityCount;
	
	public bool m_bHeroTeam;
	
	public float m_fSpeedRate;
	public GameObject m_Dummy;
	public float m_DamageHandicapRate = 1.0f;

	Vector3 m_vTarget;
	Vector3 m_vPrePos;

	public string m_szDummy;
	private GameObject m_Prab;

	Transform m_tTarget;
	private GameObject m_kAutoEnemy;
	float m_fStarttime;
	
	int m_nMaxCount;
	int m_nCount;
	GameObject [] m_ShooterArray;
	bool m_bCreated;

	public bool m_bBomb;

	public int m_nLevel = 1;

	[DllImport("CWExport")]
	static extern int CBAddHeroEnergy(int nValues);
	[DllImport("CWExport")]
	static extern int CBGetBuildingNumberFromBuildSet(int number);
	[DllImport("CWExport")]
	static extern System.IntPtr CBGetEntityName(int nID);

	/// <summary>
	/// A start time of 0 skips the cooldown check, so the next shot is never blocked.
	/// </summary>
	public void Clear()
	{
		m_nNowShotCount = 0;
		m_fStarttime = 0;
	}

	public bool CreateShoot()
	{
		// Marshal.PtrToStringAnsi returns null for a null pointer, which the check below catches.
		System.IntPtr PtrStr = CBGetEntityName(m_kWeaponData.m_nModelname);
		string szName = Marshal.PtrToStringAnsi(PtrStr);
		if (szName==null)
		{
			Debug.Log("CreateShoot error");
			return false;
		}
		string path = "Shooter/";
		path += szName;

		m_Prab = CWPrefabList.GetPrefabObject(szName, path);

		if (m_Prab==null)
		{
			return false;
		}

		return true;
	}
	


	GameObject GetNewShooter()
	{
		System.IntPtr PtrStr = CBGetEntityName(m_kWeaponData.m_nModelname);
		string szName = Marshal.PtrToStringAnsi(PtrStr);
		GameObject obj = null;
		obj = CWPrefabList.GetGameObject(szName);

		if (obj==null)
		{
			return null;
		}
		return obj;
	}


	/// <summary>
	/// Refuses when there is no target or the target's tag is "close". Otherwise it returns true
	/// even if SubShootFuc declines the shot.
	/// </summary>
	bool AutoShoot()
	{

		if (m_kAutoEnemy==null)
		{
			return false;
		}
		if (m_kAutoEnemy.tag=="close")
		{
			return false;
		}

		SubShootFuc(true, true, null, 0, Vector3.zero, false,Vector3.zero, null, false);

		return true;
	}

	/// <summary>
	/// For example, a cooldown of 2 s, a shot at 10 s and a current time of 11.5 s leave 0.5 s. The
	/// result is negative once the cooldown has passed.
	/// </summary>
	public float GetRestCoolTime()
	{
		return m_kWeaponData.m_fCooltime - (Time.time - m_fStarttime);
	}
	
	bool SubShootFuc(bool bDetectCheck, bool bDataUpdate, GameObject gOwner,float fTargetSpeed, Vector3 vTargetDir, bool bUseDir,Vector3 vDir,BoxCollider bCollider, bool bDontattack, CWBaseShooter.CallBack_Bomb pBombFuc = null, bool bYudo = false)
	{
		// No cooldown applies before the first shot (start time 0) or when the cooldown is 0 or
		// less.
		if (m_fStarttime>0 && m_kWeaponData.m_fCooltime>0 && GetRestCoolTime()>0)
		{
			return false;
		}
		if (!FindDummy()) {
			return false;
		}

		// The cooldown starts before a shooter or drone is obtained, so if either fails afterwards
		// the cooldown is still used up.
		m_fStarttime = Time.time;
		GameObject gchild = GetNewShooter();
		if (gchild==null)
		{
			return false;
		}
		CWBaseShooter cShooter = gchild.GetComponent<CWBaseShooter>();
		GameObject gDrone = null;
		// A positive m_nIsdrone spawns a drone at the dummy. The drone is registered with the user
		// manager only outside dungeon maps.
		if (m_kWeaponData.m_nIsdrone>0)
		{
			gDrone = CWDroneManager.GetNewDrone(m_kWeaponData.m_nIsdrone, m_nLevel,m_Dummy.transform.position);
			if (gDrone==null)
			{
				return false;
			}
			if (!GameValues.g_bDungeonmap)
			{
				CWDrone cdrone = gDrone.GetComponent<CWDrone>();
				CWSingleton<CWUserManager>.GetInstance.RegDroneData(m_Dummy.transform.position.x,m_Dummy.transform.position.y, m_Dummy.transform.position.z ,cdrone.m_kDroneData.m_dwId, cdrone);
			}
		}

		float lifetime = 3;
		Transform tTarget = m_tTarget;

		// Only the root shooter gets m_bBomb and the drone as its actor. The child shooters below
		// get the same BeginShoot arguments but not these two.
		if (cShooter != null)
		{
			cShooter.m_bBomb = m_bBomb;
			cShooter.m_bDontAttack = bDontattack;
			cShooter.m_gActor = gDrone;
			cShooter.BeginShoot(bDetectCheck, bDataUpdate, gOwner, m_Dummy, tTarget, m_vTarget, m_bHeroTeam,
			                    m_kWeaponData, m_DamageHandicapRate, bUseDir, vDir, bCollider, pBombFuc, bYudo);
			cShooter.m_fTargetSpeed = fTargetSpeed;
			cShooter.m_vTargetDir = vTargetDir;
			cShooter.m_fSpeedRate = m_fSpeedRate;
			cShooter.m_gParent = gchild;
			lifetime = cShooter.m_fLifeTime;
		}

		Transform tParent = gchild.transform;
		// Only direct children are visited, not grandchildren.
		for (int i = 0; i < tParent.childCount; i++)
		{
			GameObject g = tParent.GetChild(i).gameObject;
			CWBaseShooter cs = g.GetComponent<CWBaseShooter>();
			if (cs != null)
			{
			    cs.m_bDontAttack = bDontattack;
			    cs.BeginShoot(bDetectCheck, bDataUpdate, gOwner, m_Dummy, tTarget, m_vTarget, m_bHeroTeam,
			                  m_kWeaponData, m_DamageHandicapRate, bUseDir, vDir, bCollider, pBombFuc, bYudo);
			    cs.m_fTargetSpeed = fTargetSpeed;
			    cs.m_vTargetDir = vTargetDir;
			    cs.m_fSpeedRate = m_fSpeedRate;
			    cs.m_gParent = gchild;
				lifetime = cs.m_fLifeTime;
			}
		}

		if (lifetime == 0) {
			lifetime = 3;
		}

		return true;
	}



	public bool ShootFuc(bool bDetectCheck, bool bDataUpdate, GameObject gOwner, Vector3 vTargetPos, Transform tTarget, float fTargetSpeed, Vector3 vTargetDir, bool bUseDir, Vector3 vDir, BoxCollider bCollider = null, bool bDontAttack = false, CWBaseShooter.CallBack_Bomb pBombFuc = null, bool bYudo = false)
	{
		m_vTarget = vTargetPos;
		m_tTarget = tTarget;

		return SubShootFuc(bDetectCheck, bDataUpdate, gOwner,fTargetSpeed, vTargetDir, bUseDir,vDir, bCollider, bDontAttack, pBombFuc, bYudo);
	}



	/// <summary>
	/// Looks up the dummy once and keeps it. It searches for m_szDummy if set, otherwise for
	/// "Dummy", and returns false while none is found.
	/// </summary>
	bool FindDummy()
	{
		if (m_Dummy==null)
		{
			if (m_szDummy!=null)
			{
				m_Dummy = CWLib.FindChild(gameObject, m_szDummy);
			}
			else
			{
				m_Dummy = CWLib.FindChild(gameObject, "Dummy");
			}
			
			if (m_Dummy==null)
			{
				return false;
			}
		}

		return true;
	}

}
