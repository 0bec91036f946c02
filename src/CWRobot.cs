/*
 * Runs a shooter-based robot or turret. Once its move steps from CWShooter have carried it into
 * place, a CWAICtrl takes over; it is begun with the string "Enemy", a search range, the weapon
 * cooldown and AttackFuc as its callback. OnceRun sets HP and a per-second HP drain, and supplies
 * a sub-weapon, adding a CWWeapon from native weapon data when none is attached. SetWeapon is a
 * second entry point: it marks the robot as an auto weapon and begins the AI at once. Each frame,
 * Run advances base movement, ticks the AI, holds ground units on the terrain while the AI waits,
 * and closes the robot when HP drops below zero.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class CWRobot : CWShooter
{
   CWAICtrl m_AiCtrl;
	enum NOWSTATES
	{
		NORMAL,
		ATTACK,
	}
	
	NOWSTATES m_nState;

   /// <summary>
   /// Height above the terrain at which non-SKY robots are held while the AI waits (see WaitFuc).
   /// </summary>
   public float m_fLandHeight = 2;
   

   public enum AITYPE
   {
      SKY, //아군
      BOMBROBOT,//적군
      LANDTURRET,//지상터렛
   }

   public AITYPE m_AIType;
   public string m_szSubWeaponData;
   /// <summary>
   /// Set only by SetWeapon, and copied onto a CWWeapon that OnceRun creates.
   /// </summary>
   int m_SubCapacityCount;

	bool m_bAIStart;

   CWWeapon m_WeaponCS;
   GameObject m_gEnemy;
   float m_HP;
   float m_DeltaHP;
   CWStruct.STRUCTCCWWeapon m_kSubWeaponData = new CWStruct.STRUCTCCWWeapon();

   /// <summary>
   /// Fills kData for a weapon name. OnceRun treats a zero return as failure and stops before
   /// creating a weapon.
   /// </summary>
   [DllImport("CWExport", EntryPoint = "CBGetWeaponListDatabyName")]
   static extern int CBGetWeaponListDatabyName([In, MarshalAs(UnmanagedType.LPStr)] string szName, ref CWStruct.STRUCTCCWWeapon kData);

   [DllImport("CWExport", EntryPoint = "CBGetWeaponListData")]
   static extern int CBGetWeaponListData(int nKey, ref CWStruct.STRUCTCCWWeapon kData, int nSlot, ref int nCapacityCount);

	/// <summary>
	/// For auto weapons (after SetWeapon), base movement setup is skipped and the controller made
	/// by SetWeapon is kept. Otherwise the timer is closed and a new controller is made, which
	/// OnLastMoveStart begins later.
	/// </summary>
	protected override void OnceRun()
	{
      if (!m_bAutoWeapon)
      {
          base.OnceRun();
      }

      if (!m_bAutoWeapon)
      {
          m_TimerEvent.Close();
          m_AiCtrl = new CWAICtrl();
      }

		// m_DeltaHP is drained each second in Run, so m_nDuration acts as HP lost per second. For
		// example, HP 100 with duration 10 lives about 10 seconds if it takes no damage.
		m_HP = m_kWeaponData.m_nHp;      
		m_DeltaHP = m_kWeaponData.m_nDuration;
		
		// This is passed to CalMove as the step range and replaced in OnLastMoveStart.
		m_fTargetRange = 0f;

		m_bAIStart = false;

      m_WeaponCS = GetComponent<CWWeapon>();
      
      // Sub-weapon data is looked up by the name m_szSubWeaponData when the main weapon's
      // m_nSubweapon key is 0, and by that key otherwise. On a zero return m_WeaponCS stays null,
      // so AttackFuc only steers toward enemies.
      if (m_WeaponCS == null)
      {
         if (m_kWeaponData.m_nSubweapon == 0)
         {
            if (CBGetWeaponListDatabyName(m_szSubWeaponData, ref m_kSubWeaponData) == 0)
            {
               return;
            }
         }
         else
         {
            int nCapacityCount = 0;
            if (CBGetWeaponListData(m_kWeaponData.m_nSubweapon, ref m_kSubWeaponData, -1, ref nCapacityCount) == 0)
            {
               return;
            }
         }
         m_WeaponCS = gameObject.AddComponent<CWWeapon>();
         m_WeaponCS.m_nDetectType = GameValues.DETECTTYPE.TARGET;

         m_WeaponCS.m_kWeaponData = m_kSubWeaponData;
         m_WeaponCS.m_nCapacityCount = m_SubCapacityCount;
         m_WeaponCS.m_bHeroTeam = m_Hero;
         
       // Fires from the child named m_szDummy when a name is set, otherwise from m_gDummy.
       if (m_szDummy != null)
       {
          m_WeaponCS.m_Dummy = CyraLio.CWLib.FindChild(gameObject, m_szDummy);
       }
       else
       {
          m_WeaponCS.m_Dummy = m_gDummy;
       }
      }
      else
      {
         m_WeaponCS.Clear();
      }
	}

	Vector3 m_vEuler = new Vector3();
	CWTimerEvent m_TimerEvent = new CWTimerEvent();

	/// <summary>
	/// Keeps the inherited range unless the data gives a positive one. Uses this object as both
	/// actor and muzzle dummy. Begins the AI immediately with horizontal search off.
	/// </summary>
	public void SetWeapon(CWStruct.STRUCTCCWWeapon kWeaponData, int shootcount, bool bHero)
	{
      m_bAutoWeapon = true;
		m_kWeaponData = kWeaponData;
		m_SubCapacityCount = shootcount;
      m_Hero = bHero;
		if (kWeaponData.m_nRange > 0)
		{
			m_Range = kWeaponData.m_nRange;
		}

		m_gActor = gameObject;
		m_gActor.SetActive(true);
		
		m_fStartTime = Time.time;
		m_gDummy = gameObject;

		m_AiCtrl = new CWAICtrl();
		m_AiCtrl.Begin(m_gActor, "Enemy", false, kWeaponData.m_nRange, AttackFuc, null, false, m_kWeaponData.m_fCooltime);
	}

   bool m_bAutoWeapon;

   /// <summary>
   /// hp is signed, and CWShooter passes damage as a negative number. The robot closes only when HP
   /// goes strictly below zero.
   /// </summary>
   public override void AddDamage(int hp)
   {
      m_HP += hp;
      if (m_HP < 0)
      {
         Debug.Log("HP Die!");
         Close();
      }
   }

	/// <summary>
	/// Returns true for a null enemy and after any shot or steering step. Returns false only when
	/// there is no weapon, after aiming the current move step at the enemy. Auto weapons fire at
	/// any distance. Others fire within the weapon's m_nRange and otherwise steer toward the enemy.
	/// </summary>
	bool AttackFuc(GameObject gEnemy)
	{
		if (gEnemy == null)
		{
			return true;
		}
		if (m_WeaponCS == null)
		{
			SetMoveType(CWShootStruct.MoveType.TARGET, gEnemy.transform);
			return false;
		}


      if (m_bAutoWeapon)
      {
         m_WeaponCS.ShootFuc(true, true, null, gEnemy.transform.position, gEnemy.transform, 0, Vector3.zero, false, Vector3.zero);
      }
      else
      {
         float fdist = Vector3.Distance(m_gActor.transform.position, gEnemy.transform.position);
         if (fdist > m_WeaponCS.m_kWeaponData.m_nRange)
         {
            SetMoveType(CWShootStruct.MoveType.TARGET, gEnemy.transform);
         }
         else
         {
            m_WeaponCS.ShootFuc(true, true, null, gEnemy.transform.position, gEnemy.transform, 0, Vector3.zero, false, Vector3.zero);
            Debug.Log("Robot Shoot!! ");
         }
      }

		return true;
	}

	/// <summary>
	/// Runs every frame while the AI is in WAIT. It pins each non-SKY unit to terrain height plus
	/// m_fLandHeight.
	/// </summary>
	void WaitFuc()
	{      
         if (m_AIType != AITYPE.SKY)
         {
             Vector3 vPos = m_gActor.transform.position;
             
             float fHeight = CyraLio.CWLib.GetHeight(vPos) + m_fLandHeight;
             vPos.y = fHeight;
             m_gActor.transform.position = vPos;
         }
	}

   public override void Close()
	{
		// With the controller cleared, Run returns right after base.Run.
		m_AiCtrl = null;
      // 삭제되면 더이상 사용하지 안도록 한다.
      m_TimerEvent.Close();
      base.Close();
	}

   /// <summary>
   /// CWShooter calls this when the final move step begins.
   /// </summary>
   protected override void OnLastMoveStart()
    {
       if (m_kSubWeaponData.m_nRange == 0)
       {
          m_fTargetRange = 0;
       }
       else
       {
          // Jitters the range by up to ±3; for example, range 20 gives a value between 17 and 23.
          m_fTargetRange = m_kSubWeaponData.m_nRange + UnityEngine.Random.Range(-3f, 3f);
       }

       bool bHorizon = false;
       float fRange = 1024;
       // Ground types search horizontally within the main weapon range and switch to SEARCHENEMY,
       // which makes CalMove stop moving. SKY types keep a non-horizontal search at 1024.
       if (m_AIType != AITYPE.SKY)
       {
          bHorizon = true;
          fRange = m_kWeaponData.m_nRange;
          SetMoveType(CWShootStruct.MoveType.SEARCHENEMY, null);
       }

       if (m_AIType == AITYPE.LANDTURRET)
       {
          m_gActor.transform.localRotation = Quaternion.Euler(0, 0, 0);
       }
       m_AiCtrl.Begin(m_gActor, "Enemy", bHorizon, fRange, AttackFuc, null, false, m_kWeaponData.m_fCooltime);
    }

	protected override void DetectCheck()
   {
		base.DetectCheck();
	}

	/// <summary>
	/// Base movement runs first. HP drains only while positive, at m_DeltaHP per second.
	/// </summary>
	protected override void Run()
	{
      base.Run();
		if (m_AiCtrl == null)
		{
			     return;
		}



		if (m_AiCtrl.m_nState == CWAICtrl.NOWSTATES.WAIT)
		{

			WaitFuc();
		}
		m_AiCtrl.Run();

      if (m_HP > 0)
      {
          m_HP -= m_DeltaHP * Time.deltaTime;
          if (m_HP < 0)
          {
              Debug.Log("HP Die!");
              Close();
          }
      }
	}
}
