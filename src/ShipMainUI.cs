/*
 * Drives the main game screen from one scene object that the static methods reach through m_kThis,
 * which Awake sets; every static call that does not check it needs Awake to have run first.
 * ShowPanel is the one place that switches screens: it records the previous screen, sets the war
 * flag and sky time, then hides every panel and shows the one at the GAMETYPE ordinal. The public
 * Show methods wrap it with gates such as the move-effect flag, energy or block counts, while the
 * static helpers build short-lived message, damage and cost labels under this object and copy the
 * text to the chat window. Native calls in the CWExport library supply ship, energy, position and
 * picking-block data. Update pumps two timer objects, and a coroutine started in OnEnable ticks
 * every second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Runtime.InteropServices;      // DLLImport 함수 사용
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Globalization;
public class ShipMainUI : MonoBehaviour
{

    /// <summary>
    /// Turned on and faded in by StaticShowDungeonPopup when it is called with false.
    /// </summary>
    public GameObject m_gWaitEndImage;

    /// <summary>
    /// Its timer is reset after every Shoot call.
    /// </summary>
    public CWFocusUI m_FocusUI;
    /// <summary>
    /// Prefab cloned by ShowWar for the departure move; the CWMovePath on the clone calls
    /// EndEvent_ShowWar, and that call is what finally opens the WAR panel.
    /// </summary>
    public GameObject m_gDeparturegActor;
    /// <summary>
    /// Each ordinal is an index into m_gPanelList, so LOADSHIP (10) needs at least 11 entries. GAME
    /// and BATTLE share the values of WAIT and WAR, so they open the same panels.
    /// </summary>
    public enum GAMETYPE
    {
        WAIT,
        WAR,
        EDIT,
        STORE,
        MESSAGEBOX,
        LOBBY,
        NOTUSE,
        GAMEOVER,
        BLOCKSTORE,
        RANKING,
        LOADSHIP,
        GAME = WAIT,
        BATTLE = WAR
    }
    /// <summary>
    /// Set in Awake. The static wrappers reach the scene instance only through this field.
    /// </summary>
    static ShipMainUI m_kThis = null;
    /// <summary>
    /// Current screen. ShowPanel copies it into m_gPreType before overwriting it, so ShowPrev goes
    /// back one step only.
    /// </summary>
    public GAMETYPE m_gType;
    /// <summary>
    /// One slot per GAMETYPE ordinal. Null slots are skipped when panels are hidden, but the slot
    /// being opened must not be null.
    /// </summary>
    public GameObject[] m_gPanelList;
    public GAMETYPE m_gPreType;

    public GameObject m_gEnergeMenu;
    public GameObject m_gPickInven;
    public GameObject m_gPickIcon;
    public GameObject m_gRestoreUI;
    public GameObject m_gShapedlg;

    int m_nSelectBuyItem;

    public GameObject UI_CtrlBuster;
    public bool m_bCtrlBuster;


    public CWStage m_csStage;
    public CWResouceMove m_ResourceMove;
    public GameObject m_gInven;
    public CWShipCamera m_nStageCamera;
    public GameObject m_gTuboBusterUI;
    public GameObject m_gEnergyUseUI;
    public GameObject m_gDamageUseUI;
    public CWMoveUI m_gCWMoveUI;
    public GameObject m_gSelectEquipUI;
    public GameObject m_gWorldDir;
    public GameObject m_gColorMenu;
    public GameObject m_gShapeMenu;
    public GameObject m_gStorePop;
    public GameObject m_gCashMenu;
    /// <summary>
    /// Objects that MoveEffectShow(true) hides during a camera move and MoveEffectShow(false) shows
    /// again.
    /// </summary>
    public GameObject[] m_gShowEffectObject;

    /// <summary>
    /// Inventory shared by the static helpers. Start fills it from m_gMyBaseInven, and SetInven can
    /// replace it later.
    /// </summary>
    static CWBaseInven m_kInven;
    /// <summary>
    /// Holds only the objects MoveEffectShow(true) actually hid, so the restore call does not turn
    /// on objects that were already off.
    /// </summary>
    static List<GameObject> g_ListShow;

    /// <summary>
    /// Set by the FromEdit entry points. ShowWait, ShowGame and the other Show methods clear it
    /// again.
    /// </summary>
    public static bool g_bFromEdit = false;
    int m_nTimerCount = 0;
    bool m_bChecksystem = false;
    public GameObject m_gMyInven;

    public CWBaseInven m_gMyBaseInven;

    public CWDamageShow m_DamageShow;
    public GameObject m_gMessageShow;
    public GameObject m_gMessageShow2;
    public GameObject m_gMessageShow3;
    public GameObject m_gWarningMessageShow;
    public GameObject m_gMessageTitle;
    public GameObject m_gMessageLineText;

    bool m_bExitMenuflag = false;
    public GameObject m_gExitMenu;

    public GameObject m_gDungeonPopup;


    public CWDungeonUI m_gDungeonUI;

    public GameObject m_gReport;
    public GameObject m_gLossItemdlg;
    public GameObject m_gNameInput;
    public GameObject m_gTutorial;
    public GameObject m_gTutorial2;

    public GameObject m_gRankingScoredlg;
    public GameObject m_gWaitMessageDlg;

    public CWHelpBox m_gHelpBox;
    /// <summary>
    /// Both timer objects run only through the Play calls in Update.
    /// </summary>
    CWTimerManager m_TimerManager = new CWTimerManager();
    CWTimerEvent m_kTimerWait = new CWTimerEvent();
    /// <summary>
    /// Indexed by SubPlayTweenScale. This file uses slot 0 after an energy charge and slot 3 for
    /// the gem text.
    /// </summary>
    public TweenScale[] m_kTween;

    public UILabel m_kGemsText;

    /// <summary>
    /// While it is set and active, QuitGame closes this object instead of quitting.
    /// </summary>
    public static GameObject g_gSelectObject = null;
    public static bool g_bGameStart;
    public GameObject m_gTutomap;

    public GameObject m_gFadeinout;

    /// <summary>
    /// Energy read when ShowLoadShip opens; OnLoadShip writes it back after restoring the ship.
    /// </summary>
    int m_nEnergy;
    int testcount;
    /// <summary>
    /// True from a gem change until the 5-second timer in SubAddGemShow calls CloseCashtextstop.
    /// </summary>
    public static bool g_bCashtextStop;

    /// <summary>
    /// Native entry points. Wherever an entity argument is passed in this file, it is
    /// CWGame.m_ShipManager.m_nShipNumber, and the ref parameters return coordinates.
    /// </summary>
    [DllImport("CWExport")]
    private static extern void CBSetClearRental();
    [DllImport("CWExport")]
    private static extern float CBGetRentalRestTime();
    [DllImport("CWExport")]
    private static extern void CBRestoreMyShip(int nSlot);
    [DllImport("CWExport")]
    private static extern void CBMyShipCheck();

    [DllImport("CWExport")]
    private static extern int CBIsFirstUser();
        [DllImport("CWExport")]
    private static extern int CBRankingScore();

    [DllImport("CWExport")]
    private static extern void CBSelectMyShip(int nSlot);

    [DllImport("CWExport")]
    private static extern int CBGetSelectMyShip();


    [DllImport("CWExport")]
    private static extern int CBIsHaveReport();

    [DllImport("CWExport")]
    private static extern void CBCheckMyShip();

    [DllImport("CWExport")]
    private static extern void CBSaveShip();


    [DllImport("CWExport")]
    private static extern int CBGetBackupBlockCount();

    [DllImport("CWExport")]
    private static extern int CBGetShipBlockCount();

    [DllImport("CWExport")]
    private static extern float CBGetHPRate();

    [DllImport("CWExport")]
    private static extern void CBDungeonInvenClear();

    [DllImport("CWExport")]
    private static extern int CBGetLevel();

    [DllImport("CWExport")]
    private static extern int CBGetStarCount();

    [DllImport("CWExport")]
    private static extern int CBDieCheck();

    [DllImport("CWExport")]
    private static extern void CBGetWorldMapStart(ref int sx, ref int sz);

    [DllImport("CWExport")]
    private static extern int CBGetGold();

    [DllImport("CWExport")]
    private static extern void CBUpdateGold(int nGold);

    [DllImport("CWExport")]
    private static extern int CBGetMaxEnergy(int nEntity);

    [DllImport("CWExport")]
    private static extern int CBIsEmptyCash();

    [DllImport("CWExport")]
    private static extern void CBSetEnergy(int nEntity, int nEnergy);

    [DllImport("CWExport")]
    private static extern int CBAutoChargeEnergy(int nEntity);

    [DllImport("CWExport")]
    private static extern int CBCalRestoreShipDataPrice(int nEntity);

    [DllImport("CWExport")]
    private static extern int CBRestoreShipData_ForGame(int nEntity);

    [DllImport("CWExport")]
    private static extern int CBRestoreShipData(int nEntity);

    [DllImport("CWExport")]
    private static extern void CBGetSavePos(ref int x, ref int z);

    [DllImport("CWExport")]
    private static extern int CBGetNowEnergy(int nEntity);

    [DllImport("CWExport")]
    private static extern int CBIsInvenBlockCount(int nEnity);

    [DllImport("CWExport")]
    private static extern int CBGetTutorial();

    [DllImport("CWExport")]
    private static extern int CBISCtrlBuster(int nEnity);

    [DllImport("CWExport")]
    private static extern void CBSellAllPickingBlock();


    [DllImport("CWExport")]
    private static extern int CBGetPickingBlockState();

    [DllImport("CWExport")]
    private static extern int CBTakeAwayPickingBlock(int nEnity);

    [DllImport("CWExport")]
    private static extern void CBGetGItem(int number, ref CWStruct.STRUCTCCWGItem gItem);

    [DllImport("CWExport")]
    private static extern void CBBuyGItem(int nEntity, int nGItemNumber);

    [DllImport("CWExport")]
    private static extern int CBGameOverShipData();

    [DllImport("CWExport")]
    private static extern int CBIsBuy(int nGItemNumber);

    [DllImport("CWExport")]
    private static extern void CBLoadCashShip();

    [DllImport("CWExport")]
    private static extern void CBLoadResetShip();

    /// <summary>
    /// Static form of SubPlayTweenScale. num must be a valid index into m_kTween.
    /// </summary>
    public static void PlayTweenScale(int num)
    {
        m_kThis.SubPlayTweenScale(num);
    }

    

    void SubPlayTweenScale(int num)
    {
        // An index outside m_kTween throws here. A null slot is skipped without error.
        TweenScale tween = m_kTween[num];


        if (tween != null)
        {
            // Rewinding before PlayForward restarts the tween from its start even if it is still
            // running. Setting enabled covers a tween that has switched itself off.
            tween.ResetToBeginning();

            tween.enabled = true;
            tween.PlayForward();
        }
    }

    private void FadeOut()
    {
    }

    private void FadeIn()
    {
        // The clone gets no parent, so its local values are its world values. It removes itself
        // after one second.
        GameObject g = (GameObject)Instantiate(m_gFadeinout);
        g.transform.localPosition = Vector3.zero;
        g.transform.localScale = Vector3.one;
        Destroy(g, 1f);
    }

    public static void BackFadeIn()
    {
        m_kThis.FadeIn();
    }

    public static void ShowRankingScore()
    {
        // The ranking dialog is never shown while the PvP flag is set.
        if (CWPvpList.g_bPvpFlag == true)
            return;
        m_kThis.m_gRankingScoredlg.SetActive(true);
    }

    public static CWDungeonUI GetDungeon()
    {
        return m_kThis.m_gDungeonUI;
    }

    

    /// <summary>
    /// nType 0 uses the m_gMessageShow2 prefab and any other value uses m_gMessageShow3. The text
    /// is always white, and the chat copy is always yellow.
    /// </summary>
    public static void Message_GetCash(string szMessage, int nType)
    {

        GameObject g = null;
        if (nType == 0)
        {
            g = (GameObject)Instantiate(m_kThis.m_gMessageShow2);
        }
        else
        {
            g = (GameObject)Instantiate(m_kThis.m_gMessageShow3);
        }

        // Parenting under this object before setting local values places every message 194 units
        // above this object's origin. The clone lives 3 seconds.
        g.transform.parent = m_kThis.gameObject.transform;

        g.transform.localPosition = new Vector3(0, 194, 0);
        g.transform.localScale = new Vector3(1, 1, 1);


        CWMessageShow kShow = g.GetComponent<CWMessageShow>();
        kShow.Begin(szMessage, Color.white);
        Destroy(g, 3f);

        if(CWSingleton<CWChattWindow>.GetInstance != null)
        {
            CWSingleton<CWChattWindow>.GetInstance.MessageText(szMessage, Color.yellow);
        }
    }

    /// <summary>
    /// Same placement and 3-second lifetime as MessageShow, built from the warning prefab in the
    /// caller's colour.
    /// </summary>
    public static void WarningMessageShow(string szMessage, Color kColor)
    {

        GameObject g = null;
        g = (GameObject)Instantiate(m_kThis.m_gWarningMessageShow);

        g.transform.parent = m_kThis.gameObject.transform;

        g.transform.localPosition = new Vector3(0, 194, 0);
        g.transform.localScale = new Vector3(1, 1, 1);


        CWMessageShow kShow = g.GetComponent<CWMessageShow>();
        kShow.Begin(szMessage, kColor);
        Destroy(g, 3f);

        if (CWSingleton<CWChattWindow>.GetInstance != null)
        {
            CWSingleton<CWChattWindow>.GetInstance.MessageText(szMessage, kColor);
        }
    }

    /// <summary>
    /// The label gets the localized text, while the chat window gets szMessage as it was passed in,
    /// in yellow.
    /// </summary>
    public static void MessageTitleShow(string szMessage)
    {
        GameObject g = null;
            g = (GameObject)Instantiate(m_kThis.m_gMessageTitle);

        g.transform.parent = m_kThis.gameObject.transform;

        g.transform.localPosition = new Vector3(0, 194, 0);
        g.transform.localScale = new Vector3(1, 1, 1);   


        Destroy(g, 3f);
        UILabel label = g.GetComponent<UILabel>();
        label.text = CWLocalization.GetString(szMessage);

        if (CWSingleton<CWChattWindow>.GetInstance != null)
        {
            CWSingleton<CWChattWindow>.GetInstance.MessageText(szMessage, Color.yellow);
        }
    }

    /// <summary>
    /// Placed slightly below this object's origin. There is no Destroy here: the CWHideTimer on the
    /// clone gets 1.2 seconds and the callback fuc.
    /// </summary>
    public static void MessageLineText(string szMessage, CWHideTimer.delegateFuc fuc)
    {
        GameObject g = null;
        g = (GameObject)Instantiate(m_kThis.m_gMessageLineText);

        g.transform.parent = m_kThis.gameObject.transform;

        g.transform.localPosition = new Vector3(0, -10, 0);
        g.transform.localScale = new Vector3(1, 1, 1);

        UILabel label = g.GetComponentInChildren<UILabel>();

        if (label != null)
        {
            label.text = CWLocalization.GetString(szMessage);
        }

        CWHideTimer kTimer = g.GetComponent<CWHideTimer>();

        if (kTimer != null)
        {
            kTimer.SetTimer(1.2f, fuc);
        }
    }

    /// <summary>
    /// Basic floating message in the caller's colour. It lives 3 seconds and the same text and
    /// colour go to the chat window.
    /// </summary>
    public static void MessageShow(string szMessage, Color kColor)
    {
        GameObject g = null;
            g = (GameObject)Instantiate(m_kThis.m_gMessageShow);

        g.transform.parent = m_kThis.gameObject.transform;

        g.transform.localPosition = new Vector3(0, 194, 0);
        g.transform.localScale = new Vector3(1, 1, 1);


        CWMessageShow kShow = g.GetComponent<CWMessageShow>();
        kShow.Begin(szMessage, kColor);
        Destroy(g, 3f);

        if (CWSingleton<CWChattWindow>.GetInstance != null)
        {
            CWSingleton<CWChattWindow>.GetInstance.MessageText(szMessage, kColor);
        }
    }

    /// <summary>
    /// Opens the store popup and then asks the ship manager to set its capture layer.
    /// </summary>
    public void RegStorePop()
    {
        m_gStorePop.SetActive(true);
        CWGame.m_ShipManager.SetCaptureLayer();
    }
    public void DestroyParam(GameObject gg)
    {
        Destroy(gg);
    }
    /// <summary>
    /// Clones the m_DamageShow template and activates the clone, since the template may be
    /// inactive. The clone is parented beside the template and lives one second.
    /// </summary>
    public static void DamageShow(GameObject gg, int nDamage, Color kColor)
    {
        GameObject g = (GameObject)Instantiate(m_kThis.m_DamageShow.gameObject);
        g.SetActive(true);
        g.transform.parent = m_kThis.m_DamageShow.transform.parent;

        g.transform.localPosition = Vector3.zero;

        g.transform.localScale = new Vector3(1, 1, 1);
        CWDamageShow kShow = g.GetComponent<CWDamageShow>();

        Vector3 vPos = gg.transform.position;
        // The number appears 3 units above the hit object; a target at y = 10 shows its label at y
        // = 13.
        vPos.y += 3.0f;
        kShow.Begin(vPos, nDamage, kColor);
        Destroy(g, 1.0f);
    }

    /// <summary>
    /// Overrides the inventory that Start assigned. All later static inventory calls use this one.
    /// </summary>
    public static void SetInven(CWBaseInven kInven)
    {
        m_kInven = kInven;
    }

    public static GameObject FindSlot(int nGItemNumber)
    {
        return m_kInven.FindSlot(nGItemNumber);
    }
    
    /// <summary>
    /// The global flag is written before the null check, so it changes even when no instance
    /// exists.
    /// </summary>
    public static void MoveEffectShow(bool bflag)
    {
        GameValues.g_bMoveEffecting = bflag;
        if (m_kThis == null)
            return;


        if (bflag == true)
        {
            // hide
            g_ListShow = new List<GameObject>();
            // With three objects of which two are active, only those two are recorded and later
            // shown again.
            foreach (GameObject g in m_kThis.m_gShowEffectObject)
            {
                if (g != null && g.activeSelf)
                {
                    g_ListShow.Add(g);
                    g.SetActive(false);
                }
            }
        }
        else
        {

            // A restore call with no earlier hide does nothing.
            if (g_ListShow == null)
                return;
            foreach (GameObject g1 in g_ListShow)
            {
                g1.SetActive(true);
            }
            g_ListShow.Clear();
        }
    }



    /// <summary>
    /// The static store type must be SELL before SelectGItem runs, so the dialog fills in sell mode
    /// and only then becomes visible.
    /// </summary>
    public static void ShowSelectEquip(int nGItemNumber, int nCount, CWEquipInven kInven)
    {
        if (m_kThis == null)
            return;

        CalviVoUI kUI = m_kThis.m_gSelectEquipUI.GetComponent<CalviVoUI>();
        CalviVoUI.m_nType = CalviVoUI.STORETYPE.SELL;
        kUI.SelectGItem(nGItemNumber, nCount, kInven);
        m_kThis.m_gSelectEquipUI.SetActive(true);



    }

    public static void MoveStar()
    {
        if (m_kThis == null)
            return;

        m_kThis.m_gCWMoveUI.BeginMove();
    }

    public void TestScenes()
    {
        SceneManager.LoadScene(1);
    }

    public void SetActiveFalse(GameObject gg)
    {
        gg.SetActive(false);
    }

    /// <summary>
    /// Restarts the position and scale tweens from their start on each call and shows nEnergy as
    /// the label text.
    /// </summary>
    public static void Damage_EnergyUse(int nDamage, int nEnergy)
    {
        if (m_kThis == null)
            return;

        m_kThis.m_gEnergyUseUI.SetActive(true);
        TweenPosition pos = m_kThis.m_gEnergyUseUI.GetComponent<TweenPosition>();
        if (pos != null)
        {
            pos.ResetToBeginning();
            pos.enabled = true;
            pos.PlayForward();
        }
        TweenScale scale = m_kThis.m_gEnergyUseUI.GetComponent<TweenScale>();
        if (scale != null)
        {
            scale.ResetToBeginning();
            scale.enabled = true;
            scale.PlayForward();
        }

        UILabel label = m_kThis.m_gEnergyUseUI.GetComponent<UILabel>();
        if (label != null)
            label.text = nEnergy.ToString();
    }

    public static void UpdateShipUI()
    {
        if (m_kThis == null)
            return;

        CWGame.m_ShipManager.UpdateShipUI();
    }

    public static void PlayResourceMove(GameObject gResource, GameObject g_Actor)
    {
        if (m_kThis == null)
            return;

        m_kThis.m_ResourceMove.Play(gResource, g_Actor);
    }

    /// <summary>
    /// Returns WAIT when no instance exists yet.
    /// </summary>
    public static GAMETYPE GetGameType()
    {
        if (m_kThis == null)
            return GAMETYPE.WAIT;

        return m_kThis.m_gType;
    }

    /// <summary>
    /// A rental ship may not open EDIT, LOADSHIP or STORE. The request is dropped with a message
    /// and m_gType and m_gPreType stay unchanged.
    /// </summary>
    void ShowPanel(GAMETYPE ntype)
    {
        if(CWSingleton<CWClientManager>.GetInstance != null)
        {
            if(CWSingleton<CWClientManager>.GetInstance.IsRental() == true)
            {
                if(ntype == GAMETYPE.EDIT || ntype == GAMETYPE.LOADSHIP || ntype == GAMETYPE.STORE)
                {
                    CWGame.MessageBox("dontenter", Color.yellow);
                    return;
                }
            }
        }
        // Opening the same screen twice makes m_gPreType equal to m_gType, so ShowPrev then stays
        // on that screen.
        m_gPreType = m_gType;
        m_gType = ntype;

        // Only WAR sets the war flag and lets the sky clock run; every other screen sets
        // StopTime(true).
        if (m_gType == GAMETYPE.WAR)
        {
            GameValues.g_bWarState = true;
            if (CWSingleton<MobileSkySystem>.GetInstance != null)
            {
                CWSingleton<MobileSkySystem>.GetInstance.StopTime(false);
            }
        }
        else
        {
            GameValues.g_bWarState = false;
            if (CWSingleton<MobileSkySystem>.GetInstance != null)
            {
                CWSingleton<MobileSkySystem>.GetInstance.StopTime(true);
            }
        }

        // Every panel is turned off, the message box included, before the chosen one is turned on.
        for (int i = 0; i < m_gPanelList.Length; i++)
        {
            if (m_gPanelList[i] == null)
                continue;
            m_gPanelList[i].SetActive(false);
        }


        m_gPanelList[(int)ntype].SetActive(true);
    }

    /// <summary>
    /// No null check; it needs Awake to have run.
    /// </summary>
    public static void ShowPrevStatic()
    {
        m_kThis.ShowPrev();
    }

    public void ShowPrev()
    {
        ShowPanel(m_gPreType);
    }

    /// <summary>
    /// Hides only the message box slot and does not touch m_gType.
    /// </summary>
    public static void MessageBoxClose()
    {
        if (m_kThis == null)
            return;

        int nIndex = (int)GAMETYPE.MESSAGEBOX;
        m_kThis.m_gPanelList[nIndex].SetActive(false);
    }

    /// <summary>
    /// Reuses the panel in the MESSAGEBOX slot and does not go through ShowPanel, so the current
    /// screen and its panel stay as they are. Each call replaces both callbacks and the texture,
    /// and a null clears the previous value.
    /// </summary>
    public static void MessageBox(string szText, CWMessageBox.CallBack_OnEvent okEvnet = null, CWMessageBox.CallBack_OnEvent CanceEvnet = null, int nCashCost = 0, string szSubText = null, Texture2D kTexture = null)
    {
        if (m_kThis == null)
            return;

        int nIndex = (int)GAMETYPE.MESSAGEBOX;

        GameObject g = m_kThis.m_gPanelList[nIndex];

        CWMessageBox kMessage = g.GetComponent<CWMessageBox>();
        if (kMessage == null)
            return;

        // With a cost, the amount is shown with invariant grouping (1500 becomes "1,500"),
        // szSubText moves to the cost line and the plain sub text is switched off. Without a cost
        // the cost block is hidden. In both branches two spaces stand in when szSubText is null.
        if (nCashCost > 0)
        {
            kMessage.m_gCostText.SetActive(true);
            kMessage.m_kCostText.text = nCashCost.ToString("#,#", CultureInfo.InvariantCulture);
            kMessage.m_kCostSubText.text = "  ";
            if (szSubText != null)
                kMessage.m_kCostSubText.text = szSubText;
            kMessage.m_kSubText.enabled = false;
        }
        else
        {
            kMessage.m_kSubText.text = "  ";
            kMessage.m_gCostText.SetActive(false);
            kMessage.m_kSubText.enabled = true;
            if (szSubText != null)
                kMessage.m_kSubText.text = szSubText;
        }

        kMessage.m_kText.text = szText;

        kMessage.OnOkFuc = okEvnet;
        kMessage.OnCancelFuc = CanceEvnet;
        kMessage.m_kTexture.mainTexture = kTexture;

        g.SetActive(true);

    }

    private void CloseMessageBox()
    {
        MessageBoxClose();
    }

    public void LoadShipReset()
    {
    }

    public static void Static_ShowLoadShip()
    {
        m_kThis.ShowLoadShip();
    }
    /// <summary>
    /// Does nothing during a move effect. Otherwise it stores the current energy so OnLoadShip can
    /// put it back.
    /// </summary>
    public void ShowLoadShip()
    {
        if (GameValues.g_bMoveEffecting == true)
        {
            return;
        }

        ShowPanel(GAMETYPE.LOADSHIP);
        g_bFromEdit = false;

        m_nEnergy = CBGetNowEnergy(CWGame.m_ShipManager.m_nShipNumber);
    }

    public void ShowCollection()
    {
        if (GameValues.g_bMoveEffecting == true)
        {
            return;
        } 

        ShowPanel(GAMETYPE.RANKING);
        g_bFromEdit = false;
    }

    public void ShowStore()
    {
        // The give-air flag is cleared before the move-effect gate, so it is cleared even when the
        // store does not open.
        GameValues.g_bGiveAirflag = false;
        if (GameValues.g_bMoveEffecting == true)
        {
            return;
        }

        ShowPanel(GAMETYPE.STORE);
        g_bFromEdit = false;
    }

    /// <summary>
    /// Coroutine. After 2 seconds it opens the tip dialog "DieHelp" + (die count + 1); a die count
    /// of 0 gives "DieHelp1". It then polls every 0.1 seconds until CWTipdlg.m_bClose is set.
    /// </summary>
    IEnumerator GiveAirFuc()
    {
        ShowWait_NoMove();

        yield return new WaitForSeconds(2.0f);
        int nNum = GameValues.g_nDieCount + 1;
        string szstr = string.Format("DieHelp{0}", nNum);
        CWSingleton<CWPopupManager>.GetInstance.TutorialDlg(szstr, null);

        while (CWTipdlg.m_bClose == false)
        {
            yield return new WaitForSeconds(0.1f);
        }

        // Opens the store through ShowPanel directly, so the move-effect gate in ShowStore does
        // not apply, and the give-air flag stays true.
        GameValues.g_bGiveAirflag = true;
        ShowPanel(GAMETYPE.STORE);
        g_bFromEdit = false;

        yield return null;

    }

    /// <summary>
    /// Clears the pause and game-over flags, reloads the world and puts the ship at the native
    /// world-map start with height 32.
    /// </summary>
    void GameOverFuc()
    {
        GameValues.g_bGamePause = false;

        GameValues.g_bGameOver = false;
        CBGameOverShipData();
        int nPosX = 0;
        int nPosZ = 0;

        CWSingleton<CWWorldmanager>.GetInstance.LoadWorld();

        int nCx = 0, nCz = 0;

        CBGetWorldMapStart(ref nCx, ref nCz);

        GameValues.g_vStage = new Vector3(nCx, 32, nCz);

        // The int to float to int round trip keeps the native coordinates unchanged.
        nPosX = (int)GameValues.g_vStage.x;
        nPosZ = (int)GameValues.g_vStage.z;

        CWGame.m_ShipManager.SetPostion(new Vector3(nPosX, 32, nPosZ));

        // Levels below 6 restart at the group stage and show an ad. Other levels open the
        // load-ship screen and start the bonus drone.
        if (CWGame.GetLevel() < 6)
        {
            choborestart();
            CWAdmob.ShowAD();
            return;
        }
        
	    ShowLoadShip();

         CWGuestDrone.StartBonusDrone();
    }

    /// <summary>
    /// Puts the ship at the user's group stage, opens WAIT, restores the objects hidden by the move
    /// effect, clears the flags, and finally calls the native restore for slot 0.
    /// </summary>
    private void choborestart()
    {
        CWGame.m_ShipManager.Reset();

        GameValues.g_vCenterStage = CWSingleton<CWStageInfo>.GetInstance.GetUserGroupStage();
        CWGame.m_ShipManager.SetPostion(GameValues.g_vCenterStage);
        ShowGame(GAMETYPE.WAIT);
        MoveEffectShow(false);
        GameValues.g_bGameOver = false;
        GameValues.g_bGamePause = false;
        CBRestoreMyShip(0);
    }

    public void GameOver()
    {
        GameOverFuc();
    }

    /// <summary>
    /// Opens EDIT directly, skipping the block-count and move-effect checks in ShowShipEdit.
    /// g_bMoveShow is set false both before and after the switch.
    /// </summary>
    public static void ShowEdit_NoMove_Static()
    {
        CWStage.g_bMoveShow = false;
        m_kThis.ShowPanel(GAMETYPE.EDIT);
        CWStage.g_bMoveShow = false;
    }

    public static void ShowWait_NoMove_Static()
    {
        m_kThis.ShowWait_NoMove();
    }

    public static void ShowWarNoMove()
    {
        CWStage.g_bMoveShow = false;
        m_kThis.ShowPanel(GAMETYPE.WAR);
        CWStage.g_bMoveShow = false;
    }

    /// <summary>
    /// Opens WAIT twice: once here and once through ShowStageFromEdit and ShowWait, unless a move
    /// effect is running. After that m_gPreType is WAIT and g_bFromEdit is false again. The ship's
    /// rotation is zeroed last.
    /// </summary>
    public void ShowWait_NoMove()
    {
        CWStage.g_bMoveShow = false;
        ShowPanel(GAMETYPE.WAIT);
        CWStage.g_bMoveShow = false;
        UpdateShipUI();
        ShowStageFromEdit();
        CWGame.m_ShipManager.transform.eulerAngles = Vector3.zero;
    }

    /// <summary>
    /// Restores the HP rate and the saved position (height 32) into the stage, centre and save
    /// positions. The native dungeon inventory is cleared after WAIT opens, and the picking list is
    /// then refreshed.
    /// </summary>
    public static void ExitDungeon()
    {
        float fHP = CBGetHPRate();
        CWGame.m_ShipManager.SetHPLoad(fHP);
        int nCx = 0, nCz = 0;
        CBGetSavePos(ref nCx, ref nCz);
        GameValues.g_vCenterStage = new Vector3(nCx, 32, nCz);
        CWGame.m_ShipManager.SetPostion(GameValues.g_vCenterStage);

        GameValues.g_vStage = GameValues.g_vCenterStage;
        GameValues.g_vSavePos = GameValues.g_vCenterStage;
        m_kThis.ShowWait();
        CBDungeonInvenClear();

        m_kThis.SubUpdatePickingData();

    }

    public void ShowWait()
    {
        if (GameValues.g_bMoveEffecting == true)
        {
            return;
        }

        ShowPanel(GAMETYPE.WAIT);
        g_bFromEdit = false;
    }

    public static void ReLoadMap()
    {
        if (m_kThis == null)
            return;
    }
    /// <summary>
    /// Switches to WAIT without the move-effect gate and without touching g_bFromEdit.
    /// </summary>
    public static void GoStage()
    {
        if (m_kThis == null)
            return;

        m_kThis.ShowPanel(GAMETYPE.WAIT);
    }

    /// <summary>
    /// Unlike BlockStore, this leaves g_bFromEdit true and skips the move-effect gate.
    /// </summary>
    public static void ShowStoreFromEdit()
    {
        g_bFromEdit = true;
        m_kThis.ShowPanel(GAMETYPE.BLOCKSTORE);
    }

    /// <summary>
    /// g_bFromEdit stays true only when ShowWait is blocked by a move effect; otherwise ShowWait
    /// clears it.
    /// </summary>
    public static void ShowStageFromEdit()
    {
        g_bFromEdit = true;
        m_kThis.ShowWait();
    }


    /// <summary>
    /// WAIT and WAR go through their own methods so their checks apply. Every other type opens
    /// directly with g_bFromEdit cleared.
    /// </summary>
    public static void ShowGame(GAMETYPE nType)
    {
        if (nType == GAMETYPE.WAIT)
        {
            m_kThis.ShowWait();
            return;
        }

        if (nType == GAMETYPE.WAR)
        {
            m_kThis.ShowWar();
            return;
        }

        g_bFromEdit = false;
        m_kThis.ShowPanel(nType);

        g_bFromEdit = false;

    }


    /// <summary>
    /// Runs when the departure path ends. It restores the hidden UI, relinks the stage camera at
    /// follow speed 10, turns that camera off, opens WAR and builds the ship's bar.
    /// </summary>
    void EndEvent_ShowWar(GameObject gg)
    {
        MoveEffectShow(false);
        m_nStageCamera.m_bLink = true;
        m_nStageCamera.m_followSpeed = 10.0f;
        m_nStageCamera.gameObject.SetActive(false);
        ShowPanel(GAMETYPE.WAR);
        g_bFromEdit = false;
        CWGame.m_ShipManager.MakeBar();
    }

    /// <summary>
    /// Refuses with a message when HP or energy is 0 or less. Until the departure clone's end event
    /// fires, no panel changes.
    /// </summary>
    public void ShowWar()
    {
        CWGuidManager.g_bGO_WORLD = false;
        if (CWGame.m_ShipManager == null)
        {
            Debug.LogError("CWGame.m_ShipManager is null!");
            return;
        }

        if (CWGame.m_ShipManager.GetHP() <= 0)
        {
            CWGame.MessageText("Blocks are not enough!  war");
            return;
        }

        int nEgeryNow = CBGetNowEnergy(CWGame.m_ShipManager.m_nShipNumber);

        if (nEgeryNow <= 0)
        {
            CWGame.MessageText("Energy is not enough! war");
            return;
        }

        

        // While the departure plays, the stage camera is unlinked and follows at speed 2.
        m_nStageCamera.gameObject.SetActive(true);
        m_nStageCamera.m_bLink = false;
        m_nStageCamera.m_followSpeed = 2.0f;



        // 출격 연출을 한다.
        GameObject g = (GameObject)Instantiate(m_gDeparturegActor);
        if (g != null)
        {
            CWMovePath kPath = g.GetComponent<CWMovePath>();

            if (kPath != null)
            {
                // Target point is 20 units ahead of the hero and 16 up; a hero at the origin
                // facing +z gives (0, 16, 20).
                Vector3 vPos = CWGame.g_gHero.transform.position + CWGame.g_gHero.transform.forward * 20.0f;
                vPos.y += 16.0f;
                // UI is hidden only when the clone has a CWMovePath, and EndEvent_ShowWar is what
                // shows it again.
                MoveEffectShow(true);
                kPath.m_vTargetPostion = vPos;
                kPath.EndEvent = EndEvent_ShowWar;
                kPath.m_gActor = CWGame.g_gHero;
            }
        }

        testcount++;
        // Set even when no departure path was found.
        CWStage.g_bMoveShow = true;
    }

    public void ClosePickingBlock()
    {

    }

    public void SellAllPickingBlock1()
    {
        SubSellAllPickingBlock();
        m_gPickInven.SetActive(false);
    }

    public static void UpdatePickingData()
    {
        if (m_kThis == null)
            return;

        m_kThis.SubUpdatePickingData();
    }

    /// <summary>
    /// Does nothing when there is no CWPickInven under the picking panel.
    /// </summary>
    void SubUpdatePickingData()
    {
        CWPickInven kPickInven = m_gPickInven.GetComponentInChildren<CWPickInven>();
        if (kPickInven != null)
        {
            kPickInven.UpdateData();
        }
    }

    void SubSellAllPickingBlock()
    {
        CBSellAllPickingBlock();
        SubUpdatePickingData();


    }

    /// <summary>
    /// Refreshes the shared inventory and the editor block info. m_kInven must already be set.
    /// </summary>
    public static void InvenUpdate()
    {
        m_kInven.UpdateData();
        CWShipEditor.UpdateUIBlockInfo();
    }

    public void AddAllPickingBlock1()
    {
        SubAddAllPickingBlock();
        m_gPickInven.SetActive(false);
        m_kInven.UpdateData();
    }

    /// <summary>
    /// A native result of 0 shows "Inven Error", but the refresh and the inventory alarm still
    /// happen.
    /// </summary>
    void SubAddAllPickingBlock()
    {
        int nResult = CBTakeAwayPickingBlock(CWGame.m_ShipManager.m_nShipNumber);

        if (nResult == 0)
        {
            CWGame.MessageText("Inven Error");
        }
        
        SubUpdatePickingData();
        CWGuidManager.g_bInvenAlarm = true;
    }

    /// <summary>
    /// Opens the inventory, the picking panel's parent and the panel itself. The SellAll and AddAll
    /// buttons are looked up by child name, hidden in WAR and shown on any other screen.
    /// </summary>
    public void PickingInvenShow1()
    {
        m_gInven.SetActive(true);
        m_gPickInven.transform.parent.gameObject.SetActive(true);
        m_gPickInven.SetActive(true);

        if (m_gType == GAMETYPE.WAR)
        {
            GameObject kGo = CyraLio.CWLib.FindChild(m_gPickInven, "SellAll");
            if (kGo != null)
            {
                kGo.SetActive(false);
            }

            GameObject kAddAll = CyraLio.CWLib.FindChild(m_gPickInven, "AddAll");
            if (kAddAll != null)
            {
                kAddAll.SetActive(false);
            }
        }
        else
        {
            GameObject kGo = CyraLio.CWLib.FindChild(m_gPickInven, "SellAll");
            if (kGo != null)
            {
                kGo.SetActive(true);
            }

            GameObject kAddAll = CyraLio.CWLib.FindChild(m_gPickInven, "AddAll");
            if (kAddAll != null)
            {
                kAddAll.SetActive(true);
            }
        }
    }

    void OKEdit()
    {
        ShowPanel(GAMETYPE.EDIT);
    }

    /// <summary>
    /// The current block count must equal the backup count; otherwise a "Need Restore" box appears.
    /// That check runs before the move-effect gate.
    /// </summary>
    public void ShowShipEdit()
    {
        int nBackSize = CBGetBackupBlockCount();
        int nCurShipSize = CBGetShipBlockCount();

        if (nBackSize != nCurShipSize)
        {
            MessageBox("Need Restore");
            return;
        }

        if (GameValues.g_bMoveEffecting == true)
        {
            return;
        }

        ShowPanel(GAMETYPE.EDIT);
    }

    void OnResetShip()
    {
        CBLoadResetShip();
        CWGame.m_ShipManager.Load();
    }

    /// <summary>
    /// Restores the ship data, puts energy back to the value read when ShowLoadShip opened, saves,
    /// then opens EDIT.
    /// </summary>
    public void OnLoadShip()
    {
        CBRestoreShipData(CWGame.m_ShipManager.m_nShipNumber);
        CBSetEnergy(CWGame.m_ShipManager.m_nShipNumber, m_nEnergy);
        CBSaveShip();
        ShowPanel(GAMETYPE.EDIT);
    }

    public void ResetShip()
    {
    }

    /// <summary>
    /// Both repair entry points open the same restore UI, each at its own local position.
    /// </summary>
    public void RepairBlock2()
    {
        m_gRestoreUI.SetActive(true);
        m_gRestoreUI.transform.localPosition = new Vector3(192,56,0);
    }

    public void RepairBlock()
    {
        m_gRestoreUI.SetActive(true);
        m_gRestoreUI.transform.localPosition = new Vector3(-340, 0, 0);
    }

    public static void EnergyInvenClose_Static()
    {
        m_kThis.EnergyInvenClose();
    }

    /// <summary>
    /// Closes the energy menu and switches the shared inventory back to its normal view.
    /// </summary>
    public void EnergyInvenClose()
    {
        m_gEnergeMenu.SetActive(false);
        m_kInven.ChangeInven(CWBaseInven.STORETYPE.INVEN);
    }

    public static void AllChargeADStatic()
    {
        m_kThis.AllChargeAD();
    }


    public void CloseCashtextstop(GameObject gg)
    {
        g_bCashtextStop = false;
        m_kGemsText.color = Color.white;
    }

    public static void AddGemShow(int nCash, int addCash)
    {
        m_kThis.SubAddGemShow(nCash, addCash);
    }

    /// <summary>
    /// Tween slot 3 pulses the gem text, which turns red for 5 seconds. A negative addCash is shown
    /// as a minus; (120, -5) reads "120 - 5", and an addCash of 0 also takes the minus form.
    /// </summary>
    void SubAddGemShow(int nCash, int addCash)
    {
        g_bCashtextStop = true;
        SubPlayTweenScale(3); // Cashtext Scale effect start
        bool bPlus = false;
        if (addCash > 0)
        {
            bPlus = true;
        }
        else
        {
            addCash = -addCash;
        }

        CyraLio.CWLib.TimerFuc(5, CloseCashtextstop);

        m_kGemsText.color = Color.red;
        if (bPlus)
            m_kGemsText.text = string.Format("{0} + {1}", nCash, addCash);
        else
            m_kGemsText.text = string.Format("{0} - {1}", nCash, addCash);
    }
    

    /// <summary>
    /// Fills energy without spending anything. The two versions below differ only in payment:
    /// AllChargecash takes 5 through UpdateCash, and AllCharge calls the native auto-charge.
    /// </summary>
    public void AllChargeAD()
    {
        CWGame.m_ShipManager.FullEnergy();
        SubPlayTweenScale(0);
        m_gEnergeMenu.SetActive(false);
        m_kInven.ChangeInven(CWBaseInven.STORETYPE.INVEN);
        CWAchievement.UpdateQuest(CWAchievement.TYPE.CHARGE_ENERGY);
    }

    public void AllChargecash()
    {
        CWGame.m_ShipManager.FullEnergy();
        CWGame.UpdateCash(-5);
        SubPlayTweenScale(0);
        m_gEnergeMenu.SetActive(false);
        m_kInven.ChangeInven(CWBaseInven.STORETYPE.INVEN);
        CWAchievement.UpdateQuest(CWAchievement.TYPE.CHARGE_ENERGY);
    }

    public void AllCharge()
    {
        int nCash = CBAutoChargeEnergy(CWGame.m_ShipManager.m_nShipNumber);
        InvenUpdate();
        CWGame.MessageText("Charge Energy all", Color.yellow, 60);
        SubPlayTweenScale(0);
        m_gEnergeMenu.SetActive(false);
        m_kInven.ChangeInven(CWBaseInven.STORETYPE.INVEN);
        CWAchievement.UpdateQuest(CWAchievement.TYPE.CHARGE_ENERGY);

    }


    /// <summary>
    /// Without a shared inventory only the inventory root opens; the energy view needs m_kInven.
    /// </summary>
    public void RepairEnergy()
    {
        if (m_kInven == null)
        {
            m_gMyInven.SetActive(true);
            return;
        }

        m_gMyInven.SetActive(true);
        m_kInven.gameObject.SetActive(true);
        m_gEnergeMenu.SetActive(true);
        m_kInven.ChangeInven(CWBaseInven.STORETYPE.ENERGYINVEN);

    }

    private bool Timer_1Sec()
    {
        return true;
    }

    private bool Timer_3Sec()
    {
        return true;
    }


    /// <summary>
    /// Clears the block manager's wait flag that RegWorldWait set.
    /// </summary>
    private bool Timer_WorldWait()
    {
        CWBlockManager.g_bWaitflag = false;
        return false;
    }

    void Awake()
    {
        m_kThis = this;
    }

    public static ShipMainUI GetInstance
    {
        get
        {
            return m_kThis;
        }
    }

    /// <summary>
    /// Sets the block wait flag right away, and Timer_WorldWait clears it when the timer fires.
    /// </summary>
    public static void RegWorldWait()
    {
        CWBlockManager.g_bWaitflag = true;
        m_kThis.m_kTimerWait.RegTimer(m_kThis.Timer_WorldWait, 1.0f, 5);
    }

    /// <summary>
    /// Timer_1Sec runs every second and Timer_3Sec every third tick, at counts 0, 3, 6 and so on.
    /// The count is never reset, so a restart keeps that phase.
    /// </summary>
    IEnumerator TimerCoroutine()
    {
        while (true)
        {
            if (m_nTimerCount % 3 == 0)
            {
                Timer_3Sec();
            }
            Timer_1Sec();
            m_nTimerCount++;
            yield return new WaitForSeconds(1.0f);
        }
    }

    void OnEnable()
    {
        // Started by name, so renaming TimerCoroutine breaks this call.
        StartCoroutine("TimerCoroutine");
    }

    // Use this for initialization
    void Start()
    {
        // Opens the screen set in the inspector, which also makes m_gPreType that same screen.
        ShowPanel(m_gType);
        m_kInven = m_gMyBaseInven;
    }

    /// <summary>
    /// The exit menu is shown only while no move effect is running.
    /// </summary>
    public static void CheckActiveExitMenu()
    {
        if (GameValues.g_bMoveEffecting == true)
        {
            m_kThis.m_gExitMenu.SetActive(false);
        }
        else
        {
            m_kThis.m_gExitMenu.SetActive(true);
        }
    }

    public static void ActiveExitMenu(bool flag)
    {
        m_kThis.m_gExitMenu.SetActive(flag);
    }

    // Update is called once per frame
    void Update()
    {
        // Both timer objects advance only here, once per frame.
        m_TimerManager.Play();
        m_kTimerWait.Play();
    }

    /// <summary>
    /// Loads the ship at the native save position at height 32, copies it into the stage and save
    /// positions, marks both first-UI flags and goes straight to WAR.
    /// </summary>
    public void GameLoadStart()
    {
        {
            CWGame.m_ShipManager.Load();
            int nPosX = 0;
            int nPosZ = 0;
            CBGetSavePos(ref nPosX, ref nPosZ);
            GameValues.g_vCenterStage = new Vector3(nPosX, 32, nPosZ);
            CWGame.m_ShipManager.SetPostion(GameValues.g_vCenterStage);

            GameValues.g_vStage = GameValues.g_vCenterStage;
            GameValues.g_vSavePos = GameValues.g_vCenterStage;
            GameValues.g_bFirstWarGameUI = true;
            GameValues.g_bFirstStageGameUI = true;
            ShowPanel(ShipMainUI.GAMETYPE.WAR);
        }
    }

    public static void StaticGameStart()
    {
        m_kThis.GameStart();
    }


    public static void ReGameStart()
    {
        m_kThis.SubReGameStart();

    }

    /// <summary>
    /// Shows the wait dialog, then starts the reconnect coroutine by name.
    /// </summary>
    public void SubReGameStart()
    {
        m_gWaitMessageDlg.SetActive(true);
        StartCoroutine("ReConnectGameCoroutine");
    }

    /// <summary>
    /// Clears users, waits 1 second, starts the client and checks IsReady once a second for as long
    /// as it stays false. It then hides the dialog and, after another second, reconnects PvP.
    /// </summary>
    IEnumerator ReConnectGameCoroutine()
    {
        
        CWSingleton<CWUserManager>.GetInstance.ClearAllUser();
        yield return new WaitForSeconds(1f);
        CWSingleton<CWClientManager>.GetInstance.Begin();
        while(CWSingleton<CWClientManager>.GetInstance.IsReady() == false)
        {
            yield return new WaitForSeconds(1f);
        }
        m_gWaitMessageDlg.SetActive(false);
        yield return new WaitForSeconds(1f);
        CWSingleton<CWPvpManager>.GetInstance.ReConnect();
        
    }


    public static void gTutomapview()
    {
        m_kThis.Tutomapview();
    }

    /// <summary>
    /// Levels up to 5 show the map. Higher levels close it through CWTutoMap when that component is
    /// present, then hide it. This matches the below-6 split in GameOverFuc.
    /// </summary>
    void Tutomapview()
    {
        if (m_gTutomap == null)
            return;
        if (CWGame.GetLevel() <= 5)
        {
            m_gTutomap.SetActive(true);
        }
        else
        {
            CWTutoMap tutomap = m_gTutomap.GetComponent<CWTutoMap>();
            if (tutomap)
                tutomap.Closetuto();
            m_gTutomap.SetActive(false);
        }
        

    }

    /// <summary>
    /// g_bGameStart is set before the early returns, so QuitGame acts as in-game even while name
    /// input or the tutorial is showing.
    /// </summary>
    public void GameStart()
    {
        g_bGameStart = true;


        if(CWSingleton<CWClientManager>.GetInstance.IsInputName())
        {
            m_gNameInput.SetActive(true);
            return;
        }

        if (CBGetTutorial() == 0)
        {
            m_gTutorial.SetActive(true);
            return;
        }

        int nStarCount = CBRankingScore();

        m_gReport.SetActive(true);

        // The ship, main camera, stage and save positions all start at the user's group stage.
        GameValues.g_vCenterStage = CWSingleton<CWStageInfo>.GetInstance.GetUserGroupStage();
        CWGame.m_ShipManager.SetPostion(GameValues.g_vCenterStage);

        CWMainCamera.g_Main.gameObject.transform.position = GameValues.g_vCenterStage;

        GameValues.g_vStage = GameValues.g_vCenterStage;
        GameValues.g_vSavePos = GameValues.g_vCenterStage;

        CBMyShipCheck();

        // A die check of 1 opens the load-ship screen. Any other value restores the HP rate and
        // opens WAIT.
        if (CBDieCheck() == 1)   // 쉽이 죽은 사람
        {
            ShowLoadShip();
        }
        else
        {
            float fHP = CBGetHPRate();
            CWGame.m_ShipManager.SetHPLoad(fHP);
            ShowWait();
        }

        CWSingleton<CWRankerAreamanager>.GetInstance.Begin();
        Tutomapview();

    }

    /// <summary>
    /// Records the shot for replay before firing, then resets the focus timer.
    /// </summary>
    public void Shoot()
    {
        CWRecordPlay.RecordAddData(CWRecordPlay.FUCTIONTYPE.UISHOOT, Vector3.zero);
        CWGame.m_ShipManager.Shoot();
        m_FocusUI.ResetTimer();
    }

    /// <summary>
    /// Reads max HP before and after ChangeBlock(0). When no block changed, only a message appears
    /// and nothing is saved.
    /// </summary>
    void UpGradeBlock()
    {
        int nBeforeMaxHP = CWGame.m_ShipManager.GetMaxHP();
        int nChangeBlockCount = CWGame.m_ShipManager.ChangeBlock(0);

        if (nChangeBlockCount == 0)
        {
            CWGame.MessageText("dont upgrade block");
            return;
        }

        int nMaxHP = CWGame.m_ShipManager.GetMaxHP();

        string szText = CWLocalization.GetString("{0} change block");
        string szBlockText = string.Format(szText, nChangeBlockCount);

        string szText2 = CWLocalization.GetString("UpgreadRecord2");
        string szHP = string.Format(szText2, nBeforeMaxHP, nMaxHP);

        // The help box gets the block count text and both max HP numbers. It then refreshes the
        // inventory, counts the quest, resets the tool to delete and saves.
        m_gHelpBox.Begin(true,
            "UpgreadTitle",
            szBlockText,
            null,
            nBeforeMaxHP,
            nMaxHP);

        InvenUpdate();
        CWAchievement.UpdateQuest(CWAchievement.TYPE.UPGRADE_BLOCK);

        CWSelectBox.SelectShape((int)CWMainShipEditor.SHAPEORDER._DELETEBOX);
        CBSaveShip();
    }

    /// <summary>
    /// Same flow with ChangeBlock(1), but without the HP comparison or the quest update.
    /// </summary>
    void UpGradeEquip()
    {

        int nChangeBlockCount = CWGame.m_ShipManager.ChangeBlock(1);

        if (nChangeBlockCount == 0)
        {
            CWGame.MessageText("dont upgrade block");
            return;
        }

        string szText = CWLocalization.GetString("{0} change block");
        string szBlockText = string.Format(szText, nChangeBlockCount);

        m_gHelpBox.Begin(false, "UpgreadTitle", szBlockText, CWLocalization.GetString("UpgreadRecord3"));

        InvenUpdate();

        CWSelectBox.SelectShape((int)CWMainShipEditor.SHAPEORDER._DELETEBOX);
        CBSaveShip();
    }

    /// <summary>
    /// Two-button popup: the first button runs UpGradeBlock and the second UpGradeEquip.
    /// </summary>
    public void ChangeBlock()
    {

        CWSingleton<CWPopupManager>.GetInstance.Begin(CWPopupManager.POPUPTYPE.POPLIST_2_BOX,
            "Upgrade_title", "Upgrade_text", "Upgrade_btt1", "Upgrade_btt2", UpGradeBlock, UpGradeEquip, null);
        
    }

    public void ClickUndo()
    {
        CWGame.m_ShipManager.UndoRun();
    }

    /// <summary>
    /// The delete tool leaves the shape menu open; the other shape buttons close it.
    /// </summary>
    public void ClickSHAPE_DELETE()
    {
        CWSelectBox.SelectShape((int)CWMainShipEditor.SHAPEORDER._DELETEBOX);
    }

    public void ClickSHAPE_BOX()
    {
        CWSelectBox.SelectShape((int)CWMainShipEditor.SHAPEORDER._BOX);
        m_gShapeMenu.SetActive(false);
    }

    public void ClickSHAPE_WEDGE()
    {
        CWSelectBox.SelectShape((int)CWMainShipEditor.SHAPEORDER._WEDGE);
        m_gShapeMenu.SetActive(false);
    }

    public void ClickSHAPE_WEDGE2()
    {
        CWSelectBox.SelectShape((int)CWMainShipEditor.SHAPEORDER._WEDGE2);
        m_gShapeMenu.SetActive(false);
    }

    /// <summary>
    /// Each colour button picks its colour and then closes the colour menu.
    /// </summary>
    public void ClickColor_White()
    {
        CWSelectBox.SelectColor((int)CWMainShipEditor.COLORORDER._WHITE);
        m_gColorMenu.SetActive(false);
    }

    public void ClickColor_Red()
    {
        CWSelectBox.SelectColor((int)CWMainShipEditor.COLORORDER._RED);
        m_gColorMenu.SetActive(false);
    }

    public void ClickColor_Blue()
    {
        CWSelectBox.SelectColor((int)CWMainShipEditor.COLORORDER._BLUE);
        m_gColorMenu.SetActive(false);
    }

    public void ClickColor_Green()
    {
        CWSelectBox.SelectColor((int)CWMainShipEditor.COLORORDER._GREEN);
        m_gColorMenu.SetActive(false);
    }

    public void ClickColor_Grey()
    {
        CWSelectBox.SelectColor((int)CWMainShipEditor.COLORORDER._GRAY);
        m_gColorMenu.SetActive(false);
    }

    public void ClickColor_Yellow()
    {
        CWSelectBox.SelectColor((int)CWMainShipEditor.COLORORDER._YELLOW);
        m_gColorMenu.SetActive(false);
    }

    public void ClickColor_Cyan()
    {
        CWSelectBox.SelectColor((int)CWMainShipEditor.COLORORDER._CYAN);
        m_gColorMenu.SetActive(false);
    }

    public void ClickColor_DarkGray()
    {
        CWSelectBox.SelectColor((int)CWMainShipEditor.COLORORDER._DARKGRAY);
        m_gColorMenu.SetActive(false);
    }

    public void SystemMenu()
    {

    }


    public void LoadWorld()
    {
        m_gWorldDir.SetActive(true);
    }

    void BlockResetOK()
    {
        m_gShapedlg.SetActive(true);
    }

    public void BlockReset()
    {
        BlockResetOK();
    }

    /// <summary>
    /// Blocked during a move effect. Unlike ShowStoreFromEdit, it clears g_bFromEdit.
    /// </summary>
    public void BlockStore()
    {
        if (GameValues.g_bMoveEffecting == true)
        {
            return;
        }

        ShowPanel(GAMETYPE.BLOCKSTORE);
        g_bFromEdit = false;

    }



    public void ColorShow()
    {
        if (m_gColorMenu.activeSelf)
        {
            m_gColorMenu.SetActive(false);
        }
        else
        {
            m_gColorMenu.SetActive(true);
        }
    }

    public void ShapeShow()
    {
        if (m_gShapeMenu.activeSelf)
        {
            m_gShapeMenu.SetActive(false);
        }
        else
        {
            m_gShapeMenu.SetActive(true);
        }
    }




    /// <summary>
    /// PC users get a message box instead of the cash menu.
    /// </summary>
    public void CashMenu()
    {
        if (CWGame.IsPcUser() == true)
        {
            MessageBox("Pcnotuse");
        }
        else
        {
            m_gCashMenu.SetActive(true);
        }
    }


    public void HideWaitEndImage(GameObject gg)
    {
        gg.SetActive(false);
    }
    /// <summary>
    /// With false, the popup closes and the end image reappears, its alpha tween rewound and played
    /// from the start.
    /// </summary>
    public static void StaticShowDungeonPopup(bool flag = true)
    {
        m_kThis.m_gDungeonPopup.SetActive(flag);

        if(flag == false)
        {
            m_kThis.m_gWaitEndImage.SetActive(true);

            TweenAlpha kAlpha = m_kThis.m_gWaitEndImage.GetComponent<TweenAlpha>();
            if(kAlpha != null)
            {
                kAlpha.ResetToBeginning();
                kAlpha.PlayForward();
            }
        }
    }

    public void ShowDungeonPopup()
    {
        m_gDungeonPopup.SetActive(true);

    }

    /// <summary>
    /// Before the game has started this quits and returns false.
    /// </summary>
    public static bool QuitGame()
    {

        if(g_bGameStart == false)
        {
            // 종료
            CWGame.Quit();
            return false;
        }

        // A selected object that is no longer active is dropped, so it is not closed again.
        if (g_gSelectObject != null && g_gSelectObject.activeSelf == false)
            g_gSelectObject = null;
        
        // With nothing selected, PvP maps return false and other maps hand off to
        // CWStage.QuitGame.
        if (g_gSelectObject == null)
        {
            // pvp 모드에서는 이 기능이 동작하지 않는다.
            if (CWSingleton<CWPvpManager>.GetInstance.IsPVPMap() == true)
                return false;

            Debug.Log("CWStage.QuitGame()");
            return CWStage.QuitGame();

        }
            

        
        // Otherwise only the selected object closes, and true is returned.
        g_gSelectObject.SetActive(false);
        g_gSelectObject = null;
        Debug.Log("g_gSelectObject = null");
        return true;
        
    }


    public void SendChatt(string szChatt)
    {
        CWGame.SendChatt(szChatt);
    }

    public void OnViewObject(GameObject gg)
    {
        gg.SetActive(true);
    }

}
