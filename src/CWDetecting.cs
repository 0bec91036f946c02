/*
 * Drives the defence button. Click needs at least one defence item, and plays its sound before any
 * other check. When the 5-second cooldown has passed and the native energy charge succeeds, it
 * starts the cooldown and lifetime clocks and shows a "-N" energy label. It then attaches
 * m_gDetector to the ship for m_fLifetime and sets GameValues.g_bMujuck. It also tells the native
 * side the duration and removes a type-14 item. A coroutine ticking every 0.2 seconds redraws the
 * cooldown fill and clears g_bMujuck when the lifetime ends. Awake stores the instance that
 * GetDetectObject reads.
 */
using UnityEngine;
using System.Collections;
using System.Runtime.InteropServices;
using CyraLio;

public class CWDetecting : CWBehaviour {

    public float m_fCooltimeStart = 0.0f;
    public float m_fLifetime = 3.0f;
    public int m_nUseEnergy = 10;
    public float m_fCooltime = 5.0f;

    private float m_fStartTime = 0.0f;
    public UISprite m_Sprite;
    public GameObject m_gEnergy;
    private Color m_kTextColor = new Color(101, 91, 233, 255);
    public UILabel m_kCount;
    public AudioClip m_Tubosound;
    public GameObject m_gDetector;


    [DllImport("CWExport")]
    private static extern int CBUseEnergy(int nEntity, int nEnergy);
    [DllImport("CWExport")]
    private static extern int CBGetDefenceCount(int nEntity);
    [DllImport("CWExport")]
    private static extern void CBDetectingSend(float ftime);
    [DllImport("CWExport")]
    private static extern int CBGetDetectingGItemNumber();
    [DllImport("CWExport")]
    private static extern void CBDelInvenItembytype(int nType);
    private static CWDetecting m_kThis;


    void Awake() {
        m_kThis = this;
    }

    /// <summary>
    /// Reading m_gDetector through a null m_kThis throws, so this depends on Awake having run.
    /// </summary>
    public static GameObject GetDetectObject() {
        return m_kThis.m_gDetector;
    }

    public void HideEnergy() {
        m_gEnergy.SetActive(false);
    }

    public void Click() {
        int nCount = CBGetDefenceCount(CWGame.m_ShipManager.m_nShipNumber);
        if (nCount == 0) {
            CWGame.MessageText("Defence not found!");
            return;
        }
        // The sound plays before the cooldown check, so it is heard even when the click is refused
        // during the cooldown.
        CyraLio.CWLib.PlaySound(m_Tubosound, null);
        float fdist = Time.time - m_fCooltimeStart;

        // Example: a click accepted at 10 seconds blocks further clicks until Time.time passes 15.
        if (fdist > m_fCooltime) {
            int nUseEnergy = m_nUseEnergy;
            if (CBUseEnergy(CWGame.m_ShipManager.m_nShipNumber, nUseEnergy) == 0) {
                CWGame.MessageText("Energy is not enough!");
                return;
            }
            m_fCooltimeStart = Time.time;
            m_fStartTime = Time.time;
            m_gEnergy.SetActive(true);
            UILabel kLabel = m_gEnergy.GetComponent<UILabel>();
            TweenPosition kTween = m_gEnergy.GetComponent<TweenPosition>();
            if (kTween != null) {
                kTween.ResetToBeginning();
                kTween.PlayForward();
            }
            if (kLabel != null) {
                kLabel.text = "-" + nUseEnergy.ToString();
            }
            CWGame.m_ShipManager.SetDetecter(m_gDetector, m_fLifetime);
            // The flag stays set until RunFuction sees the lifetime has passed. Because of the
            // 0.2-second polling, it is cleared up to one tick late; a start at 20 seconds clears
            // on the first tick after 23.
            GameValues.g_bMujuck = true;
            CBDetectingSend(m_fLifetime);
            CBDelInvenItembytype(14);
            int nVal = CBGetDefenceCount(CWGame.m_ShipManager.m_nShipNumber);
            m_kCount.text = nVal.ToString();
        }
    }

    private void Cooltime() {
        if (m_fCooltimeStart == 0) {
            return;
        }
        float fDist = Time.time - m_fCooltimeStart;
        // Example: 2.5 seconds into a 5-second cooldown gives 1 - 2.5/5 = 0.5. Unlike the bomb
        // button, m_fCooltimeStart is not reset here.
        m_Sprite.fillAmount = 1.0f - (fDist / m_fCooltime);
    }

    /// <summary>
    /// Shows the defence count and hides the sprite when it is 0, then starts the 0.2-second
    /// polling loop.
    /// </summary>
    protected override void Init() {
        int nVal = CBGetDefenceCount(CWGame.m_ShipManager.m_nShipNumber);
        m_kCount.text = nVal.ToString();
        if (nVal == 0) {
            CWDisable();
        } else {
            CWActive();
        }
        StartCoroutine("RunCoroutine");
        base.Init();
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

        if (fDist > m_fLifetime) {
            m_fStartTime = 0.0f;
            GameValues.g_bMujuck = false;
            return;
        }
        // base.Run is reached only on ticks while the lifetime is still running.
        base.Run();
    }

    IEnumerator RunCoroutine() {
        while (true) {
            RunFuction();
            yield return new WaitForSeconds(0.2f);
        }
    }
}
