/*
 * Drives one AI unit without being a component: the owner calls Begin once, then Run every frame.
 * Run checks pause, the global stop flag, play state and war state. It then ticks three timers
 * (search, shoot, follow) and moves, turns and lifts the actor. SearchEnemy picks the nearest
 * tagged object within search sight and arms the shoot and follow timers. ShootFuc and FollowFuc
 * recheck that target and call the attack or move callbacks. m_Enemy and m_nState are shared by
 * all of these, and ClearEnemy resets them.
 */
using UnityEngine;
using CyraLio;
using System.Runtime.InteropServices;

class CWAICtrl
{
	/// <summary>
	/// Shared by every instance; when true, Run does nothing for any unit.
	/// </summary>
	public static bool g_bAIStop = false;
	public enum NOWSTATES { NORMAL=0, ATTACK, WAIT};
	// Sent to CBAIEvent: 0 battle starts, 1 battle goes on, 2 destroyed; DAMAGE reports the HP left.
	public enum AIEvent { ATTCK = 0, EVENT = 1, DESTORY = 2, DAMAGE = 3 };
	public NOWSTATES m_nState = NOWSTATES.NORMAL;

	public delegate bool CallBack_AttackFuc(GameObject gg);
	CallBack_AttackFuc cbfuc_Attack;
	
	public delegate void CallBack_OnSendMoveFuc(float x, float y, float z);
	CallBack_OnSendMoveFuc cbfuc_SendMove;

	public delegate void CallBack_SetEnemy(GameObject gg);
	public CallBack_SetEnemy cbfuc_SetEnemy;
	
	/// <summary>
	/// Begin registers the search timer. The attack and follow timers are registered whenever an
	/// enemy is chosen and closed when it is dropped.
	/// </summary>
	CWTimerEvent m_TimerSearchEvent = new CWTimerEvent();
	CWTimerEvent m_TimerAttakEvent = new CWTimerEvent();
	CWTimerEvent m_TimerFollowEvent = new CWTimerEvent();

	public bool m_bNoCheckAttack = false;

	Vector3 m_vEuler = new Vector3();

	GameObject m_Actor;
	public GameObject m_RotateActor;
	public GameObject m_Enemy;

	bool m_bRotateflag = false;
	string m_szEnemyTag;

	float m_fRandomYaw = 40.0f;
	float m_fShootDelay = 0.5f;

	float m_fRange;
	float m_fSearchSight;
	bool m_bMoved = false;
	float m_fSpeed;

	bool m_bCheckBlock = true;
	public bool m_bDrone = false;

	float m_fStartAngle;
	float m_fRotateSpeed = 3.0f;
	int m_nLimitAngle = 0;

	/// <summary>
	/// Enemies closer than this many units stay the target but are not shot at; 0 turns the check
	/// off.
	/// </summary>
	int m_nNearSight = 0;
	Vector3 m_vMoveTarget = new Vector3();
    public float m_fFollowDist = 16.0f;

    bool IsSight(GameObject gEnemy, int nAngle)
	{
		return true;
	}

	[DllImport("CWExport")]
	static extern int CBIsBlockdetec(Vector3 vFrom, Vector3 vTo);

	/// <summary>
	/// Returns true when the native CBIsBlockdetec test finds the line from actor to enemy clear,
	/// and always when block checks were turned off in Begin. Needs m_Actor and m_Enemy to be
	/// non-null.
	/// </summary>
	bool IsBlockSight()
	{
		if (m_bCheckBlock == false)
		{
			return true;
		}
		Vector3 vFrom = m_Actor.transform.position;
		Vector3 vTo = m_Enemy.transform.position;
		if (CBIsBlockdetec(vFrom, vTo) == 1)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// fsight is widened by half, so a target is held a bit past the range where it was picked:
	/// with a sight of 20 it is dropped only beyond 30. Returns false without dropping the enemy
	/// when it sits inside m_nNearSight.
	/// </summary>
	bool EnemyCheck(float fsight)
	{
		if (m_Enemy == null)
		{
			return false;
		}

		// An inactive enemy is nulled here directly rather than through ClearEnemy, so drones also
		// lose it on this path.
		if (m_Enemy.activeSelf == false)
		{
			m_Enemy = null;
			return false;
		}

		CWObject cwO = m_Enemy.GetComponent<CWObject>();
		if (cwO != null)
		{
			if (cwO.GetHP() <= 0)
			{
				ClearEnemy();
				return false;
			}
		}

		float fCheckSight = fsight * 1.5f;
		if (IsSight(m_Enemy, 0) == false)
		{
			ClearEnemy();
			return false;
		}

		if (IsBlockSight() == false)
		{
			ClearEnemy();
			return false;
		}

		if (m_Actor == null)
		{
			return false;
		}

		float fDist = Vector3.Distance(m_Enemy.transform.position, m_Actor.transform.position);
		if (fDist <= m_nNearSight)
		{
			return false;
		}

		if (fDist > fCheckSight)
		{
			ClearEnemy();
			return false;
		}
		return true;
	}

	public enum AITYPE { DRONE=0, COLLECTUSER, FRIENDUSER, TURRET}
	public AITYPE m_nAIType = AITYPE.COLLECTUSER;

	/// <summary>
	/// Drones keep their enemy through every ClearEnemy call. Only the inactive-object path in
	/// EnemyCheck, or the non-war paths in SearchEnemy and Run, null it for them.
	/// </summary>
	public void ClearEnemy()
	{
		if (m_bDrone == true)
		{
			return;
		}
		m_nState = NOWSTATES.NORMAL;
		m_TimerAttakEvent.Close();
		m_TimerFollowEvent.Close();
		m_Enemy = null;
	}

	/// <summary>
	/// Closing the search timer stops automatic searching once an enemy is set here, and ClearEnemy
	/// does not register it again. Unlike SearchEnemy, this does not call cbfuc_SetEnemy.
	/// </summary>
	public void SetEnemy(GameObject gEnemy)
	{
		if (m_Enemy == gEnemy)
		{
			return;
		}
		m_Enemy = gEnemy;
		m_nState = NOWSTATES.ATTACK;
		m_TimerAttakEvent.RegTimer(new CWTimerEvent.CallBack_TimerEvent(ShootFuc), m_fShootDelay);
		m_TimerFollowEvent.RegTimer(new CWTimerEvent.CallBack_TimerEvent(FollowFuc), 0.5f);
		m_TimerSearchEvent.Close();
	}

	/// <summary>
	/// Always returns true. Outside war games it drops the enemy and timers. Otherwise it keeps a
	/// still-valid enemy, or else picks the nearest tagged object strictly within m_fSearchSight.
	/// </summary>
	bool SearchEnemy()
	{
		if (ShipMainUI.GetGameType() != ShipMainUI.GAMETYPE.WAR)
        {
			m_nState = NOWSTATES.NORMAL;
			m_TimerAttakEvent.Close();
            m_TimerFollowEvent.Close();
			m_Enemy = null;
			return true;
		}

		if (EnemyCheck(m_fSearchSight))
		{
			return true;
		}

		float fMinDist = 10000.0f;
		Transform tTarget = null;
		GameObject[] enemys = GameObject.FindGameObjectsWithTag(m_szEnemyTag);
		foreach (GameObject enemy in enemys)
		{
			if (enemy == null)
			{
				continue;
			}
			Transform target = enemy.transform;
			float dist = Vector3.Distance(target.position, m_Actor.transform.position);
			if (dist < m_fSearchSight)
			{
				// Equal distances are skipped, so among equally near objects the first one
				// returned by the tag search wins.
				if (fMinDist <= dist)
				{
					continue;
				}
				if (IsSight(target.gameObject, 0) == false)
				{
					continue;
				}
				fMinDist = dist;
				tTarget = target;
			}
		}

		if (tTarget == null)
		{
			// With nothing in range the unit waits; the search timer keeps running, so the next
			// tick tries again.
			m_nState = NOWSTATES.WAIT;
			m_TimerAttakEvent.Close();
            m_TimerFollowEvent.Close();

        } else {
            m_Enemy = tTarget.gameObject;
            if (cbfuc_SetEnemy != null)
            {
                cbfuc_SetEnemy(m_Enemy);
            }
			m_nState = NOWSTATES.ATTACK;
			m_TimerAttakEvent.RegTimer(new CWTimerEvent.CallBack_TimerEvent(ShootFuc), m_fShootDelay);
			m_TimerFollowEvent.RegTimer(new CWTimerEvent.CallBack_TimerEvent(FollowFuc), 0.5f);
		}
		return true;
	}

	/// <summary>
	/// Steps toward the pending move target at m_fSpeed units per second. The target's height is
	/// set to the actor's, so only horizontal distance counts. With speed 5 and a 0.02 s frame the
	/// actor moves 0.1 units; within 1 unit the move counts as done.
	/// </summary>
	void MoveRun()
	{
		if (m_bMoved == false)
		{
			return;
		}

		if (m_bTargetMove == false)
		{
			return;
		}

		m_vMoveTarget.y = m_Actor.transform.position.y;
		float fDist = Vector3.Distance(m_vMoveTarget, m_Actor.transform.position);
		if (fDist <= 1.0f)
		{
			m_bTargetMove = false;
			return;
		}

		Vector3 v2 = m_vMoveTarget - m_Actor.transform.position;
		v2.Normalize();
		if (m_bDrone == true)
		{
			// Drones bend their heading by the random yaw picked in Begin, so several drones do
			// not fly the same line.
			v2 = CWMath.CalYaw(m_fRandomYaw, v2);
		}

		Vector3 vNowPos = m_Actor.transform.position;
		vNowPos += v2 * m_fSpeed * Time.deltaTime;
		m_Actor.transform.position = vNowPos;

		if (m_nAIType == AITYPE.COLLECTUSER && m_Enemy != null)
		{
		    m_Actor.transform.LookAt(m_Enemy.transform);
		}
	}

	bool m_bTargetMove = false;
	public void SetMove(Vector3 vPos)
	{
		m_bTargetMove = true;
		m_vMoveTarget = vPos;
	}

	/// <summary>
	/// The move is recorded locally only when a send callback was given in Begin; without one the
	/// request is dropped.
	/// </summary>
	public void OnSendMove(Vector3 vPos)
	{
		if (cbfuc_SendMove != null)
		{
			SetMove(vPos);
			cbfuc_SendMove(vPos.x, vPos.y, vPos.z);
		}
	}

	/// <summary>
	/// Runs only when no move is pending. If the enemy is more than m_fFollowDist + 4 away, it
	/// moves to the point m_fFollowDist short of the enemy: actor at x 0, enemy at x 30 and follow
	/// distance 16 give x 14. The 4-unit margin stops a new move being sent while the unit stands
	/// at 16.
	/// </summary>
	bool FollowFuc()
	{
		if (m_Enemy == null)
		{
			return false;
		}

		if (m_bTargetMove == false)
		{
			float fDist = Vector3.Distance(m_Enemy.transform.position, m_Actor.transform.position);

			if (fDist > m_fFollowDist + 4.0f)
			{
				Vector3 vTarget = m_Enemy.transform.position - m_Actor.transform.position;
				vTarget.Normalize();
				Vector3 vNextPos = m_Enemy.transform.position - m_fFollowDist * vTarget;
				OnSendMove(vNextPos);
			}
		}

		return true;
	}

	/// <summary>
	/// Always returns true. The enemy is checked against m_fRange, not search sight, so an enemy
	/// beyond 1.5 times the attack range is dropped here even if it was picked from farther away.
	/// m_bNoCheckAttack skips all checks and fires at any held enemy.
	/// </summary>
	bool ShootFuc()
	{
		if (m_Enemy == null)
		{
			return true;
		}

		if (m_bNoCheckAttack == false)
		{
			if (EnemyCheck(m_fRange) == false)
			{
				return true;
			}
			if (IsSight(m_Enemy, m_nLimitAngle) == false)
			{
				return true;
			}
		}

		if (cbfuc_Attack != null)
		{
			cbfuc_Attack(m_Enemy);
		}
		return true;
	}


	public void AIAttack()
	{
		if (cbfuc_Attack != null)
		{
			cbfuc_Attack(m_Enemy);
		}
	}

	/// <summary>
	/// With no enemy, the turret spins idly about its local y axis at m_fRotateSpeed degrees per
	/// second. With an enemy, it eases toward the flattened direction to it, reversed when
	/// m_bBackDir is set. The result is saved in m_vEuler, so the idle spin later resumes from that
	/// heading.
	/// </summary>
	void RotateFuc()
	{
		if (m_bRotateflag == false)
		{
			return;
		}
		if (m_RotateActor == null)
		{
			return;
		}

		if (m_Enemy == null)
		{
            m_vEuler.y += Time.deltaTime * m_fRotateSpeed;
            m_RotateActor.transform.localRotation = Quaternion.Euler(m_vEuler);
        } else {
			// Collect-user units are turned by LookAt in MoveRun instead.
			if (m_nAIType == AITYPE.COLLECTUSER)
			{
				return;
			}
			Vector3 vTarget = m_Enemy.transform.position - m_RotateActor.transform.position;
			vTarget.Normalize();
			vTarget.y = 0;
			if (m_bBackDir == true)
			{
				vTarget = -vTarget;
			}
            Quaternion lookat = Quaternion.LookRotation(vTarget);
            m_RotateActor.transform.localRotation = Quaternion.Lerp(m_RotateActor.transform.localRotation, lookat, Time.deltaTime * m_fRotateSpeed);
            m_vEuler = m_RotateActor.transform.localRotation.eulerAngles;
		}
	}

	public bool m_bBackDir = false;
	float m_hEndHeight;
	float m_fRnadomHeight;
	/// <summary>
	/// Eases a drone toward its enemy's height plus the random offset from Begin, minus 5 in
	/// first-person camera or minus 2 otherwise, but never below ground plus 3. Enemy at 10, offset
	/// -1 and third person give 7; if the ground there is at 12, the target becomes 15.
	/// </summary>
	void DroneHeightPlay()
	{
		if (m_bDrone == false)
		{
			return;
		}
		if (m_Enemy == null)
		{
			return;
		}
		if (GameValues.g_bFirsonCamera == true)
		{
			m_hEndHeight = m_Enemy.transform.position.y + m_fRnadomHeight - 5.0f;
		} else {
			m_hEndHeight = m_Enemy.transform.position.y + m_fRnadomHeight - 2.0f;
		}
		
		Vector3 vPos = m_Actor.transform.position;
		float fGHeight = CWLib.GetHeight(vPos) ;
		if (fGHeight > m_hEndHeight + 3.0f)
		{
			m_hEndHeight = fGHeight + 3.0f;
		}
		vPos.y = Mathf.Lerp(vPos.y, m_hEndHeight, Time.deltaTime * 4);
		m_Actor.transform.position = vPos;
	}

	/// <summary>
	/// Must be called before Run, and m_RotateActor must be assigned first so its starting rotation
	/// is read. A search sight of 0 falls back to frange, and a speed of 0 turns movement off.
	/// fRotateSpeed is applied only when bRotateflag is set. With frange of 0 or less, no search
	/// timer is registered.
	/// </summary>
	public void Begin(GameObject Actor, string szEnemy, bool bRotateflag, float frange, 
		CallBack_AttackFuc attackfuc, CallBack_OnSendMoveFuc OnSendmove, bool checkblock, float shootDelay, 
		int nLimitAngle = 0, int nNearSight = 0, float fSearchSight = 0, float fSpeed = 0, float fRotateSpeed = 3.0f)
	{
		cbfuc_SendMove = OnSendmove;

		m_fStartAngle = Actor.transform.localRotation.eulerAngles.y;
		if (bRotateflag == true)
		{
			m_fRotateSpeed = fRotateSpeed;
		}
		m_fShootDelay = shootDelay;
		m_Actor = Actor;
		m_bRotateflag = bRotateflag;

		m_fRange = frange;
		m_fSearchSight = fSearchSight;
		if (m_fSearchSight == 0)
		{
			m_fSearchSight = m_fRange;
		}

		if (fSpeed == 0)
		{
			m_bMoved = false;
			m_fSpeed = 0;
		} else {
			m_bMoved = true;
			m_fSpeed = fSpeed;
		}

		m_nState = NOWSTATES.NORMAL;
		m_bCheckBlock = checkblock;
		m_nLimitAngle = nLimitAngle;
		m_nNearSight = nNearSight;

		cbfuc_Attack = attackfuc;
		m_szEnemyTag = szEnemy;

		if (m_RotateActor != null)
		{
			m_vEuler = m_RotateActor.transform.localRotation.eulerAngles;
		}

		if (frange > 0)
		{
			m_TimerSearchEvent.RegTimer(new CWTimerEvent.CallBack_TimerEvent(SearchEnemy), 0.5f);
		}

		m_fRandomYaw = Random.Range(-60f, 60f);
		m_fRnadomHeight = Random.Range(-2f, 0f);
	}

	public void AIRun()
	{
		m_TimerSearchEvent.Play();
		m_TimerAttakEvent.Play();
		m_TimerFollowEvent.Play();
	}

	public void ActorMoveRun()
	{
		MoveRun();
		RotateFuc();
		DroneHeightPlay();

	}

	public void Run()
	{
		if (GameValues.g_bGamePause == true)
		{
			return;
		}
		if (g_bAIStop == true)
		{
			return;
		}
		if (GameValues.g_bGamePlaying == false)
		{
			return;
		}
		// Leaving war state drops the enemy every frame but leaves the search timer registered.
		if (GameValues.g_bWarState == false)
		{
			m_nState = NOWSTATES.NORMAL;
			m_TimerAttakEvent.Close();
			m_TimerFollowEvent.Close();
			m_Enemy = null;
			return;
		}

		AIRun();
		ActorMoveRun();
	}


}
