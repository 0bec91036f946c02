/*
 * Configures a turret's CWWeapon from native turret and weapon tables looked up by name, then
 * fires it at a target on request. Begin stores the settings, Init runs StartTurret to build the
 * weapon, and AttackFuc later relies on the actor, flag and speed rate that StartTurret sets, so
 * Begin must precede Init and Init must precede any attack.
 */
using UnityEngine;
using System.Runtime.InteropServices;
using CyraLio;

public class CWTurret : CWBehaviour
{
    public string TurretName; // 이름으로 저장
    public int m_nLevel = 1;
    public bool m_bBackDir = false;

    public bool m_bNoCheckAttack = false;   // 공격초기화
    public bool m_bUseRotateflag = false;
    public GameObject m_ShootDummy;
    public string m_szDummy;
    public GameObject m_gActor;
    public float m_fRotateSpeed = 0.0f;
    private float m_fSpeedRate = 0.0f;

    public CWBlockBuild m_gParent;

    private CWStruct.STRUCTCCWTurret m_kTurretData = new CWStruct.STRUCTCCWTurret();

    [DllImport( "CWExport", EntryPoint = "CBGetTurretDamage" )]
    static extern int CBGetTurretDamage( int nLevel );
    [DllImport( "CWExport", EntryPoint = "CBGetTurretListDatabyName" )]
    static extern int CBGetTurretListDatabyName( [In, MarshalAs( UnmanagedType.LPStr )] string szName, ref CWStruct.STRUCTCCWTurret kData );
    [DllImport( "CWExport", EntryPoint = "CBGetWeaponData" )]
    static extern void CBGetWeaponData( int nID, ref CWStruct.STRUCTCCWWeapon kData );


    /// <summary>
    /// A nonzero rotate speed turns rotation on; zero only clears the flag and leaves the stored
    /// speed unchanged.
    /// </summary>
    public void Begin( CWBlockBuild gParent, string szTurret, float fRotateSpeed, int level, bool bBackDir )
    {
        m_gParent = gParent;
        TurretName = szTurret;
        if ( fRotateSpeed != 0 )
        {
            m_bUseRotateflag = true;
            m_fRotateSpeed = fRotateSpeed;
        }
        else
        {
            m_bUseRotateflag = false;
        }
        m_nLevel = level;
        m_bBackDir = bBackDir;
    }

    protected override void Init()
    {
        StartTurret();
        base.Init();
    }

    private bool StartTurret()
    {
        if ( TurretName == null )
            return false;
        if ( TurretName.Length == 0 )
            return false;


        if ( TurretName == "Turret_AIR" )
        {
            Debug.Log( string.Empty );
        }



        // A zero return from the lookup counts as success, but no weapon is configured here, and
        // m_gActor stays unset for later attacks.
        if ( CBGetTurretListDatabyName( TurretName, ref m_kTurretData ) == 0 )
            return true;

        CWWeapon pWeapon = gameObject.GetComponent<CWWeapon>();
        if ( pWeapon == null )
        {
            pWeapon = gameObject.AddComponent<CWWeapon>();
        }

        pWeapon.m_nLevel = m_nLevel;
        pWeapon.m_nDetectType = GameValues.DETECTTYPE.HERO_;
        // Fills the weapon data from the turret's weapon id; the damage write below must come
        // after this, or the table value would replace the level-based damage.
        CBGetWeaponData( m_kTurretData.m_nWeapon, ref pWeapon.m_kWeaponData );
        if ( m_ShootDummy != null )
        {
            pWeapon.m_Dummy = m_ShootDummy;
        }
        else
        {
            pWeapon.m_szDummy = m_szDummy;
        }
        if ( m_kTurretData.m_nNocheck == 0 )
        {
            m_bNoCheckAttack = false;
        }
        else
        {
            m_bNoCheckAttack = true;
        }
        pWeapon.m_kWeaponData.m_nDamage = CBGetTurretDamage( m_nLevel );
        m_gActor = gameObject;

        // Level rate at the turret's position scaled by 1.8; copied onto the weapon after each
        // successful shot.
        m_fSpeedRate = CWGame.LevelRate( transform.position ) * 1.8f;

        return this.OnceRun();
    }

    public void SetEnemy( GameObject gEnemy )
    {
        
    }	

    public void AIAttack()
    {
        
    }	
    
    public bool AttackFuc( GameObject gEnemy )
    {  
        Vector3 vClassDir = transform.forward;

        BoxCollider vHeroBox = gEnemy.GetComponent<BoxCollider>();
        if ( vHeroBox == null )
        {
            vHeroBox = gEnemy.GetComponentInChildren<BoxCollider>();
        }

        CWWeapon pWeapon = this.GetComponent<CWWeapon>();
        if ( pWeapon == null )
        {
            Debug.Log( "Weapon not found!" );
            return false;
        }

        if ( m_bNoCheckAttack == true )
        {
            // No-check mode aims at a fixed point 100 units along the turret's forward axis with
            // zero target speed, rather than at the enemy's position.
            Vector3 vcDir = m_gActor.transform.position + vClassDir * 100.0f;
            if ( !pWeapon.ShootFuc( true, true, m_gActor, vcDir, gEnemy.transform, 0, Vector3.zero, true, vClassDir, vHeroBox, false ) )
            {
                return false;
            }
        }
        else
        {
            // Normal mode aims at the enemy's position and passes the global hero speed and
            // direction.
            if ( !pWeapon.ShootFuc( true, true, m_gActor, gEnemy.transform.position, gEnemy.transform, GameValues.g_fHeroSpeed, GameValues.g_vHeroDir, false, vClassDir, vHeroBox, false ) )
            {
                return false;
            }
        }

        pWeapon.m_fSpeedRate = m_fSpeedRate;
	
        // Adds a CWHitMove on the first successful attack, then starts it along the turret's
        // forward direction on every successful shot.
        CWHitMove pHitmove = m_gActor.GetComponent(typeof(CWHitMove)) as CWHitMove;
        if ( pHitmove == null)
        {
            pHitmove = m_gActor.AddComponent(typeof(CWHitMove)) as CWHitMove;
        }
        pHitmove.HitBegin(vClassDir, true);

        return true;
    }
}
