/*
 * Drives the bomb button. Click checks that a bomb exists, arms the shot, switches the focus
 * cursor and plays a sound. Shoot then checks energy and the 6-second cooldown and charges the
 * energy cost. It picks a target from GameValues.g_vFocus and fires the attached CWWeapon with
 * HeroBomfuc as the hit callback, which forwards to CWWarGame.BombFuc. OnEnable loads the bomb
 * weapon data from the native library and starts a coroutine that ticks every 0.2 seconds. The
 * coroutine redraws the cooldown fill and calls ShootEnd two seconds after each shot.
 */
using UnityEngine;
using System.Collections;
using System.Runtime.InteropServices;

public class CWBomb : CWSingleton<CWBomb> {

    public float m_fLifetime = 3.0f;
    public int m_nUseEnergy = 10;
    /// <summary>
    /// The cooldown length used by both Shoot and Cooltime.
    /// </summary>
    private float m_fCooltime = 6.0f;
    public float m_fCooltimeStart = 0.0f;
    private float m_fStartTime = 0.0f;
    public UISprite m_Sprite;
    public GameObject m_gEnergy;
    private Color m_kTextColor = new Color(101, 91, 233, 255);
    public UILabel m_kCount;
    public AudioClip m_Tubosound;

    [DllImport("CWExport")]
    private static extern void CBDelInvenItembytype(int nType);
    [DllImport("CWExport")]
    private static extern int CBGetUseEnergy(int nEntity, int nWeaponID);
    [DllImport("CWExport")]
    private static extern void CBGetWeaponData(int nID, ref CWStruct.STRUCTCCWWeapon kData);
    [DllImport("CWExport")]
    private static extern int CBUseEnergy(int nEntity, int nEnergy);
    [DllImport("CWExport")]
    private static extern int CBGetBombCount(int nEntity);
    [DllImport("CWExport")]
    private static extern int CBGetBombWeaponID();
    [DllImport("CWExport")]
    private static extern int CBGetBombGItemNumber();
    [DllImport("CWExport")]
    private static extern int CBGetNowEnergy(int nEntity);
    [DllImport("CWExport")]
    private static extern int CBUseWeapon(int nEntity, int nWeaponID);

    public bool IsBoom() {
        return m_bShoot;
    }

    private bool HeroBomfuc(Vector3 vPos, CWStruct.STRUCTCCWWeapon kWeaponData, float fHandicap, Vector3 vHitDir) {
        return CWWarGame.BombFuc(vPos, kWeaponData, fHandicap, vHitDir);
    }

    public void HideEnergy() {
        m_gEnergy.SetActive(false);
    }

    private void ShootEnd() {
        CWGame.m_ShipManager.ResetWeapon();
    }

    public void Shoot() {
        CWWeapon kWp = GetComponent<CWWeapon>();
        // Worked example: with 100 energy, m_nUseEnergy 10 and a shot cost of 20, nEnergy = 100 -
        // 10 - 20 = 70, and 70 is not below 40, so the shot goes ahead. At 50 energy it would be
        // 20, which is below 40, so the shot is refused.
        int nEnergy = CBGetNowEnergy(CWGame.m_ShipManager.m_nShipNumber) - m_nUseEnergy;
        int nShootEnergy = CBGetUseEnergy(CWGame.m_ShipManager.m_nShipNumber, kWp.m_kWeaponData.m_dwId);
        nEnergy -= nShootEnergy;
        // The energy left after paying both costs must be at least twice the shot cost.
        if (nEnergy < (int)(nShootEnergy * 2.0f)) {
            GameValues.g_bNoteoughEnergy = true;
            CWGame.MessageText("Energy is not enough!");
            return;
        }
        // While m_fCooltimeStart is 0, the first shot passes only once Time.time is over 6
        // seconds. Inside the cooldown the call returns silently.
        float fdist = Time.time - m_fCooltimeStart;
        if (fdist > m_fCooltime) {
            int nUseEnergy = m_nUseEnergy;
            // A return of 0 from the native call means the charge failed, and the method leaves
            // before the cooldown starts.
            if (CBUseEnergy(CWGame.m_ShipManager.m_nShipNumber, nUseEnergy) == 0) {
                CWGame.MessageText("Energy is not enough!");
                return;
            }
            // Both the cooldown clock and the lifetime clock start here.
            m_fCooltimeStart = Time.time;
            m_fStartTime = Time.time;
            m_gEnergy.SetActive(true);
            UILabel kLabel = m_gEnergy.GetComponent<UILabel>();
            TweenPosition kTween = m_gEnergy.GetComponent<TweenPosition>();
            if (kTween != null) {
                // The tween is rewound first so the floating "-N" label replays from its start on
                // every shot.
                kTween.ResetToBeginning();
                kTween.PlayForward();
            }
            if (kLabel != null) {
                kLabel.text = "-" + nUseEnergy.ToString();
            }
        } else {
            return;
        }

        Vector3 vClickPos = GameValues.g_vFocus;
        Vector3 vTargetPos;
        vTargetPos = new Vector3();
        BoxCollider kCollider = null;
        Vector3 vShootTagetPos;


        Transform kTagetT = null;
        int nErrorCode = 0;
        // If no block is under the focus point, the target is 200 units along the camera ray from
        // this object. Otherwise the block is recorded as the ship's target and shifted half a
        // unit on each axis, so a block at (3,5,7) is aimed at (3.5,5.5,7.5).
        if (CyraLio.CWLib.SelectBlockFromPos(vClickPos, ref vTargetPos) == false) {
            Ray kRay = CWMainCamera.g_Main.ScreenPointToRay(vClickPos);
            vTargetPos = transform.position + kRay.direction * 200.0f;
        } else {
            CWGame.m_ShipManager.m_vBlockTarget = vTargetPos;
            vTargetPos.x += 0.5f;
            vTargetPos.y += 0.5f;
            vTargetPos.z += 0.5f;
        }
        vShootTagetPos = vTargetPos;
        kWp.m_bBomb = true;
        kWp.m_Dummy = CWGame.m_ShipManager.gameObject;

        // One type-15 inventory removal happens before firing, whether or not ShootFuc succeeds.
        CBDelInvenItembytype(15);


        if (kWp.ShootFuc(true, true, this.gameObject, vShootTagetPos, kTagetT, 0.0f, Vector3.zero, false, Vector3.zero, kCollider, false, HeroBomfuc, false) == true) {
            nErrorCode += CBUseWeapon(CWGame.m_ShipManager.m_nShipNumber, kWp.m_kWeaponData.m_dwId);
        }
        // Clearing this makes IsBoom report false once the shot has been handled.
        m_bShoot = false;

        int nVal = CBGetBombCount(CWGame.m_ShipManager.m_nShipNumber);
        m_kCount.text = nVal.ToString();

        // RunCoroutine polls this timer and calls ShootEnd to reset the ship's weapon once it
        // ends.
        m_Timer = new CWTimer();
        m_Timer.Begin(2.0f);
        m_bUseBomb = true;
    }

    public bool m_bUseBomb = false;
    private CWTimer m_Timer;

    private bool m_bShoot = false;
    /// <summary>
    /// Only arms the shot when at least one bomb remains. The firing itself happens in Shoot.
    /// </summary>
    public void Click() {
        int nCount = CBGetBombCount(CWGame.m_ShipManager.m_nShipNumber);
        if (nCount == 0) {
            CWGame.MessageText("Bomb not found!");
            return;
        }

        m_bShoot = true;
        CWFocusUI.GetInstance.SelectCursor(2);
        CyraLio.CWLib.PlaySound(m_Tubosound, null);
    }

    /// <summary>
    /// A non-zero start time means a cooldown is running. Cooltime sets it back to 0 when the fill
    /// empties.
    /// </summary>
    public bool IsCooltime() {
        if (m_fCooltimeStart == 0) {
            return false;
        }
        return true;
    }

    public float GetCoolTime() {
        return m_Sprite.fillAmount;
    }

    private void Cooltime() {
        if (m_fCooltimeStart == 0)  // 열리지 않은상태
        {
            return;
        }
        float fDist = Time.time - m_fCooltimeStart;
        // Example: 3 seconds into a 6-second cooldown gives 1 - 3/6 = 0.5.
        m_Sprite.fillAmount = 1.0f - (fDist / m_fCooltime);
        if (m_Sprite.fillAmount == 0) {
            m_fCooltimeStart = 0;
        }
    }

    /// <summary>
    /// Does nothing before the game has started. The energy cost is taken from the native weapon
    /// data, and the sprite is hidden when the bomb count is 0.
    /// </summary>
    void OnEnable() {
        if (CWGame.g_bGameStart == false) {
            return;
        }
        CWWeapon kWp = GetComponent<CWWeapon>();
        if (kWp == null)
            return;
        int nID = CBGetBombWeaponID();
        CBGetWeaponData(nID, ref kWp.m_kWeaponData);
        kWp.m_bHeroTeam = true;
        m_nUseEnergy = kWp.m_kWeaponData.m_nUseenergy;
        int nVal = CBGetBombCount(CWGame.m_ShipManager.m_nShipNumber);
        m_kCount.text = nVal.ToString();
        if (nVal == 0) {
            CWDisable();
        } else {
            CWActive();
        }
        StartCoroutine("RunCoroutine");
    }


    private void CWDisable() {
        m_Sprite.enabled = false;
    }

    private void CWActive() {
        m_Sprite.enabled = true;
    }


    private void RunFuction() {
        Cooltime();
        if (m_fStartTime == 0)   // 열리지 않은상태
        {
            return;
        }

        float fDist = Time.time - m_fStartTime;

        // When the lifetime runs out, only the lifetime clock is reset; the cooldown keeps running
        // in Cooltime.
        if (fDist > m_fLifetime) {
            m_fStartTime = 0.0f;
            return;
        }
    }

    IEnumerator RunCoroutine() {
        while (true) {
            // The timer is set to null after ShootEnd runs so that ShootEnd fires once per shot.
            if (m_Timer != null && m_Timer.IsEnd()) {
                ShootEnd();
                m_Timer = null;
            }
            RunFuction();
            yield return new WaitForSeconds(0.2f);
        }
    }
}
