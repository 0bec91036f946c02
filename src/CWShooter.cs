/*
 * Moves a shot through its list of CWShootStruct steps, one at a time. OnceRun resets every step,
 * turns the actor toward the target and begins step 0. MovePlay then runs each frame from Run,
 * passing the actor's position through the current step's CalMove and writing it back. When a step
 * ends, the next begins, with homing allowed only on the final one and OnLastMoveStart called as
 * that one starts. After the final step the shooter closes, running hit handling first if the step
 * ended on the target. A hit damages any CWShooter on the struck object and reports through
 * GameValues.CBDetectBuilding.
 */
using UnityEngine;




//이동에 관한것들만 계산


public class CWShooter : CWBaseShooter 
{
   public CWShootStruct[]	m_kDataList;

	int m_nNumber;
	Vector3 m_vOut = new Vector3();


	protected bool m_bMovePlay = true;  //사람이 트리거로 조종하면 multi_move가 멈추어야된다.

	Vector3 m_vCheck = new Vector3();

   public float m_fGroundRate = 2;

   /// <summary>
   /// After the base close, the step index returns to 0 and movement is re-enabled.
   /// </summary>
   public override void Close()
   {
      base.Close();
      m_bMovePlay = true;
      m_nNumber = 0;
   }

   /// <summary>
   /// m_bDontAttack skips everything. The explosion effect shows even when m_bDetectCheck is off,
   /// but damage and the callback need it.
   /// </summary>
   void DetectBuild(GameObject ob, Vector3 vHitPos)
   {
      if (m_bDontAttack)
      {
         return;
      }

      m_bDetected = true;
      if (m_gExplore != null)
      {
         BombEffectList.Show(m_gExplore.name, vHitPos, null);
      }



      if (!m_bDetectCheck)
      {
         return;
      }
      CWShooter shooter = ob.GetComponent<CWShooter>();
      if (shooter != null)
      {
         // Damage is negated and truncated; for example, 40 × 0.5 becomes AddDamage(-20).
         shooter.AddDamage(-(int)(m_kWeaponData.m_nDamage * m_DamageHandicapRate));
      }
      if (GameValues.CBDetectBuilding != null)
      {
         GameValues.CBDetectBuilding(m_gOwner, m_gActor, vHitPos, !m_Hero, ob, m_kWeaponData);
      }
   }

   /// <summary>
   /// Prefers the box collider's object over the target. A blocking bomb closes without damage, and
   /// every path ends in Close.
   /// </summary>
   protected override void OnDetectFuc(Vector3 vOut, Vector3 vDir)
   {
      m_bDetected = true;
      Transform ttargetTransform = m_kTarget;

      if (m_BoxCollider != null)
      {
         ttargetTransform = m_BoxCollider.transform;
      }


      if (BlockBombFuc(vDir))
      {
         Close();
         return;
      }

      if (ttargetTransform != null)
      {
         DetectBuild(ttargetTransform.gameObject, vOut);
      }

      //건물만 충돌이다.
      Close();
   }

   /// <summary>
   /// Any hit closes a plain shooter, whatever the amount; CWRobot overrides this.
   /// </summary>
   public virtual void AddDamage(int hp)
   {
      Close();
   }

   protected override void OnceRun()
   {
      if (m_kDataList == null)
      {
         return;
      }
      m_nNumber = 0;
      
      foreach (CWShootStruct data in m_kDataList)
      {
         data.Clear();
      }
      
      m_vCheck = Vector3.zero;   //지형체크

      //뒤돌아보는것 처리
      Vector3 vdir = (m_vTarget - m_gActor.transform.position);
      vdir.Normalize();

      m_gActor.transform.rotation = Quaternion.LookRotation(vdir);
      

      bool bLast = false;
      // A one-step list makes step 0 the last, so it may home.
      if (m_kDataList.Length == 1)
      {
         bLast = true;
      }

      bool bGuide = false;
      if (m_kWeaponData.m_nGuide == 1)
      {
         bGuide = true;
      }

      m_kDataList[m_nNumber].BeginMove(bLast, m_gDummy, null, m_gActor, m_kTarget, m_vTarget, m_kWeaponData.m_fAccuracy, bGuide, m_fTargetSpeed, m_vTargetDir, m_bUseDir, m_vUseDir, m_Hero, m_BoxCollider, m_fSpeedRate, m_bUsePhyDetect);
   }
   /// <summary>
   /// Also stores the target, which later steps receive in BeginMove.
   /// </summary>
   public 	void SetMoveType(CWShootStruct.MoveType nType, Transform tTarget)
   {
      if (m_kDataList == null)
      {
         return;
      }

      m_kTarget = tTarget;
      m_kDataList[m_nNumber].SetMoveType(nType, tTarget);
   }

   protected virtual void OnLastMoveStart()
   {


   }

   //멀티 무브
   void MovePlay()
   {
      //이부분에서 지형 충돌처리도 함 
      if (!m_bMovePlay)
      {
         return;
      }
      if (m_kDataList == null)
      {
         return;
      }
      if (m_gActor == null)
      {
         return;
      }
      if (m_nNumber >= m_kDataList.Length)
      {
         return;
      }


      //내가 가려고하는 위치

      m_vOut = m_gActor.transform.position;

      

      int nEnd = m_kDataList[m_nNumber].CalMove(this, m_gDummy, null, m_gActor, m_kTarget, m_vTarget, ref m_vOut, ref m_vDir, m_kWeaponData.m_fAccuracy, m_fTargetRange, m_kWeaponData.m_fCorrectangle, m_bYudo);	//0:정상적인 이동, 1:nextstep, 2:wallhit
      if (nEnd >= 1)
      {
         m_nNumber++;
         // On the final step, result 1 just closes, while result 2 runs hit handling first.
         if (m_nNumber >= m_kDataList.Length)
         {
            //폭파효과표시

            if (nEnd == 2)
            {
               OnDetectFuc(m_vOut, m_vDir);
            }
            
            m_bDetected = true;

            Close();
            return;
         }

         bool bLast = false;
         if (m_nNumber == m_kDataList.Length - 1)
         {
            bLast = true;
            OnLastMoveStart();
         }

         bool bGuide = false;
         if (m_kWeaponData.m_nGuide == 1)
         {
            bGuide = true;
         }

         m_kDataList[m_nNumber].BeginMove(bLast, m_gDummy, null, m_gActor, m_kTarget, m_vTarget, m_kWeaponData.m_fAccuracy, bGuide, m_fTargetSpeed, m_vTargetDir, m_bUseDir, m_vUseDir, m_Hero, m_BoxCollider, m_fSpeedRate, m_bUsePhyDetect);
      }

      // The position is written back even on a frame where a new step begins.
      m_gActor.transform.position = m_vOut;
   }

   /// <summary>
   /// While g_bGamePlaying is false nothing runs, base logic included.
   /// </summary>
   protected override void Run()
   {
      if (!GameValues.g_bGamePlaying)
      {
         return;
      }

      base.Run();
      MovePlay();
   }
}
