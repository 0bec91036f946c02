/*
 * Describes and runs one step of a projectile-style move. BeginMove chooses a start point and a
 * direction for the configured MoveType; CalMove is then called each frame to advance a position
 * passed by reference. Travel distance follows a constant-acceleration formula over the time since
 * the step began, minus a wait time. Each frame adds only the growth since the previous frame,
 * plus optional gravity and a fading curve offset. CalMove returns 0 while moving, 1 when the
 * lifetime ends, and 2 when the position comes within hit distance of the target. SetMoveType can
 * re-aim a running step, and SEARCHENEMY halts it.
 */
using UnityEngine;

[System.Serializable]
public class CWShootStruct
{
   public enum MoveType
   {
      TARGET,	//해당위치로 날라가서 폭파된다.
      UP,
      FORWARD,
      FORWARDANGLE,
      TARGETAREA,
      TARGETAREARANDOM,
      TARGETDIST,
      SEARCHENEMY,
      TARGETBOOM,
   }

   // 커브 이동일 경우에만 사용한다.
   [System.Serializable]
   public class CurveData
   {
      public bool m_Enable;
      public float m_fLifeTime;
      public float m_fYaw;
      public float m_fPitch;

      public float m_fSpeed;
      public bool m_Heightflag;   //높이 이동인가?
      public bool m_bRandom;
      Vector3 m_vDir;
      /// <summary>
      /// Fixes m_vDir once per step. With m_Heightflag set the direction is straight up. Otherwise
      /// the yaw is mirrored on a 50% roll when m_bRandom is set. A positive pitch adds an upward
      /// part of pitch/90; for example, pitch 45 adds y 0.5 to the yawed forward vector, which is
      /// then normalized. With zero yaw the result is just (0, 0.5, 0), left unnormalized.
      /// </summary>
      public void Start(Vector3 vForward)
      {
         if (m_Heightflag)
         {
            m_vDir = new Vector3(0, 1, 0);  //위로 날라가게 한다.
            return;
         }
         if (m_bRandom)
         {
            int nrandom = UnityEngine.Random.Range(0, 2);
            if (nrandom == 0)
            {
               m_fYaw = -m_fYaw;
            }
         }

         //pitch값만 있다.
         if (m_fPitch > 0)
         {
            float fpitch = m_fPitch / 90;
            Vector3 vAdd = new Vector3(0, fpitch, 0);

            if (m_fYaw != 0)
            {
               m_vDir = CyraLio.CWMath.CalYaw(m_fYaw, vForward) + vAdd;
               m_vDir.Normalize();
            }
            else
            {
               m_vDir = vAdd;
            }
         }
         else
         {
            m_vDir = CyraLio.CWMath.CalYaw(m_fYaw, vForward);
         }
      }

      /// <summary>
      /// Returns a per-frame offset that falls linearly to zero over m_fLifeTime. For example,
      /// lifetime 2 at 0.5 s gives rate 0.75, so the offset is dir × speed × deltaTime × 0.75.
      /// Returns zero when disabled or expired.
      /// </summary>
      public Vector3 GetVector(float fPastTime)
      {
         if (!m_Enable)
         {
            return Vector3.zero;
         }
         float fdelta = Time.deltaTime;
         if (fPastTime >= m_fLifeTime)
         {
            return Vector3.zero;
         }

         float fRate = 1 - (fPastTime) / m_fLifeTime;

         float fSpeed = m_fSpeed * Time.deltaTime * fRate; //시간에 비례해서 줄어든다.
         return m_vDir * fSpeed;
      }
   }

   public CurveData m_Curve;

   /// <summary>
   /// Seconds after BeginMove during which CalMove returns 0 without moving. Distance timing starts
   /// after this wait.
   /// </summary>
   public float m_fWaitTime = 0.2f;
   public float m_fSpeed = 10;
   public float m_fAcceleration = 1;
   /// <summary>
   /// Total seconds for the step, wait included, after which CalMove clears the step and returns 1.
   /// </summary>
   public float m_fLifetime = 1;
   public bool m_bGravity;
   public bool m_bGroundMove;
   /// <summary>
   /// Clearance above the terrain, used both to end gravity and for ground-following.
   /// </summary>
   public float m_fMinHeight;

   /// <summary>
   /// Roll around z, in degrees per second, that RotateFuc accumulates.
   /// </summary>
   public float m_fRotateSpeed = 0;
   /// <summary>
   /// Rate at which RotateFuc lerps toward the move direction; a value of 0 or less snaps
   /// instantly.
   /// </summary>
   public float m_fAngleSpeed = 10;	//y축회전

   public bool m_bParticleLink;
   public float m_fForwardAngle;
   /// <summary>
   /// Allows CorrectFuc to re-aim. It is cleared on non-last steps, after accuracy scatter, and
   /// when the correction angle is exceeded.
   /// </summary>
   bool m_bCorrect = true;
   public float m_fCorectDelta = 0.2f;
   public float m_fCorrectAngle;
   public float m_fAccuracy;


   /// <summary>
   /// Fraction added to base speed; for example, 0.5 turns speed 10 into 15.
   /// </summary>
   public float m_fSpeedRate;

   float m_fTargetRange;
   public MoveType m_MoveType;

   public AnimationClip m_AnimationClip;

   /// <summary>
   /// The mode actually running. BeginMove copies m_MoveType into it unless SEARCHENEMY was set
   /// beforehand.
   /// </summary>
   MoveType m_MoveTypePlay;

   public GameObject m_kStartParticle;
   public GameObject m_kParticleDummy; //파티클을 다른 곳에 표시할 경우에

   float m_fFirstAngle;   //첫 발사 각도

   GameObject m_gActor;

   float m_fStarttime;

   Vector3 m_vFirstDir;
   Vector3 m_vDir;
   Vector3 m_vStart;
   Vector3 m_vTarget;
   Transform m_kTarget;

   float m_fRotateZ;
   /// <summary>
   /// Total distance reached at the previous frame; the difference from it gives this frame's step.
   /// </summary>
   float m_fPrevdist;
   float m_fCorectdist;
   float m_fPreTargetDist;
   float m_fHeight;

   float m_fNowDist;
   bool m_bGravityflag;
   CWShooter m_Shooter;

   Vector3 m_vTargetDir;
   float m_fTargetSpeed;
   public bool m_Hero;
   /// <summary>
   /// When set, CorrectFuc skips its angle limit.
   /// </summary>
   bool m_bYudo;

   public bool m_bUsePhyDetect;

   /// <summary>
   /// Rotates by a random pitch and a random yaw, each within ±m_fAccuracy degrees.
   /// </summary>
   Vector3 CalYawRandom(Vector3 vForward)
   {
      //랜덤이미
      float fAngle = UnityEngine.Random.Range(-m_fAccuracy, m_fAccuracy);
      float fAngle2 = UnityEngine.Random.Range(-m_fAccuracy, m_fAccuracy);

      Quaternion angle = Quaternion.Euler(new Vector3(fAngle, fAngle2, 0));
      return angle * vForward;
   }

   Vector3 CalYaw(float fYaw, Vector3 vForward)
   {
      Quaternion  angle = Quaternion.Euler(new Vector3(0, fYaw, 0));
      
      return angle * vForward;
   }

   /// <summary>
   /// SEARCHENEMY zeroes the direction before any checks. Other types re-aim from the actor's
   /// current position toward the target's current position. Without an actor or target only the
   /// mode changes.
   /// </summary>
   public void SetMoveType(MoveType nType, Transform tTarget)
   {
      m_MoveTypePlay = nType;
      if (nType == MoveType.SEARCHENEMY)
      {
         m_vDir = Vector3.zero;
         return;
      }
      if (m_gActor == null)
      {
         return;
      }
      if (tTarget == null)
      {
         return;
      }

      m_kTarget = tTarget;

      m_vTarget = tTarget.position;

      m_vStart = m_gActor.transform.position;
      m_vDir = m_vTarget - m_vStart;
      m_vDir.Normalize();
   }

   /// <summary>
   /// Without gDummy only the hero and physics flags are stored.
   /// </summary>
   public void BeginMove(bool bLastflag, GameObject gDummy, Animation kAnimation, GameObject gActor, Transform kTarget, Vector3 vTarget, float fAccuracy, bool bcorrect, float fTargetSpeed, Vector3 vTargetDir, bool bUseDir, Vector3 vDir, bool bhero, BoxCollider kBoxCollier, float fRate, bool busePhy)
   {
      m_Hero = bhero;
      m_bUsePhyDetect = busePhy;
      if (gDummy == null)
      {
         return;
      }
      m_fSpeedRate = fRate;
      
      // On a coin flip, about half of shots lead a moving target.
      int temp = UnityEngine.Random.Range(0, 2);
      if (temp == 1)
      {
         m_fTargetSpeed = fTargetSpeed;
      }
      else
      {
         m_fTargetSpeed = 0;
      }
      m_vTargetDir = vTargetDir;

      
      m_bCorrect = true;
      m_fCorectdist = 0;
      m_fPreTargetDist = 0;
      // Gravity is re-armed for each step, because CalMove turns it off on landing.
      m_bGravityflag = m_bGravity;
      
      m_gActor = gActor;
      m_kTarget = kTarget;

      m_fStarttime = Time.time;
      
      m_vStart = gDummy.transform.position;
      m_vTarget = vTarget;
      m_fHeight = m_vStart.y;
      m_Curve.Start(m_gActor.transform.forward);
      
      if (m_MoveTypePlay != MoveType.SEARCHENEMY)
      {
         m_MoveTypePlay = m_MoveType;
      }

      Vector3 vParticlePos = m_vStart;
      if (m_kParticleDummy != null)
      {
         vParticlePos = m_kParticleDummy.transform.position;
      }
      
      if (m_kStartParticle != null)
      {
         Transform ttransform = null;
         if (m_bParticleLink )
         {
            ttransform = gActor.transform;
         }
         BombEffectList.Show(m_kStartParticle.name, vParticlePos, ttransform);
      }
      
      // A zero accuracy keeps the previously stored m_fAccuracy.
      if (fAccuracy != 0)
      {
         m_fAccuracy = fAccuracy;      
      }

      // Only the last step may home.
      if (!bLastflag)
      {
         m_bCorrect = false;
      }
      // When bUseDir is set, vDir replaces the direction of every mode.
      if (!bUseDir)
      {
         if (m_MoveTypePlay == MoveType.TARGET)
         {
            if (kTarget != null)
            {
               m_vTarget = kTarget.position;
            }
            // Scatters the aim point by up to ±accuracy on x and z, and turns off homing so the
            // scatter is kept.
            if (m_fAccuracy > 0)
            {
               m_vTarget.x += UnityEngine.Random.Range(-m_fAccuracy, m_fAccuracy);
               m_vTarget.z += UnityEngine.Random.Range(-m_fAccuracy, m_fAccuracy);
               m_bCorrect = false;
            }
            m_vDir = m_vTarget - m_vStart;
            m_vDir.Normalize();
         }
         else if (m_MoveTypePlay == MoveType.TARGETBOOM)
         {
            m_vDir = m_vTarget - m_vStart;
            m_vDir.Normalize();
         }
         else if (m_MoveTypePlay == MoveType.UP)
         {
            m_vDir = Vector3.up;
         }
         else if (m_MoveTypePlay == MoveType.FORWARD)
         {
            m_vDir = vDir;
         }
         else if (m_MoveTypePlay == MoveType.FORWARDANGLE)
         {
            m_vDir = CalYaw(m_fForwardAngle, gActor.transform.forward);
         }
         else if (m_MoveTypePlay == MoveType.TARGETAREA)
         {
            m_vDir = m_vTarget - m_vStart;
            m_vDir.Normalize();
            m_vDir = CalYaw(m_fForwardAngle, m_vDir);
         }
         else if (m_MoveTypePlay == MoveType.TARGETAREARANDOM)
         {
            m_vDir = m_vTarget - m_vStart;
            m_vDir.Normalize();
            m_vDir = CalYawRandom(m_vDir);
         }

      }
      else
      {
         m_vDir = vDir;
      }

      // Leads the target. Travel time is dist / (speed + accel/2); for example, dist 30, speed 10
      // and accel 4 give 30/12 = 2.5 s. The aim point then moves by targetDir × 2.5 × targetSpeed.
      if (m_MoveTypePlay == MoveType.TARGET && m_fTargetSpeed > 0)
      {
         float ftime = 1;
         float fdist = Vector3.Distance(m_vStart, m_vTarget);
         float fspeed = m_fSpeed;
         if (m_fAcceleration > 0)
         {
            fspeed = m_fSpeed + (m_fAcceleration/2);
         }

         ftime = fdist / fspeed;

         m_vTarget = m_vTarget + (m_vTargetDir * ftime * m_fTargetSpeed);
         m_vDir = m_vTarget - m_vStart;
         m_vDir.Normalize();
      }

      m_vFirstDir = m_vDir;

	}


	/// <summary>
	/// Called from CWShooter.OnceRun and when the lifetime ends. It resets timing and target state
	/// and sets the mode back to TARGET.
	/// </summary>
	public void Clear()
	{
		m_fFirstAngle = 0;
		m_fStarttime = 0;
		m_vStart = Vector3.zero;
		m_vTarget = Vector3.zero;
		m_kTarget = null;
		m_fRotateZ = 0;
		m_fPrevdist = 0;

		m_MoveTypePlay = MoveType.TARGET;
	}

	/// <summary>
	/// With physics detection this never reports a hit. Otherwise a hit is within 2 units of the
	/// target (the live transform for TARGET), or within 9 units for TARGETBOOM.
	/// </summary>
	bool CheckDetect(Vector3 vPos)
	{
      if (m_bUsePhyDetect)
      {
         return false;
      }

		Vector3 vtarget = m_vTarget;
		if (m_MoveTypePlay == MoveType.TARGET && m_kTarget != null)
		{
			vtarget = m_kTarget.position;
		}
		float dist = Vector3.Distance(vtarget, vPos);
		if (m_MoveTypePlay == MoveType.TARGETBOOM && dist < 9)
		{
			return true;
		}

		if (dist <= 2)
		{
			return true;
		}

		m_fPreTargetDist = dist;
		return false;
	}

	

	/// <summary>
	/// n_vTarget is copied before m_vTarget is refreshed, so the new direction points at the
	/// previously stored position. The yaw from the current position to the target is compared with
	/// the yaw from the start to the target; a difference above m_fCorrectAngle stops correction
	/// for the rest of the step, unless m_bYudo is set.
	/// </summary>
	void CorrectFuc(Vector3 vPos)
	{
		if (m_kTarget == null)
		{
			return;
		}
		
		//가까워 질수록 보정
		Vector3 n_vTarget = m_vTarget;

		if (m_bCorrect )
		{
			if (m_MoveTypePlay == MoveType.TARGET && m_kTarget != null)
			{
				m_vTarget = m_kTarget.position;
			}

			Vector3 n_vDir = n_vTarget - vPos;
			n_vDir.Normalize();      

			Vector3 n_vStart = n_vTarget - m_vStart;
			n_vStart.Normalize();

         
			if (!m_bYudo)
			{
            //파이생각
				float fangle = CyraLio.CWMath.CalRadian_Yaw(n_vDir);
				float fangle2 = CyraLio.CWMath.CalRadian_Yaw(n_vStart);
            if (Mathf.Abs(fangle - fangle2) > m_fCorrectAngle)
            {
               m_bCorrect = false;
               return;
            }
			}

         //목표물에 따라서 계속 방향이 조정되면 된다.
            m_vDir = n_vDir;

		}
	}
	/// <summary>
	/// The downward step grows linearly with elapsed time; 2 s at 60 fps gives about 0.033 per
	/// frame.
	/// </summary>
	Vector3 CalGravity(float fPasttime)
	{
		return Vector3.down * (fPasttime * Time.deltaTime);
	}

	/// <summary>
	/// Points the actor along the move, overwriting z euler with the accumulated roll.
	/// </summary>
	void RotateFuc(Vector3 vdir)
	{
		if (vdir == Vector3.zero)
		{
			return;
		}

		//머리
		if (m_gActor == null)
		{
			return;
		}

      Quaternion kRot = Quaternion.LookRotation(vdir);

      Quaternion rot = kRot;
		
		if (m_fAngleSpeed > 0)
		{
         rot = Quaternion.Lerp(m_gActor.transform.rotation, kRot, Time.deltaTime * m_fAngleSpeed);
		}

      Vector3 v = rot.eulerAngles;
      v.z = m_fRotateZ;
      m_fRotateZ += Time.deltaTime * m_fRotateSpeed;

      
      rot.eulerAngles = v;
      
      m_gActor.transform.rotation = rot;
      

	}

	/// <summary>
	/// True when the live target is within m_fTargetRange. Returns false for zero range or no
	/// target, and stores the distance in m_fNowDist.
	/// </summary>
	bool CheckRange(Vector3 vPos)
	{
		if (m_fTargetRange == 0)
		{
			return false;
		}
		if (m_kTarget == null)
		{
			return false;
		}

		Vector3 vTarget = m_kTarget.position;



		float dist = Vector3.Distance(vTarget, vPos);
		m_fNowDist = dist;
		if (dist <= m_fTargetRange)
		{
			return true;
		}
		return false;
	}

	public int CalMove(CWShooter Shooter, GameObject gDummy, Animation kAnimation, GameObject gActor, Transform kTarget, Vector3 vTarget, ref Vector3 vOut, ref Vector3 vDir, float fAccuracy, float fRange, float fCorrectAngle, bool bYudo = false)
	{
      m_bYudo = bYudo;
      m_fCorrectAngle = fCorrectAngle;
		if (m_MoveTypePlay == MoveType.SEARCHENEMY)
		{
			return 0;
		}
		// A zero speed returns 0 before the lifetime check, leaving the position unchanged.
		if (m_fSpeed == 0)
		{
			return 0;
		}
		m_Shooter = Shooter;
		m_fTargetRange = fRange / 2; //반지름으로 해야할함.
		
		float fnowtime = Time.time - m_fStarttime;
		if (m_fLifetime <= fnowtime)
		{
			Clear();
			return 1;	//Finish
		}


      if (m_fWaitTime > 0)
      {
         if (m_fWaitTime >= fnowtime)
         {
            return 0;
         }
      }
		fnowtime = fnowtime - m_fWaitTime;

		float dist = fnowtime;

      float fSpeed = m_fSpeed + m_fSpeed * m_fSpeedRate;

		// For example, speed 10, accel 2 and t = 1.5 give 15 + 2.25 = 17.25.
		float movedist = (fSpeed* fnowtime) + ((0.5f * m_fAcceleration ) * (fnowtime * fnowtime));



		float movedist2 = movedist - m_fPrevdist;	//이렇게하면 증가하는 만큼 앞으로 나아간다.
		m_fCorectdist = movedist;

		// Correction and hit tests use the position before this frame's step. On a hit, 2 is
		// returned with no move.
		CorrectFuc(vOut);

		//폭파체크

		if (CheckDetect(vOut))
		{
			return 2;
		}
		

		//이전값을 기억하고 있어야된다. - 현재 이전값에 추가한다.
		m_fPrevdist = movedist;

		
		//중력
		Vector3 gavity = Vector3.zero;
		if (m_bGravityflag)
		{
			gavity = CalGravity(fnowtime);
		}
		
		// The frame's movement is the forward distance along m_vDir plus gravity plus the curve
		// offset; it is also returned through vDir.
		Vector3 vinc = (movedist2 * m_vDir) + gavity + m_Curve.GetVector(fnowtime);
		vOut = vOut + vinc;
		vDir = vinc;

		//위치보정

		if (m_bGravityflag)
		{
			// Gravity turns off once the position is at or below terrain plus m_fMinHeight; the
			// position is not clamped here.
			float fgroundHeight = CyraLio.CWLib.GetHeight(vOut) + m_fMinHeight;
			if (vOut.y <= fgroundHeight)
			{
				m_bGravityflag = false;
			}
		}

		vinc.Normalize();

		//쳐다보기
		RotateFuc(vinc);

		//지형에 붙어야된다.
		if (m_bGroundMove)
		{
			// Eases y toward terrain plus clearance at deltaTime × the shooter's m_fGroundRate.
			float fgroundHeight = CyraLio.CWLib.GetHeight(vOut) + m_fMinHeight;
			vOut.y = Mathf.Lerp(vOut.y, fgroundHeight, Time.deltaTime * m_Shooter.m_fGroundRate);
		}


		return 0;

	}
}
