/*
 * Runs one pooled projectile. BeginShoot resets it from a spawn object, weapon data and target.
 * Each frame, Update first waits m_fWaitTime. It then retires the shot once it is more than 110
 * units from its start or past m_fLifeTime; otherwise it calls Run and then DetectCheck. Run calls
 * the OnceRun setup hook on the first frame after each BeginShoot. DetectCheck tests the actor
 * against the box collider given to BeginShoot and against nearby native voxel blocks, passing
 * hits to the overridable OnDetectFuc. When a child CWDetecter is present, physics triggers also
 * report hits through it.
 */
using UnityEngine;
using System.Runtime.InteropServices;
using CyraLio;
using CWStruct;

public class CWBaseShooter : MonoBehaviour {

	/// <summary>
	/// Impact callback that receives position, weapon data, damage handicap and hit direction.
	/// Returning true means the impact was taken, so BlockBombFuc shows the explosion and closes
	/// the shot.
	/// </summary>
	public delegate bool CallBack_Bomb(Vector3 vPos , STRUCTCCWWeapon kWeaponData ,float fHandicap , Vector3 vHitDir);

    public GameObject m_gOwner;

    public GameObject m_gParent;
    public GameObject m_gExplore;
	public GameObject m_gStartExplore;


    public GameObject m_gActor;
    public string m_szDummy;
    public float m_fWaitTime;
    public float m_fStartTime;
    public float m_fLifeTime;
    public float m_Range;
    public AudioClip m_StartSound;
    public AudioClip m_BombSound;


    public BoxCollider m_BoxCollider;
    public float m_fSpeedRate;
    public BoxCollider m_kBoxCollider;
    /// <summary>
    /// Weapon data stored by BeginShoot. A positive m_nRange overrides m_Range, and m_nDamage is
    /// passed on to a child detecter.
    /// </summary>
    protected CWStruct.STRUCTCCWWeapon m_kWeaponData;
    /// <summary>
    /// The gParent given to BeginShoot; CWLajer keeps its actor on this object's position.
    /// </summary>
    protected GameObject m_gDummy;
    protected Transform m_kTarget = null;
    protected Vector3 m_vTarget = Vector3.zero;
    /// <summary>
    /// Launch position. DetectCheck skips block tests within 3 units of it, and Update retires the
    /// shot beyond 110 units from it.
    /// </summary>
    protected Vector3 m_vStart = Vector3.zero;

    protected float m_fTargetRange;
    /// <summary>
    /// Cleared by BeginShoot and set by the first Run, so OnceRun fires once per launch.
    /// </summary>
    private bool m_bOnce = false;
    public Vector3 m_vTargetDir = Vector3.zero;
    public float m_fTargetSpeed;
    protected bool m_bUseDir = false;
    protected Vector3 m_vUseDir = Vector3.zero;

    public bool m_bClosed = false;
    public bool m_bBoomflag = true;

    public bool m_bBomb = false;
    public bool m_bYudo = false;
    protected bool m_bDetected = false;
    public bool m_Hero = true;
    protected float m_DamageHandicapRate = 1.0f;
    public Vector3 m_vDir = Vector3.zero;
    public bool m_bDontAttack = false;
    public bool m_bUsePhyDetect = false;
    public bool m_bDetectCheck = true;
    public bool m_bDataUpdate = true;
    /// <summary>
    /// Removes the prefab's own BoxCollider and Rigidbody, leaving hits to m_BoxCollider, the block
    /// queries or a child detecter.
    /// </summary>
    void Start()
    {
        Destroy(GetComponent<BoxCollider>());
        Destroy(GetComponent<Rigidbody>());

    }
    /// <summary>
    /// Native voxel query; results above zero count as solid blocks.
    /// </summary>
    [DllImport("CWExport", EntryPoint = "CBGetBlock")]
    static extern int CBGetBlock(int x, int y, int z);
    
    /// <summary>
    /// Hides the object through CWPrefabList on every call, but deactivates the parent only on the
    /// first. A second Close from the detecter or Update just hides it again until BeginShoot
    /// clears m_bClosed.
    /// </summary>
    public virtual void Close()
    {
        CWPrefabList.HideObject(gameObject);
        if (m_bClosed == true) return;
        m_bClosed = true;
        if (m_gParent != null)
        {
            m_gParent.SetActive(false);
        }
    }
    /// <summary>
    /// Default setup moves the actor to the world origin, after BeginShoot has already placed it at
    /// the parent.
    /// </summary>
    protected virtual void OnceRun()
    {
        m_gActor.transform.position = Vector3.zero;
    }
    protected virtual void Run()
    {
        if (m_bOnce == false)
        {
            m_bOnce = true;
            OnceRun();
        }
    }
    /// <summary>
    /// Set by BeginShoot; while it is null, BlockBombFuc never reports an impact.
    /// </summary>
    CallBack_Bomb CBBombFuc = null;
    /// <summary>
    /// Owner, callback and closed flag are set first; a missing actor or gParent then returns
    /// before anything is activated. A given target Transform wins over vTargetPos when m_vTarget
    /// is sampled here.
    /// </summary>
    public void BeginShoot(bool bDetectCheck , bool bDataUpdate , GameObject gOwner , GameObject gParent , Transform tTarget , Vector3 vTargetPos
        , bool bHero , CWStruct.STRUCTCCWWeapon kWeaponData, float fhandicap , bool bUseDir , Vector3 vDir ,BoxCollider bCollider , CallBack_Bomb pBombFuc = null , bool bYudo = false)
    {
        m_bYudo = bYudo;
        m_gOwner = gOwner;
        CBBombFuc = pBombFuc;
        m_bClosed = false;
        if (m_gActor == null)
        {
            m_gActor = gameObject;
        }
        if (m_gActor == null) return;
        if (gParent == null) return;
        m_bUseDir = bUseDir;
        m_vUseDir = vDir;
        m_DamageHandicapRate = fhandicap;
        m_bOnce = false;
        m_Hero = bHero;
        m_kWeaponData = kWeaponData;
        m_BoxCollider = bCollider;
        m_kTarget = tTarget;
        m_gDummy = gParent;
        if (m_kTarget == null)
        {
            m_vTarget = vTargetPos;
        }
        else
        {
            m_vTarget = m_kTarget.transform.position;
        }
        m_gActor.transform.position = gParent.transform.position;
        m_vStart = m_gActor.transform.position;
        // A range of zero or less keeps the inspector value of m_Range.
        if (kWeaponData.m_nRange > 0)
        {
            m_Range = kWeaponData.m_nRange;
        }
        m_gActor.SetActive(true);
        // Clearing the trail stops a reused shot drawing a streak from where it last was.
        TrailRenderer kTrailRenderer = m_gActor.GetComponentInChildren<TrailRenderer>();
        if (kTrailRenderer != null)
        {
            kTrailRenderer.Clear();
        }
        // Both the start delay and the lifetime in Update count from this time.
        m_fStartTime = Time.time;
        m_bDetected = false;

		if(m_gStartExplore != null)
		{
			BombEffectList.Show(m_gStartExplore.name , m_gActor.transform.position);
		}
        CWLib.PlaySound(m_StartSound, m_gActor);

        m_bDetectCheck = bDetectCheck;
        m_bDataUpdate = bDataUpdate;
        // The detecter takes the flags, owner and damage so trigger contacts can deal damage;
        // m_bUsePhyDetect records whether one was found.
        CWDetecter gDetecter = gameObject.GetComponentInChildren<CWDetecter>();
        if (gDetecter != null)
        {
            gDetecter.m_bDetectCheck = m_bDetectCheck;
            gDetecter.m_bDataUpdate = bDataUpdate;
            m_bUsePhyDetect = true;
            gDetecter.m_gOwner = m_gOwner;
            gDetecter.m_nDamage = m_kWeaponData.m_nDamage;
        }
        else
        {
            m_bUsePhyDetect = false;
        }
	}
    /// <summary>
    /// Returns false without calling back when data updates are off. If the callback accepts the
    /// impact, the shot is marked detected, and the effect and sound play only when m_gExplore is
    /// set. The shot then closes.
    /// </summary>
    protected virtual bool BlockBombFuc(Vector3 vDir)
    {
        if (m_bDataUpdate == false) return false;
        if (CBBombFuc != null && CBBombFuc(m_gActor.transform.position, m_kWeaponData, m_DamageHandicapRate ,vDir))
        {
            m_bDetected = true;
            if (m_gExplore != null)
            {
                BombEffectList.Show(m_gExplore.name, m_gActor.transform.position);
                CWLib.PlaySound(m_BombSound, m_gActor);
            }
            Close();
            return true;
        }
        return false;
    }
    protected virtual void OnDetectFuc(Vector3 vOut, Vector3 vdir)
    {

    }
    /// <summary>
    /// Only bdetectBlock is read; bHeroTeam and kWeaponData have no effect.
    /// </summary>
    bool IsDetectFuc(Vector3 vPos, bool bHeroTeam, bool bdetectBlock, CWStruct.STRUCTCCWWeapon kWeaponData)
    {
        if (bdetectBlock)
        {
            if (this.BlockDetect(vPos))
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Samples the 3x3x3 cells around vPos, adding 0.5 before the int cast. For example, x = 4.6
    /// gives 4.1, 5.1 and 6.1, so cells 4, 5 and 6. The cast truncates toward zero, so negative
    /// coordinates shift differently. The first solid cell ends the scan, and hero shots also store
    /// vPos as the ship manager's block target.
    /// </summary>
    bool BlockDetect(Vector3 vPos)
    {
        for (int j = -1; j <= 1; j++)
        {
            for (int i = -1; i <= 1; i++)
            {
                for (int k = -1; k <= 1; k++)
                {
                    float fx = vPos.x + k + 0.5f;
                    float fy = vPos.y + j + 0.5f;
                    float fz = vPos.z + i + 0.5f;
                    if (CBGetBlock((int)fx, (int)fy, (int)fz) > 0)
                    {
                        if (m_Hero == true)
                        {
                            CWGame.m_ShipManager.m_vBlockTarget = vPos;
                        }
                        return true;
                    }
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Does nothing when data updates are off. A hit on the target box calls OnDetectFuc but does
    /// not skip the block test. On a block hit, non-hero shots simply close, while hero shots call
    /// OnDetectFuc.
    /// </summary>
    protected virtual void DetectCheck()
    {
        if (m_bDataUpdate == false) return;

        if (m_BoxCollider != null)
        {
            if (m_BoxCollider.bounds.Contains(m_gActor.transform.position))
            {                
                this.OnDetectFuc(m_gActor.transform.position , m_vDir);
            }
        }

        float fLength = Vector3.Distance(m_vStart, m_gActor.transform.position);
        if (fLength < 3.0f)
        {
            return;
        }

        if (this.IsDetectFuc(m_gActor.transform.position, m_Hero, true, m_kWeaponData))
        {
            if (m_Hero == false)
            {
                Close();
                return;
            }
            this.OnDetectFuc(m_gActor.transform.position , m_vDir);
        }
    }
    void Update()
    {
        // Within the wait window the shot neither runs nor tests hits.
        if(Time.time - m_fStartTime <= m_fWaitTime)
        {
            return;
        }
        if (m_gActor == null) return;
        // Shots with m_bBomb set skip both the distance limit and the lifetime expiry.
        if (m_bBomb == false)
        {
            float fDist = Vector3.Distance(m_vStart, m_gActor.transform.position);
            // For example, a shot that starts at (0,0,0) and reaches (0,0,111) is 111 units away.
            // It closes, and a hero owner's CWShipManager records a detect error.
            if (fDist > 110.0f)
            {
                m_bDetected = false;
                Close();
                if (m_Hero == true && m_gOwner != null)
                {
                    CWShipManager kManager = m_gOwner.GetComponent<CWShipManager>();
                    if (kManager != null)
                    {
                        kManager.AddDetectErrorMessage();
                    }
                }
                return;
            }
        }
        if (m_bBomb == false)
        {
            // A lifetime of zero or less turns expiry off.
            if (m_fLifeTime > 0 && Time.time - m_fStartTime > m_fLifeTime)
            {
                m_bDetected = false;
                Close();
                if (m_Hero == true && m_gOwner != null)
                {
                    CWShipManager kManager = m_gOwner.GetComponent<CWShipManager>();
                    if (kManager != null)
                    {
                        kManager.AddDetectErrorMessage();
                    }
                }
                return;
            }
        }
        // Run comes before DetectCheck, so the hit test sees this frame's movement.
        this.Run();
        DetectCheck();
    }
}
