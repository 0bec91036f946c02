/*
 * Defines a block-built structure that can act as a turret and keeps its HP, events and ownership
 * in step with the native CWExport library, plus a helper that breaks a build into flying blocks.
 * StartFuc registers the instance in a static registry keyed by an AI number, which the native
 * library computes from its truncated x/z position. The static entry points use that number to
 * route enemy, attack and hit events to the instance. SetAI configures the CWAICtrl and level
 * data, and Init starts a coroutine that keeps the build invulnerable for two seconds and then
 * ticks every 0.2 s. Every hit ends in HitDmageSub, which lowers HP, caches it per AI number,
 * reports to the native side and, at zero HP, grants rewards and tears the build down. CWBuildBoom
 * loads block positions for a build ID, picks which blocks to remove and spawns up to 300 debris
 * objects that Begin activates.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Runtime.InteropServices;
/// <summary>
/// A placed build whose HP can be read by the static CWObject-style API and whose child CWTurret
/// components fire under a CWAICtrl when the build is a turret.
/// </summary>
public class CWBlockBuild : CWObject
{
    // 빌드 타입
    public enum BUILDTYPE
    {
        NORMAL, DEFANCE, CENTER
    }
    /// <summary>
    /// When true, Init neither sets invulnerability nor starts RunCoroutine, so no stars, damage
    /// numbers or per-tick checks run.
    /// </summary>
    public static bool g_bEditMode = false;
    
    /// <summary>
    /// When true, Run only calls ActorMoveRun instead of the full AI. It is set on destruction and
    /// by OwnerFuction when the hero is far away or another client owns this AI.
    /// </summary>
    public bool m_bAiStop = false;
    //////////////////////////////////////////////////////////////////////////
    // 기본 정보
    public int m_nBuildID = 0;
    public List<GameObject> m_lStar = new List<GameObject>();
    /// <summary>
    /// Passed together with the start and sell coordinates to the native per-build calls such as
    /// CBDeleteTurret.
    /// </summary>
    public long m_nBuildNumber = 0;
    /// <summary>
    /// Key into g_mkTurret and g_mkTurretHP, taken from CBGetAINumber of the truncated position. A
    /// value of 0 is treated as unassigned: OnDestroy only deregisters when it is above 0, and
    /// SetEnemyFuc ignores calls while it is 0.
    /// </summary>
    public int m_nAINumber = 0;
    public int m_nStartX = 0, m_nStartZ = 0;
    /// <summary>
    /// Sent as the n32x/n32z arguments of the native build calls.
    /// </summary>
    public int m_nSellX = 0, m_nSellZ = 0;
    public int m_nLevel = 0;
    public BUILDTYPE m_nType = BUILDTYPE.NORMAL;
    public bool m_bRenderMesh = true;

    // 타입이 디펜스이면 여기 있는 정보를 이용한다.
    public GameObject m_gExplore = null;
    /// <summary>
    /// HitDamage ignores every hit while this is null, and its position is where the hit explosion
    /// effect appears.
    /// </summary>
    public GameObject m_gHitDummy = null;
    /// <summary>
    /// Name looked up through CBGetTurretListDatabyName in SetAI; if the lookup returns 0, the AI
    /// is never configured.
    /// </summary>
    public string m_szTurret = "";
    public Vector3 m_vScale = new Vector3(1f, 1f, 1f);
    public float m_fRotateSpeed = 0f;
    public AudioClip m_HitSound = null;
    public AudioClip m_BoomSound = null;
    public GameObject m_gSmoke = null;
  
    /// <summary>
    /// The initial 12 is replaced by SetLevelData, SetEnemy, SetAI or OwnerFuction. Once it reaches
    /// 0, HitDamage and HitDmageSub ignore all further damage.
    /// </summary>
    private int m_nNowHP = 12;
    public bool m_bBackDir = false;
    public int m_nMaxHP = 0;
    /// <summary>
    /// Remaining HP per AI number, kept after the instance is destroyed. SetAI reads it so that a
    /// rebuilt turret resumes its HP or, at 0, removes itself. It is neither read nor written on
    /// dungeon maps.
    /// </summary>
    private static Dictionary<int, int> g_mkTurretHP = new Dictionary<int, int>();
    

    public GameObject m_gActor = null; // s_OtherRotateActor를 주로 사용하려고 했으나 이거 변경하려면 수정이 많이 수반되서, 일단 껍데기를 하나 만들었다.
    private bool m_bRotflag = false;

    private CWAICtrl m_AiCtrl = new CWAICtrl();
    /// <summary>
    /// Current star visibility, so ViewStar only creates or hides stars when the requested state
    /// changes.
    /// </summary>
    private bool m_bStarflag = false;
    private bool m_bWarStart = false; // 공격이 시작이 되면 별을 보여주지 않는다.

    /// <summary>
    /// Set to m_nLevel / 5 + 1. Each ten becomes one big star and the remainder small stars, and a
    /// hero kill grants ten energy per star.
    /// </summary>
    public int m_nStarCnt = 0;
    public int m_nExp = 0;
    /// <summary>
    /// Cleared on destruction so that a later ViewStar(true) creates no stars.
    /// </summary>
    public bool m_bShowFlag = true;

    private Mesh m_mMesh = null;

    public string m_szName;

    /// <summary>
    /// Child named "barpos", cached in OnceRun. It is shown in Init, used as the anchor for damage
    /// numbers and destroyed when the build dies.
    /// </summary>
    private GameObject m_gBar = null;
    /// <summary>
    /// Damage collected between RunFuction ticks, so several hits inside 0.2 s show as one number.
    /// </summary>
    private int m_nHitDamage = 0;
    /// <summary>
    /// Enemy id chosen by SetEnemyFuc and sent with every later CBAIEvent.
    /// </summary>
    private int m_nEmemyID = 0;

    // 하드웨어 친화적인것!
    public float m_fHeroDist = 0f;

    // 이놈은 클론이다. 실제 필드에 나와서 사용하지 않고 수치 계산만 할때 사용된다.
    public bool m_bCloneObject = false;

    /// <summary>
    /// Recorded at the end of StartFuc and handed to CWBuildBoomManager.Begin when the build is
    /// destroyed.
    /// </summary>
    Vector3 m_vStartPos = Vector3.zero;
    /// <summary>
    /// Recursively tints every renderer below tt and optionally replaces its main texture. The
    /// child named "barpos" and its whole subtree are skipped, so the bar and star anchor keep
    /// their look. Reading Renderer.material gives each renderer its own material instance.
    /// </summary>
    public void SetMaterialChild(Transform tt, Color nColor, Texture kTexture)
    {
        Renderer rr = tt.GetComponent<Renderer>();
        if (rr != null)
        {
            rr.material.color = nColor;
            if (kTexture != null)
            {
                rr.material.mainTexture = kTexture;
            }
        }
        for (int i = 0; i < tt.childCount; i++)
        {
            if (tt.GetChild(i).name == "barpos")
            {
                continue;
            }

            SetMaterialChild(tt.GetChild(i), nColor, kTexture);
        }
    }
    /// <summary>
    /// Chooses the terrain texture by level band: levels up to 5 use texture 0, levels 6 to 12 use
    /// texture 1, and higher levels use texture 2 with a light blue tint. For example, level 10
    /// gets texture 1 in white.
    /// </summary>
    private void SetTexture()
    {
        if (m_nLevel <= 5)
        {
            Texture2D tt = CWPrefabList.GetTerrinTex(0);
            SetMaterialChild(transform, Color.white, tt);
        }
        else if (m_nLevel > 5 && m_nLevel <= 12)
        {
            Texture2D tt = CWPrefabList.GetTerrinTex(1);
            SetMaterialChild(transform, Color.white, tt);
        }
        else
        {
            Texture2D tt = CWPrefabList.GetTerrinTex(2);
            SetMaterialChild(transform, new Color(0.7f, 0.9f, 1f), tt);
        }
    }

    /// <summary>
    /// Negative HP is stored as 0, so an overkill still marks the AI number as destroyed for
    /// GetTurretHP.
    /// </summary>
    static void SetTurretHP(int nAiNumber, int hp)
    {
        if (GameValues.g_bDungeonmap)
        {
            return;
        }


        if (hp < 0)
        {
            hp = 0;
        }
        if (g_mkTurretHP.ContainsKey(nAiNumber))
        {
            g_mkTurretHP[nAiNumber] = hp;
        }
        else
        {
            g_mkTurretHP.Add(nAiNumber, hp);
        }
    }

    /// <summary>
    /// Returns -1 for "unknown" (a dungeon map or no entry yet), which SetAI keeps apart from 0
    /// (destroyed) and positive HP (resume).
    /// </summary>
    static int GetTurretHP(int nAiNumber)
    {
        if (GameValues.g_bDungeonmap)
        {
            return -1;
        }
        if (g_mkTurretHP.ContainsKey(nAiNumber))
        {
            return g_mkTurretHP[nAiNumber];
        }
        return -1;
    }
    
    /// <summary>
    /// Live builds by AI number. AddTurret rejects duplicates, and OnDestroy and DelTurret remove
    /// entries.
    /// </summary>
    static Dictionary<int, CWBlockBuild> g_mkTurret = new Dictionary<int, CWBlockBuild>();
    /// <summary>
    /// Returns the registered build nearest to the hero by CWGame.GetHeroDist, or null when the
    /// registry is empty. Because the test is &gt;=, an equal distance goes to the entry iterated
    /// later.
    /// </summary>
    public static CWBlockBuild GetTargetTurret()
    {
        float dist=0f;
        CWBlockBuild tu = null;
        foreach (KeyValuePair<int, CWBlockBuild> pt in g_mkTurret)
        {
            float dd = CWGame.GetHeroDist(pt.Value.gameObject);
            if (dist == 0f || dist >= dd)
            {
                dist = dd;
                tu = pt.Value;
            }
        }
        return tu;
    }
    public static void ClearTurret()
    {
        g_mkTurret.Clear();
    }
    public static void DelTurret(int nAiNumber)
    {
        if (g_mkTurret.ContainsKey(nAiNumber))
        {
            g_mkTurret.Remove(nAiNumber);
        }
    }
    /// <summary>
    /// Truncates the position to whole x/z, maps it to an AI number through the native library and
    /// reports whether a build is registered under it.
    /// </summary>
    public static bool FindTurret(Vector3 vPos)
    {
        int x = (int)vPos.x;
        int z = (int)vPos.z;
        int nAINumber = CBGetAINumber(x, z);
        if (!g_mkTurret.ContainsKey(nAINumber))
        {
            return false;
        }
        return true;
    }
    
    
    /// <summary>
    /// The first registration for an AI number wins: a duplicate returns false and leaves the
    /// existing entry. An inactive object is logged but still registered.
    /// </summary>
    public static bool AddTurret(int x, int z, CWBlockBuild gTurret)
    {
        if (!gTurret.gameObject.activeSelf)
        {
            Debug.LogError("???????");
        }
        int nAINumber = CBGetAINumber(x, z);
        if (!g_mkTurret.ContainsKey(nAINumber))
        {
            g_mkTurret.Add(nAINumber, gTurret);
        }
        else
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// nHP is a percentage. Numbers that are not registered are silently ignored, as in AIAttack
    /// and HitTurret below.
    /// </summary>
    public static void SetAIEnemy(GameObject gTarget, int nAinumber, int nHP)
    {
        if (!g_mkTurret.ContainsKey(nAinumber))
        {
            return;
        }
        g_mkTurret[nAinumber].SetEnemy(gTarget, nHP);
    }
    public static void AIAttack(int nAinumber)
    {
        if (!g_mkTurret.ContainsKey(nAinumber))
        {
            return;
        }
        g_mkTurret[nAinumber].AIAttack();
    }
    /// <summary>
    /// Unlike HitDamage, this path does not call CBUserHitTurret, so the hit is applied locally
    /// without being reported back to the native side.
    /// </summary>
    public static void HitTurret(GameObject gHiter, int nAinumber, int nDamage)
    {
        
        if (!g_mkTurret.ContainsKey(nAinumber))
        {
            return;
        }
        g_mkTurret[nAinumber].HitTurret(gHiter, nDamage);
    }


    public override int GetHP()
    {
        return m_nNowHP;
    }
    public override int GetMaxHP()
    {
        return m_nMaxHP;
    }

    /// <summary>
    /// GetHeroDist is compared with the square of the manager's maximum distance. For example, a
    /// maximum of 50 fails once GetHeroDist exceeds 2500.
    /// </summary>
    public bool CheckDist()
    {
        float fMaxDist = CWTurretManager.GetMaxDist();
        float fHeroDist = CWGame.GetHeroDist(this.gameObject);
        if (fHeroDist > fMaxDist * fMaxDist)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Native CWExport entry points. Strings are marshalled as ANSI LPStr, and the buffer and
    /// struct arguments are passed by ref.
    /// </summary>
    [DllImport("CWExport")]
    static extern void CBDebugPrint([MarshalAs(UnmanagedType.LPStr), In] string szName);
    [DllImport("CWExport")]
    static extern int CBGetClientID();
    [DllImport("CWExport")]
    static extern int CBGetAIHP(int nAiNumber);
    [DllImport("CWExport")]
    static extern void CBUserHitTurret(int nTurret, int nDamage);
    [DllImport("CWExport")]
    static extern void CBAIEvent(int nAiNumber, int nType, int nEnemyID, int nHP);
    [DllImport("CWExport")]
    static extern int CBGetTurretListDatabyName([MarshalAs(UnmanagedType.LPStr), In] string szName, ref CWStruct.STRUCTCCWTurret kData);
    [DllImport("CWExport")]
    static extern void CBDeleteTurret(int nStartX, int nStartZ, int n32x, int n32z, long nBuildNumber);
    [DllImport("CWExport")]
    static extern int CBGetBuildStarCount(int nStartX, int nStartZ, int n32x, int n32z, long nBuildNumber);
    [DllImport("CWExport")]
    static extern int CBBuildModeDamage(int nStartX, int nStartZ, int n32x, int n32z, long nBuildNumber, int nDamage);
    [DllImport("CWExport")]
    static extern int CBGetBuildModelHP(int nStartX, int nStartZ, int n32x, int n32z, long nBuildNumber);
    [DllImport("CWExport")]
    static extern int CBGetBuildModelMaxHP(int nStartX, int nStartZ, int n32x, int n32z, long nBuildNumber);
    /////////////////
    [DllImport("CWExport")]
    static extern int CBGetBlocklistVertexCount();
    [DllImport("CWExport")]
    static extern int CBGetBlocklistIndexCount();
    [DllImport("CWExport")]
    static extern void CBGetBlocklistSize(ref Vector3 vSize);
    [DllImport("CWExport")]
    static extern void CBGetBlocklistMeshBuffer(ref Vector3[] vv, ref Vector2[] uv, ref int[] nIndex, ref Color[] color);
    [DllImport("CWExport")]
    static extern void CBBlocklistMakeMesh([MarshalAs(UnmanagedType.LPStr), In] string szName, [MarshalAs(UnmanagedType.LPStr), In] string szParent, int nLevel);
    /////////////////
    [DllImport("CWExport")]
    static extern int CBAICheck(int x, int z, int nHP);
    [DllImport("CWExport")]
    static extern int CBGetAIOwner(int nAiNumber);
    [DllImport("CWExport")]
    static extern void CBAIOwnerReg(int x, int z, int hp);
    [DllImport("CWExport")]
    static extern void CBAIOwnerDelete(int x, int z);
    [DllImport("CWExport")]
    static extern int CBGetAINumber(int x, int z);

    [DllImport("CWExport")]
    static extern int CBGetTurretHP(int nLevel);

    [DllImport("CWExport")]
    static extern int CBGetTurretExp(int nLevel);

   
    
    

    /// <summary>
    /// Empty close callback handed to AddBombExplosionbyDestory when the build dies.
    /// </summary>
    void CloseBoombFuc(GameObject gActor)
    {
    }
    /// <summary>
    /// Passes a null owner, so HitDmageSub counts no hero hit and a kill from here grants no
    /// rewards.
    /// </summary>
    public void HitTurret(GameObject gHitter, int nDamage)
    {
        HitDmageSub(null, gHitter, transform.position, nDamage, 0);
    }
    /// <summary>
    /// Fires every child CWTurret at the enemy the AI controller currently holds.
    /// </summary>
    public void AIAttack()
    {
        CWTurret[] csTurret = GetComponentsInChildren<CWTurret>();
        foreach (CWTurret ct in csTurret)
        {
            ct.AttackFuc(m_AiCtrl.m_Enemy);
        }
    }
    /// <summary>
    /// nHp is a percentage. The multiplication comes first in integer math, so a maximum of 400
    /// with 25 gives 100 HP; the bar gets 0.25.
    /// </summary>
    public void SetEnemy(GameObject gTarget, int nHp)
    {
        m_nNowHP = m_nMaxHP * nHp / 100;
        if (m_csProgressBar == null)
        {
            m_csProgressBar = GetComponentInChildren<CWProgressBar>();
        }
        if (m_csProgressBar != null)
        {
            m_csProgressBar.m_fRate = nHp / 100f;
            if (m_csProgressBar.m_fRate == 0f)
            {
                Debug.Log("????");
            }
        }
        m_AiCtrl.SetEnemy(gTarget);
    }
    /// <summary>
    /// Shared damage path. Invulnerability and the dead check come first, then the hit effect.
    /// Every child turret is then retargeted to the hero, HP is lowered and cached, and the code
    /// takes either the death branch or the damage branch.
    /// </summary>
    private void HitDmageSub(GameObject gOwner, GameObject gHitter, Vector3 vPos, int nDamage, int nRange)
    {
        
        // 무적 모드.
        if (m_bMusuk)
        {
            return;
        }
        if (m_nNowHP == 0)
        {
            return;
        }

        bool bHeroHit = false;
        if (gOwner)
        {
            CWShipManager ggg = gOwner.GetComponent<CWShipManager>();
            if (ggg == CWGame.m_ShipManager)
            {
                bHeroHit = true;
            }
        }
        // The effect plays before the m_nMaxHP check, so a build with zero maximum HP still shows
        // hits but never loses HP.
        BombEffectList.Show(m_gExplore.name, m_gHitDummy.transform.position, null);


        if (m_nMaxHP == 0)
        {
            return;
        }
        // Retargets to the hero on every hit, whoever the hitter was.
        CWTurret[] csTurret = GetComponentsInChildren<CWTurret>();
        foreach (CWTurret ct in csTurret)
        {
            ct.SetEnemy(CWGame.g_gHero);
        }

        m_nHitDamage += nDamage;
        m_nNowHP -= nDamage;
        // Caches the new HP so that a rebuild through SetAI resumes from it; a negative value is
        // stored as 0.
        SetTurretHP(m_nAINumber, m_nNowHP);

        // Achievement counts, kill counters, experience and energy are granted only when the
        // owner's CWShipManager is the game's own ship manager.
        if (m_nNowHP <= 0)
        {
            if (bHeroHit)
            {
                if (m_nBuildID == 9025)
                {
                    CWSingleton<CWAchievement>.GetInstance.CountAdd(CWAchievement.TYPE.DESTROY_DAEGONG);
                }
                if (m_nBuildID == 8827)
                {
                    CWSingleton<CWAchievement>.GetInstance.CountAdd(CWAchievement.TYPE.DESTROY_TREETURRET);
                }
                ++GameValues.g_nKillEnemy;
                ++GameValues.g_nAllKillEnemy;
            }
            Destroy(m_gBar);
            // Forcing exactly 0 makes both HitDamage and HitDmageSub return early for any later
            // hit.
            m_nNowHP = 0;
            
            DeleteViewStar();
            m_bShowFlag = false;
            if (bHeroHit)
            {
                ShipMainUI.MoveStar();
                CWGame.AddExp(m_nExp);
                // Energy is ten per star, so a build with 3 stars gives 30.
                CWGame.AddEnergy(m_nStarCnt*10, 0);
            }
            CyraLio.CWLib.AddBombExplosionbyDestory(gameObject, new CWExplosion.DgCloseEvent(CloseBoombFuc), 0.5f, 1f);
            CyraLio.CWLib.PlaySound(m_BoomSound, gameObject);
            // 터미널 발판.
            if (m_nBuildID != 8827)
            {
                CBDeleteTurret(m_nStartX, m_nStartZ, m_nSellX, m_nSellZ, m_nBuildNumber);
            }
        
            // Reports destruction with 0 percent, stops the AI and removes the build through the
            // turret manager. It then starts the breakup at the start position and stops
            // coroutines, which ends the RunCoroutine loop.
            CBAIEvent(m_nAINumber, (int)CWAICtrl.AIEvent.DESTORY, m_nEmemyID, 0);
            m_bAiStop = true;
            CWTurretManager.DeleteTurret(gameObject.name);

            CWSingleton<CWBuildBoomManager>.GetInstance.Begin(m_nBuildID, m_vStartPos);
            StopAllCoroutines();
        }
        else
        {
            // The percentage is truncated by integer division: 150 HP left of 400 is reported as
            // 37.
            CBAIEvent(m_nAINumber, (int)CWAICtrl.AIEvent.DAMAGE, m_nEmemyID, ((m_nNowHP*100)/m_nMaxHP));
            base.HitDamage(gOwner, gHitter, vPos, nDamage, nRange);
            CyraLio.CWLib.PlaySound(m_HitSound, gameObject);
            m_bWarStart = true;
        }
        
    }
    /// <summary>
    /// Main hit entry point. It reports the raw damage to the native library before applying it
    /// locally, and ignores hits when there is no hit dummy or HP is already 0.
    /// </summary>
    public override void HitDamage(GameObject gOwner, GameObject gHitter, Vector3 vPos, int nDamage, int nRange)
    {
        if (m_gHitDummy == null)
        {
            return;
        }
        if (m_nNowHP == 0)
        {
            return;
        }
        CBUserHitTurret(m_nAINumber, nDamage);
        HitDmageSub(gOwner, gHitter, vPos, nDamage, nRange);
        
    }

    /// <summary>
    /// CENTER builds expose no actor. Other types return what SetAI assigned, which is null until
    /// SetAI runs.
    /// </summary>
    public GameObject GetActor()
    {
        if (m_nType == BUILDTYPE.CENTER)
        {
            return null;
        }
        return m_gActor;
    }

    /// <summary>
    /// Clones skip the base setup and report success straight away; all other builds first cache
    /// the "barpos" child.
    /// </summary>
    public override bool OnceRun()
    {
        if (m_bCloneObject)
        {
            return true;
        }
        m_gBar = CyraLio.CWLib.FindChild(this.gameObject, "barpos");
        return base.OnceRun();
    }
    /// <summary>
    /// Lays the stars out in a centred row 4 units apart and 3 units above "barpos", small stars
    /// first. For example, 13 stars give 3 small and 1 big, cnt is 4 and the offsets are -6, -2, 2
    /// and 6.
    /// </summary>
    private void CreateStar()
    {
        if (!m_bShowFlag)
        {
            return;
        }
        if (m_nStarCnt > 0)
        {
            GameObject gPos = CyraLio.CWLib.FindChild(this.gameObject, "barpos");
            if (gPos == null)
            {
                return;
            }
            float ww = 4f;
            int nStarcnt = m_nStarCnt % 10;
            int nBigStarcnt = m_nStarCnt / 10;

            int cnt = nStarcnt + nBigStarcnt ;
            float zero = (cnt - 1) / 2.0f;
            float gab = -zero * ww;
            for (int i = 0; i < nStarcnt; i++)
            {
                GameObject ggg = CWPrefabList.GetGameObject("BuildStar3D");
                if (ggg == null)
                {
                    Debug.Log("star error!!");
                    break;
                }
                ggg.transform.position = new Vector3(gPos.transform.position.x + gab, gPos.transform.position.y + 3f, gPos.transform.position.z);
                gab += ww;
                m_lStar.Add(ggg);
            }
            for (int i = 0; i < nBigStarcnt; i++)
            {
                GameObject ggg = CWPrefabList.GetGameObject("BuildBigStar3D");
                if (ggg == null)
                {
                    Debug.Log("star error!!");
                    break;
                }
                ggg.transform.position = new Vector3(gPos.transform.position.x + gab, gPos.transform.position.y + 3f, gPos.transform.position.z);
                gab += ww;
                m_lStar.Add(ggg);
            }
        }
    }
    /// <summary>
    /// Deactivates each star still alive (destroyed ones test false) and clears the list.
    /// </summary>
    private void DeleteViewStar()
    {
        foreach (GameObject gg in m_lStar)
        {
            if (gg)
            {
                gg.SetActive(false);
            }
		
        }
        m_lStar.Clear();
    }
    private void DeleteStar()
    {
        foreach (GameObject gg in m_lStar)
        {
            CWPrefabList.HideObject(gg);
        }
        m_lStar.Clear();
    }
    /// <summary>
    /// Shows stars by creating them and hides them by deactivating them, acting only when the state
    /// changes.
    /// </summary>
    private void ViewStar(bool flag)
    {
        if (m_bStarflag == flag)
        {
            return;
        }
        m_bStarflag = flag;
        if (m_bStarflag)
        {
            CreateStar();
        }
        else
        {
            DeleteViewStar();
        }
    }

    /// <summary>
    /// Does nothing unless the object is active in the hierarchy, so an inactive build is never
    /// registered or counted. It also applies the configured scale, fills the bar, derives the AI
    /// number and increments the global enemy count.
    /// </summary>
    public void StartFuc()
    {
        if (!gameObject.activeSelf)
        {
            return;
        }
        if (!gameObject.activeInHierarchy)
        {
            return;
        }
        this.transform.localScale = m_vScale;
        m_csProgressBar = GetComponentInChildren<CWProgressBar>();
        if (m_csProgressBar != null)
        {
            m_csProgressBar.m_fRate = 1f;
        }
        int x, z;
        x = (int)this.transform.position.x;
        z = (int)this.transform.position.z;
        m_nAINumber = CWBlockBuild.CBGetAINumber(x, z);
        ++GameValues.g_nEnemyCount;
        // The result is ignored, so a second build on the same AI number still counts as an enemy
        // but receives no routed events.
        AddTurret(x, z, this);
        m_bAiStop = false;

        if (GameValues.g_bDungeonmap)
        {
            float dist = Vector3.Distance(Vector3.zero, transform.position);
            if (dist > 512f)
            {
                // On dungeon maps a build more than 512 units from the origin is only logged here;
                // RunFuction later destroys it.
                Debug.LogError("dist error! " + dist.ToString());
            }
        }
        m_vStartPos = this.transform.position;
    }
    /// <summary>
    /// Enemy callback for the AI controller. The hero maps to this client's id, and any other
    /// target maps to its id from the user manager. The result is then sent as an ATTCK event with
    /// the HP percentage.
    /// </summary>
    private void SetEnemyFuc(GameObject gEnemy)
    {
        if (m_nAINumber == 0)
        {
            return;
        }
        int nid = 0;
        if (gEnemy == CWGame.g_gHero)
        {
            nid = CWGame.m_ShipManager.m_nClientID;
        }
        else if (CWSingleton<CWUserManager>.GetInstance != null)
        {
            nid = CWSingleton<CWUserManager>.GetInstance.GetUserID(gEnemy);
        }
        m_nEmemyID = nid;
        CBAIEvent(m_nAINumber, (int)CWAICtrl.AIEvent.ATTCK, nid, ((m_nNowHP*100)/m_nMaxHP));
    }
    /// <summary>
    /// Attack callback for the AI controller. It sends an EVENT with the current HP percentage,
    /// then fires every child turret at gEnemy, and returns true in every case.
    /// </summary>
    private bool AttackFuc(GameObject gEnemy)
    {
        //<param name="type">0 전투 시작, 1 계속 전투, 2 파괴 됨</param>
        if (m_nAINumber == 0)
        {
            Debug.LogError("");
        }
        CBAIEvent(m_nAINumber, (int)CWAICtrl.AIEvent.EVENT, m_nEmemyID, ((m_nNowHP*100)/m_nMaxHP));
        CWTurret[] csTurret = GetComponentsInChildren<CWTurret>();
        foreach (CWTurret ct in csTurret)
        {
            ct.AttackFuc(gEnemy);
        }
        return true;
    }
    private void SetLevelData()
    {
        // Maximum HP comes from the native table using the level as it is before any tutorial
        // override.
        m_nMaxHP = CBGetTurretHP(m_nLevel);

        // 작살캠페인
        if (CWTutoMap.g_bFlag)
        {
            m_nLevel = 10;
            m_nMaxHP *= 50;
            m_nNowHP = m_nMaxHP;
            SetTexture();
            m_nExp = CBGetTurretExp(m_nLevel);
            m_nStarCnt = (m_nLevel / 5) + 1;

            m_nLevel = 1;
            return;
        }
        // Outside the tutorial, HP starts full and experience, stars and texture follow the real
        // level; level 7, for instance, gives 2 stars.
        m_nNowHP = m_nMaxHP;
        
        m_nExp = CBGetTurretExp(m_nLevel);
        m_nStarCnt =  (m_nLevel / 5)+1;
        SetTexture();
        return;
        
    }
    public void SetAI(float fRotateSpeed, bool bBackDir)
    {
        // 터렛하고 UFO 통합해서 사용한다.
        // 공격 방식은 동일하다.
        int nHP = GetTurretHP(m_nAINumber);
        // A cached 0 means the build was already destroyed, so it is removed before any AI is
        // configured.
        if (nHP == 0)
        {
            CWTurretManager.DeleteTurret(gameObject.name);
            return;
        }
        CWStruct.STRUCTCCWTurret kData = new CWStruct.STRUCTCCWTurret();
        if (CBGetTurretListDatabyName(m_szTurret, ref kData) == 0)
        {
            return;
        }

        bool bRotate;
        // Rotation is enabled only for a nonzero speed; otherwise m_fRotateSpeed keeps its
        // inspector value.
        if (fRotateSpeed == 0f)
        {
            bRotate = false;
        }
        else
        {
            bRotate = true;
            m_fRotateSpeed = fRotateSpeed;
        }
        bool bNoCheck;
        if (kData.m_nNocheck == 0)
        {
            bNoCheck = false;
        }
        else
        {
            bNoCheck = true;
        }
        m_bBackDir = bBackDir;
        m_AiCtrl.m_nAIType = CWAICtrl.AITYPE.TURRET;
        m_AiCtrl.m_RotateActor = this.gameObject;
        m_gActor = gameObject;

        // Starts the controller on this object with the "Hero" target and the sight, think time,
        // limit angle and near sight from the native turret data.
        m_AiCtrl.Begin(m_gActor, "Hero", bRotate, kData.m_nSight, new CWAICtrl.CallBack_AttackFuc(AttackFuc), null,
            false,
            kData.m_fThinktime,
            kData.m_nLimitangle,
            kData.m_nNearsight,
            0,
            0,
            m_fRotateSpeed);
        m_AiCtrl.cbfuc_SetEnemy = new CWAICtrl.CallBack_SetEnemy(SetEnemyFuc);
        m_AiCtrl.m_bBackDir = m_bBackDir;
        m_AiCtrl.m_bNoCheckAttack = bNoCheck;
        // SetLevelData resets HP to the maximum, so the cached HP has to be applied after it. A -1
        // from GetTurretHP leaves the build at full HP.
        SetLevelData();
        if (nHP > 0)
        {
            m_nNowHP = nHP;
        }
    }

    /// <summary>
    /// Outside edit mode, the build starts invulnerable and RunCoroutine clears that after two
    /// seconds.
    /// </summary>
    protected override void Init()
    {
        if (m_bCloneObject)
        {
            return;
        }
        if (!g_bEditMode)
        {
            m_bMusuk = true;
            StartCoroutine("RunCoroutine");
        }
        if (m_gBar != null)
        {
            m_gBar.SetActive(true);
        }
        
    }

    /// <summary>
    /// While true, HitDmageSub ignores all damage, including the dungeon self-destroy in
    /// RunFuction.
    /// </summary>
    bool m_bMusuk = false;
     
    
    /// <summary>
    /// Hides the stars and removes the registry entry; the cached HP in g_mkTurretHP is kept.
    /// </summary>
    void OnDestroy()
    {
        DeleteViewStar();
        if (m_nAINumber > 0)
        {
            DelTurret(m_nAINumber);
            m_nAINumber = 0;
        }
    }

    



    protected override void Close()
    {
    }
    // 하드웨어 친화적인 방식일 것
    private bool RunFuction()
    {
        // Shows the damage collected since the last tick as one yellow number at the bar, then
        // resets it.
        if (m_nHitDamage > 0)
        {
            ShipMainUI.DamageShow(m_gBar, m_nHitDamage, Color.yellow);
            m_nHitDamage = 0;
        }
        m_fHeroDist = CWGame.GetHeroDist(this.gameObject);
        // After the first surviving hit, the star toggling stops, so the stars stay in whatever
        // state they had.
        if (!m_bWarStart)
        {
            if (m_fHeroDist < 8100)
            {
                ViewStar(true);
            }
            else
            {
                ViewStar(false);
            }
        }
      
        // 바보 방지 코드
        if (GameValues.g_bDungeonmap)
        {
            float dist = Vector3.Distance(Vector3.zero, transform.position);
            if (dist > 512f)
            {
                // The null owner means this self-destroy grants no kill rewards.
                HitDmageSub(null, null, Vector3.zero, 1000, 0);
            }
        }
        // Returns true in every case, so the loop runs until StopAllCoroutines on destruction.
        return true;
    }

    /// <summary>
    /// Clones do nothing. A stopped AI only keeps moving its actor, and a running AI thinks first
    /// and then runs the base update.
    /// </summary>
    public override void Run()
    {
        
        if (m_bCloneObject)
        {
            return;
        }

        if (m_bAiStop)
        {
            m_AiCtrl.ActorMoveRun();
            return;
        }
        m_AiCtrl.Run();
        base.Run();
    }

    /// <summary>
    /// Waits two seconds, then clears invulnerability and ticks RunFuction every 0.2 s.
    /// </summary>
    System.Collections.IEnumerator RunCoroutine()
    {
        yield return new WaitForSeconds(2f);
        m_bMusuk = false;
        while (RunFuction())
        {
            yield return new WaitForSeconds(0.2f);
        }
    }






    /// <summary>
    /// Decides whether this client runs the AI. With no client manager or in single mode, the AI
    /// runs locally; while the manager is not ready, nothing changes. Otherwise the native HP
    /// percentage and owner decide, and the function returns true in every case.
    /// </summary>
    bool OwnerFuction()
    {
        int x = (int)(transform.position.x);
        int z = (int)(transform.position.z);

        if (CWSingleton<CWClientManager>.GetInstance == null)
        {
            m_bAiStop = false;
            return true;
        }
        if (CWSingleton<CWClientManager>.GetInstance.IsReady() == false)
        {
            return true;
        }
        if (CWSingleton<CWClientManager>.GetInstance.IsSingleMode() == true)
        {
            m_bAiStop = false;
            return true;
        }
       
        if (m_nAINumber == 0)
        {
            m_nAINumber = CBGetAINumber(x, z);
        }
        // Turret이 공유 상태인지..
       
        float fHPRate = CWBlockBuild.CBGetAIHP(m_nAINumber);
        // The native value is a percentage: 40 becomes 0.4, which with a maximum of 500 gives 200
        // HP. A negative value leaves HP and the bar untouched.
        fHPRate = fHPRate / 100f;
        if (fHPRate == 0f)
        {
            CWTurretManager.DeleteTurret(gameObject.name);
            return true;
        }
        if (fHPRate > 0f)
        {
            m_nNowHP = (int)(m_nMaxHP * fHPRate);

            // 체력 설정.
            if (m_csProgressBar == null)
            {
                m_csProgressBar = GetComponentInChildren<CWProgressBar>();
            }
            if (m_csProgressBar != null)
            {
                m_csProgressBar.m_fRate = fHPRate;
                if (m_csProgressBar.m_fRate == 0f)
                {
                    Debug.Log("로딩버그");
                }
            }
        }

        // 내 AI에 대한 Owner를 찾는다.
        m_fHeroDist = CWGame.GetHeroDist(this.gameObject);
        // Between 100 and 120 units squared nothing changes, so small moves near the edge do not
        // flip ownership. Beyond 120 the claim is released once and the AI stops.
        if (m_fHeroDist > 100*100) // 일단은 소유자 여부에 따라서 달라진다.
        {
            if (m_fHeroDist > 120*120 && !m_bAiStop)
            {
                CBAIOwnerDelete(x, z);
                m_bAiStop = true;
            }
            return true;
        }
        int nAiOwnerID = CBGetAIOwner(m_nAINumber);
        // -1 means no owner yet, so this client claims the AI and runs it.
        if (nAiOwnerID == -1)
        {
            // 다른 사용자에 의해 사용되지 않았다.
            CWBlockBuild.CBAIOwnerReg(x, z, 100);
            m_bAiStop = false;
            return true;
        }
        if (nAiOwnerID == CBGetClientID())
        {
            // 내가 계속 사용한다.
            m_bAiStop = false;
            return true;
        }
        // Owner 0 with HP left means the AI can be claimed again; any other owner id means another
        // client runs it, so this one stops.
        if (nAiOwnerID == 0 && CBGetAIHP(m_nAINumber) > 0)
        {
            // 체력이 존재하기때문에 내가 사용할 수 있다.
            CWBlockBuild.CBAIOwnerReg(x, z, 100);
            m_bAiStop = false;
            return true;
        }
        m_bAiStop = true;
        //체력이 바닥이면 서버가 알아서 없앨것이다.
        return true;
    }

    /// <summary>
    /// Repeats the ownership check every 0.5 s.
    /// </summary>
    System.Collections.IEnumerator OwnerCheckCoroutine()
    {
        while (OwnerFuction())
        {
            yield return new WaitForSeconds(0.5f);
        }
    }
}
/// <summary>
/// Breaks a build into pieces. LoadBuild must run with a nonzero block count before Begin, which
/// needs m_Array.
/// </summary>
public class CWBuildBoom
{
    private struct BUILDBLOCKDATA
    {
        public bool m_bDelete;
        public Vector3 m_vPos;
        public GameObject m_gObject;
    }

    /// <summary>
    /// One entry per native block, index-aligned with m_nBlocks.
    /// </summary>
    BUILDBLOCKDATA[] m_Array;
    private GameObject m_gParent;
    private int[] m_nBlocks;
    [DllImport("CWExport")]
    static extern int CBBlockDelete(int x, int y, int z);
    [DllImport("CWExport")]
    static extern void CBGetUVData(int nBlock,  ref Vector2[] uv);
    // 빌드함 조각 작업
    [DllImport("CWExport")]
    static extern int CBGetBuildBlockCount(int nBuildID);
    //
    [DllImport("CWExport")]
    static extern int CBGetBuildBlockData(int nBuildID, ref Vector3[]vv, ref int[]nBlock);

    
    /// <summary>
    /// Reads the block positions and ids of a build from the native library. Blocks with any
    /// coordinate above 200 are skipped, and Perlin noise picks which of the rest to remove. About
    /// one in ten picked blocks gets an inactive debris object, up to 300.
    /// </summary>
    public void LoadBuild(GameObject gParent, int nBuildID, GameObject gg)
    {
        
        m_gParent = gParent;
        int n = CBGetBuildBlockCount(nBuildID);
        if (n == 0)
        {
            return;
        }
        m_nBlocks = new int[n];
        Vector3[] vv = new Vector3[n];
        CBGetBuildBlockData(nBuildID, ref vv, ref m_nBlocks);
        m_Array = new BUILDBLOCKDATA[n];
        int nChil = 0;
        for (int i = 0; i < n; i++)
        {
            m_Array[i] = new BUILDBLOCKDATA();
            m_Array[i].m_bDelete = false;
            if (vv[i].y > 200)
            {
                continue;
            }
            if (vv[i].z > 200)
            {
                continue;
            }
            if (vv[i].x > 200)
            {
                continue;
            }
            // 파트가 튀어 나가서 총 갯수 줄인다.
            float fff = Mathf.PerlinNoise(vv[i].x / 10, vv[i].z / 10);
            if (fff < 0.35f)
            {
                continue;
            }

            m_Array[i].m_bDelete = true;
            m_Array[i].m_vPos = vv[i];
            if (nChil < 300)
            {
                // Random.Range with ints excludes the upper bound, so kk is 0 to 9 and a debris
                // object is made with chance 1/10.
                int kk = UnityEngine.Random.Range(0, 10);
                if (kk == 1)
                {
                    nChil++;
                    m_Array[i].m_gObject = (GameObject)MonoBehaviour.Instantiate(gg);
                    CCWBlockBoom csBlock = m_Array[i].m_gObject.GetComponent<CCWBlockBoom>();
                    // Parenting, placement and deactivation happen only when the clone has a
                    // CCWBlockBoom; otherwise it stays where Instantiate put it.
                    if (csBlock != null)
                    {
                        m_Array[i].m_gObject.transform.parent = gParent.transform;
                        m_Array[i].m_gObject.transform.localPosition = vv[i];
                        m_Array[i].m_gObject.SetActive(false);
                    }
                }
            }
            
            
        }
    }
    // 하드웨어 친화적인 방식으로 Version 2.0 작업!!!
    public void Begin(Vector3 vPos, float fPower)
    {
        // Moving the parent to vPos makes each debris local position line up with its block in the
        // world.
        m_gParent.transform.position = vPos;
        for (int i = 0; i < m_Array.Length; i++)
        {
            if (!m_Array[i].m_bDelete)
            {
                continue;
            }
            if (m_Array[i].m_gObject != null)
            {
                m_Array[i].m_gObject.SetActive(true);
                CCWBlockBoom csBlock = m_Array[i].m_gObject.GetComponent<CCWBlockBoom>();
                if (csBlock != null)
                {
                    m_Array[i].m_gObject.transform.localPosition = m_Array[i].m_vPos;
                    csBlock.Begin(m_nBlocks[i], 3f, fPower, false, Vector3.zero);
                }
            }
            // World block coordinates are the local position plus vPos, truncated: local (3, 2, 5)
            // with vPos (100.7, 10, 50) deletes block (103, 12, 55).
            int x = (int)(m_Array[i].m_vPos.x + vPos.x);
            int y = (int)(m_Array[i].m_vPos.y + vPos.y);
            int z = (int)(m_Array[i].m_vPos.z + vPos.z);

            CBBlockDelete(x, y, z);

            
        }
    }
}
