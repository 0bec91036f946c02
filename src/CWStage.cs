/*
 * Runs stage entry and the landing move onto a stage. InitStage calls Init, which resets stage
 * state, makes a series of native calls (clear, world map save, energy, star count), refreshes
 * inventory labels, and may show tutorial, quest, star event and payout popups. Init then either
 * starts MoveStage or calls EndEvent directly. MoveStage waits for a "Stage"-tagged object within
 * 250 units of the ship, sends a landing actor there with EndEvent as its callback, and stores the
 * position as the native save position. Run refreshes the inventory count each frame, and static
 * members reach the instance through m_kThis set in Awake.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using CyraLio;
using UnityEngine;
using Object = UnityEngine.Object;
using PlayerPrefs = CWPlayerPrefs;

public class CWStage : CWBehaviour
{

	[DllImport("CWExport", EntryPoint = "CBClosePVP")]
	private static extern void CBClosePVP();

	[DllImport("CWExport", EntryPoint = "CBUseShipPrice")]
	private static extern void CBUseShipPrice();

	[DllImport("CWExport", EntryPoint = "CBGetTempPrice")]
	private static extern int CBGetTempPrice();

	[DllImport("CWExport", EntryPoint = "CBGetGiftCash")]
	private static extern int CBGetGiftCash();

	[DllImport("CWExport", EntryPoint = "CBGetTutorial")]
	private static extern int CBGetTutorial();

    [DllImport("CWExport", EntryPoint = "CBGetInvenCount")]
    private static extern int CBGetInvenCount();

    [DllImport("CWExport", EntryPoint = "CBGetMaxInvenCount")]
    private static extern int CBGetMaxInvenCount();

    [DllImport("CWExport", EntryPoint = "CBGetMaxInvenDepth")]
    private static extern int CBGetMaxInvenDepth();

    [DllImport("CWExport", EntryPoint = "CBGetStarCount")]
    private static extern int CBGetStarCount();

	public GameObject m_gStarEventdlg;

	private int m_nStageCount;

    [DllImport("CWExport", EntryPoint = "CBGameClear")]
    private static extern void CBGameClear();

    [DllImport("CWExport", EntryPoint = "CBUseEnergy")]
    static extern int CBUseEnergy(int nEntity, int nEnergy);

    [DllImport("CWExport", EntryPoint = "CBWorldampSave")]
    static extern void CBWorldampSave();
    [DllImport("CWExport", EntryPoint = "CBGetSavePos")]
    static extern void CBGetSavePos(ref int x, ref int z);
    [DllImport("CWExport", EntryPoint = "CBSetSavePos")]
    static extern void CBSetSavePos(int x, int z);

    [DllImport("CWExport", EntryPoint = "CBGetWorldMapStart")]
    static extern void CBGetWorldMapStart(ref int sx , ref int sz);

    public static bool g_bStagestop = false;

	public GameObject m_gMoveActor;

	public GameObject m_gShipCamera;

	public GameObject m_gLandingActor;

    public GameObject m_gAutoHunterdlg;

	public GameObject m_gCusor;

	public Vector3[] m_vPos;

	public GameObject m_gTouchArea;

    public GameObject m_gInvenStore;

    public GameObject m_gEditCameraDummy;

    public GameObject m_gWaitUI;

	static CWStage m_kThis;

    public UILabel m_kInvenInfo;
    public UILabel m_kInvenCountInfo;

    /// <summary>
    /// Shows the count as used/max and turns it red only when they are equal, for example "12/12"
    /// red and "11/12" white.
    /// </summary>
    void InvenCountfuc()
    {
        int nInven = CBGetInvenCount();
        int nMaxInven = CBGetMaxInvenCount();

        if(nInven == nMaxInven)
        {
            m_kInvenCountInfo.color = Color.red;
        }
        else
        {
            m_kInvenCountInfo.color = Color.white;
        }
        m_kInvenCountInfo.text = string.Format("{0}/{1}", nInven, nMaxInven);

    }
    /// <summary>
    /// Saves the ship, if any, then opens the auto-hunter dialog; it always returns true.
    /// </summary>
    public static bool QuitGame()
    {
        if (CWGame.m_ShipManager != null)
        {
            CWGame.m_ShipManager.Save();
        }


        m_kThis.OnAutoHunter();
        return true;
    }

    private void Awake()
    {
        m_kThis = this;
    }

    public static void UpdateInvenInfoText()
    {
        m_kThis.m_kInvenInfo.text = string.Format("{0}X{1}",CBGetMaxInvenCount() , CBGetMaxInvenDepth());
        m_kThis.InvenCountfuc();
    }

    public void OnInevnStore()
    {
        m_gInvenStore.SetActive(true);
 
    }

    void EndEvent(GameObject gg)
    {
        ShipMainUI.MoveEffectShow(false);
        m_gShipCamera.SetActive(false);

        // 이펙트 캠이 다시 처음으로 돌아간다.
        CWDummyCamera kDummyCamera = base.GetComponent<CWDummyCamera>();
        if (kDummyCamera != null)
        {
            kDummyCamera.Init();
        }
        m_gWaitUI.SetActive(true);
        // Commits the stage center chosen by MoveStage as the current stage, and g_bStagestop
        // marks that the move has finished.
        GameValues.g_vStage = GameValues.g_vCenterStage;
        g_bStagestop = true;

        CWObjectCamera.InitCamera();

    }
    /// <summary>
    /// Init sets this back to true after reading it, so setting it false skips the landing move for
    /// only the next stage entry.
    /// </summary>
    public static bool g_bMoveShow = true;
    IEnumerator MoveStage()
    {
        bool bflag = false;
        while (true)
        {
            GameObject[] gStages = GameObject.FindGameObjectsWithTag("Stage");
            // Only stages closer than 250 units count, and the nearest one wins; for example,
            // stages at 100 and 300 units pick the one at 100.
            float fminDist = 250;
            foreach (GameObject kStage in gStages)
            {
                float fDis = Vector3.Distance(CWGame.m_ShipManager.transform.position, kStage.transform.position);
                if(fminDist > fDis)
                {
                    fminDist = fDis;                   
                    GameValues.g_vCenterStage = kStage.transform.position;
                    bflag = true;
                }

            }

            if (bflag)
            {
                break;
            }
            else
            {
                GameValues.g_vCenterStage = GameValues.g_vStage;
            }
            yield return null;
        }
        
        Vector3 vPos = GameValues.g_vCenterStage;

       // A new landing actor is spawned each time; it only gets a target and callback when it
       // carries a CWMovePath.
       GameObject gg = (GameObject)Object.Instantiate(m_gLandingActor);
        if (gg != null)
        {
            CWMovePath movePath = gg.GetComponent<CWMovePath>();
            if (movePath != null)
            {
                ShipMainUI.MoveEffectShow(true);
                movePath.m_vTargetPostion = vPos;
                movePath.EndEvent = this.EndEvent;
                movePath.m_gActor = m_gMoveActor;
            }
        }

        // The native save position takes whole-number x and z, so the fractional part is dropped.
        CBSetSavePos((int)vPos.x, (int)vPos.z);
       GameValues.g_vStage = GameValues.g_vCenterStage;

        yield return null;
    }

    public override void Run()
    {
        InvenCountfuc();
        base.Run();
    }


    public void InitStage()
    {
        Init();
    }

	/// <summary>
	/// Adds the pending ship price to cash, tells the native side it is used, then shows the amount
	/// with a colour-tagged message and a popup.
	/// </summary>
	private void okfuction_MyShipprice()
	{
		int nPrice = CBGetTempPrice();
		CWGame.UpdateCash(nPrice);
		CBUseShipPrice();
		string szMessage = CWLocalization.GetString("GetMyshipPrice");
		string text = string.Format("[ffff00][$ {0}] :[ffffff] {1}", nPrice, szMessage);
        CWGame.MessageText(text, Color.white, 60f);

        CWPopupManager popupManager = CWSingleton<CWPopupManager>.GetInstance;
		popupManager.MessageBox("GetMyshipPrice", null);
	}

	private void okfuction_Giftcash()
	{
		int nCash = CBGetGiftCash();
        CWGame.UpdateCash(nCash);
		CBUseShipPrice();
		string szMessage = CWLocalization.GetString("GetGiftcash");
		string text = string.Format("[ffff00][$ {0}] :[ffffff] {1}", nCash, szMessage);
        CWGame.MessageText(text, Color.white, 60f);
        CWPopupManager popupManager = CWSingleton<CWPopupManager>.GetInstance;
		popupManager.MessageBox("GetGiftcash", null);
	}

	/// <summary>
	/// With no gift cash it falls through to the ship price check; otherwise it asks for
	/// confirmation and pays out in okfuction_Giftcash.
	/// </summary>
	public void CheckGiftCash()
	{
		if (CBGetGiftCash() <= 0)
		{
			GetMyShipPrice();
			return;
		}
		CWPopupManager popupManager = CWSingleton<CWPopupManager>.GetInstance;
		popupManager.MessageBoxOK("GiftcashTitle", "GiftcashText", null, null, new CWPopupMenu.delegateFuc(this.okfuction_Giftcash), null);
	}

	public void GetMyShipPrice()
	{
		// A zero pending price shows no popup.
		if (CBGetTempPrice() == 0)
		{
			return;
		}
		CWPopupManager popupManager = CWSingleton<CWPopupManager>.GetInstance;
		popupManager.MessageBoxOK("GiftcashTitle", "GiftcashText", null, null, new CWPopupMenu.delegateFuc(this.okfuction_MyShipprice), null);
	}

	protected override void Init()
	{
        g_bStagestop = false;
		// Forces a garbage collection on every stage entry.
		System.GC.Collect();
		CWObjectCamera.ChangeFuction(null, null, null);
		m_gShipCamera.SetActive(true);
        m_gAutoHunterdlg.SetActive(false);
        CBGameClear();
        CWGame.m_ShipManager.ShowCheck();
        CWGame.m_ShipManager.HideNameBar();
        ShipMainUI.ReLoadMap();
        
		if (!GameValues.g_gFirstStageflag)
		{
			GameValues.g_gFirstStageflag = true;
		}
	

        CWGame.g_gHero.transform.localRotation = Quaternion.identity;
        // Either animate the landing through MoveStage or finish at once through EndEvent.
        if (g_bMoveShow)
        {
            StartCoroutine("MoveStage");
        }
        else
        {
            EndEvent(null);
        }

        g_bMoveShow = true;

        CBWorldampSave();

        if (GameValues.g_bFirstStageGameUI)
        {
            GameValues.g_bFirstStageGameUI = false;
        }

        CBUseEnergy(CWGame.m_ShipManager.m_nShipNumber, 0);

        // Keeps the highest star count seen so far.
        if(CWGame.m_kHighStarCount < CBGetStarCount())
        {
            CWGame.m_kHighStarCount = CBGetStarCount();
        }
        if (CWSingleton<CWChattWindow>.GetInstance != null)
        {
            CWSingleton<CWChattWindow>.GetInstance.ShowState();
        }

        m_kInvenInfo.text = string.Format("{0}X{1}", CBGetMaxInvenCount(), CBGetMaxInvenDepth());
        InvenCountfuc();

        // Native tutorial state 2 unlocks achievements, sets the first-quest flag, starts stage
        // music and shows quests.
        if (CBGetTutorial() == 2)
		{
			CWAchievement.g_bAchivementAllow = true;
            CWGuidManager.g_bFirstQuest = true;
			CWSingleton<CWBgmManager>.GetInstance.PlayStage();
			CWSingleton<CWAchievement>.GetInstance.QuestShow();
		}
        if (CWSingleton<CWPvpManager>.GetInstance)
        {
            CWSingleton<CWPvpManager>.GetInstance.Close();
        }
		GetMyShipPrice();
		ShipMainUI.EnergyInvenClose_Static();
		// Checked before the increment, so the dialog can appear on entries 1, 4, 7 and so on
		// (counts 0, 3, 6), and only above level 10 while m_bStarevent is unset.
		if (m_nStageCount % 3 == 0 && CWGame.GetLevel() > 10 && !CWGame.m_bStarevent)
		{
			m_gStarEventdlg.SetActive(true);
		}
		m_nStageCount++;
        CWGame.m_ShipManager.EndTurbo();
    ShipMainUI.gTutomapview();
        CWGame.SetNowState(CWGame.NOWSTATE.TYPE_STAGE);
    }

    public void OnAutoHunter()
    {
        m_gAutoHunterdlg.SetActive(true);
    }

    /// <summary>
    /// These cursor handlers need m_vPos to hold at least three positions.
    /// </summary>
    public void OnSelectAuto1Type()
    {
        m_gCusor.transform.localPosition = m_vPos[0];
    }

    public void OnSelectAuto2Type()
    {
        m_gCusor.transform.localPosition = m_vPos[1];
    }

    public void OnSelectAuto3Type()
    {
        m_gCusor.transform.localPosition = m_vPos[2];
    }

    /// <summary>
    /// OK and cancel both quit the game.
    /// </summary>
    public void OnAutoHunterOK()
    {
       CWGame.Quit();
    }

    public void OnAutoHunterCancel()
    {
        CWGame.Quit();

    }

    public override bool OnceRun()
    {
        return base.OnceRun();
    }
}
