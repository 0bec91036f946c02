/*
 * Moves and displays one other player's or AI-driven ship. SetData, the
 * SetMove/SetMovePos/StopMove calls, SetHeight, SetDir and the shoot methods store targets and a
 * look direction; each frame Run moves the ship toward them, unless an attached CWAIUser is
 * running, in which case that AI drives instead. OnceRun must run first: it creates the ship
 * through m_ShipManager and registers it with the native CWExport library, and OnDestroy removes
 * that registration. Collect users wander near their spawn point, hug the terrain and face the way
 * they travel. Other users climb or descend at a fixed rate and face the last look direction.
 */
using System;
using UnityEngine;
using System.Runtime.InteropServices;
using System.Collections;
using System.Collections.Generic;

public class CWClientUser : CyraLio.CWBehaviour
{
	/// <summary>
	/// Used for the native registration, the ship data file name, and as the client id given to
	/// m_ShipManager.
	/// </summary>
	public int m_nID;
	public float m_fHP;
	public int	m_nLevel = 0;
    public enum USERTYPE { ONLINEUSER = 0, COLLECTUSER = 1, FRIENDUSER = 2 };

	[DllImport("CWExport")] private static extern int CBGetPVPTargetID();
	[DllImport("CWExport")] private static extern void CBAddUserShip(int nID, int nEntity);
	[DllImport("CWExport")] private static extern void CBDelUserShip(int nID);

	private float m_fSpeed = 12.0f;
	public float m_fHeightSpeed = 1.5f;
	public float m_fSpeedRotate = 10.0f;
    /// <summary>
    /// -1 means no ship data is loaded yet; SetData starts a new load only when the version it
    /// receives differs from this value.
    /// </summary>
    private int m_nVersion = -1;

    Vector3 m_vLookdir = Vector3.zero;
    private float m_fdir = 0;
    Vector3 m_vPos;
    Vector3 m_vStart;
    Vector3 m_vEnd;
    Vector3 m_vEuler;

    /// <summary>
    /// Time.time of the last command received; SetData, the move calls, SetDir and the shoot calls
    /// all refresh it.
    /// </summary>
    float m_fLifetime = 0;
	/// <summary>
	/// Current travel speed; zero means idle, which both MoveRun and MoveCoroutine check before
	/// acting.
	/// </summary>
	float m_fNowSpeed;
	float m_fPreDist;
	/// <summary>
	/// Distance covered along m_vDir from m_vBegin, compared with m_fEndDist to decide when to
	/// stop.
	/// </summary>
	float m_fDist;
	float m_fEndDist;
	Vector3 m_vDir;
	Vector3 m_vBegin;
	float m_fEndHeight;

	public CWShipManager m_ShipManager = null;
    public string m_szUserName = null;
    public MeshRenderer m_gflag;
	public int m_nEnemyID = 0;	
	
	bool m_bDroneUser = false;
	CWAIUser m_kAIUser = null;
	bool m_bAutoAttack = false;
	public bool m_bCallFriend = false;
    public CWClientUser.USERTYPE m_nType = CWClientUser.USERTYPE.ONLINEUSER;
	
	bool m_bActived = false;

	public bool IsAIUser() {
		if (m_kAIUser == null) return false;
		return true;
	}
	
	/// <summary>
	/// Only takes effect if it is called before SetDroneUser, because SetDroneUser reads the flag
	/// when it creates the AI.
	/// </summary>
	public void SetAutoAttack() {
		m_bAutoAttack = true;
	}
	
	public void SetEnmey(GameObject gEnemy, int nEnemy) {
		m_nEnemyID = nEnemy;
		m_bDroneUser = true;
		// The AI is created with the current m_fSpeed, so SetData should already have set the
		// speed.
		m_kAIUser = new CWAIUser();
		m_kAIUser.Create(m_nID, this, m_ShipManager, m_fSpeed);
		m_kAIUser.SetEnemy(gEnemy);
	}	
	
	public void SetAI(bool bflag) {
		if (m_kAIUser != null) {
			m_kAIUser.SetAI(bflag);
		}
	}
	
	public void SetDroneUser() {
        m_bDroneUser = true;
		m_kAIUser = new CWAIUser();
		m_kAIUser.Create(m_nID, this, m_ShipManager, m_fSpeed);
		// The auto-attack flag is passed on to both the AI and m_ShipManager.
		if (m_bAutoAttack == true) {
			SetAI(true);
			m_kAIUser.SetAutoAttack();
		}
		m_ShipManager.m_bAutoAttack = m_bAutoAttack;		
	}	
	
	public void AIAttack(float x, float y, float z) {
		if (m_kAIUser == null) return;
		m_kAIUser.AIAttack(x,y,z);
	}
	
	public void AIMove(float x, float y, float z) {
		if (m_kAIUser == null) return;
		m_kAIUser.AIMove(x,y,z);				
	}

	void OnDestroy() {
		// Pairs with CBAddUserShip in OnceRun.
		CBDelUserShip(m_nID);
	}

    IEnumerator MoveCoroutine()
    {
        
        // Wander loop for collect users: after a random start delay of 0 to 5 seconds, it picks a
        // point within ±32 units of the current position every 10 to about 15 seconds.
        float fRange = 32;
        float fBaseWait = 10;
        float ff = UnityEngine.Random.Range(0f, 500f);
        ff /= 100;
        yield return new WaitForSeconds(ff);
        while (true)
        {
            // Stops wandering for good once an AI user exists and is not stopped, because Run then
            // hands movement to the AI.
            if (m_kAIUser != null && m_kAIUser.m_bAIStop == false)
                break;
            int nx = (int)(transform.position.x);
            int nz = (int)(transform.position.z);

            float rx = nx + UnityEngine.Random.Range(-fRange, fRange);
            float rz = nz + UnityEngine.Random.Range(-fRange, fRange);
            float fd = UnityEngine.Random.Range(0, 500);
            fd /= 100;
            float fTime = fBaseWait + fd;
            Vector3 vv1 = new Vector3(rx, m_vStart.y, rz);
            Vector3 vv2 = m_vStart;
            float fDist = Vector3.Distance(vv1, vv2);
            // Keeps the wandering near the spawn point: for example, if the start is (0,0) and the
            // pick is (70,0), the distance of 70 is more than 64, so the ship heads back to the
            // start.
            if (fDist > 64)
            {
                rx = m_vStart.x;
                rz = m_vStart.z;
            }
            // A new target is chosen only while the ship is idle, so a move still in progress is
            // not cut off.
            if (m_fNowSpeed == 0)
            {
                var angley = transform.eulerAngles.y;
                SetMovePos(rx, rz, (int)angley, (int)m_fSpeed);
            }
            yield return new WaitForSeconds(fTime);
        }
    }

    IEnumerator LoadCoroutine_UnRanker()
    {
        yield return new WaitForSeconds(0.1f);
        m_ShipManager.LoadGamefile("starter_part1.pck");
        m_ShipManager.m_nClientID = m_nID;
        yield return null;
    }

    IEnumerator LoadCoroutine()
    {
        int nID = m_nID;
        m_ShipManager.m_nClientID = m_nID;
        // For example, id 42 gives "42_Shipdata.pck"; it is downloaded first and then loaded from
        // the persistent data folder.
        string szFile = string.Format("{0}_Shipdata.pck", nID);
        yield return StartCoroutine(CWSingleton<CWWebManager>.GetInstance.DownLoadFuc_Cor(szFile));
        string szpath = string.Format("{0}/{1}", Application.persistentDataPath, szFile);
        m_ShipManager.LoadExShipFile(szpath);
        m_ShipManager.CalBlockCount();
        yield return null;
        yield return null;
    }

    Texture2D GetCountryCode(int nCountry)
    {
        // Finds the flag texture whose name matches the country code, ignoring case. It returns
        // null if the code is unknown or no texture matches.
        string country = CWLocalization.ToCountryCode(nCountry);
        if (country == null)
            return null;

        Texture2D[] textures = CWSingleton<CWClientManager>.GetInstance.m_Flags;
        foreach (Texture2D temp in textures)
        {
            if (temp == null)
                continue;

            if (temp.name.Equals(country, StringComparison.CurrentCultureIgnoreCase))
                return temp;
        }
        return null;
    }

    public void SetData(int nType, int nID, string szName, float x, float y, float z, float fHP, float fSpeed, int nLevel, int nVersion, int nCountry)
    {
        if(!this.gameObject.activeInHierarchy)
            return;

        // The given y becomes the height target, not only the starting height.
        m_fEndHeight = y;
        m_nLevel = nLevel;
        m_szUserName = szName;
        m_fLifetime = Time.time;
        m_gflag.material.mainTexture = GetCountryCode(nCountry);

        this.gameObject.SetActive(true);
        m_nID = nID;
        m_fHP = fHP;
        // On PVP maps, a position more than 256 units from (128,128) in the x/z plane is reset to
        // the centre; for example, (500,128) is 372 away, so it becomes (128,128).
        if (CWSingleton<CWPvpManager>.GetInstance.IsPVPMap() == true)
        {
            Vector2 a = new Vector2(x, z);
            Vector2 b = new Vector2(128, 128);
            float d = Vector2.Distance(a, b);
            if (d > 256)
            {
                Debug.Log("error!");
                x = 128;
                z = 128;
            }
        }
        this.transform.position = new Vector3(x, y, z);
        m_vDir = this.transform.forward;

        m_fSpeed = fSpeed;
        // A speed of zero falls back to a speed based on level: level 2 gives 8, level 5 gives 10,
        // and level 12 gives 15.
        if (m_fSpeed == 0)
        {
            if (nLevel < 3) m_fSpeed = 8f;			
			else if (nLevel >= 3 && nLevel < 10)	m_fSpeed = 10f;
			else	m_fSpeed = 15f;
        }
        m_fNowSpeed = 0;
        m_fPreDist = 0;
        m_nType = (CWClientUser.USERTYPE)nType;
        // Collect users remember their spawn point for MoveCoroutine, start a load if the version
        // is new, and use a slow terrain-following rate of 1. Others climb at 10 units per second.
        if (m_nType == CWClientUser.USERTYPE.COLLECTUSER)
        {
            m_vStart = this.transform.position;
            StartCoroutine("MoveCoroutine");
            if (m_nVersion != nVersion)
            {
                m_nVersion = nVersion;
                StartCoroutine("LoadCoroutine");
            }
            m_fHeightSpeed = 1;
        }
        else
        {
            m_fHeightSpeed = 10;
        }
        // Because the branch above may already have updated m_nVersion, each version change starts
        // only one LoadCoroutine.
        if (m_nVersion != nVersion)
        {
            m_nVersion = nVersion;
            StartCoroutine("LoadCoroutine");
        }
        // When the ship reports a drone death, it falls out of the sky and the user is then
        // removed.
        m_ShipManager.cbfuc_OnDroneUserDie = SetUserDie;
    }

    public void SetHeight(float fHeight)
    {
        // The climb direction compares the new target with the previous target, not with the
        // current position; for example, going from a target of 30 to 20 gives -1, so the ship
        // descends.
        if (m_fEndHeight > fHeight)
        {
            m_fdir = -1;
        }
        else
        {
            m_fdir = 1;
        }
        m_fEndHeight = fHeight;
    }

    void HeightRun()
    {
        if(m_nType != CWClientUser.USERTYPE.COLLECTUSER)
        {
            Vector3 v = this.transform.position;
            // Steps by m_fHeightSpeed units per second and stops once it reaches or passes the
            // target. Collect users are skipped here; CalHeight moves them instead.
            v.y += m_fdir*Time.deltaTime * m_fHeightSpeed;            
            if (m_fdir > 0)
            {
                if (v.y >= m_fEndHeight)
                {
                    m_fdir = 0;
                }								
            }
            else
            {
                if (v.y <= m_fEndHeight)
                {
                    m_fdir = 0;
                }				
            }
            this.transform.position = v;
        }
    }
    void MoveRun()
    {
        if (m_fNowSpeed == 0)
            return;				

        // The position is recomputed from m_vBegin each frame, so it does not drift. Movement
        // stops one unit short: with m_fEndDist at 10, it halts once m_fDist reaches 9.
        m_fDist += Time.deltaTime * m_fNowSpeed;       
        this.transform.position = m_vBegin + (m_vDir * m_fDist);
        if (m_fDist + 1 >= m_fEndDist)
        {
            m_fDist = 0;
            m_fNowSpeed = 0;
            return;
        }
    }

    public void StopMove(float x, float z)
    {
        // Passing -1 as the direction keeps the current look direction while the ship slides to
        // the given point.
        SetMovePos(x, z, -1, (int)m_fSpeed);
        m_fLifetime = Time.time;
    }

    public void SetMove(int nMoveDir, int nDir, int nSpeed)
    {
        m_fLifetime = Time.time;

        // The destination is 128 units along the yaw nMoveDir, truncated to whole coordinates.
        m_vDir = CyraLio.CWMath.CalYaw(nMoveDir, Vector3.forward);
        m_vEnd = this.transform.position + (m_vDir * 128f);

        SetMovePos((int)m_vEnd.x, (int)m_vEnd.z, nDir, nSpeed);
    }

    public void SetMovePos(float x, float z, int dir, int nSpeed)
    {		
        m_bActived = true;
        m_vEnd = this.transform.position;
        // The target keeps the current y, so m_vDir is horizontal and height is handled separately
        // by HeightRun or CalHeight.
        m_vEnd =  new Vector3(x, m_vEnd.y, z);
        m_vDir = m_vEnd - this.transform.position;
        m_fEndDist = Vector3.Distance(m_vEnd, this.transform.position);
        m_vDir.Normalize();
        m_fDist = 0;
        // A negative dir leaves m_vLookdir unchanged.
        if (dir >= 0)
        {
            m_vLookdir = CyraLio.CWMath.CalYaw(dir, Vector3.forward);
        }
        // Collect users turn to face their travel direction; other users face the last look
        // direction.
        if (m_nType == CWClientUser.USERTYPE.COLLECTUSER)
        {
            this.transform.forward = m_vDir;
        }
        else
        {
            this.transform.forward = m_vLookdir;
        }
        m_vBegin = this.transform.position;
        m_fSpeed = nSpeed;
        m_fNowSpeed = m_fSpeed;
        m_fPreDist = 0;        
    }
	
	public void CalHeight() {
        if (m_nType == CWClientUser.USERTYPE.COLLECTUSER)
        {
            Vector3 v = this.transform.position;
            v.y = GetEditHeight();
            this.transform.position = v;
        }
	}
	
	float GetEditHeight()
    {
        Vector3 v = this.transform.position;
		// Eases toward m_fEndHeight at a rate of Time.deltaTime times m_fHeightSpeed. The result
		// is capped at g_fMaxHeight, and the cap returns before the check that keeps the ship at
		// least 3 units above the terrain.
		v.y = Mathf.Lerp(v.y, m_fEndHeight, Time.deltaTime*m_fHeightSpeed);
		if(v.y > GameValues.g_fMaxHeight)
		{
			return GameValues.g_fMaxHeight;
		}
        if((v.y < (CyraLio.CWLib.GetHeight(v) + 3f)))
		{
            v.y = CyraLio.CWLib.GetHeight(v) + 3f;
		}        
        return v.y;
    }

	public void StopFuc() 
    {
        m_vEnd = this.transform.position;
    }

    public void Detecting(float ftime)
    {
        // The detector object and its duration are passed to m_ShipManager.
        m_ShipManager.SetDetecter(CWDetecting.GetDetectObject(), ftime);
    }

    public void UserHit(GameObject gHitter, int nDamage)
    {
        // Hits are ignored while no ship manager is attached.
        if (m_ShipManager == null)
            return;

        m_ShipManager.UserHitDamage(gHitter, nDamage);
    }

    public void UserHitTurret(int nAiNumber, int nDamage)
    {
        CWBlockBuild.HitTurret(gameObject, nAiNumber, nDamage);
    }

    void DownFlyFuc(GameObject gg)
    {
        CWSingleton<CWUserManager>.GetInstance.RemoveUser(m_nID);
    }

	public void GameOver() {
	}

    void SetUserDie(GameObject gg)
    {
        m_ShipManager.DownFly(DownFlyFuc);
    }
    public void UserDie()
    {
        m_ShipManager.DownFly(DownFlyFuc);
    }

    public void ShootTarget(int nSelect, int nTarget, int nYudo)
    {
        if (CWSingleton<CWUserManager>.GetInstance != null)
        {
            GameObject target = null;
            // The target id is either the local player's ship or another client user looked up by
            // id. If neither is found, or there is no ship manager, it returns without refreshing
            // m_fLifetime.
            if (nTarget == CWGame.m_ShipManager.m_nClientID)
            {
                target = CWGame.m_ShipManager.gameObject;
            }
            else
            {
                CWClientUser user = CWSingleton<CWUserManager>.GetInstance.GetUser(nTarget);
                if (user != null)
                {
                    target = user.gameObject;
                }
            }
            if (target == null)
            {
                return;
            }
            if (m_ShipManager == null)
            {
                return;
            }
            m_ShipManager.UserTargetShoot(nSelect, target, nYudo);
            // The ship turns toward the target it shot at.
            m_vLookdir = target.transform.position - m_ShipManager.transform.position;
        }
        m_fLifetime = Time.time;
    }

    void SmoothLookAt()
    {
        if (m_vLookdir == Vector3.zero)
            return;

        Quaternion wantedRot = Quaternion.LookRotation(m_vLookdir, Vector3.up);
        m_ShipManager.transform.rotation = Quaternion.Lerp(m_ShipManager.transform.rotation, wantedRot, 10f * Time.deltaTime);
    }

    void ChangeUser(int ntype)
    {
        if ((int)m_nType == ntype)
            return;

        m_nType = (CWClientUser.USERTYPE)ntype;
        if (m_nType == CWClientUser.USERTYPE.COLLECTUSER)
        {
            SetDroneUser();
            m_ShipManager.m_bCollectUser = true;
        }
        else
        {
            m_kAIUser = null;
            m_ShipManager.m_bCollectUser = false;
        }

        m_ShipManager.MakeBar();
    }

    public void Shoot(int nSelect, Vector3 vTarget)
    {
        m_fLifetime = Time.time;
        m_ShipManager.UserShoot(nSelect, vTarget);
		// The look direction points from the ship toward the shot point.
		m_vLookdir = vTarget - m_ShipManager.transform.position;
    }

    public void SetDir(float fDir)
    {
        m_vLookdir = CyraLio.CWMath.CalYaw(fDir, Vector3.forward);
        m_fLifetime = Time.time;
    }

    public override bool OnceRun()
    {
        m_vPos = this.transform.position;
        m_fDist = 0;
        // Resetting the version makes the next SetData with any valid version start a ship data
        // load.
        m_nVersion = -1;
        int nType = 0;
        // Only online users create their ship with type 1; collect and friend users use 0.
        if (m_nType == CWClientUser.USERTYPE.ONLINEUSER)
        { // 플레이어 일때만
            nType = 1;
        }
        m_ShipManager.Create("User", "Actor1", false, nType);
        if (m_szUserName != null)
            m_ShipManager.SetName(m_szUserName);
        // The ship number is known only after Create, so registration has to come after it.
        CBAddUserShip(m_nID, m_ShipManager.m_nShipNumber);
        // A collect user gets its AI here if SetEnmey or SetDroneUser has not already created one.
        if (m_nType == CWClientUser.USERTYPE.COLLECTUSER && m_kAIUser == null)
            SetDroneUser();

        if (m_nType == CWClientUser.USERTYPE.COLLECTUSER)
            m_ShipManager.m_bCollectUser = true;
        else
            m_ShipManager.m_bCollectUser = false;

        m_ShipManager.m_bFriend = m_bCallFriend;


		// Starting height target until SetData or SetHeight replaces it.
		m_fEndHeight = 30;

        return true;
    }
    
    public override void Run()
    {
        // While an AI user is running, it moves the ship by itself, and the movement and height
        // steps below are skipped.
        if (m_kAIUser != null && m_kAIUser.m_bAIStop == false)
        {
            m_kAIUser.Run();            
            return;
        }

        if (!CWSingleton<CWPvpManager>.GetInstance.IsPVPMap())
        {
            // Hides the ship by its distance from the hero: beyond 22500 the whole ship is hidden,
            // between 2500 and 22500 only its child objects are hidden, and within 2500 everything
            // is shown.
            float fDist = CWGame.GetHeroDist(gameObject);
            if (fDist > 2500f)
            {

                if (fDist > 22500f)
                {
                    m_ShipManager.gameObject.SetActive(false);
                }
                else
                {
                    m_ShipManager.gameObject.SetActive(true);
                    m_ShipManager.m_gChildList.SetActive(false);

                }
            }
            else
            {
                m_ShipManager.gameObject.SetActive(true);
                m_ShipManager.m_gChildList.SetActive(true);
            }
        }

        // Movement runs first, so the height steps adjust the position that was just computed.
        MoveRun();
        HeightRun();
		CalHeight();
    }
}
