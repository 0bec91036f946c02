/*
 * Keeps the game's roster of remote players and drones in step with the native CWExport library,
 * which reports network events through callbacks and answers queries through exported functions.
 * RegFuction gives native code a function pointer for each handler. From then on, native code
 * calls in with numeric IDs, and each handler looks the ID up in m_mkUser or m_mkDrone and
 * forwards the event to that CWClientUser or CWDrone. Most handlers do nothing when the ID is not
 * in the dictionary. Drones this client creates follow a separate path: RegDroneData holds the
 * drone as pending and announces it, then a coroutine polls the native side until an ID arrives
 * and files the drone under it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Runtime.InteropServices; 

public class CWUserManager : CWSingleton<CWUserManager>
{
	/// <summary>
	/// Set to true by Start and not reset anywhere in this class, so once any instance has started
	/// it stays true.
	/// </summary>
	public static bool g_bStartFlag = false;
    
	/// <summary>
	/// Tells the native side that friend nID was called in at ground position x, z; the height is
	/// not sent.
	/// </summary>
	[DllImport("CWExport", EntryPoint = "CBCallFriend")]
	extern static void CBCallFriend(int nFriendID, float x , float z);    
	[DllImport("CWExport", EntryPoint = "CBGetPVPTargetID")]
	extern static int CBGetPVPTargetID();
    
	[DllImport("CWExport", EntryPoint = "CBGetTempDroneID")]
	extern static int CBGetTempDroneID();

	/// <summary>
	/// Announces a locally created drone to the native side; its network ID is fetched later
	/// through CBGetTempDroneID.
	/// </summary>
	[DllImport("CWExport", EntryPoint = "CBDronDonnect")]
	extern static void CBDronDonnect(float x, float y, float z, float fspeed, int nID);
    
	[DllImport("CWExport", EntryPoint = "CBGetClientID")]
	extern static int CBGetClientID();
    
	/// <summary>
	/// Parent transform for every instantiated remote user object.
	/// </summary>
	public GameObject	m_gUserDir;
	/// <summary>
	/// Template that UserAddFuc clones for each new remote user; the clone must carry a
	/// CWClientUser component.
	/// </summary>
	public GameObject	m_gUserObject;

	/// <summary>
	/// Drone registered by RegDroneData that is still waiting for its network ID; AddMyDrone clears
	/// it once the drone is filed in m_mkDrone.
	/// </summary>
	CWDrone				m_kMyDrone = null;
	/// <summary>
	/// Drones keyed by network ID, covering both the local drone after AddMyDrone and remote drones
	/// from DroneAddFuc.
	/// </summary>
	Dictionary <int, CWDrone> m_mkDrone = new Dictionary<int, CWDrone>();
	/// <summary>
	/// Remote users keyed by client ID; entries are added only through UserAddFuc and removed by
	/// RemoveUser, UserDelFuc or ClearAllUser.
	/// </summary>
	public Dictionary <int, CWClientUser> m_mkUser = new Dictionary<int, CWClientUser>();
    
	public void		CreateTest()
	{
		Vector3		vPos = CWGame.m_ShipManager.transform.position;
		float fspeed = CWGame.m_ShipManager.GetSpeed();
		// Files the local ship under its own client ID, so a later UserAddFuc call with that ID
		// only moves the existing entry.
		UserAddFuc(0, CWGame.m_ShipManager.m_nClientID, "my", vPos.x, vPos.y, vPos.z, fspeed, 1000, 1, 1, 0, 23);
	}
    
	public void CallFriend(int nID, int nEnemyID, string szname, Vector3 vPos, int nCountry)
	{
		float fspeed = CWGame.m_ShipManager.GetSpeed();
		// Friends are added with type 1 and a hit-point value of 1.0. If nID is already known,
		// this call only updates that user's movement target, and the flags below are still
		// applied.
		UserAddFuc(1, nID, szname, vPos.x, vPos.y, vPos.z, fspeed,1.0f, 1, 1, 0, nCountry);
        
        
		CWClientUser user = GetUser(nID);
		// The enemy is found only if it is in m_mkUser; when it isn't, the friend is marked but
		// given no target.
		CWClientUser enemy = GetUser(nEnemyID);
		if(user != null)
		{
			user.m_bCallFriend = true;
			if(enemy != null)
			{
				user.SetEnmey(enemy.m_ShipManager.gameObject, nEnemyID);
			}
		}
        
		CBCallFriend(nID, vPos.x, vPos.z);

		CWGame.MessageText("A friend's plane joined.", Color.yellow, 60, null); 
	}
    
	//--callback
    
	public delegate void    CallBack_DroneDie(int nAiID);
	/// <summary>
	/// Signatures that native code uses to call back in; parameter order and types must match what
	/// CWExport expects.
	/// </summary>
	public delegate void    CallBack_DroneUserClose(int nID);
	public delegate void    CallBack_DroneMove(int nAiID, float x , float y, float z);
	public delegate void    CallBack_DroneAttack(int nAiID, float x , float y, float z);
	public delegate void    CallBack_ChangeOwner(int nAiID, int nUserID);
	/// <summary>
	/// The name arrives as a pointer to a narrow C string, which the marshaller converts into a
	/// managed string.
	/// </summary>
	public delegate void    CallBack_UserAdd(int nType, int nID, [MarshalAs(UnmanagedType.LPStr)]string szName, float x, float y, float z, float fspeed, float fratehp, int nLevel, int nVersion, int nAutoAttack, int nCountry);
	public delegate void    CallBack_DroneAdd(int nID, int nEntityID, float x , float y, float z);
	public delegate void    CallBack_UserHeight(int nID, float fHeight);
	public delegate void    CallBack_UserDel(int nID);
	public delegate void    CallBack_UserMove(int nID, int nMoveDir, int dir, int speed);
	public delegate void    CallBack_UserStop(int nID, float x, float z);
	public delegate void    CallBack_UserDetecting(int nID, float ftime);
	public delegate void    CallBack_UserDir(int nID, int nType, float fDir);
	public delegate void    CallBack_UserShoot(int nID, int nType, int nSelect, Vector3 vTarget);
	public delegate void    CallBack_UserTargetShoot(int nID, int nSelect, int nTargetID, int nYudo);
	public delegate void    CallBack_UserHit(int nHitterID, int nTargetID, int nDamage);
	public delegate void    CallBack_UserHitBlock(int nID, int nRange);
	public delegate void    CallBack_UserHitTurret(int nID, int nTurretId, int nDamage);
	public delegate void    CallBack_UserDie(int nID);
	public delegate void    CallBack_GameOver(int nID);
	public delegate void    CallBack_AIEvent(int nAinumber, int nType, int nEmemyID, int nHp);
    
	/// <summary>
	/// Each delegate is kept in a static field so that it stays reachable while native code holds
	/// its function pointer; a delegate that gets collected would leave that pointer dangling.
	/// </summary>
	static CallBack_DroneDie		cbfuc_DroneDie = null;
	static IntPtr					cbfucPtrDroneDie;
	static CallBack_DroneUserClose  cbfuc_DroneUserClose = null;
	static IntPtr					cbfucPtrDroneUserClose;
	static CallBack_DroneMove   	cbfuc_DroneMove = null;
	static IntPtr					cbfucPtrDroneMove;
	static CallBack_DroneAttack 	cbfuc_DroneAttack = null;
	static IntPtr					cbfucPtrDroneAttack;
	static CallBack_ChangeOwner 	cbfuc_ChangeOwner = null;
	static IntPtr					cbfucPtrChangeOwner;
	static CallBack_UserAdd 		cbfuc_UserAdd = null;
	static IntPtr					cbfucPtrUserAdd;
	static CallBack_DroneAdd 		cbfuc_DroneAdd = null;
	static IntPtr					cbfucPtrDroneAdd;
	static CallBack_UserHeight 		cbfuc_UserHeight = null;
	static IntPtr					cbfucPtrUserHeight;
	static CallBack_UserDel			cbfuc_UserDel = null;
	static IntPtr					cbfucPtrUserDel;
	static CallBack_UserMove		cbfuc_UserMove = null;
	static IntPtr					cbfucPtrUserMove;
	static CallBack_UserStop		cbfuc_UserStop = null;
	static IntPtr					cbfucPtrUserStop;
	static CallBack_UserDetecting	cbfuc_UserDetecting = null;
	static IntPtr					cbfucPtrUserDetecting;    
	static CallBack_UserDir 		cbfuc_UserDir = null;
	static IntPtr					cbfucPtrUserDir;  
	static CallBack_UserShoot 		cbfuc_UserShoot = null;
	static IntPtr					cbfucPtrUserShoot;  
	static CallBack_UserTargetShoot cbfuc_UserTargetShoot = null;
	static IntPtr					cbfucPtrUserTargetShoot;  
	static CallBack_UserHit	 		cbfuc_UserHit = null;
	static IntPtr					cbfucPtrUserHit;  
	static CallBack_UserHitBlock 	cbfuc_UserHitBlock = null;
	static IntPtr					cbfucPtrUserHitBlock;  
	static CallBack_UserHitTurret 	cbfuc_UserHitTurret = null;
	static IntPtr					cbfucPtrUserHitTurret;  
	static CallBack_UserDie		 	cbfuc_UserDie = null;
	static IntPtr					cbfucPtrUserDie; 
	static CallBack_GameOver 		cbfuc_GameOver = null;
	static IntPtr					cbfucPtrGameOver; 
	static CallBack_AIEvent 		cbfuc_AIEvent = null;
	static IntPtr					cbfucPtrAIEvent;
    
	/// <summary>
	/// Each of these passes one callback's function pointer to the native side.
	/// </summary>
	[DllImport("CWExport", EntryPoint = "CBDroneDiePtr")]
	extern static void CBDroneDiePtr(IntPtr pCallBack);
	[DllImport("CWExport", EntryPoint = "CBDroneUserClosePtr")]
	extern static void CBDroneUserClosePtr(IntPtr pCallBack);
	[DllImport("CWExport", EntryPoint = "CBDroneMovePtr")]
	extern static void CBDroneMovePtr(IntPtr pCallBack);
	[DllImport("CWExport", EntryPoint = "CBDroneAttackPtr")]
	extern static void CBDroneAttackPtr(IntPtr pCallBack);
	[DllImport("CWExport", EntryPoint = "CBChangeOwnerPtr")]
	extern static void CBChangeOwnerPtr(IntPtr pCallBack);
	[DllImport("CWExport", EntryPoint = "CBUserAddPtr")]
	extern static void CBUserAddPtr(IntPtr pCallBack);
	[DllImport("CWExport", EntryPoint = "CBDroneAddPtr")]
	extern static void CBDroneAddPtr(IntPtr pCallBack);
	[DllImport("CWExport", EntryPoint = "CBUserHeightPtr")]
	extern static void CBUserHeightPtr(IntPtr pCallBack);
	[DllImport("CWExport", EntryPoint = "CBUserDelPtr")]
	extern static void CBUserDelPtr(IntPtr pCallBack); 
	[DllImport("CWExport", EntryPoint = "CBUserMovePtr")]
	extern static void CBUserMovePtr(IntPtr pCallBack);
	[DllImport("CWExport", EntryPoint = "CBUserStopPtr")]
	extern static void CBUserStopPtr(IntPtr pCallBack);  
	[DllImport("CWExport", EntryPoint = "CBUserDetectingPtr")]
	extern static void CBUserDetectingPtr(IntPtr pCallBack);   
	[DllImport("CWExport", EntryPoint = "CBUserDirPtr")]
	extern static void CBUserDirPtr(IntPtr pCallBack); 
	[DllImport("CWExport", EntryPoint = "CBUserShootPtr")]
	extern static void CBUserShootPtr(IntPtr pCallBack);
	[DllImport("CWExport", EntryPoint = "CBUserTargetShootPtr")]
	extern static void CBUserTargetShootPtr(IntPtr pCallBack);
	[DllImport("CWExport", EntryPoint = "CBUserHitPtr")]
	extern static void CBUserHitPtr(IntPtr pCallBack);
	[DllImport("CWExport", EntryPoint = "CBUserHitBlockPtr")]
	extern static void CBUserHitBlockPtr(IntPtr pCallBack);
	[DllImport("CWExport", EntryPoint = "CBUserHitTurretPtr")]
	extern static void CBUserHitTurretPtr(IntPtr pCallBack);
	[DllImport("CWExport", EntryPoint = "CBUserDiePtr")]
	extern static void CBUserDiePtr(IntPtr pCallBack);
	[DllImport("CWExport", EntryPoint = "CBGameOverPtr")]
	extern static void CBGameOverPtr(IntPtr pCallBack);
	[DllImport("CWExport", EntryPoint = "CBAIEventPtr")]
	extern static void CBAIEventPtr(IntPtr pCallBack);
    
	public void		RegFuction()
	{
		// Each block follows the same three steps: bind the delegate to this instance's handler,
		// take its unmanaged pointer, and hand the pointer over. Native events therefore reach the
		// instance that ran this method, and calling it again rebinds every handler to the new
		// caller.
		cbfuc_DroneDie = new CallBack_DroneDie(DroneDieFuc);
		cbfucPtrDroneDie = Marshal.GetFunctionPointerForDelegate(cbfuc_DroneDie);
		CBDroneDiePtr(cbfucPtrDroneDie);
        
		cbfuc_DroneUserClose = new CallBack_DroneUserClose(DroneUserCloseFuc);
		cbfucPtrDroneUserClose = Marshal.GetFunctionPointerForDelegate(cbfuc_DroneUserClose);
		CBDroneUserClosePtr(cbfucPtrDroneUserClose)	;
        
		cbfuc_DroneMove = new CallBack_DroneMove(DroneMoveFuc);
		cbfucPtrDroneMove = Marshal.GetFunctionPointerForDelegate(cbfuc_DroneMove);
		CBDroneMovePtr(cbfucPtrDroneMove);
        
		cbfuc_DroneAttack = new CallBack_DroneAttack(DroneAttackFuc);
		cbfucPtrDroneAttack = Marshal.GetFunctionPointerForDelegate(cbfuc_DroneAttack);
		CBDroneAttackPtr(cbfucPtrDroneAttack);
        
		cbfuc_ChangeOwner = new CallBack_ChangeOwner(ChangeOwnerFuc);
		cbfucPtrChangeOwner = Marshal.GetFunctionPointerForDelegate(cbfuc_ChangeOwner);
		CBChangeOwnerPtr(cbfucPtrChangeOwner);
        
		cbfuc_UserAdd = new CallBack_UserAdd(UserAddFuc);
		cbfucPtrUserAdd = Marshal.GetFunctionPointerForDelegate(cbfuc_UserAdd);
		CBUserAddPtr(cbfucPtrUserAdd);
        
		cbfuc_DroneAdd = new CallBack_DroneAdd(DroneAddFuc);
		cbfucPtrDroneAdd = Marshal.GetFunctionPointerForDelegate(cbfuc_DroneAdd);
		CBDroneAddPtr(cbfucPtrDroneAdd);
        
		cbfuc_UserHeight = new CallBack_UserHeight(UserHeightFuc);
		cbfucPtrUserHeight = Marshal.GetFunctionPointerForDelegate(cbfuc_UserHeight);
		CBUserHeightPtr(cbfucPtrUserHeight);
        
		cbfuc_UserDel = new CallBack_UserDel(UserDelFuc);
		cbfucPtrUserDel = Marshal.GetFunctionPointerForDelegate(cbfuc_UserDel);
		CBUserDelPtr(cbfucPtrUserDel);
        
		cbfuc_UserMove = new CallBack_UserMove(UserMoveFuc);
		cbfucPtrUserMove = Marshal.GetFunctionPointerForDelegate(cbfuc_UserMove);
		CBUserMovePtr(cbfucPtrUserMove);
        
		cbfuc_UserStop = new CallBack_UserStop(UserStopFuc);
		cbfucPtrUserStop = Marshal.GetFunctionPointerForDelegate(cbfuc_UserStop);
		CBUserStopPtr(cbfucPtrUserStop);
        
		cbfuc_UserDetecting = new CallBack_UserDetecting(UserDetectingFuc);
		cbfucPtrUserDetecting = Marshal.GetFunctionPointerForDelegate(cbfuc_UserDetecting);
		CBUserDetectingPtr(cbfucPtrUserDetecting);
        
		cbfuc_UserDir = new CallBack_UserDir(UserDirFuc);
		cbfucPtrUserDir = Marshal.GetFunctionPointerForDelegate(cbfuc_UserDir); CBUserDirPtr(cbfucPtrUserDir);
        
		cbfuc_UserShoot = new CallBack_UserShoot(UserShootFuc);
		cbfucPtrUserShoot = Marshal.GetFunctionPointerForDelegate(cbfuc_UserShoot);
		CBUserShootPtr(cbfucPtrUserShoot); 
        
		cbfuc_UserTargetShoot = new CallBack_UserTargetShoot (UserTargetShootFuc);
		cbfucPtrUserTargetShoot = Marshal.GetFunctionPointerForDelegate(cbfuc_UserTargetShoot);
		CBUserTargetShootPtr(cbfucPtrUserTargetShoot);
        
		cbfuc_UserHit = new CallBack_UserHit(UserHitFuc);
		cbfucPtrUserHit = Marshal.GetFunctionPointerForDelegate(cbfuc_UserHit);
		CBUserHitPtr(cbfucPtrUserHit);
        
		cbfuc_UserHitBlock = new CallBack_UserHitBlock(UserHitBlockFuc);
		cbfucPtrUserHitBlock = Marshal.GetFunctionPointerForDelegate(cbfuc_UserHitBlock);
		CBUserHitBlockPtr (cbfucPtrUserHitBlock);
        
		cbfuc_UserHitTurret = new CallBack_UserHitTurret(UserHitTurretFuc);
		cbfucPtrUserHitTurret = Marshal.GetFunctionPointerForDelegate(cbfuc_UserHitTurret);
		CBUserHitTurretPtr(cbfucPtrUserHitTurret);
        
		cbfuc_UserDie = new CallBack_UserDie(UserDieFuc);
		cbfucPtrUserDie = Marshal.GetFunctionPointerForDelegate(cbfuc_UserDie);
		CBUserDiePtr(cbfucPtrUserDie);
        
		cbfuc_GameOver = new CallBack_GameOver(GameOverFuc);
		cbfucPtrGameOver = Marshal.GetFunctionPointerForDelegate(cbfuc_GameOver);
		CBGameOverPtr(cbfucPtrGameOver);
        
		cbfuc_AIEvent = new CallBack_AIEvent(AIEventFuc);
		cbfucPtrAIEvent= Marshal.GetFunctionPointerForDelegate(cbfuc_AIEvent);
		CBAIEventPtr(cbfucPtrAIEvent);  
	}
    
	//---------------------------------
    
	public int GetUserID(GameObject gUser)
	{
		// Linear search over all users that compares the user component's own GameObject, so a
		// child object of the user will not match.
		foreach (KeyValuePair <int, CWClientUser> kvp in m_mkUser)
		{
			if (kvp.Value.gameObject == gUser) // found it
			{
				return kvp.Key;
			}
		}
        
		// Also returned when nothing matches, so the result is the same as for a user filed under
		// key 0.
		return 0;
	}
    
	public CWClientUser GetUser(int nID)
	{
		if(m_mkUser.ContainsKey(nID))
		{
			return m_mkUser[nID];
		}
        
		return null;
	}
    
	/// <summary>
	/// Only forgets the drone; unlike DroneDieFuc, it does not call Die on it.
	/// </summary>
	public void DroneDelete(int nAiID)
	{
		if(m_mkDrone.ContainsKey(nAiID))
		{
			m_mkDrone.Remove(nAiID);		
		}       
	}
    
	public void DroneDieFuc(int nAiID)
	{
		if(m_mkDrone.ContainsKey(nAiID))
		{
			// Die runs before the entry is removed, so the drone can still be reached through the
			// dictionary while dying.
			m_mkDrone[nAiID].Die();
			m_mkDrone.Remove(nAiID);		
		}
	}
    
	public void DroneUserCloseFuc(int nID)
	{
		// A closed drone user goes through the same removal path as a deleted user, including the
		// PVP notification and the exemption for AI users.
		UserDelFuc(nID);
	}
    
	public void DroneMoveFuc(int nAiID, float x , float y, float z)
	{
		if(m_mkDrone.ContainsKey(nAiID))
		{
			m_mkDrone[nAiID].AIMove(x, y, z);
		}
	}
    
	public void DroneAttackFuc(int nAiID, float x , float y, float z)
	{
		if(m_mkDrone.ContainsKey(nAiID))
		{
			m_mkDrone[nAiID].AIAttack(x, y, z);
		}
	}
    
	public void ChangeOwnerFuc(int nAiID, int nUserID)
	{
		// With type fixed at 2, ownership changes are always looked up in m_mkDrone, never in
		// m_mkUser.
		int type = 2;
        
		// If the new owner is this client, the drone runs its AI locally; otherwise local AI is
		// switched off and the drone follows DroneMoveFuc and DroneAttackFuc.
		if(nUserID == CBGetClientID())
		{
			if(type == 2)
			{
				if(m_mkDrone.ContainsKey(nAiID))
				{
					m_mkDrone[nAiID].SetAI(true);				
				}
			}
			else
			{
				if(m_mkUser.ContainsKey(nAiID))
				{
					m_mkUser[nAiID].SetAI(true);				
				}
			}
		}
		else
		{
			if(type == 2)
			{
				if(m_mkDrone.ContainsKey(nAiID))
				{
					m_mkDrone[nAiID].SetAI(false);				
				}
			}
			else
			{
				if(m_mkUser.ContainsKey(nAiID))
				{
					m_mkUser[nAiID].SetAI(false);				
				}
			}
		}
	}
    
	void AddMyDrone(int nID)
	{
		// If the ID is already taken, the pending drone is kept and not filed.
		if(m_mkDrone.ContainsKey(nID))
		{
			return;
		}
        
		if(m_kMyDrone == null)
		{
			return;
		}
        
		// The drone takes its network ID before it is filed. Clearing the pending slot afterwards
		// makes any later call do nothing until RegDroneData runs again.
		m_kMyDrone.m_nClientID = nID;		
		m_mkDrone.Add(nID, m_kMyDrone);		
		m_kMyDrone = null;
	}
    
	IEnumerator GetDroneIDCoroutine()
	{
		// Polls every 0.5 seconds until the native side reports a positive ID, then stops; an ID
		// of 0 or less means none is ready yet.
		while(true)
		{
			int nID = CBGetTempDroneID();
			if(nID > 0)
			{
				// The loop ends even if AddMyDrone declines to file the drone.
				AddMyDrone(nID);  
				break;		
			}
            
			yield return new WaitForSeconds(0.5f);
		}		
	}
    
	/// <summary>
	/// The steps run in order: park the drone, enable local AI, announce it at speed 0, and start
	/// polling for its ID. A second call before the ID arrives replaces the pending drone and
	/// starts another polling coroutine.
	/// </summary>
	public void RegDroneData(float x, float y, float z, int nEntityID, CWDrone kDrone)
	{
		m_kMyDrone = kDrone;
		m_kMyDrone.SetAI(true);
		CBDronDonnect(x, y, z, 0.0f, nEntityID);
		// Started by method name, so the string must match the coroutine's name exactly.
		StartCoroutine("GetDroneIDCoroutine");
	}
    
	public void DroneAddFuc(int nID, int nEntityID, float x , float y, float z)
	{
		// A drone object is obtained before the duplicate-ID check below runs.
		GameObject gObj = CWDroneManager.GetNewDrone(0, 0, new Vector3(x, y, z));
        
		if(gObj == null)
		{
			return;
		}
        
		if(m_mkDrone.ContainsKey(nID))
		{
			return;
		}
        
		CWDrone kDrone = gObj.GetComponent<CWDrone>();
		kDrone.m_nClientID = nID;
		// Placed at the reported position and left with AI off, so this drone moves only as the
		// network directs.
		kDrone.transform.position = new Vector3(x, y, z);
        
		kDrone.SetAI(false);
        
		m_mkDrone.Add(nID, kDrone);
	}
    
	//--------------------------------------
    
	public void UserAddFuc(int nType, int nID, string szName, float x, float y, float z, float fspeed, float fhp, int nLevel, int nVersion, int nAutoAttack, int nCountry)
	{
		if(m_mkUser.ContainsKey(nID))
		{
			// An existing user keeps its current heading. The position, angle and speed are
			// truncated to integers, so x = 12.7 becomes 12 and fspeed = 3.9 becomes 3.
			float fAngle = m_mkUser[nID].transform.eulerAngles.y;
			m_mkUser[nID].SetMovePos((int)(x), (int)(z), (int)(fAngle), (int)fspeed);
			return;
		}
        
		var uobj = Instantiate(m_gUserObject) as GameObject;
		uobj.transform.parent = m_gUserDir.transform;
        
		CWClientUser user = uobj.GetComponent<CWClientUser>();
		// The argument order differs from this method's own: hit points come before speed here.
		user.SetData(nType, nID, szName, x, y, z, fhp, fspeed, nLevel, nVersion, nCountry);
		// Only the value 1 turns auto attack on; any other value leaves it off.
		if(nAutoAttack == 1)
		{
			user.SetAutoAttack();
		}
        
		m_mkUser.Add(nID, user);                
	}
    
	/// <summary>
	/// Removes the user without telling the PVP manager, unlike UserDelFuc.
	/// </summary>
	public void RemoveUser(int nID)
	{
		if(m_mkUser.ContainsKey(nID))
		{
			Destroy(m_mkUser[nID].gameObject);
			m_mkUser.Remove(nID);
		}
        
	}
    
	public void UserHeightFuc(int nID, float fHeight)
	{
		if(m_mkUser.ContainsKey(nID))
		{
			m_mkUser[nID].SetHeight(fHeight);
		}
	}
    
	public void UserDelFuc(int nID)
	{
		if(m_mkUser.ContainsKey(nID))
		{               
			// The entry is the CWClientUser itself, so this lookup finds that same component on
			// its object.
			CWClientUser info  = m_mkUser[nID].gameObject.GetComponent<CWClientUser>();
			if(info != null)
			{
				// The PVP manager is told about every closing user, AI users included.
				CWSingleton<CWPvpManager>.GetInstance.CheckCloseUser(nID, info.m_szUserName);
                
				// AI users stay in the dictionary and keep their object; only non-AI users are
				// destroyed.
				if(info.IsAIUser())
				{
					return;
				}
			}
            
			Destroy(m_mkUser[nID].gameObject);
			m_mkUser.Remove(nID);
		}
	}
    
	/// <summary>
	/// Called from managed code only; it is not registered with the native side.
	/// </summary>
	public void StopFuc(int nID)
	{
		if(m_mkUser.ContainsKey(nID))
		{
			m_mkUser[nID].StopFuc();
		}
	}
    
	public void UserStopFuc(int nID, float x, float z)
	{
		if(m_mkUser.ContainsKey(nID))
		{
			m_mkUser[nID].StopMove(x, z);
		}
	}
    
	public void UserMoveFuc(int nID, int nMoveDir, int dir, int speed)
	{
		if(m_mkUser.ContainsKey(nID))
		{
			m_mkUser[nID].SetMove(nMoveDir, dir, speed);
		}
	}
    
	public void UserDetectingFuc(int nID, float ftime)
	{
		if(m_mkUser.ContainsKey(nID))
		{
			m_mkUser[nID].Detecting(ftime);
		}
	}
    
	public void UserDirFuc(int nID, int nType, float fDir)
	{
		// Only types 0 and 1 (and any negative type) are applied; type 2 and above are ignored.
		if(nType < 2)
		{
			if(m_mkUser.ContainsKey(nID))
			{
				m_mkUser[nID].SetDir(fDir);
			}
		}
	}
    
	public void UserShootFuc(int nID, int nType, int nSelect, Vector3 vTarget)
	{
		// Types below 2 shoot from a user; higher types are checked against the drone dictionary.
		if(nType < 2)
		{	
			if(m_mkUser.ContainsKey(nID))
			{
				m_mkUser[nID].Shoot(nSelect, vTarget);
			}
		}
		else
		{
			if(m_mkDrone.ContainsKey(nID))
			{
			}
            
		}
	}
    
	public void UserTargetShootFuc(int nID, int nSelect, int nTargetID, int nYudo)
	{
		if(m_mkUser.ContainsKey(nID))
		{
			m_mkUser[nID].ShootTarget(nSelect, nTargetID, nYudo);
		}
	}
    
	public void UserHitFuc(int nHitter, int nTargetID, int nDamage)
	{
		// When the local ship is the target, damage is applied to it with the attacker's ship
		// object as the source. If the attacker is unknown, the hit is dropped.
		if(nTargetID == CWGame.m_ShipManager.m_nClientID)
		{       
			if(m_mkUser.ContainsKey(nHitter))
			{
				CWGame.m_ShipManager.UserHitDamage(m_mkUser[nHitter].m_ShipManager.gameObject, nDamage);
			}
		}
		else
		{
			// For hits between two remote users, both IDs must be known or nothing happens.
			if(m_mkUser.ContainsKey(nTargetID) && m_mkUser.ContainsKey(nHitter))
			{
				m_mkUser[nTargetID].UserHit(m_mkUser[nHitter].m_ShipManager.gameObject, nDamage);
			}
		}
	}
    
	public void UserHitBlockFuc(int nID, int nRange)
	{
		if(m_mkUser.ContainsKey(nID))
		{
            
		}
	}
    
	public void UserHitTurretFuc(int nID, int nTurret, int nDamage)
	{
		if(m_mkUser.ContainsKey(nID))
		{
			m_mkUser[nID].UserHitTurret(nTurret, nDamage);
		}
        
	}
    
	public void UserDieFuc(int nID)
	{
		if(m_mkUser.ContainsKey(nID))
		{                       
			// On PVP maps the PVP manager drops the user before the user's own death handling
			// runs. The entry stays in m_mkUser in either case.
			if(CWSingleton<CWPvpManager>.GetInstance.IsPVPMap() == true)
			{
				CWSingleton<CWPvpManager>.GetInstance.DelUser(nID);        
			}
            
			m_mkUser[nID].UserDie();
		}
	}
    
	public void GameOverFuc(int nID)
	{
		// Forwarded only for known users; an ID that is not in m_mkUser is ignored.
		if(m_mkUser.ContainsKey(nID))
		{
			m_mkUser[nID].GameOver();
		}
	}
    
	public void AIEventFuc(int nAiNumber, int nType, int nEmemyID, int nHp)
	{
        GameObject gEnemy = null;
        // A remote user's object is tried first.
        CWClientUser user = GetUser(nEmemyID);
        
        if(user != null)
            gEnemy = user.gameObject;
        
        // The local ship's ID overrides that result with the hero object, even if a user is also
        // filed under that ID, as happens after CreateTest.
        if(nEmemyID == CWGame.m_ShipManager.m_nClientID)
            gEnemy = CWGame.g_gHero;            
                
        // Events whose enemy cannot be resolved to an object are dropped.
        if (gEnemy == null)
            return;
            
        // The enemy and hit points are always recorded. Only nType 1 also triggers an attack, so
        // other types just update the target.
        CWBlockBuild.SetAIEnemy(gEnemy, nAiNumber, nHp);
        if (nType == 1)
            CWBlockBuild.AIAttack(nAiNumber);
	}
    
	public void ClearAllUser()
	{
		// The loop only destroys objects and does not change the dictionary while iterating; the
		// dictionary is emptied once the loop ends.
		foreach(var item in m_mkUser)
		{
			Destroy(item.Value.gameObject);
		}
		m_mkUser.Clear();
	}
	// Use this for initialization
	void Start ()
	{
		// Marks that a user manager has started.
		g_bStartFlag = true;    
	}
    
    
	// Update is called once per frame
	void Update ()
	{
            
	}
}
