/*
 * Runs a chain of move steps on an actor object. Start copies this component's target object and
 * position into every CMoveList entry, then begins entry 0. LateUpdate calls Run on the current
 * entry each frame; when it returns true, the next entry begins with the same actor and
 * block-check flag. After the last entry, EndEvent receives this game object and the object is
 * destroyed. Each step moves by the frame's growth of a speed-plus-acceleration distance along a
 * direction picked by its MOVETYPE, plus an optional fading curve push, and turns the actor toward
 * that motion.
 */
using UnityEngine;

public class CWMovePath : MonoBehaviour
{
    public GameObject m_gActor;

    [System.Serializable]
    public class CMoveList
    {
        /// <summary>
        /// NORMAL aims at the target point. HORIZONTAL keeps the actor's height and VERTICALITY
        /// keeps the actor's x and z. GRAVITY moves straight down, and FOWARD moves along the
        /// actor's current forward.
        /// </summary>
        public enum MOVETYPE { NORMAL, HORIZONTAL, VERTICALITY, GRAVITY, FOWARD };

        public GameObject m_gTarget;
        public Vector3 m_vTargetPostion;

        public float    m_fSpeed = 10f;
        public float    m_fAcceleration = 1f;
        public float    m_fLifetime = 1f;
        public float    m_fAngleSpeed = 10f;
        public float    m_fLookSpeed = 3f;

        public CurveData     m_Curve;
        public float         m_fRotateSpeed;
        public Vector3       m_vDelta;

        public MOVETYPE m_MoveType = MOVETYPE.NORMAL;
        public AudioClip m_StartSound;

        private GameObject m_gActor;
        [HideInInspector]
        public bool m_bViewDir = false;

        private float   m_fStarttime;
        private float   m_fPreTargetDist;
        private float m_fPrevdist;
        private float m_fRotateZ;
        private bool m_bGravityflag = false;
        private bool m_bBlockCheck;
        private Vector3 m_vDir;

        private Vector3 m_vTarget;

        //============================================================================
        //Rotate 함수
        //============================================================================
        private void RotateFuc(Vector3 vdir)
        {
            // A zero vector has no look rotation, so the actor is left as is.
            if (vdir == Vector3.zero)
            {
                return;
            }
            if(m_gActor == null)
            {
                return;
            }
            Quaternion qSource = Quaternion.LookRotation(vdir);
            Quaternion qq = qSource;
            // A positive m_fAngleSpeed turns gradually by the factor deltaTime*m_fAngleSpeed. Only
            // the yaw of that result is used below, and pitch comes from the actor's current
            // rotation.
            if (m_fAngleSpeed > 0f)
            {
                qq = Quaternion.Lerp(m_gActor.transform.rotation, qSource, UnityEngine.Time.deltaTime * m_fAngleSpeed);
            }

            Vector3 vHero = qq.eulerAngles;
            Vector3 vAngle = m_gActor.transform.rotation.eulerAngles;

            vHero.z = m_fRotateZ;
            // Roll accumulates m_fRotateSpeed degrees per second and replaces z only when that
            // speed is positive.
            m_fRotateZ += UnityEngine.Time.deltaTime * m_fRotateSpeed;
            if (m_fRotateSpeed > 0f)
            {
                vAngle.z = m_fRotateZ;
            }

            // With an m_fAngleSpeed of 0 or less, the actor keeps its own yaw, and only roll can
            // change.
            if (m_fAngleSpeed > 0)
            {
                vAngle.y = vHero.y;
            }
            qq.eulerAngles = vAngle;
            m_gActor.transform.rotation = qq;
        }

        private bool CheckDetect(Vector3 vPos)
        {
            // Arrival radius is 1 unit. For HORIZONTAL the target shares the actor's height, so
            // effectively only horizontal distance counts.
            float fDist = Vector3.Distance(vPos, m_vTarget);
            if(fDist < 1f)
            {
                return true;
            }
            return false;
        }
        //============================================================================
        //Gravity Fuc
        //============================================================================
        private Vector3 CalGravity(float fPasttime)
        {
            return Vector3.down * (fPasttime * fPasttime * 0.5f);
        }

        //============================================================================
        //Target Check Fuc
        //============================================================================
        private void CalDir()
        {
            // The target object's position is reread every frame, so a moving target is followed.
            if(m_gTarget != null)
            {
                m_vTargetPostion = m_gTarget.transform.position;
            }
            if(m_gActor == null)
            {
                return;
            }
            if (m_MoveType == MOVETYPE.HORIZONTAL)
            {
                float y = m_gActor.transform.position.y;
                m_vTarget = new Vector3(m_vTargetPostion.x, y, m_vTargetPostion.z);
            }
            else if (m_MoveType == MOVETYPE.VERTICALITY)
            {
                float y = m_vTargetPostion.y;
                m_vTarget = new Vector3(m_gActor.transform.position.x, y, m_gActor.transform.position.z);
            }
            else if (m_MoveType == MOVETYPE.NORMAL)
            {
                m_vTarget = m_vTargetPostion;
            }
            else if(m_MoveType == MOVETYPE.GRAVITY)
            {
                // GRAVITY and FOWARD set a fixed direction and return before any target or
                // m_vDelta is used.
                m_vDir = Vector3.down;
                return;
            }
            else if (m_MoveType == MOVETYPE.FOWARD)
            {
                m_vDir = m_gActor.transform.forward;
                return;
            }

            // m_vTarget is rebuilt above on each call, so this offset is applied once per frame
            // rather than piling up.
            m_vTarget += m_vDelta;
            Vector3 vTower = m_gActor.transform.position;
            m_vDir = m_vTarget - vTower;
            m_vDir.Normalize();
        }

        public void Begin(GameObject gActor, bool bBlockCheck)
        {
            m_bBlockCheck = bBlockCheck;

            if (m_gTarget != null)
            {
                m_vTargetPostion = m_gTarget.transform.position;
            }

            m_gActor = gActor;

            m_fPrevdist = 0f;
            m_fStarttime = Time.time;
            // The curve direction is fixed from the actor's forward at the start of the step.
            m_Curve.Start(m_gActor.transform.forward);
            if (m_MoveType == MOVETYPE.HORIZONTAL)
            {
                float y = gActor.transform.position.y;
                m_vTarget = new Vector3(m_vTargetPostion.x, y, m_vTargetPostion.z);
            }
            else if (m_MoveType == MOVETYPE.VERTICALITY)
            {
                float y = m_vTargetPostion.y;
                m_vTarget = new Vector3(gActor.transform.position.x, y, gActor.transform.position.z);
            }
            else if(m_MoveType == MOVETYPE.GRAVITY)
            {
                // GRAVITY skips the target setup and only plays the start sound.
                m_vDir = Vector3.down;
                m_bGravityflag = true;
                CyraLio.CWLib.PlaySound(m_StartSound);
                return;
            }
            else
            {
                // NORMAL and FOWARD both start out toward the target. FOWARD switches to the
                // actor's forward at the first CalDir in Run.
                m_vTarget = m_vTargetPostion;
            }
            
            Vector3 vTower = m_gActor.transform.position;
            m_vDir = m_vTarget - vTower;
            // This first direction ignores m_vDelta. The first Run call recomputes it through
            // CalDir with the offset included.
            m_vDir.Normalize();

            CyraLio.CWLib.PlaySound(m_StartSound);
        }
        //============================================================================
        //Do Fuc
        //============================================================================
        public bool Run()
        {
            // Without an actor the step never finishes, and the chain stays on it.
            if(m_gActor == null)
            {
                return false;
            }
            float fPasttime = Time.time - m_fStarttime;
            if (m_fLifetime <= fPasttime)
            {
                // Reaching the lifetime ends the step even if the target was not reached.
                return true;
            }

            Vector3 vPos = m_gActor.transform.position;
            CalDir();

            if(CheckDetect(vPos) == true)
            {
                return true;
            }

            // Example with speed 10 and acceleration 1: at 0.5 s, dist = 5 + 0.125 = 5.125. At
            // 0.52 s it is 5.3352, so that frame moves about 0.21.
            float dist = m_fSpeed * fPasttime + (0.5f * m_fAcceleration * (fPasttime * fPasttime));

            float move_dist = dist - m_fPrevdist;
            m_fPrevdist = dist;

            Vector3 vMoveDir = move_dist * m_vDir + m_Curve.GetVector(fPasttime);
            vPos += vMoveDir;
            // Normalizing happens after vPos has been updated, so it only affects facing.
            vMoveDir.Normalize();


            RotateFuc(vMoveDir);

            // With block checking on, dipping under the terrain height puts the actor on the
            // ground and ends the step.
            if (m_bBlockCheck == true && vPos.y < CyraLio.CWLib.GetHeight(vPos))
            {
                vPos.y = CyraLio.CWLib.GetHeight(vPos);
                m_gActor.transform.position = vPos;
                return true;
            }
            m_gActor.transform.position = vPos;
            return false;
        }


        [System.Serializable]
        public class CurveData
        {
            public bool m_Enable;
            public float m_fLifeTime;
            public float m_fYaw;
            public float m_fPitch;
            public float m_fSpeed;
            public bool m_Heightflag;

            private Vector3 m_vDir;

            public void Start(Vector3 vForward)
            {
                if (m_Heightflag == true)
                {
                    // m_Heightflag pushes straight up and ignores yaw and pitch.
                    m_vDir = new Vector3(0f, 1f, 0f);
                    return;
                }
                if (m_fPitch > 0f)
                {
                    // Pitch over 90 becomes an upward component; 45 gives y = 0.5. Combined with a
                    // yawed forward it is normalized, but alone it stays (0, 0.5, 0).
                    float fDeg = m_fPitch / 90f;
                    Vector3 vTemp = new Vector3(0f, fDeg, 0f);
                    if (m_fYaw != 0f)
                    {
                        m_vDir = CyraLio.CWMath.CalYaw(m_fYaw, vForward) + vTemp;
                        m_vDir.Normalize();
                    }
                    else
                    {
                        m_vDir = vTemp;
                    }
                }
                else
                {
                    // With no positive pitch, the push is the forward turned by m_fYaw.
                    m_vDir = CyraLio.CWMath.CalYaw(m_fYaw, vForward);
                }
            }
            public Vector3 GetVector(float fPastTime)
            {
                if(m_Enable == false)
                {
                    return Vector3.zero;
                }
                float deltaTime = UnityEngine.Time.deltaTime;

                if (fPastTime >= m_fLifeTime)
                {
                    return Vector3.zero;
                }
                // The push fades linearly from full at the step's start to zero at m_fLifeTime.
                // Example: speed 10, lifetime 2, at 0.5 s, power 0.75 gives 7.5*deltaTime along
                // m_vDir. A lifetime of 0 already returned zero above.
                float fPower = 1f - (fPastTime / m_fLifeTime);
                float fForcePower = m_fSpeed * UnityEngine.Time.deltaTime * fPower;
                
                return m_vDir * fForcePower;
            }
        }
    };

    public CMoveList[] m_kMoveList;
    public delegate void Callback_EndEvent(GameObject gg);
    public Callback_EndEvent EndEvent;
    /// <summary>
    /// Passed to every step's Begin. When set, steps stop on touching terrain.
    /// </summary>
    public bool m_bBlockCheck;

    public GameObject m_gTarget;
    public Vector3 m_vTargetPostion;

    /// <summary>
    /// Index of the current step. It starts at 0, and once it reaches the list length LateUpdate
    /// does nothing.
    /// </summary>
    int m_nNowCount;
	void Start () {

        if(m_gActor == null)
        {
            // With no actor assigned, the path moves its own object.
            m_gActor = this.gameObject;
        }
        foreach(CMoveList kmove in m_kMoveList)
        {
            // Every entry gets the same target, overriding any target set on the entries
            // themselves.
            kmove.m_gTarget = m_gTarget;
            kmove.m_vTargetPostion = m_vTargetPostion;
        }
        // Needs at least one entry; an empty array makes this index throw.
        m_kMoveList[0].Begin(m_gActor, m_bBlockCheck);
	}

    void LateUpdate()
    {
        if (m_nNowCount < 0)
        {
            return;
        }
        if (m_nNowCount >= m_kMoveList.Length)
        {
            return;
        }
        
        if (m_kMoveList[m_nNowCount].Run() == true)
        {
            m_nNowCount++;
            if (m_nNowCount >= m_kMoveList.Length)
            {
                if (EndEvent != null)
                {
                    EndEvent(this.gameObject);
                }
                // The whole path object is destroyed, including the actor when the actor is this
                // object.
                Destroy(this.gameObject);
            }
            else
            {
                m_kMoveList[m_nNowCount].Begin(m_gActor, m_bBlockCheck);
            }
        }
    }
}
