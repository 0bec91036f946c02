/*
 * Manages one block-built ship as a Unity component. A native library (CWExport) holds the ship's
 * block data, HP, energy and mesh buffers under the handle m_nShipNumber, which comes from Create
 * or LoadSlot. This class mirrors that data into child block objects, a merged hull mesh on
 * m_gMesh, a box collider sized to the native bounds, and grouped weapon slots. Loading goes
 * through LoadFile, which starts the CreateShipData coroutine, or sets m_bPreLoad so Init starts
 * it later when the object is inactive. Edits (AddData, DelData, UndoRun) change the native data,
 * push undo records and set m_bUpdated so Save writes. Combat runs from Shoot, UserShoot and
 * AIUserShoot into CWWeapon.ShootFuc with a bomb callback, and incoming hits go through HitDamage,
 * which applies native damage and handles war start, kills and rewards.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using CyraLio;
using CWCompLib;

public class CWShipManager : CWObject {
    public delegate void CallBack_OnHitDamage(GameObject gEnemy);
    /// <summary>
    /// Called by HitDamage with the attacking object, which may be null, whenever a hit on the main
    /// ship is processed, and on the war-mode paths for other ships; when left null it is skipped.
    /// </summary>
    public CallBack_OnHitDamage cbfuc_OnHitDamage = null;
    
    public delegate void CallBack_OnDroneUserDie(GameObject gEnemy);
    /// <summary>
    /// Called by HitDamage with the attacker object once HP is zero or below after the native
    /// damage, for the main ship and for other ships alike.
    /// </summary>
    public CallBack_OnDroneUserDie cbfuc_OnDroneUserDie = null;

    /// <summary>
    /// HitDamage passes this object's name to BombEffectList.Show at the ship position on every hit
    /// that reaches the damage stage.
    /// </summary>
    public GameObject m_gExplore = null;
    public GameObject m_gNameBar = null;
    /// <summary>
    /// Holds the MeshFilter that receives the hull mesh built by MakeMesh; Delete and OnDestroy
    /// destroy that mesh, and SetPlayMode activates it.
    /// </summary>
    public GameObject m_gMesh = null;

    /// <summary>
    /// Handle of this ship inside the native library, passed to almost every CB call. Zero means no
    /// ship: Run and StartShip return early on it, and LoadSlot treats a zero result as failure.
    /// </summary>
    public int m_nShipNumber = 0;
    /// <summary>
    /// Set by Create and gates the player-only paths: weapon UI, damage overlay, invincibility
    /// check, camera placement in StartShip and kill handling for the player's own death.
    /// </summary>
    public bool m_bMainShip = false;
    public GameObject m_gFollow = null;
    public GameObject m_gLook = null;
    public GameObject m_gMainCamera = null;
    public GameObject m_gDownflyPrefab = null;

    /// <summary>
    /// Dirty flag set by edits and cleared by loads, SaveFile and Save; Save only calls CBSaveShip
    /// while it is true.
    /// </summary>
    public bool m_bUpdated = false;
    
    public GameObject m_gDemagesmoke = null;
    public UILabel m_RepairCost = null;
    
    /// <summary>
    /// While true, RotateFuc adds m_fRotatespeed to the z euler angle on each call; RotateRoundLeft
    /// and RotateRoundRight set it, RotateRoundUp clears it.
    /// </summary>
    bool m_bRotateflag = false;
    /// <summary>
    /// Set by StartTurbo, cleared by EndTurbo and Clearfile; while it is true GetSpeed returns
    /// fixed turbo speeds instead of the native speed.
    /// </summary>
    bool m_bTurboFlag = false;
    public GameObject m_gDownSmoke = null;

    public AudioClip m_HitSound = null;
    public GameObject m_gEditBox = null;
    
    /// <summary>
    /// Aim point of the last Shoot call: reset to zero at its start and finally set to the last
    /// weapon's scattered target, which also moves m_gTestTargetBox when assigned.
    /// </summary>
    public Vector3 m_vBlockTarget = Vector3.zero;

    public float m_fPrevDist = 0.0f;

    bool m_bCreated = false;
    /// <summary>
    /// Set by SetEditMode and cleared by SetPlayMode. While true, CreateShipData creates no
    /// per-block objects and hands block creation to LoadBoxShip, and IsUpdate reports false.
    /// </summary>
    bool m_bEditMode = false;
    /// <summary>
    /// True while a load or mesh rebuild coroutine is running; HitDamage skips starting
    /// UpdateShipData and Init skips starting a deferred load while it is set.
    /// </summary>
    public bool m_bLoading = false;
    /// <summary>
    /// Result of MakeMesh inside the last CreateShipData; when false, bounds, collider and weapon
    /// slots were not refreshed by that load.
    /// </summary>
    public bool m_bMeshOK = false;

    //ship part
    public GameObject m_gCapture = null;
    public GameObject m_gChildList = null;
    public GameObject m_gBody = null;
    public string m_szUserName = null;
    public GameObject m_gWarMode = null;

    /// <summary>
    /// Sum of the damage values of the weapons that actually fired in the last Shoot call; passed
    /// to ShipMainUI.Damage_EnergyUse together with the energy spent.
    /// </summary>
    public int m_nNowDamage = 0;
    /// <summary>
    /// Set by LoadFile when the object is inactive so that Init starts CreateShipData once the
    /// object becomes active.
    /// </summary>
    bool m_bPreLoad = false;

    public Vector3 m_vPrepos = Vector3.zero;

    /// <summary>
    /// Created by HitDamage when a hit outside war mode opens a war; while it exists, later
    /// war-mode hits return before any damage is applied.
    /// </summary>
    CWTimer m_kUserHitTimer = null;
    public GameObject m_gDamageScreen = null;
    public GameObject m_gTestTargetBox = null;
    public CWShootUIAngle m_ShootUIAngle = null;

    /// <summary>
    /// Set to true at the start of a load and cleared by Clearfile; IsLoad reports it.
    /// </summary>
    bool m_bLoad = false;
    public GameObject m_gWeaponList = null;
    /// <summary>
    /// Index into m_kWeaponList of the slot used by Shoot, GetCoolTime and the network shot
    /// reports; AIUserShoot overwrites it with the strongest slot.
    /// </summary>
    int m_nSelectSlot = 0;

    public bool m_bInited = false;

    public bool m_bFriend = false;
    public bool m_bCollectUser = false;
    public bool m_bAutoAttack = false;
    
    /// <summary>
    /// One cell of the ship grid: integer coordinates, item number, color index, shape and restore
    /// value, in the form exchanged with the native ship data calls.
    /// </summary>
    public class SHIPBLOCK {
        public int x;
        public int y;
        public int z;
        public int m_nGItemNumber;
        public int m_nColor;
        public int m_nShape;
        public int m_nRestore;
        public SHIPBLOCK() {
            x = 0;
            y = 0;
            z = 0;
            m_nGItemNumber = 0;
            m_nColor = 0;
            m_nShape = 0;
            m_nRestore = 0;
        }

        public SHIPBLOCK(int tx, int ty, int tz, int nGItemNumber, int nColor, int nShape) {
            x = tx;
            y = ty;
            z = tz;
            m_nGItemNumber = nGItemNumber;
            m_nColor = nColor;
            m_nShape = nShape;
            m_nRestore = 0;
        }
    }

    /// <summary>
    /// Undo record: m_bDeleted true means undoing removes the stored block, false means undoing
    /// adds it back.
    /// </summary>
    public class UNDODATA {
        public bool m_bDeleted;
        public SHIPBLOCK m_ksblock;
        public UNDODATA() {

        }
    }

    /// <summary>
    /// Undo stack used last-in first-out by UndoRun and filled by AddUndo from AddData and DelData;
    /// Clearfile replaces it with an empty list.
    /// </summary>
    List<UNDODATA> m_kUndo = new List<UNDODATA>();

    /// <summary>
    /// Weapons that AddWeapon grouped because their item numbers map to the same GetWeaponValue
    /// group; m_nGItemNumber is the item number of the weapon that created the slot.
    /// </summary>
    public class WEAPONSLOT {
        public List<CWWeapon> m_Weapons;
        public int m_nGItemNumber;
        public WEAPONSLOT() {

        }
    }

    /// <summary>
    /// Weapon slots in creation order; the slot indexes used by Shoot, UserShoot, SelectWeapon and
    /// GetGItemNumberbySlot index this list.
    /// </summary>
    List<WEAPONSLOT> m_kWeaponList = new List<WEAPONSLOT>();
    /// <summary>
    /// Block objects whose item CBIsPickingBlock reports as a picking block; GetPickingBlock
    /// returns the first one.
    /// </summary>
    List<GameObject> m_kPickingBlock = new List<GameObject>();
    /// <summary>
    /// Buster block objects whose nozzle_fire child StartTurbo stretches and EndTurbo restores.
    /// </summary>
    List<GameObject> m_kBuster = new List<GameObject>();

    /// <summary>
    /// Multiplier for the random scatter CalTargetPos applies to targets beyond weapon range.
    /// </summary>
    public float m_fDistDamageRate = 2.0f;
    /// <summary>
    /// Base value added to the range ratio to form the damage handicap in CalTargetPos.
    /// </summary>
    public float m_fMiniRangeHandcap = 0.2f;

    /// <summary>
    /// Native entry points in the CWExport library. Ship functions take the ship handle
    /// m_nShipNumber, and ref array parameters are buffers allocated by the caller and filled by
    /// the library, so their sizes must match what the library writes.
    /// </summary>
    [DllImport("CWExport")]
    static extern void CBUserDie(int nID);

    [DllImport("CWExport")]
    static extern void CBDelInvenItembytype(int nType);

    [DllImport("CWExport")]
    static extern void CBUserHit(int nHitterID, int nTargetID, int nDamage);

    [DllImport("CWExport")]
    static extern int CBGetPVPING();

    [DllImport("CWExport")]
    static extern void CBUserStartWar(int nUserID, int nAlram);

    [DllImport("CWExport")]
    static extern int CBGetLevel();

    [DllImport("CWExport")]
    static extern void CBSetTutorial(int nState);

    [DllImport("CWExport")]
    static extern void CBDieMyShip(int nflag);

    [DllImport("CWExport")]
    static extern void CBShipDeleteItem(int nEntity, int nGItemNuber);

    [DllImport("CWExport")]
    static extern int CBIsGItemType(int nGnumber, int nType);

    [DllImport("CWExport")]
    static extern int CBRankingScore();

    [DllImport("CWExport")]
    static extern void CBAddKillUserData(int nDieID, int nUserType);

    [DllImport("CWExport")]
    static extern int CBGetTurboGItemNumber();

    [DllImport("CWExport")]
    static extern void CBSetEnergy(int nEntity, int nEnergy);

    [DllImport("CWExport")]
    static extern int CBGetMaxEnergy(int nEntity);

    [DllImport("CWExport")]
    static extern int CBSetBlockDamage(int x, int y, int z, int nDamage);

    [DllImport("CWExport")]
    static extern int CBBlockDelete(int x, int y, int z);

    [DllImport("CWExport")]
    static extern int CBGetBlock(int x, int y, int z);

    [DllImport("CWExport")]
    static extern void CBCalBlockCount(int nEntity);

    [DllImport("CWExport")]
    static extern int CBMyShipPrice(int nEntity);

    [DllImport("CWExport")]
    static extern int CBMyShipPrice_cash(int nEntity);

    [DllImport("CWExport")]
    static extern void CBUserShootTargetShip(int nUserID, int nSelect, int nTargetID, int nYudo);

    [DllImport("CWExport")]
    static extern void CBUserShootShip(int nUserID, int nSelect, Vector3 vTarget);


    [DllImport("CWExport")]
    static extern void CBGetShipMakeData(int nEnity, float fRate);

    [DllImport("CWExport")]
    static extern int CBUpgradeShipBlock(int nEnity, int nType, ref int[] nOldblock, ref int[] nNewBlock);

    [DllImport("CWExport")]
    static extern int CBBlockItemFromGItem(int nGItemNumber);

    [DllImport("CWExport")]
    static extern void CBReturnInvenShipData();

    [DllImport("CWExport")]
    static extern int CBGetGItemUVData(int nGItem, ref Vector2[] uv);

    [DllImport("CWExport")]
    static extern void CBShipMeshDelete(int nEntity);

    [DllImport("CWExport")]
    static extern int CBShipMakeMesh(int nEntity);


    [DllImport("CWExport")]
    static extern int CBGetShipVertexCount(int nEntity);

    [DllImport("CWExport")]
    static extern int CBGetShipIndexCount(int nEntity);

    [DllImport("CWExport")]
    static extern int CBGetShipMeshBuffer(int nEntity, ref Vector3[] vv,
                                                       ref Vector2[] uv,
                                                       ref int[] nIndex,
                                                       ref Color[] color);
    [DllImport("CWExport")]
    static extern void CBSaveShip();
	
	[DllImport("CWExport")]
    static extern int  CBShipSaveCashSlot(int nEntity, int nSlot);

    [DllImport("CWExport")]
    static extern int CBShipLoadSlot(int nSlot);

    [DllImport("CWExport")]
    static extern int CBGetNowEnergy(int nEntity);

    [DllImport("CWExport")]
    static extern int CBGetUseEnergy(int nEntity, int nWeaponID);


    [DllImport("CWExport")]
    static extern void CBGetShipBoundBox(int nEntity, ref Vector3 vSize, ref Vector3 vCenter);

    [DllImport("CWExport")]
    static extern void CBCopyShipData(int nTargetEntity, int nSrcEntity);

    [DllImport("CWExport")]
    static extern void CBGetProgressDummeyPos(int nEntity, ref Vector3 vPos);

    [DllImport("CWExport")]
    static extern int CBShipMaxHP(int nEntity);

    [DllImport("CWExport")]
    static extern int CBShipHP(int nEntity);

    [DllImport("CWExport")]
    static extern int CBCreateShipManager([In, MarshalAs(UnmanagedType.LPStr)] string szName, 
                                            int bmain, int nRealUserlflag);

    [DllImport("CWExport")]
    static extern int CBGetGold();

    [DllImport("CWExport")]
    static extern void CBHitDamage(int nEntity, int nDamage, int nRange,
                                    ref int nDeleteCount, ref int[] nBlockArray);
    
    [DllImport("CWExport")]
    static extern float CBGetShipDist(int nEntity);

    [DllImport("CWExport")]
    static extern int CBGetShipData(int nEntity,
                                     int x, int y, int z,
                                     ref int nItemNumber,
                                     ref int nColor,
                                     ref int nShape);

    [DllImport("CWExport")]
    static extern int CBIsPickingBlock(int nGItemNumber);

    [DllImport("CWExport")]
    static extern int CBIsTurboBlock(int nGItemNumber);

    [DllImport("CWExport")]
    static extern int CBIsBusterBlock(int nGItemNumber);

    [DllImport("CWExport")]
    static extern int CBUseWeapon(int nEntity, int nWeaponID);

    [DllImport("CWExport")]
    static extern int CBGetBlockMaxCount(int nEntity);

    [DllImport("CWExport")]
    static extern int CBGetBlockNowCount(int nEntity);

    [DllImport("CWExport")]
    static extern int CBGetEngineNowCount(int nEntity);

    [DllImport("CWExport")]
    static extern int CBGetEngineMaxCount(int nEntity);

    [DllImport("CWExport")]
    static extern int CBShipEditNewFile(int nEntity);


    [DllImport("CWExport")]
    static extern int CBGetWeaponNowCount(int nEntity);

    [DllImport("CWExport")]
    static extern int CBGetWeaponMaxCount(int nEntity);
    
    [DllImport("CWExport")]
    static extern int CBGetBusterNowCount(int nEntity);

    [DllImport("CWExport")]
    static extern int CBGetBusterMaxCount(int nEntity);

    [DllImport("CWExport")]
    static extern int CBPickInvenCount(int nEntity);

    [DllImport("CWExport")]
    static extern int CBGetPickMaxCount(int nEntity);

    [DllImport("CWExport")]
    static extern int CBExShipLoad(int nEntity, [In, MarshalAs(UnmanagedType.LPStr)] string szName);


    [DllImport("CWExport")]
    static extern int CBShipLoadGamefile(int nEntity, [In, MarshalAs(UnmanagedType.LPStr)] string szName);

    [DllImport("CWExport")]
    static extern int CBShipListLoad(int nEntity, [In, MarshalAs(UnmanagedType.LPStr)] string szName);

    [DllImport("CWExport")]
    static extern int CBShipListSave(int nEntity, [In, MarshalAs(UnmanagedType.LPStr)] string szName);

    [DllImport("CWExport")]
    static extern int CBGetGItemHP(int nGItemNumber);

    [DllImport("CWExport")]
    static extern void CBGetWeaponData(int nID, ref CWStruct.STRUCTCCWWeapon kData);

    [DllImport("CWExport")]
    static extern int CBGetWeaponByGItem(int nGItemNumber);

    [DllImport("CWExport")]
    static extern int CBShipDataCount(int nEntity);

    [DllImport("CWExport")]
    static extern int CBShipDataCount_Backup(int nEntity);

    [DllImport("CWExport")]
    static extern int CBShipData(int nEntity, int num,
                                    ref int x, ref int y, ref int z,
                                    ref int nItemNumber,
                                    ref int nColor,
                                    ref int nShape);

    [DllImport("CWExport")]
    static extern int CBShipData_Backup(int nEntity,  int num,
                                        ref int x, ref int y, ref int z,
                                        ref int nItemNumber,
                                        ref int nColor,
                                        ref int nShape,
                                        ref int nRestore);

    [DllImport("CWExport")]
    static extern void CBShipLoadData();

    [DllImport("CWExport")]
    static extern void CBShipSaveData();

    [DllImport("CWExport")]
    static extern void CBShipAddData(int nEntity, int x, int y, int z, 
                                     int nItemnumber, int nColor, int nShape);
    
    [DllImport("CWExport")]
    static extern int CBShipDelData(int nEntity, int x, int y, int z);

    [DllImport("CWExport")]
    static extern int CBShipDelDataForUseItem(int nEntity, int x, int y, int z);

    [DllImport("CWExport")]
    static extern void CBShipClearData();

    [DllImport("CWExport")]
    static extern float CBGetSpeed(int nEntity);

    [DllImport("CWExport")]
    static extern int CBGetTuboBusterCount(int nEntity);

    [DllImport("CWExport")]
    static extern int CBIsUpdateShip(int nEntity);

    [DllImport("CWExport")]
    static extern int CBRestoreShipData(int nEntity);
    
    [DllImport("CWExport")]
    static extern int CBShipKill(int nKillerID, int nDieID);


    /// <summary>
    /// Distance subtracted from CBGetShipDist in StartShip when the camera follow point is placed.
    /// </summary>
    public float m_fDeltaDist = 15.0f;
    /// <summary>
    /// Tag applied to the GameObject by Create.
    /// </summary>
    string m_szTag = "Hero";
    public float m_fRotatespeed = 1.0f;
    /// <summary>
    /// Ship size and center, filled by CBGetShipBoundBox during loads or by CalBoundBox in
    /// SetEditBox; the negated center offsets m_gBody, and the size sets the box collider and the
    /// detecter scale.
    /// </summary>
    public Vector3 m_vSize = new Vector3();
    public Vector3 m_vCenter = new Vector3();

    /// <summary>
    /// Keeps at most the first 18 characters, so a 25-character name is cut to 18; a null name
    /// returns early and leaves the previous name in place.
    /// </summary>
    public void SetName(string szName) {
        if(szName == null) {
            return;
        }

        int nLen = szName.Length;
        if(nLen > 18) {
            nLen = 18;
        }
        m_szUserName = szName.Substring(0, nLen);
    }

    /// <summary>
    /// Takes the minimum and maximum of the children's local positions, seeding both from child 0
    /// through the i == 0 tests, then treats each position as one unit wide. Children at x 0 and x
    /// 2 give size 2 + 1 = 3 and center 0 + 1.5 - 0.5 = 1. With no children min and max stay zero,
    /// giving size 1 and center 0 on every axis.
    /// </summary>
    void CalBoundBox(ref Vector3 vSize, ref Vector3 vCenter)
    {
        if(m_gChildList == null) {
            return;
        }

        Vector3 vMin = Vector3.zero, vMax = Vector3.zero;
        for(int i = 0; i < m_gChildList.transform.childCount; i++) {
            Transform tt = m_gChildList.transform.GetChild(i);
            if(i == 0 || vMin.x > tt.localPosition.x) {
                vMin.x = tt.localPosition.x;
            }
            if(i == 0 || vMin.y > tt.localPosition.y) {
                vMin.y = tt.localPosition.y;
            }
            if(i == 0 || vMin.z > tt.localPosition.z) {
                vMin.z = tt.localPosition.z;
            }

            if(i == 0 || vMax.x < tt.localPosition.x) {
                vMax.x = tt.localPosition.x;
            }
            if(i == 0 || vMax.y < tt.localPosition.y) {
                vMax.y = tt.localPosition.y;
            }
            if(i == 0 || vMax.z < tt.localPosition.z) {
                vMax.z = tt.localPosition.z;
            }
        }

        vSize.x = Mathf.Abs(vMax.x - vMin.x) + 1;
        vSize.y = Mathf.Abs(vMax.y - vMin.y) + 1;
        vSize.z = Mathf.Abs(vMax.z - vMin.z) + 1;

        vCenter.x = vMin.x + vSize.x / 2.0f - 0.5f;
        vCenter.y = vMin.y + vSize.y / 2.0f - 0.5f;
        vCenter.z = vMin.z + vSize.z / 2.0f - 0.5f;
    }

    /// <summary>
    /// Lets the library upgrade blocks of type nType; each 255-entry array is indexed by item
    /// number and receives old and new counts. The ship is then marked dirty, reloaded through
    /// LoadFile and Save is called, and the native return value is passed on.
    /// </summary>
    public int ChangeBlock(int nType) {

        int[] nOldblock = new int[255];
        int[] nNewblock = new int[255];
        int nRet = CBUpgradeShipBlock(m_nShipNumber, nType, ref nOldblock, ref nNewblock);
        // The engine upgrade quest advances when the new-block counts are positive for any of the
        // three engine item numbers.
        if(nNewblock[(int)CWNumber.GITEMNUMBER.ENGINE_YELLOW] > 0 || 
           nNewblock[(int)CWNumber.GITEMNUMBER.ENGINE_RED] > 0 ||
           nNewblock[(int)CWNumber.GITEMNUMBER.ENGINE_BLUE] > 0) {
            CWAchievement.UpdateQuest(CWAchievement.TYPE.UPGRADE_ENGINE);
        }
        m_bUpdated = true;
        LoadFile();
        Save();
        return nRet;
    }

    public void SetCaptureLayer() {
        if(m_gChildList == null) {
            return;
        }
        CWLib.SetGameObjectLayer(m_gChildList, m_gChildList.layer);
    }

    /// <summary>
    /// Spawns a copy of gInst under this ship at its local origin, scaled uniformly to 1.3 times
    /// the ship's x size, so a size of 10 gives a scale of 13, and destroys it after fTime seconds.
    /// </summary>
    public void SetDetecter(GameObject gInst, float fTime) {
        GameObject t_gDetect = Instantiate(gInst) as GameObject;
        t_gDetect.transform.parent = gameObject.transform;
        t_gDetect.transform.position = Vector3.zero;
        t_gDetect.transform.localPosition = Vector3.zero;
        t_gDetect.transform.localScale = new Vector3(m_vSize.x * 1.3f, m_vSize.x * 1.3f, m_vSize.x * 1.3f);
        Destroy(t_gDetect, fTime);
    }

    /// <summary>
    /// Only a true flag recomputes the bounds from the child objects; false does nothing.
    /// </summary>
    public void SetEditBox(bool flag) {
        if(flag) {
            CalBoundBox(ref m_vSize, ref m_vCenter);
        }
    }

    /// <summary>
    /// Called at the end of each successful load so selection returns to slot 0 and the weapon UI
    /// matches the new slot list.
    /// </summary>
    public void InitWeaponSlot() {
        m_nSelectSlot = 0;
        SelectWeapon(0);
        UpdateShipUI();
    }

    /// <summary>
    /// Only the main ship reacts; the first CWWeaponSlot child of m_gWeaponList whose slot number
    /// equals nSlot gets OnChangeWeapon, and the search stops there.
    /// </summary>
    public void ChangeWeapon(int nSlot) {
        if(m_bMainShip == false) {
            return;
        }

        if(m_gWeaponList == null) {
            return;
        }
        
        for(int i = 0; i < m_gWeaponList.transform.childCount; i++) {
            Transform tt = m_gWeaponList.transform.GetChild(i);
            CWWeaponSlot weapon = tt.GetComponent<CWWeaponSlot>();
            if(weapon != null) {
                if(weapon.m_nSlot == nSlot) {
                    weapon.OnChangeWeapon();
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Refreshes every CWWeaponSlot under m_gWeaponList and then resets the shoot angle UI, so
    /// m_ShootUIAngle must be assigned on the main ship.
    /// </summary>
    public void UpdateShipUI()
    {
        if(m_bMainShip == false)
        {
            return;
        }

        if(m_gWeaponList == null)
        {
            return;
        }
        
        for(int i = 0; i < m_gWeaponList.transform.childCount; i++)
        {
            Transform tt = m_gWeaponList.transform.GetChild(i);
            CWWeaponSlot weapon = tt.GetComponent<CWWeaponSlot>();
            if(weapon != null)
            {
                weapon.UpdateData();
            }
        }
        m_ShootUIAngle.InitAngle();
    }

    /// <summary>
    /// Turbo needs a nonzero turbo buster count from the library. Each nozzle flame is stretched on
    /// y to count + 1, so a count of 2 gives a y scale of 3, and one inventory item of the turbo
    /// buster type is removed afterwards.
    /// </summary>
    public void StartTurbo()
    {
        int t_nCount = CBGetTuboBusterCount(m_nShipNumber);
        if(t_nCount == 0)
        {
            return;
        }

        m_bTurboFlag = true;

        foreach (GameObject gBuster in m_kBuster)
        {
            GameObject gFire = CWLib.FindChild(gBuster, "nozzle_fire");
            if (gFire != null)
            {
                gFire.transform.localScale = new Vector3(1.0f, t_nCount + 1.0f, 1.0f);
            }
        }
        CBDelInvenItembytype((int)CWNumber.GITEMTYPE.TUBUSTER);
    }
   
    /// <summary>
    /// Restores every nozzle flame to unit scale and clears the turbo flag; inventory is not
    /// touched.
    /// </summary>
    public void EndTurbo()
    {
        m_bTurboFlag = false;

        foreach (GameObject gBuster in m_kBuster)
        {
            GameObject gFire = CWLib.FindChild(gBuster, "nozzle_fire");
            if (gFire != null)
            {
                gFire.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            }
        }
    }

    /// <summary>
    /// Copies native block data from ship nShipNumber into this ship; the visible ship is rebuilt
    /// only once m_bInited is true, which StartShip sets.
    /// </summary>
    public void CopyCashData(int nShipNumber) {
       
        CBCopyShipData(m_nShipNumber, nShipNumber);
        if(!m_bInited) {
        } else {
            LoadFile();
        }
    }

    public override int GetHP() {
        return CBShipHP(m_nShipNumber);
    }

    public override int GetMaxHP() {
        return CBShipMaxHP(m_nShipNumber);
    }

    /// <summary>
    /// Registers the ship with the native library, passing bMain as 1 or 0, stores the returned
    /// handle and applies the tag; this must happen before any load, query or edit that uses
    /// m_nShipNumber.
    /// </summary>
    public int Create(string szName, string szTag, bool bMain, int nRealUserflag = 0) {
        m_bMainShip = bMain;

        int nMain = 0;
        m_szTag = szTag;
        if(bMain) {
            nMain = 1;
        }

        m_nShipNumber = CBCreateShipManager(szName, nMain, nRealUserflag);
        gameObject.tag = m_szTag;
        return m_nShipNumber;
    }

    /// <summary>
    /// Walks the whole hierarchy under tt recursively and adds a MeshCollider to each object named
    /// "Cube" that lacks one, so edit-mode picking can hit individual blocks.
    /// </summary>
    void SubAddMeshCollider(Transform tt) {
        
        if(tt.name == "Cube") {
            MeshCollider kMesh = tt.gameObject.GetComponent<MeshCollider>();
            if(kMesh == null) {
                tt.gameObject.AddComponent<MeshCollider>();
            }
        }

        for(int i = 0; i < tt.childCount; i++) {
            Transform tt2 = tt.GetChild(i);
            SubAddMeshCollider(tt2);

        }
    }

    /// <summary>
    /// Destroys child blocks and the hull mesh, leaves edit mode and reloads, so CreateShipData
    /// builds the play form with equipment objects and the merged hull.
    /// </summary>
    public void SetPlayMode() {
        Delete();
        m_bEditMode = false;
        
        m_gMesh.SetActive(true);
        LoadFile();
    }

    /// <summary>
    /// Activates the object first so LoadFile does not defer the load. Colliders are added to the
    /// children present when the call returns; blocks the coroutine creates later get colliders
    /// only through CreateBlockData when the game type is EDIT.
    /// </summary>
    public void SetEditMode() {
        gameObject.SetActive(true);

        if(m_gChildList == null) {
            return;
        }

        m_bEditMode = true;

        LoadFile();

        SubAddMeshCollider(m_gChildList.transform);
    }

    /// <summary>
    /// Movement components are destroyed immediately rather than at frame end so they cannot move
    /// the ship again this frame; the new position is also stored for RetrunPos.
    /// </summary>
    public void SetPostion(Vector3 vPos) {
        CWForwardMove move = GetComponent<CWForwardMove>();
        CWSimpleMove simpleMove = GetComponent<CWSimpleMove>();
        if(move != null) {
            DestroyImmediate(move);
        }
        if(simpleMove != null) {
            DestroyImmediate(simpleMove);
        }
        transform.position = vPos;
        m_vPrepos = transform.position;
    }

    /// <summary>
    /// Returns null when no picking block was created since the last Clearfile.
    /// </summary>
    public Transform GetPickingBlock() {
        if(m_kPickingBlock.Count == 0) {
            return null;
        }

        return m_kPickingBlock[0].transform;
    }

    public bool IsLoad() {
        return m_bLoad;
    }

    /// <summary>
    /// Inside nRange the click point is returned as is and fHandicap is left unchanged. Beyond it,
    /// x and z get a random offset of up to (dist / range) * m_fDistDamageRate and y is taken from
    /// the terrain height. With range 10 and distance 40: scatter up to 4 * 2 = 8 and handicap 0.2
    /// + 10 / 40 = 0.45, which is capped at 1.
    /// </summary>
    Vector3 CalTargetPos(Transform my, Vector3 vPos, int nRange, ref float fHandicap) {

        Vector3 vClickPos = vPos;
        Vector3 vShipPos = my.position;
        Vector3 vFoucsPos = new Vector3();

        float fDist = Vector3.Distance(vClickPos, vShipPos);
        if(fDist > nRange) {
            float fDis = (fDist / nRange) * m_fDistDamageRate;
           
            fHandicap = m_fMiniRangeHandcap + nRange / fDist;
            if(fHandicap > 1.0f) {
                fHandicap = 1.0f;
            }
           

            float fX = Random.Range(-fDis, fDis);
            float fZ = Random.Range(-fDis, fDis);

            vFoucsPos.x = vClickPos.x + fX;
            vFoucsPos.z = vClickPos.z + fZ;
            vFoucsPos.y = CWLib.GetHeight(vFoucsPos);
        } else {
            vFoucsPos = vClickPos;
        }

        return vFoucsPos;
    }

    /// <summary>
    /// Counts are read from the native ship on each call; nothing is cached on this side.
    /// </summary>
    public int GetWeaponMaxCount() {
        return CBGetWeaponMaxCount(m_nShipNumber);
    }

    public int GetBusterMaxCount() {
        return CBGetBusterMaxCount(m_nShipNumber);
    }

    public int GetEngineMaxCount() {
        return CBGetEngineMaxCount(m_nShipNumber);
    }

    public int GetPickMaxCount() {
        return CBGetPickMaxCount(m_nShipNumber);
    }

    public int GetBlockMaxCount() {
        return CBGetBlockMaxCount(m_nShipNumber);
    }

    public int GetBlockNowCount() {
        return CBGetBlockNowCount(m_nShipNumber);
    }

    public int GetEngineNowCount() {
        return CBGetEngineNowCount(m_nShipNumber);
    }

    public int GetPickNowCount() {
        return CBPickInvenCount(m_nShipNumber);
    }

    public int GetBusterNowCount() {
        return CBGetBusterNowCount(m_nShipNumber);
    }

    public int GetWeaponNowCount() {
        return CBGetWeaponNowCount(m_nShipNumber);
    }

    /// <summary>
    /// Number of weapon groups, not of individual weapons.
    /// </summary>
    public int GetWeaponCount() {
        return m_kWeaponList.Count;
    }

    /// <summary>
    /// Indexes outside the slot list return -1.
    /// </summary>
    public int GetGItemNumberbySlot(int nSlot) {
        if(nSlot < 0) {
            return -1;
        }
        if(nSlot >= m_kWeaponList.Count) {
            return -1;
        }

        return m_kWeaponList[nSlot].m_nGItemNumber;
    }

    /// <summary>
    /// Reapplies the current slot so the focus cursor matches it again.
    /// </summary>
    public void ResetWeapon() {
        SelectWeapon(m_nSelectSlot);
    }

    /// <summary>
    /// The index is stored before any check, so non-main ships and out-of-range indexes still
    /// change m_nSelectSlot. The cursor type comes from the first weapon of the chosen slot.
    /// </summary>
    public void SelectWeapon(int num) {
        m_nSelectSlot = num;

        if(m_bMainShip == false) {
            return;
        }
        if(m_kWeaponList.Count <= num) {
            return;
        }
        if(CWFocusUI.GetInstance == null) {
            return;
        }
        if(m_kWeaponList == null) {
            return;
        }
        if(m_kWeaponList.Count == 0) {
            return;
        }

 

        WEAPONSLOT slot = m_kWeaponList[m_nSelectSlot];
        if(slot != null) {
            CWFocusUI.GetInstance.SelectCursor(slot.m_Weapons[0].m_kWeaponData.m_nType);
        }

    }

    public int GetSelectSlot() {
        return m_nSelectSlot;
    }


    /// <summary>
    /// Fires every weapon in slot nSelect at the target's current position with homing on and its
    /// transform attached; nYudo 1 sets the last ShootFuc flag. No energy is charged and no network
    /// report is sent here.
    /// </summary>
    public void UserTargetShoot(int nSelect, GameObject gTarget, int nYudo) {

        if(gTarget == null) {
            return;
        }
        if(m_kWeaponList.Count == 0) {
            return;
        }
        if(m_kWeaponList.Count <= nSelect) {
            return;
        }

        WEAPONSLOT slot = m_kWeaponList[nSelect];

        if(slot.m_Weapons.Count == 0) {
            return;
        }

        bool bYudo = false;
        if(nYudo == 1) {
            bYudo = true;
        }

        foreach(CWWeapon weapon in slot.m_Weapons) {
            weapon.ShootFuc(true, false, gameObject, gTarget.transform.position, gTarget.transform,
                    0.0f, Vector3.zero, false, Vector3.zero, null, false, null, bYudo);
        }
    }

    /// <summary>
    /// Fires every weapon of slot nSelect at a fixed point with no target transform, using BombFuc
    /// as the impact callback so hits are resolved by UpdateBombBlock on this ship.
    /// </summary>
    public void UserShoot(int nSelect, Vector3 vTarget) {
        if(m_kWeaponList.Count == 0) {
            return;
        }

        if(nSelect >= m_kWeaponList.Count) {
            return;
        }

        WEAPONSLOT slot = m_kWeaponList[nSelect];

        foreach(CWWeapon weapon in slot.m_Weapons) {
            weapon.ShootFuc(false, false, gameObject, vTarget, null,
                    0.0f, Vector3.zero, false, Vector3.zero, null, true, new CWBaseShooter.CallBack_Bomb(BombFuc));
        }
    }

    /// <summary>
    /// Fires locally with the strongest slot chosen by AIUserShoot, then reports that slot to the
    /// library with the final flag 1, so the call order matters.
    /// </summary>
    public void FriendShoot(GameObject gEnemy, int nTargetID) {
        AIUserShoot(gEnemy);
        CBUserShootTargetShip(m_nClientID, m_nSelectSlot, nTargetID, 1);
    }

    /// <summary>
    /// Chooses the slot whose first weapon has the highest damage; ties keep the earlier slot, so
    /// damages 10, 30, 30 select slot 1. The index is stored in m_nSelectSlot and every weapon of
    /// that slot fires with homing on.
    /// </summary>
    public void AIUserShoot(GameObject gEnemy) {

        if(m_kWeaponList.Count == 0) {
            return;
        }

        int nDamage = 0;
        WEAPONSLOT slot = m_kWeaponList[0];
        int i = 0;
        foreach(WEAPONSLOT tSlot in m_kWeaponList) {
            CWWeapon ss = tSlot.m_Weapons[0];
            if(nDamage < ss.m_kWeaponData.m_nDamage) {
                nDamage = ss.m_kWeaponData.m_nDamage;
                slot = tSlot;
                m_nSelectSlot = i;
            }
            i++;
        }

        foreach(CWWeapon weapon in slot.m_Weapons) {
            weapon.ShootFuc(true, true, gameObject, gEnemy.transform.position, gEnemy.transform,
                    0.0f, Vector3.zero, false, Vector3.zero, null, false, new CWBaseShooter.CallBack_Bomb(BombFuc));
        }

    }

    /// <summary>
    /// Player shot: bomb handling, target resolution, energy check, firing with scatter, UI update,
    /// then a network report of the shot.
    /// </summary>
    public void Shoot() {

        int nTargetID = 0;

        CWBgmManager.GetInstance.PlayStop();

        // A ready bomb takes the shot in place of the weapons; while the bomb is cooling down
        // nothing fires at all.
        if(CWBomb.GetInstance) {
            if(CWBomb.GetInstance.IsBoom()) {
                CWBomb.GetInstance.Shoot();
                return;
            } else {
                if(CWBomb.GetInstance.IsCooltime()) {
                    return;
                }
            }
        }

        if(m_kWeaponList.Count == 0) {
            return;
        }

        if(m_nSelectSlot >= m_kWeaponList.Count) {
            return;
        }

        ShipMainUI.RegWorldWait();

        WEAPONSLOT slot = m_kWeaponList[m_nSelectSlot];

        if(slot.m_Weapons.Count == 0) {
            return;
        }

        CWWeapon weapon = slot.m_Weapons[0];

        // g_vFocus is treated as a screen point by ScreenPointToRay below, and also given to
        // CheckMeshbyPos and SelectBlockFromPos.
        Vector3 vDestPos = GameValues.g_vFocus;


        // Target priority: the focus UI target, then a collider mesh found at the focus point,
        // then a block selected at that point, then a point 200 units along the camera ray.
        GameObject gTarget = CWFocusUI.GetInstance.m_gTarget;
        if(gTarget == null) {
            gTarget = CWLib.CheckMeshbyPos(vDestPos, 128, (int)CWLayer.LAYER.COLLIDER);
        }

        Vector3 vFoucsPos, vNPos = new Vector3();
        BoxCollider bCol = null;
        m_fPrevDist = 0.0f;
        m_vBlockTarget = Vector3.zero;
        if(gTarget == null) {

            if(CWLib.SelectBlockFromPos(vDestPos, ref vNPos) == false) {

                Ray ray = CWMainCamera.g_Main.ScreenPointToRay(vDestPos);
                
                

                // The ray end is shifted back by the offset from the camera origin to the ship, so
                // the aim point is ray.origin + 200 * direction - (ship - ray.origin).
                Vector3 vMove = transform.position - ray.origin;

                vFoucsPos = ray.origin + ray.direction * 200;
                
                vFoucsPos = vFoucsPos - vMove;

                vorigin = ray.origin;
                vdirection = ray.direction;

                vorigin2 = ray.origin + vMove;
                vdirection2 = ray.direction + vMove;

                vdirection2.Normalize();

                m_vBlockTarget = vFoucsPos;

            } else {
                m_vBlockTarget = vNPos;
                m_fPrevDist = 0.0f;
                vFoucsPos = vNPos;
            }

        } else {

            // Build blocks are aimed at through their hit dummy and then dropped as a target, so
            // no transform is passed and no target id is reported.
            CWBlockBuild kBlock = gTarget.GetComponent<CWBlockBuild>();
            if(kBlock != null) {
                vFoucsPos = kBlock.m_gHitDummy.transform.position;
                gTarget = null;
            } else {
                vFoucsPos = gTarget.transform.position;
            }           
        }

        bool bHoming = false;

        // The target id comes from a CWClientUser on the target or a parent and decides which
        // network report is sent at the end.
        if(gTarget != null) {
            CWClientUser ss = gTarget.GetComponentInParent<CWClientUser>();
            if(ss != null) {
                nTargetID = ss.m_nID;
            }
            bHoming = true;
        } else {
            bHoming = false;
        }

        bHoming = true;//자동유도로 쏘기

        Vector3 vRealTarget = vFoucsPos;

        int nIndex = 0;
        int nRange = 2;

        Transform statTarget = null;
        if(gTarget != null) {
            statTarget = gTarget.transform;
        }

       

        // Each weapon's cost is subtracted from current energy in turn, and the check fails when
        // the remainder falls below four times that weapon's cost. With 100 energy and two weapons
        // costing 10, the remainders 90 and 80 stay above 40 and pass. Outside PVP maps a failure
        // shows a message and fires nothing; on PVP maps only the flag is set.
        int nUseEnergy = 0;
        int nShipEnergy = CBGetNowEnergy(m_nShipNumber);
        foreach(CWWeapon kweapon in slot.m_Weapons) {
            int nNeedEnergy = CBGetUseEnergy(m_nShipNumber, kweapon.m_kWeaponData.m_dwId);
            nShipEnergy -= nNeedEnergy;
            if(nShipEnergy < (nNeedEnergy * 4)) {
                GameValues.g_bNoteoughEnergy = true;
                if(CWPvpManager.GetInstance.IsPVPMap() == false) {
                    CWGame.MessageText("Energy is not enough!");
                    return;
                }
                
            }
        }


        // The first weapon aims at the focus point; each later one gets integer x and z offsets
        // from -nRange to nRange - 1, since the int overload of Random.Range excludes its upper
        // bound. nRange grows by one every two weapons: index 1 uses 2, indexes 2 and 3 use 3,
        // indexes 4 and 5 use 4.
        m_nNowDamage = 0;
        foreach(CWWeapon kShotWeapon in slot.m_Weapons) {

            nRange = 2 + (nIndex / 2);

            if(nIndex > 0) {
                float fX = Random.Range(-nRange, nRange);
                float fZ = Random.Range(-nRange, nRange);
                vRealTarget.x = vFoucsPos.x + fX;
                vRealTarget.z = vFoucsPos.z + fZ;
            }

            // Energy use and damage are counted only for weapons whose ShootFuc returns true.
            if(kShotWeapon.ShootFuc(bHoming, true, gameObject, vRealTarget, statTarget,
                    0.0f, Vector3.zero, false, Vector3.zero, bCol, false, new CWBaseShooter.CallBack_Bomb(HeroBomfuc)) == true) {

                nUseEnergy += CBUseWeapon(m_nShipNumber, kShotWeapon.m_kWeaponData.m_dwId);

                m_nNowDamage += kShotWeapon.m_kWeaponData.m_nDamage;

            }

            nIndex++;
        }

        if(nUseEnergy > 0) {
            ShipMainUI.Damage_EnergyUse(m_nNowDamage, -nUseEnergy);
        }

        CWWarGame.HeroShoot();

        // Both reports use the last scattered target point, which is then stored in
        // m_vBlockTarget.
        if(nTargetID > 0) {
            CBUserShootTargetShip(m_nClientID, m_nSelectSlot, nTargetID, 0);
        } else {
            CBUserShootShip(m_nClientID, m_nSelectSlot, vRealTarget);
        }
        m_vBlockTarget = vRealTarget;
        if(m_gTestTargetBox) {
            m_gTestTargetBox.transform.position = m_vBlockTarget;
        }
    }

    /// <summary>
    /// Undoes the newest record: m_bDeleted true removes the block through CWShipEditor.DelData,
    /// otherwise the stored block is added back through CWShipEditor.AddBlock; the record is
    /// dropped either way.
    /// </summary>
    public void UndoRun() {
        int t_nCount = m_kUndo.Count;
        if(t_nCount == 0) {
            return;
        }

        if(m_kUndo[t_nCount -1].m_bDeleted) {
            CWShipEditor.DelData(m_kUndo[t_nCount -1].m_ksblock.x,
                                 m_kUndo[t_nCount -1].m_ksblock.y,
                                 m_kUndo[t_nCount -1].m_ksblock.z, 
                                 m_kUndo[t_nCount -1].m_ksblock.m_nGItemNumber);
        } else {
            SHIPBLOCK kTemp = m_kUndo[t_nCount - 1].m_ksblock;
            CWShipEditor.AddBlock(kTemp.x, kTemp.y, kTemp.z, kTemp.m_nGItemNumber,
                                   kTemp.m_nColor, kTemp.m_nShape);
        }
        m_kUndo.RemoveAt(t_nCount - 1);
    }

    /// <summary>
    /// Removes the block object and, for a positive item number, spawns a debris box of that item
    /// at vPos truncated to integers.
    /// </summary>
    public void DieDelData(Vector3 vPos, int nBlock, GameObject gg, Vector3 vHitDir) {
        DelData(gg);
        if(nBlock > 0) {
            CTBlockbomb.MakeBlockBox((int)vPos.x, (int)vPos.y, (int)vPos.z, nBlock, 0, vHitDir, 3.0f);
        }

    }

    /// <summary>
    /// Hit from another user with no hitter object, applied at the ship's own position with range
    /// 0.
    /// </summary>
    public void UserHitDamage(GameObject gHitter, int nDamage) {
        HitDamage(gHitter, null, transform.position, nDamage, 0);
    }

    public void MainShipDieFuction() {
        CBDieMyShip(1);
    }

    /// <summary>
    /// Self-damage of 50 with range 6 at the ship's position and no owner, so none of the
    /// owner-based war or kill paths in HitDamage run.
    /// </summary>
    public void BlockDetect() {
        int nDamage = 50;
        int nRange = 6;
        HitDamage(null, null, transform.position, nDamage, nRange);
    }

    public CWClientUser GetClientUser() {
        return gameObject.GetComponentInParent<CWClientUser>();
    }

    /// <summary>
    /// Returns without effect when already dead, when AI is stopped, or for the main ship while
    /// invincibility is on. Then it gives feedback or runs war-start logic, applies native damage,
    /// handles death, spawns effects and debris, forwards hit statistics and rebuilds the mesh.
    /// </summary>
    public override void HitDamage(GameObject gOwner, GameObject gHitter, 
                                    Vector3 vPos, int nDamage, int nRange) {

        if(GetHP() <= 0) {
            return;
        }

        if(CWAICtrl.g_bAIStop) {
            return;
        }

        if(m_bMainShip == true) {
            if(GameValues.g_bMujuck) {
                return;
            }
        }

        CWClientUser kClientUser = GetClientUser();

        if(CWPvpManager.GetInstance.IsPVPMap() == true) {
            CWWarGame.g_bUserWarmode = true;
        }

        // The overlay alpha starts at 0.3 plus 0.7 times the lost HP fraction; 25 of 100 HP gives
        // 0.3 + 0.75 * 0.7 = 0.825.
        if(m_bMainShip == true) {
            GameObject gDamage = Instantiate(m_gDamageScreen) as GameObject;
            TweenAlpha csTrans = gDamage.GetComponentInChildren<TweenAlpha>();
            if(csTrans != null) {
                float fHp = GetHP();
                float fMaxHP = GetMaxHP();
                float fHpRate = 1 - (fHp / fMaxHP);
                if(fHpRate < 0.0f) {
                    fHpRate = 0.0f;
                }
                csTrans.from = 0.3f + fHpRate * 0.7f;
            }
            Destroy(gDamage, 3.0f);

            if(cbfuc_OnHitDamage != null) {
                cbfuc_OnHitDamage(gOwner);
            }
        } else {
            // A player hit on a friend is refused with a message before any damage is applied.
            CWShipManager ss = gOwner != null ? gOwner.GetComponent<CWShipManager>() : null;
            if(ss == CWGame.m_ShipManager) {
                if(CWFriendManager.GetInstance.IsFriend(m_nClientID) == true) {
                    CWGame.MessageText("Friendnoattak", Color.yellow, 60,null);
                    return;
                }
            }
            
            // Outside war mode a hit applies no damage. It starts the one-second timer, opens a
            // war (collect users start at once, others get a PVP request when the player is the
            // attacker, and an ownerless hit starts war with flag 0), calls the callback and
            // returns.
            if(CWWarGame.g_bUserWarmode == false) {
                m_kUserHitTimer = new CWTimer();
                m_kUserHitTimer.Begin(1.0f);

                if(kClientUser != null) {
                    if(gOwner != null) {
                        CWShipManager ss2 = gOwner.GetComponent<CWShipManager>();
                        if(ss2 == CWGame.m_ShipManager) {

                            if(CWFriendManager.GetInstance.IsFriend(m_nClientID) == true) {
                                CWGame.MessageText("Friendnoattak", Color.yellow, 60, null);
                                return;
                            }

                            if(kClientUser.m_nType == CWClientUser.USERTYPE.COLLECTUSER) {
                                CBUserStartWar(kClientUser.m_nID, 1);
                                ShipMainUI.MessageTitleShow("전투시작");
                                UserShipWarState();
                            } else {
                                CWPopMenuManager.GetInstance.m_PvpAskSend.Begine(m_nClientID);
                            }
                        }
                        
                    } else {
                        CBUserStartWar(kClientUser.m_nID, 0);
                    }

                } else {
                    if(gOwner != null) {
                        CWShipManager ss3 = gOwner.GetComponent<CWShipManager>();
                        if(ss3 == CWGame.m_ShipManager) {
                            ShipMainUI.MessageTitleShow("전투시작");
                        }
                    }
                }

                if(cbfuc_OnHitDamage != null) {
                    cbfuc_OnHitDamage(gOwner);
                }

                return;
            } else {
                // In war mode, hits return without damage while the timer exists; the first hit
                // after it has run out only clears it and also returns, so damage applies from the
                // hit after that.
                if(m_kUserHitTimer != null) {
                    if(m_kUserHitTimer.IsEnd() == true) {
                        m_kUserHitTimer = null;
                    }
                    return;
                }

                if(cbfuc_OnHitDamage != null) {
                    cbfuc_OnHitDamage(gOwner);
                }
            }

        }


        // Debris flies along the hitter's forward direction, or world forward when there is no
        // hitter.
        Vector3 vHitDir = Vector3.forward;
        if(gHitter != null) {
            vHitDir = gHitter.transform.forward;
        }

        // The library reports how many blocks were destroyed in nDelete and writes their item
        // numbers into the 10-entry array.
        int nDelete = 0;
        int[] nBlockArray = new int[10];
        CBHitDamage(m_nShipNumber, nDamage, nRange, ref nDelete, ref nBlockArray);

        // Remembers which online user the player last hit, in GameValues.g_nKillUserID.
        if(kClientUser != null && gOwner != null) {
            if(kClientUser.m_nType == CWClientUser.USERTYPE.ONLINEUSER) {
                CWShipManager kOtherShip = gOwner.GetComponent<CWShipManager>();
                if(kOtherShip == CWGame.m_ShipManager) {
                    GameValues.g_nKillUserID = kClientUser.m_nID;
                }
            }
        }

        // On the main ship's death the killer is reported through CBShipKill, with the PVP target
        // id used on PVP maps, and the kill message becomes the game-over text. An owner without a
        // ship manager gives the generic message instead.
        if(GetHP() <= 0) {
            if(m_bMainShip == true) {
                string szMessage = string.Empty;
                if(gOwner != null) {
                    CWShipManager ss = gOwner.GetComponent<CWShipManager>();
                    if(ss != null) {
                        CWClientUser tClient = ss.GetClientUser();
                        if(tClient != null) {
                            int nUserID = tClient.m_nID;

                            if(CWPvpManager.GetInstance.IsPVPMap() == false) {
                                CWPopMenuManager.GetInstance.m_PvpResult.Begin(tClient.m_nID, 0, false, 1, 45);
                            } else {
                                nUserID = GameValues.g_nTargetPvpUserID;
                            }

                            CBShipKill(nUserID, m_nClientID);

                            string szFormat = CWLocalization.GetString("AttackMe");
                            string szKill = string.Format(szFormat, tClient.m_szUserName);
                            ShipMainUI.MessageShow(szKill, new Color(255, 100, 0));
                            szMessage = szKill;
                        }
                    } else {
                        ShipMainUI.MessageShow("MyKillInfo", new Color(255, 100, 0));
                        szMessage = CWLocalization.GetString("MyKillInfo");
                    }
                    CWWarGame.SetGameOverString(szMessage);
                    GameValues.m_gMyKillEnumy = gOwner;
                }              
            } else {
                // When the player kills another user's ship: war mode ends, the kill is reported,
                // 1 cash and 1 experience are granted, achievements advance, the progress bar
                // hides, and either the result popup opens or, on PVP maps for friend users, the
                // user's death is reported.
                if(gOwner != null && kClientUser != null) {
                    CWShipManager ss = gOwner.GetComponent<CWShipManager>();
                    if(ss == CWGame.m_ShipManager) {
                        CWWarGame.g_bUserWarmode = false;
                        CBShipKill(ss.m_nClientID, m_nClientID);
                        CBAddKillUserData(m_nClientID, (int)kClientUser.m_nType);

                        string szFormat = "Usercach";
                        int nExp = 0;
                        {
                            CWGame.UpdateCash(1);
                            szFormat = "Usercach";
                            CWGame.AddExp(1);
                        }
                        string szFormat1 = CWLocalization.GetString(szFormat);
                        string szCash = string.Format(szFormat1, kClientUser.m_szUserName);
                        ShipMainUI.Message_GetCash(szCash, nExp);
                        CWAchievement.UpdateQuest(CWAchievement.TYPE.DESTROY_USER);
                        CWAchievement.GetInstance.CountAdd(CWAchievement.TYPE.DESTROY_USER_5);
                                               
                        if(m_csProgressBar != null) {
                            m_csProgressBar.gameObject.SetActive(false);
                        }

                        if(CWPvpManager.GetInstance.IsPVPMap() == false) {
                            CWPopMenuManager.GetInstance.m_PvpResult.Begin(m_nClientID, 0, true, 1, 50);
                        } else {
                            if(kClientUser.m_nType == CWClientUser.USERTYPE.FRIENDUSER) {
                                CBUserDie(kClientUser.m_nID);
                            }
                        }

                    }
                }
            }

            if(cbfuc_OnDroneUserDie != null) {
                cbfuc_OnDroneUserDie(gOwner);
            }          
        }

        if(m_gExplore) {
            BombEffectList.Show(m_gExplore.name, transform.position);
        }

        // Only non-main ships drop debris. Each destroyed block rolls (int)(Random.value * 100) %
        // 50, which is 1 only for rolls of 1 and 51 out of 0 to 100, so roughly 2 percent of
        // blocks drop a resource box.
        if(nDelete > 0) {
            int nResource = 0;
            for(int i = 0; i < nDelete; i++) {
                if(m_bMainShip == false) {
                    int nPro = (int)(Random.value * 100) % 50;
                    if(nPro == 1) {
                        nResource = CWGame.AddResource(nBlockArray[i]);                                                                
                        CTBlockbomb.MakeBlockBox((int)vPos.x, (int)vPos.y, (int)vPos.z, nBlockArray[i], nResource, vHitDir, 2.0f);
                    }
                }
            }
        }

        // For non-main ships the base handling runs, then hit statistics: player hits go to
        // CWWarGame with this ship's client id, and hits by another user with m_bCallFriend set
        // are reported through CBUserHit.
        if(m_bMainShip == false) {
            base.HitDamage(gOwner, gHitter, vPos, nDamage, nRange);

            CWShipManager ss = gOwner != null ? gOwner.GetComponent<CWShipManager>() : null;
            if(ss == CWGame.m_ShipManager) {
                CWWarGame.OnHitFuc();
                if(m_nClientID > 0) {
                    CWWarGame.UserHit(m_nClientID, nDamage);
                }
            } else if(ss != null) {
                CWClientUser hitter = ss.GetClientUser();
                if(hitter != null) {
                    if(hitter.m_bCallFriend == true) {
                        CBUserHit(hitter.m_nID, m_nClientID, nDamage);
                    }
                    
                }
            }
        }

        // A surviving ship gets its hull mesh rebuilt unless a load or rebuild is already running.
        if(GetHP() > 0) {
            if(m_bLoading == false) {
                StartCoroutine("UpdateShipData");
            }
        }

        CWLib.PlaySound(m_HitSound, null);
    }

    /// <summary>
    /// Block objects are named after the packed cell number from CWLib.GetNumber; this unpacks the
    /// name back into x, y and z.
    /// </summary>
    void GetNumber(GameObject gg, ref int x, ref int y, ref int z) {
        long nLong = CWLib.ConvertLong(gg.name);
        x = CWLib.GetNumberX(nLong);
        y = CWLib.GetNumberY(nLong);
        z = CWLib.GetNumberZ(nLong);
    }

    /// <summary>
    /// Deletes by object: reads the native block for the undo record, deletes it natively, removes
    /// the weapon from its slot and destroys the object. Unlike the coordinate overload it does not
    /// rebuild the hull mesh.
    /// </summary>
    public void DelData(GameObject gg) {

        long nLong = CWLib.ConvertLong(gg.name);
        int x = CWLib.GetNumberX(nLong);
        int y = CWLib.GetNumberY(nLong);
        int z = CWLib.GetNumberZ(nLong);

        SHIPBLOCK a = new SHIPBLOCK();
        CBGetShipData(m_nShipNumber, x, y, z, 
                                     ref a.m_nGItemNumber,
                                     ref a.m_nColor, ref a.m_nShape);
        a.x = x;
        a.y = y;
        a.z = z;
        AddUndo(true, a);
        CBShipDelData(m_nShipNumber, x, y, z);
        
        CWWeapon kWeapon = gg.GetComponent<CWWeapon>();
        DelWeapon(a.m_nGItemNumber, kWeapon);
        Destroy(gg);
        m_bUpdated = true;
    }

    /// <summary>
    /// Deletes by cell: the object is found by its packed name anywhere under this ship, a weapon
    /// is removed only when present, and UpdateBlock rebuilds the hull mesh afterwards.
    /// </summary>
    public void DelData(int x, int y, int z, bool bUndo = true) {
  
        SHIPBLOCK a = new SHIPBLOCK();
        CBGetShipData(m_nShipNumber, x, y, z, 
                                     ref a.m_nGItemNumber,
                                     ref a.m_nColor, ref a.m_nShape);
        a.x = x;
        a.y = y;
        a.z = z;
        if(bUndo) {
            AddUndo(true, a);
        }
        CBShipDelData(m_nShipNumber, x, y, z);

        string szName = CWLib.GetNumber(x, y, z).ToString();

        GameObject gg = CWLib.FindChild(gameObject, szName);
       
        if(gg) {
            CWWeapon kWeapon = gg.GetComponent<CWWeapon>();
            if(kWeapon) {
                DelWeapon(a.m_nGItemNumber, kWeapon);
            }
            
            Destroy(gg);
        }

        m_bUpdated = true;

        UpdateBlock();
    }

    /// <summary>
    /// Builds the block record and its object through CreateBlock; returns null when no object was
    /// made, such as hull blocks in equip-only loads. EDIT game type adds colliders, nLayer of zero
    /// or less keeps the layer set by CreateBlock, and picking and buster blocks are registered.
    /// </summary>
    public SHIPBLOCK CreateBlockData(int x, int y, int z, int nGItemNumber, int nColor,
                                        int nShape, int nRestore, bool bOnlyEquip, int nLayer) {

        SHIPBLOCK t_nShipData = new SHIPBLOCK();
        t_nShipData.x = x;
        t_nShipData.y = y;
        t_nShipData.z = z;
        t_nShipData.m_nColor = nColor;
        t_nShipData.m_nGItemNumber = nGItemNumber;
        t_nShipData.m_nShape = nShape;
        t_nShipData.m_nRestore = nRestore;

        GameObject gg = CreateBlock(t_nShipData, bOnlyEquip);
        if(gg == null) {
            return null;
        }

        if(ShipMainUI.GetGameType() == ShipMainUI.GAMETYPE.EDIT) {
            SubAddMeshCollider(gg.transform);
        }

        if(nLayer > 0) {
            CWLib.SetGameObjectLayer(gg, nLayer);
        }

        gg.name = CWLib.GetNumber(x, y, z).ToString();

        if(CBIsPickingBlock(nGItemNumber) == 1) {
            m_kPickingBlock.Add(gg);
        }

        if(CBIsBusterBlock(nGItemNumber) == 1) {
            m_kBuster.Add(gg);
        }

        return t_nShipData;
    }

    /// <summary>
    /// Adds a block visually and then natively; the CreateBlockData result is used directly, so
    /// callers need m_gChildList set and a block that yields an object.
    /// </summary>
    public void AddData(int x, int y, int z, int nGItemNumber, int nColor,
                                        int nShape, bool bUndo = true) {

        SHIPBLOCK t_nShipData = CreateBlockData(x, y, z, nGItemNumber, nColor, nShape, 0, false, gameObject.layer);
        

        CBShipAddData(m_nShipNumber, t_nShipData.x, t_nShipData.y, t_nShipData.z,
                                 t_nShipData.m_nGItemNumber, t_nShipData.m_nColor,
                                 t_nShipData.m_nShape);
        if(bUndo) {
            AddUndo(false, t_nShipData);
        }
        
        m_bUpdated = true;
        
    }

    /// <summary>
    /// A deletion is stored as a record that re-adds the block (m_bDeleted false) and is skipped
    /// when its shape is 0; an addition is stored as a record that removes it again.
    /// </summary>
    void AddUndo(bool bdeteded, SHIPBLOCK sblock) {
        if(bdeteded) {
            if(sblock.m_nShape == 0) {
                return;
            }
            UNDODATA a = new UNDODATA();
            a.m_bDeleted = false;
            a.m_ksblock = sblock;
            m_kUndo.Add(a);
        } else {
            UNDODATA a = new UNDODATA();
            a.m_bDeleted = true;
            a.m_ksblock = sblock;
            m_kUndo.Add(a);
        }
    }

    public Vector3 GetSize() {
        return m_vSize;
    }

    /// <summary>
    /// Sets every entry to one of eight fixed RGB colors for indexes 0 to 7 with full alpha; any
    /// other index leaves the array unchanged.
    /// </summary>
    void SetMeshColor(int nColor, ref Color[] kColor) {

        for(int i = 0; i < kColor.Length; i++) {
            if(nColor == 0) {
                kColor[i].a = 1.0f; kColor[i].r = 1.0f; kColor[i].g = 1.0f; kColor[i].b = 1.0f;
            }
            if(nColor == 1) {
                kColor[i].a = 1.0f; kColor[i].r = 1.0f; kColor[i].g = 0.0f; kColor[i].b = 0.0f;
            }
            if(nColor == 2) {
                kColor[i].a = 1.0f; kColor[i].r = 0.0f; kColor[i].g = 0.0f; kColor[i].b = 1.0f;
            }
            if(nColor == 3) {
                kColor[i].a = 1.0f; kColor[i].r = 0.0f; kColor[i].g = 1.0f; kColor[i].b = 0.0f;
            }
            if(nColor == 4) {
                kColor[i].a = 1.0f; kColor[i].r = 0.7f; kColor[i].g = 0.7f; kColor[i].b = 0.7f;
            }
            if(nColor == 5) {
                kColor[i].a = 1.0f; kColor[i].r = 1.0f; kColor[i].g = 1.0f; kColor[i].b = 0.0f;
            }
            if(nColor == 6) {
                kColor[i].a = 1.0f; kColor[i].r = 0.0f; kColor[i].g = 1.0f; kColor[i].b = 1.0f;
            }
            if(nColor == 7) {
                kColor[i].a = 1.0f; kColor[i].r = 0.5f; kColor[i].g = 0.5f; kColor[i].b = 0.5f;
            }

        }


    }

    /// <summary>
    /// Combines every child block mesh into one new mesh on gMeshObject, giving each its item UVs
    /// and color. Every child needs a MeshFilter and must resolve through FindBlock, and the
    /// children's world matrices are used.
    /// </summary>
    public void MakeMergeMesh(GameObject gMeshObject) {

        if(m_gChildList == null) {
            return;
        }

        CombineInstance[] combine = new CombineInstance[m_gChildList.transform.childCount];

        for(int i = 0; i < m_gChildList.transform.childCount; i++) {
            Transform tt = m_gChildList.transform.GetChild(i);
            SHIPBLOCK sblock = FindBlock(tt.gameObject);
            int nSize = tt.GetComponent<MeshFilter>().sharedMesh.vertexCount;

            Vector2[] uvs = new Vector2[nSize];
            Color[] kColor = new Color[nSize];
            SetMeshColor(sblock.m_nColor, ref kColor);
            CBGetGItemUVData(sblock.m_nGItemNumber, ref uvs);

            combine[i].mesh = tt.GetComponent<MeshFilter>().mesh;
            combine[i].mesh.uv = uvs;
            combine[i].mesh.colors = kColor;
            combine[i].transform = tt.localToWorldMatrix;
        }

        gMeshObject.GetComponent<MeshFilter>().mesh = new Mesh();
        gMeshObject.GetComponent<MeshFilter>().mesh.CombineMeshes(combine);
        gMeshObject.SetActive(true);

    }
    
    /// <summary>
    /// Returns the current blocks to the inventory natively, clears this side, and adds two
    /// starting blocks of item 2, color 0, shape 1 at cells (16,4,12) and (15,4,12) without undo
    /// records.
    /// </summary>
    public void NewFile() {
        CBReturnInvenShipData();
        Clearfile();
        AddData(16, 4, 12, 2, 0, 1, false);
        AddData(15, 4, 12, 2, 0, 1, false);
    }

    /// <summary>
    /// Resets only the managed-side lists and flags and destroys the child objects and mesh; native
    /// block data stays.
    /// </summary>
    public void Clearfile() {

        m_bLoad = false;

        m_bTurboFlag = false;
        m_kUndo = new List<UNDODATA>();
        m_kWeaponList = new List<WEAPONSLOT>();
        m_kPickingBlock = new List<GameObject>();
        m_kBuster = new List<GameObject>();
        
       
        Delete();
    }

    /// <summary>
    /// Compares the squared horizontal distance with 150 squared to avoid a square root; height is
    /// ignored. Offsets of 100 on x and 120 on z give 24400, above 22500, so the point counts as
    /// far.
    /// </summary>
    public bool IsFarDist(Vector3 vPos) {
        Vector3 vMPos = transform.position;
        float fDist = ((vMPos.x - vPos.x) * (vMPos.x - vPos.x) 
                      + (vMPos.z - vPos.z) * (vMPos.z - vPos.z));
        if(fDist < 150.0f * 150.0f) {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Loading a slot replaces the ship handle and 0 means failure. A false result from LoadFile
    /// only means the load was deferred because the object is inactive; Init runs it later.
    /// </summary>
    public bool LoadSlot(int nSlot) {
        m_nShipNumber = CBShipLoadSlot(nSlot);
        if(m_nShipNumber == 0) {
            return false;
        }
        if(LoadFile() == false) {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Each file loader asks the library to load and then rebuilds through LoadFile; a zero native
    /// result or a deferred LoadFile returns false.
    /// </summary>
    public bool LoadGamefile(string szName) {
        if(CBShipLoadGamefile(m_nShipNumber, szName) == 0) {
            return false;
        }
        if(LoadFile() == false) {
            return false;
        }
        return true;
    }

    public bool LoadFileforTool(string szName) {
        if(CBShipListLoad(m_nShipNumber, szName) == 0) {
            return false;
        }
        if(LoadFile() == false) {
            return false;
        }
        return true;
    }

    public void CalBlockCount() {
        CBCalBlockCount(m_nShipNumber);
    }

    public int GetShipPrice_cash() {
        return CBMyShipPrice_cash(m_nShipNumber);
    }

    public int GetShipPrice() {
        return CBMyShipPrice(m_nShipNumber);
    }

    public bool LoadExShipFile(string szName) {
        if(CBExShipLoad(m_nShipNumber, szName) == 0) {
            return false;
        }
        if(LoadFile() == false) {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Clears the dirty flag and writes to the named list file regardless of whether anything
    /// changed.
    /// </summary>
    public void SaveFile(string szName) {
        m_bUpdated = false;
        CBShipListSave(m_nShipNumber, szName);
    }

    public bool Load() {
        m_bUpdated = false;
        return LoadFile();
    }

    /// <summary>
    /// Writes only when there are unsaved changes and clears the flag first.
    /// </summary>
    public void Save()  {
        if(m_bUpdated == false) {
            return;
        }
        m_bUpdated = false;
        CBSaveShip();
    }

    /// <summary>
    /// Converts a grid cell to a local position: cells are half a unit apart and offset by 16, 4
    /// and 16, so cell (16,4,12) maps to (0, 0, -2).
    /// </summary>
    Vector3 GetPos(int x, int y, int z) {
        return new Vector3(x - 16.0f, y - 4.0f, z - 16.0f) * 0.5f;
    }

    /// <summary>
    /// Removes the weapon from the first slot whose item number matches exactly and removes the
    /// slot when it becomes empty; the loop returns right after changing the list, so it keeps
    /// iterating no further.
    /// </summary>
    void DelWeapon(int nGItemNumber, CWWeapon cs) {
        foreach(WEAPONSLOT slot in m_kWeaponList) {
            if(slot.m_nGItemNumber == nGItemNumber) {
                slot.m_Weapons.Remove(cs);
                if(slot.m_Weapons.Count == 0) {
                    m_kWeaponList.Remove(slot);
                }
                return;
            }
        }
    }

    /// <summary>
    /// Maps item numbers to weapon groups 1 to 10 and every other number to 0; AddWeapon puts
    /// weapons with equal group values into the same slot, so all group-0 items share one.
    /// </summary>
    int GetWeaponValue(int nGItemNumber) {
        if( nGItemNumber == 13 || nGItemNumber == 120 || 
            nGItemNumber == 126 || nGItemNumber == 132) {
            return 1;
        }
        if( nGItemNumber == 15 || nGItemNumber == 121 
            || nGItemNumber == 127 || nGItemNumber == 133) {
            return 2;
        }
        if( nGItemNumber == 17 || nGItemNumber == 122 ||
            nGItemNumber == 128 || nGItemNumber == 134) {
            return 3;
        }
        if( nGItemNumber == 101 || nGItemNumber == 123 ||
            nGItemNumber == 129 || nGItemNumber == 135) {
            return 4;
        }
        if( nGItemNumber == 102 || nGItemNumber == 124 ||
            nGItemNumber == 130 || nGItemNumber == 136) {
            return 5;
        }
        if( nGItemNumber == 103 || nGItemNumber == 125 ||
            nGItemNumber == 131 || nGItemNumber == 137) {
            return 6;
        }
        if( nGItemNumber == 12 ) {
            return 7;
        }
        if( nGItemNumber == 14 ) {
            return 8;
        }
        if( nGItemNumber == 16 ) {
            return 9;
        }
        if(nGItemNumber == 106) {
            return 10;
        }
        return 0;
    }

    /// <summary>
    /// Appends the weapon to the first slot with the same group value, otherwise opens a new slot
    /// keyed by this item number; the weapon's dummy name is set to "Dummy" in both cases.
    /// </summary>
    void AddWeapon(int nGItemNumber, CWWeapon cs) {

        foreach(WEAPONSLOT slot in m_kWeaponList) {

            if(GetWeaponValue(slot.m_nGItemNumber) == GetWeaponValue(nGItemNumber)) {
                cs.m_szDummy = "Dummy";
                slot.m_Weapons.Add(cs);
                return;
            }

        }

        WEAPONSLOT nSlot = new WEAPONSLOT();
        nSlot.m_nGItemNumber = nGItemNumber;
        nSlot.m_Weapons = new List<CWWeapon>();
        nSlot.m_Weapons.Add(cs);
        cs.m_szDummy = "Dummy";

        m_kWeaponList.Add(nSlot);
    }

    /// <summary>
    /// In equip-only mode shape-1 blocks are skipped unless they are engines, turbo busters,
    /// picking or weapon items, and engines are then created as full blocks. The object is placed
    /// by GetPos under m_gChildList with its layer. Weapon items get native weapon data, hero-team
    /// flag and capacity 1000, and all but MOTER types join a slot; one without a CWWeapon
    /// component returns early.
    /// </summary>
    GameObject CreateBlock(SHIPBLOCK nShipData, bool bOnlyEquip) {
        if(m_gChildList == null) {
            return null;
        }

        bool bCreate = true;
        if(bOnlyEquip && nShipData.m_nShape == 1) {
            bCreate = false;
            if(CBIsGItemType(nShipData.m_nGItemNumber, (int)CWNumber.GITEMTYPE.ENGIN) == 1) {
                bCreate = true;
                bOnlyEquip = false;
            } else if(CBIsGItemType(nShipData.m_nGItemNumber, (int)CWNumber.GITEMTYPE.TUBUSTER) == 1) {
                bCreate = true;
            } else if(CBIsGItemType(nShipData.m_nGItemNumber, (int)CWNumber.GITEMTYPE.PICKING) == 1) {
                bCreate = true;
            } else if(CBIsGItemType(nShipData.m_nGItemNumber, (int)CWNumber.GITEMTYPE.WEAPON) == 1) {
                bCreate = true;
            }
        }

        if(bCreate == false) {
            return null;
        }

        GameObject gg = CWMainShipEditor.CreateEquip(nShipData.m_nColor, nShipData.m_nShape,
                                                    nShipData.m_nGItemNumber, nShipData.m_nRestore, bOnlyEquip);
        if(gg == null) {
            return null;
        }

        Vector3 vPos = GetPos(nShipData.x, nShipData.y, nShipData.z);

        Quaternion nRot = new Quaternion();

        gg.transform.parent = m_gChildList.transform;
        gg.transform.localPosition = vPos;
        gg.transform.localRotation = nRot;
        gg.layer = m_gChildList.layer;

        CWLib.SetGameObjectLayer(gg, m_gChildList.layer);

        int nWeaponID = CBGetWeaponByGItem(nShipData.m_nGItemNumber);
        if(nWeaponID > 0) {
            CWWeapon kWeapon = gg.GetComponent<CWWeapon>();
            if(kWeapon == null) {
                return gg;
            }
            CBGetWeaponData(nWeaponID, ref kWeapon.m_kWeaponData);

            if(gameObject == CWGame.g_gHero) {
                kWeapon.m_bHeroTeam = true;
            } else {
                kWeapon.m_bHeroTeam = false;
            }
            kWeapon.m_nCapacityCount = 1000;
            if(kWeapon.m_kWeaponData.m_nType != (int)CWNumber.WEAPONTYPE.MOTER) {
                AddWeapon(nShipData.m_nGItemNumber, kWeapon);
            }
        }

        return gg;
    }

    void DieShip() {

    }

 

    /// <summary>
    /// Walks from tt up through its parents; true when this ship's transform is tt or one of its
    /// ancestors.
    /// </summary>
    public bool IsMyShip(Transform tt) {
        
        Transform my = transform;
        Transform checkTr = tt;
        do {
            if(checkTr == my) {
                return true;
            }

            checkTr = checkTr.parent;
        } while(checkTr != null);

        return false;
    }

    /// <summary>
    /// Depth-first search that is true when gg2 is gg or any descendant of gg.
    /// </summary>
    bool IsCompareObject(GameObject gg, GameObject gg2) {
        if(gg == gg2) {
            return true;
        }

        for(int i = 0; i < gg.transform.childCount; i++) {
            Transform tt = gg.transform.GetChild(i);
            
            if(IsCompareObject(tt.gameObject, gg2) == true) {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Colors every direct child with that name and marks the ship dirty even when nothing matched.
    /// </summary>
    public void SetBlockColor(string szname, Color kColor) {

        if(m_gChildList == null) {
            return;
        }

        for(int i = 0; i < m_gChildList.transform.childCount; i++) {
            Transform tt = m_gChildList.transform.GetChild(i);
            if(tt.name == szname) {
                CWLib.SetColorChild(tt, kColor);
            }
        }
        m_bUpdated = true;
    }

    /// <summary>
    /// Finds the direct child that is or contains gg and returns its block read from native data at
    /// the cell decoded from the child's name; null when none matches.
    /// </summary>
    public SHIPBLOCK FindBlock(GameObject gg) {
        if(m_gChildList == null) {
            return null;
        }

        for(int i = 0; i < m_gChildList.transform.childCount; i++) {
            Transform tt = m_gChildList.transform.GetChild(i);
            GameObject temp = tt.gameObject;
            if(IsCompareObject(temp, gg)) {
                long nLong = CWLib.ConvertLong(temp.name);
                int x = CWLib.GetNumberX(nLong);
                int y = CWLib.GetNumberY(nLong);
                int z = CWLib.GetNumberZ(nLong);
                SHIPBLOCK cs = new SHIPBLOCK();
                cs.x = x;
                cs.y = y;
                cs.z = z;
                CBGetShipData(m_nShipNumber, x, y, z,
                                            ref cs.m_nGItemNumber,
                                            ref cs.m_nColor, ref cs.m_nShape);
                return cs;
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the block of the direct child after the one containing gg and moves gg to it; null
    /// when gg is in the last child or not found.
    /// </summary>
    public SHIPBLOCK FindNextBlock(ref GameObject gg) {
        if(m_gChildList == null) {
            return null;
        }

        for(int i = 0; i < m_gChildList.transform.childCount; i++) {
            Transform tt = m_gChildList.transform.GetChild(i);
            GameObject temp = tt.gameObject;
            if(IsCompareObject(temp, gg)) {

                if(i + 1 == m_gChildList.transform.childCount) {
                    return null;
                }

                temp = m_gChildList.transform.GetChild(i + 1).gameObject;
                if(temp == null) {
                    return null;
                }

                long nLong = CWLib.ConvertLong(temp.name);
                int x = CWLib.GetNumberX(nLong);
                int y = CWLib.GetNumberY(nLong);
                int z = CWLib.GetNumberZ(nLong);
                SHIPBLOCK cs = new SHIPBLOCK();
                cs.x = x;
                cs.y = y;
                cs.z = z;
                CBGetShipData(m_nShipNumber, x, y, z,
                                            ref cs.m_nGItemNumber,
                                            ref cs.m_nColor, ref cs.m_nShape);
                gg = temp;
                return cs;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the bomb cooldown while the bomb is cooling; otherwise the remaining fraction of the
    /// selected slot's first weapon cooldown, clamped to 0 to 1, so 1.5 of 3 seconds left gives
    /// 0.5. A weapon with zero cooldown returns 1.
    /// </summary>
    public float GetCoolTime() {
        if(CWBomb.GetInstance) {
            if(CWBomb.GetInstance.IsCooltime()) {
                return CWBomb.GetInstance.GetCoolTime();
            }
        }

        if(m_kWeaponList.Count == 0) {
            return 0.0f;
        }

        if(m_nSelectSlot >= m_kWeaponList.Count) {
            return 0.0f;
        }

        WEAPONSLOT slot = m_kWeaponList[m_nSelectSlot];

        if(slot == null) {
            return 0.0f;
        }

        CWWeapon temp = slot.m_Weapons[0];
        if(temp != null) {
            if(temp.m_kWeaponData.m_fCooltime == 0.0f) {
                return 1.0f;
            }

            float fOut = temp.GetRestCoolTime();
            float fAll = temp.m_kWeaponData.m_fCooltime;

            if(fOut < 0.0f) {
                return 0.0f;
            }

            float tt = fOut / fAll;
            if(tt > 1.0f) {
                return 1.0f;
            }

            return tt;
        }
        return 1.0f;

    }

    /// <summary>
    /// Turbo overrides the native speed with 45 when it is under 20 and 55 otherwise; the avoid
    /// flag triples the native speed.
    /// </summary>
    public float GetSpeed() {

        if(m_bTurboFlag == true) {
            float fSpeed = CBGetSpeed(m_nShipNumber);
            if(fSpeed < 20.0f) {
                return 45.0f;
            }
            return 55.0f;
        }

        if(CWAboid.g_bAvoidflag) {
            return CBGetSpeed(m_nShipNumber) * 3;
        }
        return CBGetSpeed(m_nShipNumber);
    }

    void Awake() {
    }

    public void ShowNameBar() {
        MakeBar();
    }

    public void ShowCheck() {
        m_gBody.SetActive(true);
    }

    public void HideNameBar() {
        if(m_gNameBar != null) {
            m_gNameBar.SetActive(false);
        }
    }

    /// <summary>
    /// Hides the info text, shows the war mode marker and turns on war mode globally; m_gNameBar
    /// must be assigned.
    /// </summary>
    public void UserShipWarState() {
        Transform tt = m_gNameBar.transform.Find("InfoText");
        if(tt != null) {
            tt.gameObject.SetActive(false);
        }

        if(m_gWarMode != null) {
            m_gWarMode.SetActive(true);
        }

        CWWarGame.g_bUserWarmode = true;
    }

    /// <summary>
    /// The bar is shown only in the WAR game type and is placed at the native progress dummy. Name
    /// color: green for the main ship and non-collect ships, yellow for friends, red for auto
    /// attackers, gray for other collect users.
    /// </summary>
    public void MakeBar() {
 
        if(ShipMainUI.GetGameType() != ShipMainUI.GAMETYPE.WAR) {
            if(m_gNameBar != null) {
                m_gNameBar.SetActive(false);
            }
            return;
        } else {
            if(m_gNameBar != null) {
                m_gNameBar.SetActive(true);
            }
        }

        if(m_csProgressBar != null) {
            Vector3 vPos = new Vector3();
            CBGetProgressDummeyPos(m_nShipNumber, ref vPos);
            m_csProgressBar.gameObject.transform.localPosition = vPos;
        }

        if(m_gNameBar != null) {
            Vector3 vPos = new Vector3();
            CBGetProgressDummeyPos(m_nShipNumber, ref vPos);
            m_gNameBar.gameObject.transform.localPosition = vPos;

            Transform tt = m_gNameBar.transform.Find("InfoText");
            if(tt != null) {
                if(m_bCollectUser) {
                    if(m_bFriend) {
                        TextMesh kTxt = tt.GetComponent<TextMesh>();
                        if(kTxt != null) {
                            kTxt.text = CWLocalization.GetString("MyFriend");
                        }
                    } else {
                        TextMesh kTxt = tt.GetComponent<TextMesh>();
                        if(kTxt != null) {
                            kTxt.text = CWLocalization.GetString("Collecting");
                        }
                    }
                } else {
                    tt.gameObject.SetActive(false);
                }
            }

            tt = m_gNameBar.transform.Find("NameText");
            if(tt != null) {
                TextMesh kTxt = tt.GetComponent<TextMesh>();
                if(kTxt != null) {
                    kTxt.text = m_szUserName;
                    if(m_bMainShip == false) {
                        if(m_bCollectUser) {
                            if(m_bFriend) {
                                kTxt.color = new Color(1.0f, 1.0f, 0.0f);
                            } else {
                                if(m_bAutoAttack) {
                                    kTxt.color = new Color(1.0f, 0.0f, 0.0f);
                                } else {
                                    kTxt.color = new Color(0.8f, 0.8f, 0.8f);
                                }
                            }
                        } else {
                            kTxt.color = new Color(0.0f, 1.0f, 0.0f);
                        }
                    } else {
                        kTxt.color = new Color(0.0f, 1.0f, 0.0f);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Loads when native blocks exist, then places the follow point and camera for the main ship.
    /// The follow point moves back along its forward by distance minus m_fDeltaDist, so 25 moves it
    /// back 10; distances over 100 in magnitude are replaced with 1. m_bInited is set last.
    /// </summary>
    void StartShip() {
        if(m_nShipNumber == 0) {
            return;
        }

        if(CBShipDataCount(m_nShipNumber) > 0) {
            Load();
        }

        if(m_gFollow != null) {
            if(m_bMainShip == true) {
                if(m_gMainCamera != null) {
                    m_gFollow.transform.LookAt(m_gLook.transform);

                    float fDist = CBGetShipDist(m_nShipNumber);
                    if(Mathf.Abs(fDist) > 100.0f) {
                        fDist = 1.0f;
                    }
                    float fMove = fDist - m_fDeltaDist;
                    m_gFollow.transform.position -= (fMove) * m_gFollow.transform.forward;

                    m_gMainCamera.transform.position = m_gFollow.transform.position;
                    m_gMainCamera.transform.rotation = m_gFollow.transform.rotation;
                }
            }
        }

        m_bInited = true;
    }

    /// <summary>
    /// Starts a load deferred by LoadFile once the object is active and no load is running.
    /// </summary>
    protected override void Init() {
        if(m_bPreLoad == true) {
            m_bPreLoad = false;
            if(m_bLoading == false) {
                m_bLoading = true;
                StartCoroutine("CreateShipData");
            }
        }
        m_vPrepos = transform.position;
        base.Init();
    }

    /// <summary>
    /// The first run loads the ship and places the camera before the base handling.
    /// </summary>
    public override bool OnceRun() {
        StartShip();
        return base.OnceRun();
    }

    /// <summary>
    /// Spawns the descent prefab, hands it this manager and the end callback, and shows the down
    /// smoke, which the next successful load hides.
    /// </summary>
    public void DownFly(CWMovePath.Callback_EndEvent EndEventFuc = null) {
        if(m_gDownflyPrefab == null) {
            return;
        }

        GameObject gInst = Instantiate(m_gDownflyPrefab) as GameObject;
        if(gInst == null) {
            return;
        }

        CWDownShipAction csA = gInst.GetComponent<CWDownShipAction>();
        if(csA != null) {
            csA.EndEventFuc = EndEventFuc;
            csA.m_ShipManager = this;
        }
        if(m_gDownSmoke != null) {
            m_gDownSmoke.SetActive(true);
        }
    }

    bool m_bDetectError = false;
    /// <summary>
    /// Only the main ship records the request; Run shows the message once on its next call.
    /// </summary>
    public void AddDetectErrorMessage() {
        if(m_bMainShip) {
            m_bDetectError = true;
        }
    }

    /// <summary>
    /// Does nothing during move effects or without a ship handle; otherwise shows a pending detect
    /// message once.
    /// </summary>
    public override void Run() {
        if(GameValues.g_bMoveEffecting) {
            return;
        }

        if(m_nShipNumber == 0) {
            return;
        }
        
        if(m_bDetectError) {
            m_bDetectError = false;
            if(m_bMainShip) {
                CWGame.MessageText("Not Detect!", Color.yellow, 60, null);
            }
        }

    }

    /// <summary>
    /// Rotates z by the vertical input and y by the negated horizontal input, scaled by
    /// m_fRotatespeed and frame time.
    /// </summary>
    public void RotateFucPlay(Vector3 vDelta) {
        Vector3 myImpulse = transform.localEulerAngles;
	    myImpulse.z += m_fRotatespeed * vDelta.y * Time.deltaTime;
        myImpulse.y -= m_fRotatespeed * vDelta.x * Time.deltaTime;
        transform.localEulerAngles = myImpulse;
    }

    /// <summary>
    /// Adds a fixed step per call, not scaled by frame time, so the spin rate depends on how often
    /// it is called.
    /// </summary>
    void RotateFuc() {
        if(m_bRotateflag == false) {
            return;
        }

        Vector3 myImpulse = transform.localEulerAngles;
	    myImpulse.z += m_fRotatespeed;

        transform.localEulerAngles = myImpulse;
    }

    public void RotateRoundUp() {
        m_bRotateflag = false;
    }

    /// <summary>
    /// Right and left only flip the sign of m_fRotatespeed, keeping its magnitude.
    /// </summary>
    public void RotateRoundRight() {
        m_bRotateflag = true;
        m_fRotatespeed = -Mathf.Abs(m_fRotatespeed);
        
    }

    public void RotateRoundLeft() {
        m_bRotateflag = true;
        m_fRotatespeed = Mathf.Abs(m_fRotatespeed);
    }

    public void RotateBody(float fangle) {
        m_gBody.transform.localEulerAngles = new Vector3(0.0f, 0.0f, fangle);
    }

    public void RotateZero() {
        m_gBody.transform.localEulerAngles = Vector3.zero;
    }

    public void RegStore() {

    }

    /// <summary>
    /// Ramming a live "Enemy" build block: its HP is read first, then it takes 10000 damage with
    /// range 100, and this ship takes damage equal to that earlier HP with range 10.
    /// </summary>
    void OnTriggerEnter(Collider other) {

        if(other.tag == "Enemy") {
            CWBlockBuild kBuildBlock = other.GetComponent<CWBlockBuild>();
            if(kBuildBlock != null) {
                if(kBuildBlock.GetHP() == 0) {
                    return;
                }

                int nBMHP = kBuildBlock.GetHP();
                kBuildBlock.HitDamage(null, this.gameObject, transform.position, 10000, 100);
                HitDamage(null, other.gameObject, transform.position, nBMHP, 10);
            }
        }

    }

    public void Resen() {
        SetHPLoad(1.0f);
    }

    /// <summary>
    /// Adds nPercent of the player ship's maximum energy to its current energy, not this ship's,
    /// with integer division and no cap: max 200 and 25 percent add 50.
    /// </summary>
    public int GetEnergy100(int nPercent) {
        int nMaxEnergy = CBGetMaxEnergy(CWGame.m_ShipManager.m_nShipNumber);
        int nClearEnergy = CBGetNowEnergy(CWGame.m_ShipManager.m_nShipNumber);
        nClearEnergy += (nMaxEnergy * nPercent) / 100;
        CBSetEnergy(CWGame.m_ShipManager.m_nShipNumber, nClearEnergy);
        return nClearEnergy;
    }
	
	public void FullEnergy() {
        int nMaxEnergy = CBGetMaxEnergy(CWGame.m_ShipManager.m_nShipNumber);
        CBSetEnergy(CWGame.m_ShipManager.m_nShipNumber, nMaxEnergy);		
	}

    /// <summary>
    /// Restores full HP through a reload, fills the player ship's energy and resets slot selection.
    /// </summary>
    public void Reset() {
        SetHPLoad(1.0f);
        int nMaxEnergy = CBGetMaxEnergy(CWGame.m_ShipManager.m_nShipNumber);
        CBSetEnergy(CWGame.m_ShipManager.m_nShipNumber, nMaxEnergy);
        InitWeaponSlot();
    }

    /// <summary>
    /// Asks the library to rebuild the ship at fRate and then reloads; the result is Load's.
    /// </summary>
    public bool SetHPLoad(float fRate) {
        CBGetShipMakeData(m_nShipNumber, fRate);
        return Load();
    }

    public void GetShipMakeData(float fRate) {
        CBGetShipMakeData(m_nShipNumber, fRate);
    }

    /// <summary>
    /// An inactive object cannot run coroutines, so the load is deferred to Init. Otherwise every
    /// coroutine on this component, including rebuilds and bomb damage, is stopped before
    /// CreateShipData starts.
    /// </summary>
    bool LoadFile() {
        if(gameObject.activeSelf == false || gameObject.activeInHierarchy == false) {

            m_bPreLoad = true;
            
            return false;
        }
        StopAllCoroutines();
        StartCoroutine("CreateShipData");

        return true;
    }

    /// <summary>
    /// Copies the native mesh into a new Mesh after destroying the old one. It fails on zero
    /// vertices or indices and above 65535 vertices, the limit of Unity's default 16-bit index
    /// format. The buffers are allocated to the exact native counts before the library fills them.
    /// </summary>
    bool MakeMesh() {
        if(m_gMesh == null) {
            return false;
        }

        if(m_gMesh.GetComponent<MeshFilter>().sharedMesh != null) {
            DestroyImmediate(m_gMesh.GetComponent<MeshFilter>().sharedMesh);
        }

        int nVertexCount = CBGetShipVertexCount(m_nShipNumber);
        int nIndexCount = CBGetShipIndexCount(m_nShipNumber);

        if(nVertexCount == 0) {
            Debug.Log(" Vetex error!!");
            return false;
        }

        if(nVertexCount > 65535) {
            Debug.Log("Over Data " + nVertexCount.ToString() );
            return false;
        }

        if(nIndexCount == 0) {
            return false;
        }

        m_gMesh.GetComponent<MeshFilter>().sharedMesh = new Mesh();
        Vector3[] vVertexBuffer = new Vector3[nVertexCount];
        Vector2[] vUVBuffer = new Vector2[nVertexCount];
        Color[] kColors = new Color[nVertexCount];
        int[] nIndexBuffer = new int[nIndexCount];

        CBGetShipMeshBuffer(m_nShipNumber, ref vVertexBuffer,
                                           ref vUVBuffer,
                                           ref nIndexBuffer,
                                           ref kColors);

        m_gMesh.GetComponent<MeshFilter>().sharedMesh.vertices = vVertexBuffer;
        m_gMesh.GetComponent<MeshFilter>().sharedMesh.uv = vUVBuffer;
        m_gMesh.GetComponent<MeshFilter>().sharedMesh.triangles = nIndexBuffer;
        m_gMesh.GetComponent<MeshFilter>().sharedMesh.colors = kColors;
        m_gMesh.GetComponent<MeshFilter>().sharedMesh.RecalculateNormals();
        return true;
    }

    /// <summary>
    /// Destroy takes effect at frame end, so children are still counted right after this call;
    /// CreateShipData loops until they are gone.
    /// </summary>
    public void Delete() {
        if(m_gChildList == null) {
            return;
        }

        for(int i = 0; i < m_gChildList.transform.childCount; i++) {
            Transform tt = m_gChildList.transform.GetChild(i);
            Destroy(tt.gameObject);
        }

        
        if(m_gMesh != null) {
            DestroyImmediate(m_gMesh.GetComponent<MeshFilter>().sharedMesh, true);
            m_gMesh.GetComponent<MeshFilter>().sharedMesh = null;
        }
    }

    /// <summary>
    /// Releases the generated hull mesh, which is not destroyed with the GameObject automatically.
    /// </summary>
    void OnDestroy() {
        if(m_gMesh != null) {
            DestroyImmediate(m_gMesh.GetComponent<MeshFilter>().sharedMesh, true);
        }

    }

    /// <summary>
    /// Reports native rebuild requests only outside edit mode.
    /// </summary>
    bool IsUpdate() {
        if(m_bEditMode == true) {
            return false;
        }
        if(CBIsUpdateShip(m_nShipNumber) == 1) {
            return true;
        }

        return false;
    }

    public void RetrunPos(){
        transform.position = m_vPrepos;
    }


    /// <summary>
    /// Edit-mode builder: creates every block, hull included, on the COLLIDER layer without
    /// yielding, then sets bounds, body offset, collider and weapon slots.
    /// </summary>
    IEnumerator LoadBoxShip() {
        m_bLoading = true;
        m_bUpdated = false;
        if(m_gChildList == null) {
            yield return null;
        }

        m_bLoad = true;
        int x = 0, y = 0, z = 0;
        int nItemNumber = 0;
        int nColor = 0;
        int nShape = 0;

        int tcnt = CBShipDataCount(m_nShipNumber);
        for(int i = 0; i < tcnt; i++) {

            
            CBShipData(m_nShipNumber, i, ref x, ref y, ref z,
                                           ref nItemNumber,
                                           ref nColor, ref nShape);
            
            CreateBlockData(x, y, z, nItemNumber, nColor, nShape, 0, false, (int)CWLayer.LAYER.COLLIDER);
        }

        CBGetShipBoundBox(m_nShipNumber, ref m_vSize, ref m_vCenter);
        
        if(m_gBody != null) {
            m_gBody.transform.localPosition =
                new Vector3(-m_vCenter.x, -m_vCenter.y, -m_vCenter.z);
        }

        BoxCollider bb = gameObject.GetComponent<BoxCollider>();
        if(bb == null) {
            bb = gameObject.AddComponent<BoxCollider>();
        }
        bb.size = m_vSize;

        InitWeaponSlot();

        if(m_gDownSmoke) {
            m_gDownSmoke.SetActive(false);
        }
        m_bLoading = false;

        yield return null;

    }

    // CreateShipData
    public IEnumerator CreateShipData() {
        // Play-mode loader, also the entry point from LoadFile and Init; callers rely on
        // m_bLoading being set before the first yield.
        m_bLoading = true;
        m_bUpdated = false;
        // Clearfile resets the lists, and Delete is repeated once per frame until the deferred
        // destroys have removed every child.
        Clearfile();

        if(m_gChildList != null) {
            do {
                Delete();
                yield return null;
            } while(m_gChildList.transform.childCount > 0);
        }

        m_bLoad = true;
        int x = 0, y = 0, z = 0;
        int nItemNumber = 0;
        int nColor = 0;
        int nShape = 0;

        int tcnt = CBShipDataCount(m_nShipNumber);
        if(tcnt == 0) {
            yield return null;
        }
        // Only equipment blocks get objects in play mode (equip-only); the hull is drawn from the
        // merged native mesh.
        for(int i = 0; i < tcnt; i++) {

            
            CBShipData(m_nShipNumber, i, ref x, ref y, ref z,
                                           ref nItemNumber,
                                           ref nColor, ref nShape);
            if(m_bEditMode == false) {
                CreateBlockData(x, y, z, nItemNumber, nColor, nShape, 0, true, gameObject.layer);
            }
        }

        // The library builds the mesh one frame before it is copied. Other ships get a minimum
        // size of 3 per axis, so size (2,5,1) becomes (3,5,3).
        CBShipMakeMesh(m_nShipNumber);
        yield return null;
        m_bMeshOK = MakeMesh();
        if(m_bMeshOK) {
            yield return null;
            CBGetShipBoundBox(m_nShipNumber, ref m_vSize, ref m_vCenter);

            if(m_bMainShip == false) {
                if(m_vSize.z < 3.0f) {
                    m_vSize.z = 3.0f;
                }
                if(m_vSize.x < 3.0f) {
                    m_vSize.x = 3.0f;
                }
                if(m_vSize.y < 3.0f) {
                    m_vSize.y = 3.0f;
                }
            }

            if(m_gBody != null) {
                m_gBody.transform.localPosition =
                    new Vector3(-m_vCenter.x, -m_vCenter.y, -m_vCenter.z);
            }

            BoxCollider bb = gameObject.GetComponent<BoxCollider>();
            if(bb == null) {
                bb = gameObject.AddComponent<BoxCollider>();
            }
            bb.size = m_vSize;

            InitWeaponSlot();

            if(m_gDownSmoke) {
                m_gDownSmoke.SetActive(false);
            }
        }

        
        // The native mesh buffers are released whether or not the copy succeeded.
        CBShipMeshDelete(m_nShipNumber);

        m_bLoading = false;

        MakeBar();

        // In edit mode the block objects are created afterwards by LoadBoxShip.
        if(m_bEditMode == true) {
            yield return StartCoroutine("LoadBoxShip");
        }

        yield return null;
    }

    /// <summary>
    /// Removes every block of that item natively, rebuilds the mesh and marks the ship dirty.
    /// </summary>
    public void DeleteItem(int nGNumber) {
        CBShipDeleteItem(m_nShipNumber, nGNumber);
        UpdateBlock();
        m_bUpdated = true;
    }

    /// <summary>
    /// Restarting by name keeps at most one rebuild running at a time.
    /// </summary>
    public void UpdateBlock()
    {
        StopCoroutine("UpdateShipData");
        StartCoroutine("UpdateShipData");
    }

        // UpdateShipData
    IEnumerator UpdateShipData() {
        // The library builds the mesh, it is copied a frame later, and the native buffers are
        // freed.
        m_bLoading = true;
        CBShipMakeMesh(m_nShipNumber);
        yield return null;
        MakeMesh();
        CBShipMeshDelete(m_nShipNumber);
        m_bLoading = false;
        yield return null;
    }

    Vector3 vorigin = Vector3.zero, vdirection = Vector3.zero;
    Vector3 vorigin2 = Vector3.zero, vdirection2 = Vector3.zero;
    /// <summary>
    /// Player shot impacts are resolved by CWWarGame.BombFuc; BombFuc, used by other shots, goes to
    /// UpdateBombBlock.
    /// </summary>
    bool HeroBomfuc(Vector3 vPos, CWStruct.STRUCTCCWWeapon kWeaponData, float fHandicap, Vector3 vHitDir) {
        return CWWarGame.BombFuc(vPos, kWeaponData, fHandicap, vHitDir);
    }

    bool BombFuc(Vector3 vPos, CWStruct.STRUCTCCWWeapon kWeaponData, float fHandicap, Vector3 vHitDir) {
        return UpdateBombBlock(vPos, kWeaponData, fHandicap, vHitDir);
    }

    /// <summary>
    /// Parameters for UpdateBombBlockCoFuc, which is started by name and cannot take arguments; it
    /// copies them before its first yield, so a later call cannot change a running one.
    /// </summary>
    Vector3 m_vCoPos = Vector3.zero;
    int m_nCoDamage = 0;
    Vector3 m_vCoHitDir = Vector3.zero;
    int m_nCoRadius = 0;
    /// <summary>
    /// Damages world blocks in an ellipsoid around the impact: x and z from -r to r, y only half as
    /// far. For radius 2, y runs -1 to 1 and cells with x² + y² + z² ≤ 4 are hit. A block is
    /// deleted when CBSetBlockDamage returns 1, and the loop yields after every 11 deletions.
    /// </summary>
    IEnumerator UpdateBombBlockCoFuc() {
        int nCoRadius = m_nCoRadius;
        Vector3 vCoPos = m_vCoPos;
        int nCoDamage = m_nCoDamage;
        int nCount = 0;
        int[] nBlockArray = new int[255];
        for(int z = -nCoRadius; z <= nCoRadius; z++) {
            for(int y = -nCoRadius / 2; y <= nCoRadius / 2; y++) {
                for(int x = -nCoRadius; x <= nCoRadius; x++) {
                    int len = z * z + x * x + y * y;
                    if(len <= nCoRadius * nCoRadius) {
                        int tx = (int)vCoPos.x + x;
                        int ty = (int)vCoPos.y + y;
                        int tz = (int)vCoPos.z + z;
                        int nBlock = CBGetBlock(tx, ty, tz);
                        if(nBlock > 0) {
                            if(CBSetBlockDamage(tx, ty, tz, nCoDamage) == 1) {
                                CBBlockDelete(tx, ty, tz);
                                nCount++;
                                if(nCount > 10) {
                                    nCount = 0;
                                    yield return null;
                                }
                            }
                        }
                    }
                }
            }
        }

        yield return null;
    }

    /// <summary>
    /// Radius is weapon range times handicap, truncated and at least 1: range 5 with handicap 0.45
    /// gives 2. The point snaps to the nearest block; a zero result means none was found and
    /// returns false.
    /// </summary>
    bool UpdateBombBlock(Vector3 vPos, CWStruct.STRUCTCCWWeapon kWeaponData, float fHandicap, Vector3 vHitDir) {
        if(gameObject == null) {
            return false;
        }
        if(gameObject.activeSelf == false) {
            return false;
        }
        int nRadius = (int)(kWeaponData.m_nColrange * fHandicap);
        if(nRadius <= 1) {
            nRadius = 1;
        }

        vPos = CWWarGame.FindNearBlock(vPos);
        if(vPos == Vector3.zero) {
            return false;
        }

        m_vCoPos = vPos;
        m_nCoDamage = kWeaponData.m_nDamage;
        m_vCoHitDir = vHitDir;
        m_nCoRadius = nRadius;
        StartCoroutine("UpdateBombBlockCoFuc");
        return true;
    }
}
