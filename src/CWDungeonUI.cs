/*
 * Runs one timed dungeon session: score, countdown, and the result boards shown at the end. Begin
 * loads the dungeon record by name from the native export and resets the session counters. It also
 * pauses the game and AI and starts RunCoroutine, which polls every 0.1 s. OnStart or OnContinue
 * arm the countdown, and TimerPlay then updates the timer, target and score labels each tick. When
 * the turret manager has no children left, a success board pauses the countdown, and a middle
 * board resumes it. When time runs out or the session is closed, GameBoardCoroutine shows either a
 * fail board or a chain of ranking boards, and the final board's close calls ExitDungeon. State is
 * shared through static flags such as GameValues.g_bGamePause, CWAICtrl.g_bAIStop and
 * GameValues.g_bScoreBoardStop.
 */
using UnityEngine;
using System.Runtime.InteropServices;
using System.Collections;
using System.Collections.Generic;
using CWStruct;
using CyraLio;

public class CWDungeonUI : CWBehaviour
{
    const string dll = "CWExport";
    public string m_szName = null;
    /// <summary>
    /// Filled in place by CBGetDungeonData in Begin. The timer length, start talk, reward item,
    /// slot, id and light time are all read from it afterwards.
    /// </summary>
    CWStruct.STRUCTCCWDungeon m_kData = new CWStruct.STRUCTCCWDungeon();
    public UILabel m_kTimerText = null;
    public UILabel m_kRewardText = null;
    public UILabel m_kEndRewardText = null;
    public UILabel m_kTargetText = null;
    /// <summary>
    /// Running resource score that AddBlockResource adds to and GetTotalScore reads. Only Init sets
    /// it back to 0.
    /// </summary>
    public static int g_nGameScore = 0;

    public UILabel m_kTotalRate = null;
    public GameObject m_gPlay = null;
    public GameObject m_gStartMessage = null;
    public GameObject m_gAllKillMessage = null;
    /// <summary>
    /// Static copies of the reward amounts, written from the instance fields below in Init. Begin
    /// shows g_nMyRewardcash in the reward label, while the boards pay out from the instance
    /// fields.
    /// </summary>
    public static int g_nRewardcash1 = 50;
    public static int g_nRewardcash2 = 30;
    public static int g_nRewardcash3 = 10;
    public static int g_nMyRewardcash = 5;
    public int m_nRewardcash1 = 50;
    public int m_nRewardcash2 = 30;
    public int m_nRewardcash3 = 10;
    public int m_nMyRewardcash = 5;
    public UITexture m_kRewardItem = null;
    public UITexture m_kRewardItemRet = null;
    public GameObject m_gInfo = null;
    public GameObject m_gFirstGame = null;
    public GameObject m_gExitCursor = null;

    public int m_nLevel = 0;
    public UILabel m_kMyScore;
    public UITexture m_kRewardItemRet2 = null;
    public UILabel m_kRewardCount;
    public GameObject m_gMissionSuccess = null;

    [DllImport(dll)]
    extern static private int CBDungeonMyRankingScore();
    [DllImport(dll)]
    extern static private int CBBlocktoGItemnumber(int nBlock);

    /// <summary>
    /// The player's ranking score read from the native side at Begin. GameBoardCoroutine shows the
    /// personal-best board only when the session score beats it.
    /// </summary>
    int m_nPreScore = 0;
    // High score
    public static int g_nHighScore = 0;
    /// <summary>
    /// Makes TimerPlay show the "MyScoreSuccess" message at most once per session; Begin clears it.
    /// </summary>
    bool m_bMyScoreSuccess = false;   

    #region Unity Life cycle
    
    [DllImport(dll)]
    extern static private int CBIsDungeonScoreEnd();
    [DllImport(dll)]
    extern static private int CBGetDungeonRanking();

    [DllImport(dll)]
    extern static private int CBGetScoreListbyScore(int num);
    [DllImport(dll)]
    extern static private System.IntPtr CBGetScoreListbyName(int num);

    /// <summary>
    /// A value of 0 means the countdown has not been stamped yet, and TimerPlay sets it to
    /// Time.time on its first armed tick. GameContinue re-stamps it when the countdown resumes.
    /// </summary>
    float m_fStartTime = 0.0f;
    public float m_fLifetime = 0.0f;

    /// <summary>
    /// Set by OnStart or OnContinue. Until then RunFuction keeps polling without calling TimerPlay.
    /// </summary>
    bool m_bStartTimer = false;
    /// <summary>
    /// Set by OnExitDungeon so the next TimerPlay returns true, which ends the polling loop and
    /// leads into GameBoardCoroutine.
    /// </summary>
    bool m_bClosed = false;

    bool m_bContinue = false;

    public UILabel[] m_kRankingList;

    public GameObject m_kRankSuccess = null;

    [DllImport(dll)]
    extern static private void CBRegDungeonScore(int nType,int nDungeonID,int nScore);

    int m_nKillScore = 0;
    int m_nResScore = 0;

    /// <summary>
    /// Whole seconds left, truncated by TimerPlay. For example, 42.7 s left stores 42, and
    /// GameContinue restarts the countdown from 42.
    /// </summary>
    int m_nResTime = 0;
    /// <summary>
    /// True while the success and middle boards are up. RunFuction then keeps polling but skips
    /// TimerPlay, so the clock does not run.
    /// </summary>
    bool m_bPause = false;

    [DllImport(dll)]
    extern static private int CBAddEquipInvenID(int nGItemID);

    [DllImport(dll)]
    extern static private int CBGetTotalPickingBlockCount();
    [DllImport(dll)]
    extern static private int CBGetPickingBlockCount(int nBlock);

    [DllImport(dll)]
    extern static private void CBSaveShip();

    [DllImport(dll)]
    extern static private void CBClearAllShipData();

    [DllImport(dll)]
    extern static private int CBGetQuestStep();

    [DllImport(dll)]
    extern static private void CBUpdateDungeonLevel(int nType,int nSteps);

    bool m_bSuccess = false;
    /// <summary>
    /// Looks up a fixed score per block type; any type not listed scores 1. For example, a rail
    /// turret gives 500 and a fuel pack gives 2.
    /// </summary>
    public static int  GetBlockScore(int nType)
    {
        if (nType == (int)EBLOCKTYPE.BLOCK_COCKPIT)
            return 100;
        if (nType == (int)EBLOCKTYPE.BLOCK_ENGINE_A_1)
            return 20;
        if (nType == (int)EBLOCKTYPE.BLOCK_ENGINE_A_2)
            return 40;
        if (nType == (int)EBLOCKTYPE.BLOCK_ENGINE_A_3)
            return 80;
        if (nType == (int)EBLOCKTYPE.BLOCK_ENGINE_D_1)
            return 120;
        if (nType == (int)EBLOCKTYPE.BLOCK_ENGINE_D_2)
            return 180;
        if (nType == (int)EBLOCKTYPE.BLOCK_ENGINE_D_3)
            return 240;
        if (nType == (int)EBLOCKTYPE.BLOCK_ENGINE_S_1)
            return 280;
        if (nType == (int)EBLOCKTYPE.BLOCK_ENGINE_S_2)
            return 350;
        if (nType == (int)EBLOCKTYPE.BLOCK_SPACEBORN)
            return 1000;
        if (nType == (int)EBLOCKTYPE.BLOCK_PLASMATURRET)
            return 150;
        if (nType == (int)EBLOCKTYPE.BLOCK_RAILTURRET)
            return 500;
        if (nType == (int)EBLOCKTYPE.BLOCK_GATLINGTURRET)
            return 200;
        if (nType == (int)EBLOCKTYPE.BLOCK_CLOAKING)
            return 50;             
        if (nType == (int)EBLOCKTYPE.BLOCK_TRACTOR)
            return 20;
        if (nType == (int)EBLOCKTYPE.BLOCK_CARGO)
            return 10;
        if (nType == (int)EBLOCKTYPE.BLOCK_FUELPACK)
            return 2;

        return 1;
    }

    /// <summary>
    /// Adds the block's score to the static session total and returns the amount added.
    /// </summary>
    public int AddBlockResource(int nBlockType)
    {
        int nScore = GetBlockScore(nBlockType);
        g_nGameScore += nScore;

        return nScore;
    }

    public STRUCTCCWDungeon GetData()
    {
        return m_kData;
    }

    public GameObject m_gScoreBoardPrb = null;
    public GameObject m_gHighBoardPrb = null;
    public GameObject m_gMiddleBoardPrb = null;
    public GameObject m_gFaileBoardPrb = null;
    public GameObject m_gMyHighBoardPrb = null;
    public GameObject m_gSuccessBoardPrb = null;
    /// <summary>
    /// Shows the fail board. Its close goes straight to ExitDungeon, so no score is registered.
    /// </summary>
    void ShowFailBoard()
    {
        // Cleared before each board is shown, so a caller waiting for it to turn true waits for
        // this board.
        GameValues.g_bScoreBoardStop = false;
        GameObject gScoreBoard = GameObject.Instantiate(m_gFaileBoardPrb, this.transform) as GameObject;
        gScoreBoard.transform.localPosition = Vector3.zero;
        gScoreBoard.transform.localScale = Vector3.one;
        CWScoreBoard kScoreBoard = gScoreBoard.GetComponent<CWScoreBoard>();
        if (kScoreBoard != null)
        {
            kScoreBoard.m_dlgCloseFuc = new CWScoreBoard.dlgCloseFuc(ExitDungeon);
        }        
    }

    public GameObject m_gTurretmanaer = null;
    /// <summary>
    /// Shows the final score board with totals and rank; its close calls ExitDungeon. GetTotalScore
    /// also refreshes the kill and resource fields passed to BeginType1.
    /// </summary>
    void ShowScoreBoard()
    {
        GameValues.g_bScoreBoardStop = false;
        int nTotalScore = GetTotalScore();
        int nRank = CBGetDungeonRanking();        
        GameObject gScoreBoard = GameObject.Instantiate(m_gScoreBoardPrb, this.transform) as GameObject;
        gScoreBoard.transform.localPosition = Vector3.zero;
        gScoreBoard.transform.localScale = Vector3.one;
        CWScoreBoard kScoreBoard = gScoreBoard.GetComponent<CWScoreBoard>();
        if( kScoreBoard != null)
        {
            kScoreBoard.BeginType1(nTotalScore, m_nKillScore,m_nResScore, nRank);
            kScoreBoard.m_dlgCloseFuc = new CWScoreBoard.dlgCloseFuc(ExitDungeon);
            
        }
        // Reports the dungeon type and the loaded record's slot to the native side after the board
        // is created.
        CBUpdateDungeonLevel(GameValues.g_nDungeonType,m_kData.m_nSlot);
    }

    /// <summary>
    /// Credits m_nMyRewardcash as soon as the personal-best board opens, before the player closes
    /// it.
    /// </summary>
    void ShowMyHighBoard()
    {
        int ncash = m_nMyRewardcash;
        CWGame.UpdateCash(ncash);
        GameValues.g_bScoreBoardStop = false;
        GameObject gScoreBoard = GameObject.Instantiate(m_gMyHighBoardPrb, this.transform) as GameObject;
        gScoreBoard.transform.localPosition = Vector3.zero;
        gScoreBoard.transform.localScale = Vector3.one;
        CWScoreBoard kScoreBoard = gScoreBoard.GetComponent<CWScoreBoard>();
        if (kScoreBoard != null)
        {
            kScoreBoard.BeginType8(ncash);            
        }
    }
    /// <summary>
    /// Picks the cash for ranks 1–3; any other rank keeps m_nRewardcash1. For example, rank 2 pays
    /// m_nRewardcash2, which is 30 by default. The cash is credited before the board is shown.
    /// </summary>
    void ShowHighBoard(int nRank)
    {
        int ncash = m_nRewardcash1;
        if(nRank == 1)
        {
            ncash = m_nRewardcash1;
        }
        if (nRank == 2)
        {
            ncash = m_nRewardcash2;
        }
        if (nRank == 3)
        {
            ncash = m_nRewardcash3;
        }

        CWGame.UpdateCash(ncash);
        GameValues.g_bScoreBoardStop = false;
        GameObject gScoreBoard = GameObject.Instantiate(m_gHighBoardPrb, this.transform) as GameObject;
        gScoreBoard.transform.localPosition = Vector3.zero;
        gScoreBoard.transform.localScale = Vector3.one;
        CWScoreBoard kScoreBoard = gScoreBoard.GetComponent<CWScoreBoard>();
        if (kScoreBoard != null)
        {            
            kScoreBoard.BeginType2(nRank, ncash);           
        }
    }

    /// <summary>
    /// Close handler of the middle board. Unpauses and restarts the countdown from the whole
    /// seconds left, so a fractional part is dropped.
    /// </summary>
    void GameContinue()
    {
        m_bPause = false;
        m_fStartTime = Time.time;
        m_fLifetime = m_nResTime;
    }
    /// <summary>
    /// Pauses the countdown through m_bPause and chains to ShowMiddleBoard when this board closes.
    /// </summary>
    void ShowSuccessBoard()
    {
        m_bPause = true;        
        GameValues.g_bScoreBoardStop = false;
        GameObject gScoreBoard = GameObject.Instantiate(m_gSuccessBoardPrb, this.transform) as GameObject;
        gScoreBoard.transform.localPosition = Vector3.zero;
        gScoreBoard.transform.localScale = Vector3.one;
        CWScoreBoard kScoreBoard = gScoreBoard.GetComponent<CWScoreBoard>();
        if (kScoreBoard != null)
        {
            kScoreBoard.BeginType7();
            kScoreBoard.m_dlgCloseFuc = new CWScoreBoard.dlgCloseFuc(ShowMiddleBoard);
        }
    }
    /// <summary>
    /// Shows the seconds left, and its close calls GameContinue to resume play.
    /// </summary>
    void ShowMiddleBoard()
    {
        GameValues.g_bScoreBoardStop = false;
        GameObject gScoreBoard = GameObject.Instantiate(m_gMiddleBoardPrb, this.transform) as GameObject;
        gScoreBoard.transform.localPosition = Vector3.zero;
        gScoreBoard.transform.localScale = Vector3.one;
        CWScoreBoard kScoreBoard = gScoreBoard.GetComponent<CWScoreBoard>();
        if (kScoreBoard != null)
        {
            kScoreBoard.BeginType3(m_nResTime, null, null, null);            
            kScoreBoard.m_dlgCloseFuc = new CWScoreBoard.dlgCloseFuc(GameContinue);
        }
    }
    /// <summary>
    /// Makes the next TimerPlay tick end the session.
    /// </summary>
    public void OnExitDungeon()
    {
        m_bClosed = true;
        CBDontAddResource(0);
    }
    /// <summary>
    /// Zeroing the lifetime makes the next TimerPlay compute a non-positive time left, which ends
    /// the session like a timeout.
    /// </summary>
    public bool Exit()
    {
        m_fLifetime = 0.0f;
        return true;
    }
    //-----------------------------------------------------------------------------
    // 던전기능
    //-----------------------------------------------------------------------------
    #region Dungeon 
    public void ExitDungeon()
    {
        // Restores the world and UI and saves the ship. It then resumes the AI and game and sends
        // resource flag 0, the reverse of the flag 1 sent by Begin.
        CWSingleton<CWWorldmanager>.GetInstance.LoadWorld();
        gameObject.SetActive(false);
        ShipMainUI.ExitDungeon();

        CBSaveShip();
        CWAICtrl.g_bAIStop = false;
        GameValues.g_bGamePause = false;

        CBDontAddResource(0);
    }

    [DllImport(dll)]
    extern static private int CBGetDungeonData([MarshalAs(UnmanagedType.LPStr)][In] string szName, ref STRUCTCCWDungeon kdata);

    /// <summary>
    /// Resets per-session state, then loads the dungeon record. The countdown stays unarmed until
    /// OnStart or OnContinue.
    /// </summary>
    public void Begin(string szName, int nStep)
    {
        m_bMyScoreSuccess = false;
        // Captured before play so the end-of-session comparison uses the score from before this
        // run.
        m_nPreScore = CBDungeonMyRankingScore();
        m_bSuccess = false;
        CWGuidManager.g_bAllKilled = false;
        CBDontAddResource(1);
        m_bClosed = false;
        GameValues.g_nAllKillEnemy = 0;
        m_nKillScore = 0;
        m_nResScore = 0;
        GameValues.g_bNoteoughEnergy = false;
        m_gExitCursor.SetActive(false);
        m_bContinue = false;
        m_nLevel = nStep;
        m_szName = szName;
        // On a 0 return it logs and returns without starting the coroutine. The resets and the
        // CBDontAddResource(1) call above have already happened by then.
        if (CBGetDungeonData(m_szName, ref m_kData) == 0)
        {            
            Debug.Log("Dungeon Fail!!  " + m_szName);
            return;
        }

        // The countdown length comes from the record; the zero start time is stamped on the first
        // armed tick.
        m_fLifetime = m_kData.m_fTimer;
        m_fStartTime = 0.0f;
        m_bStartTimer = false;
        string szStarttalk = CyraLio.CWLib.GetEntityName(m_kData.m_nStarttalk);
        m_kRewardText.text = string.Format("{0}", g_nMyRewardcash);
        GameValues.g_nDungeonLevel = m_kData.m_nLevel;

        m_gInfo.SetActive(true);
        m_gStartMessage.SetActive(true);
        CWAICtrl.g_bAIStop = true;
        GameValues.g_bGamePause = true;
        GameValues.g_nKillEnemy = 0;        
        // Reward item textures are set only for a positive item id; otherwise the previous
        // textures stay.
        if (m_kData.m_nRewarditem > 0)
        {
            string szItemName = CyraLio.CWLib.GetEntityName(m_kData.m_nRewarditem);
            m_kRewardItem.mainTexture = CWPrefabList.GetPrefabTexture(szItemName);
            m_kRewardItemRet.mainTexture = CWPrefabList.GetPrefabTexture(szItemName);
            m_kRewardItemRet2.mainTexture = CWPrefabList.GetPrefabTexture(szItemName);
            m_kRewardCount.text = m_nMyRewardcash.ToString();
        }
        CWGame.SetDontSaveMap(false);

        CBDungeonStart(m_kData.m_dwId);

        if(CWSingleton<MobileSkySystem>.GetInstance != null)
        {
            CWSingleton<MobileSkySystem>.GetInstance.SetTimer(m_kData.m_fLighttime);
        }

        m_gStartMessage.SetActive(true);
        m_gInfo.SetActive(true);
        m_gPlay.SetActive(false);

        // Started by name, so it can be stopped by name with StopCoroutine.
        StartCoroutine("RunCoroutine");
    }

    [DllImport(dll)]
    extern static private void CBDungeonStart(int nID);

    [DllImport(dll)]
    extern static private void CBDontAddResource(int nFlag);

    /// <summary>
    /// Copies the inspector reward values into the statics and counts the enemies as the turret
    /// manager's children.
    /// </summary>
    protected override void Init()
    {
        g_nGameScore = 0;
        g_nRewardcash1 = m_nRewardcash1;
        g_nRewardcash2 = m_nRewardcash2;
        g_nRewardcash3 = m_nRewardcash3;        
        g_nMyRewardcash = m_nMyRewardcash;
        // The child count at Init becomes the denominator of the "killed/total" target label.
        GameValues.g_nEnemyCount = m_gTurretmanaer.transform.childCount;
        base.Init();        
    }

    /// <summary>
    /// Arms the countdown and shows the play panel without clearing the start message or unpausing
    /// the AI.
    /// </summary>
    public void OnContinue()
    {
        m_bContinue = true;
        m_bStartTimer = true;
        m_gPlay.SetActive(true);
    }
    /// <summary>
    /// Arms the countdown, hides the start message and releases the pause that Begin set.
    /// </summary>
    public void OnStart()
    {
        m_bStartTimer = true;
        m_gStartMessage.SetActive(false);
        m_gPlay.SetActive(true);
        CWAICtrl.g_bAIStop = false;
        GameValues.g_bGamePause = false;
    }
    /// <summary>
    /// Releases the game and AI pause and hides the all-kill message.
    /// </summary>
    public void OnAllKillEnd()
    {
        GameValues.g_bGamePause = false;
        CWAICtrl.g_bAIStop = false;
        m_gAllKillMessage.SetActive(false);
    }
    #endregion

    /// <summary>
    /// Updates the kill and resource fields as a side effect. For example, 3 all-kill enemies and a
    /// resource score of 450 give 300 + 450 = 750.
    /// </summary>
    int GetTotalScore()
    {
        m_nKillScore = GameValues.g_nAllKillEnemy * 100;
        m_nResScore = g_nGameScore;
        return m_nResScore +m_nKillScore;
    }

    /// <summary>
    /// Returns true when the session should end, because it was closed or time ran out. Otherwise
    /// it refreshes the labels and returns false.
    /// </summary>
    bool TimerPlay()
    {
        if (m_bClosed == true)
        {
            return true;
        }
        // The first armed tick stamps the start time, so the time before OnStart is not counted.
        if (m_fStartTime == 0.0f)
        {
            m_fStartTime = Time.time;
        }
        float fLifeTime = Time.time - m_fStartTime;
        float fTimer = m_fLifetime - fLifeTime;
        if (fTimer <= 0.0f)
        {            
            return true;
        }
        
        m_nResTime = (int)fTimer;

        // For example, 95.4 s left gives nMin 1 and nSec 35, so "1:35" is shown. Below 60 s only
        // the seconds are shown, and below 30 s the text turns red.
        int nMin = (int)(fTimer / 60f);
        int nSec = (int)(fTimer - nMin * 60);
        if(fTimer < 30.0f)
        {
            m_kTimerText.color = Color.red;
        }
        else
        {
            m_kTimerText.color = Color.white;
        }
        if (nMin == 0)
        {
            m_kTimerText.text = string.Format("{0}", nSec);
        }
        else
        {
            m_kTimerText.text = string.Format("{0}:{1}", nMin, nSec);
        }     
         
        if(GameValues.g_bNoteoughEnergy == true)
        {
            m_gExitCursor.SetActive(true);
        }

        // When no turrets remain, the success sequence runs once, guarded by m_bSuccess. It clears
        // drones, stops resource adding, pauses play and opens the success board.
        if (m_gTurretmanaer.transform.childCount == 0)
        {
            if(m_bSuccess == false)
            {
                CWDroneManager.Clear();
                
                CBDontAddResource(0);
                GameValues.g_bGamePause = true;
                CWAICtrl.g_bAIStop = true;
                string szString = CWLocalization.GetString("KillScore");
                string sz = string.Format(szString, m_nKillScore);
                ShipMainUI.MessageShow(sz, Color.yellow);
                ShowSuccessBoard();
                
                m_bSuccess = true;
            }
            m_kTargetText.text = string.Format("100%");
        }
        else
        {
            m_kTargetText.text = string.Format("{0}/{1}", GameValues.g_nKillEnemy, GameValues.g_nEnemyCount);
        }
        int nTotalScore = GetTotalScore();                
        // "#,0" with the invariant culture groups thousands with commas; for example, 12345 is
        // shown as "12,345".
        m_kTotalRate.text = string.Format("{0} / High {1}", nTotalScore.ToString("#,0", System.Globalization.CultureInfo.InvariantCulture),g_nHighScore.ToString("#,0", System.Globalization.CultureInfo.InvariantCulture));
        if(m_gTurretmanaer.transform.childCount == 0)
        {
            CWGuidManager.g_bAllKilled = true;
        }
        // Fires once when a positive total reaches the static high score. A high score of 0 fires
        // on the first point scored.
        if(nTotalScore>0 && m_bMyScoreSuccess ==false && (nTotalScore >= g_nHighScore) )
        {
            m_bMyScoreSuccess = true;            
            ShipMainUI.MessageShow("MyScoreSuccess", Color.yellow);
        }
        return false;
    }
    /// <summary>
    /// Hides the start and play panels and disarms the countdown before the base close.
    /// </summary>
    protected override void Close()
    {
        m_gStartMessage.SetActive(false);
        m_gPlay.SetActive(false);
        
        m_bStartTimer = false;
        base.Close();
    }
    #endregion

    #region Coroutine
    /// <summary>
    /// Returning true keeps RunCoroutine polling; it returns false only when an armed TimerPlay
    /// reports the session ended.
    /// </summary>
    bool RunFuction()
    {
        if (m_bPause == true)
            return true;

        if (m_bStartTimer == true && TimerPlay() == true)
        {            
            return false;
        }

        return true;
    }
    /// <summary>
    /// Pauses play and decides the outcome by whether the turret manager still has children. The
    /// success path registers the score and shows the result boards.
    /// </summary>
    IEnumerator GameBoardCoroutine()
    {
        GameValues.g_bGamePause = true;
        CWAICtrl.g_bAIStop = true;
        {
            bool bSuccess = false;
            int nScore = GetTotalScore();
            if (m_gTurretmanaer.transform.childCount == 0)
            {
                bSuccess = true;
            }
            else
            {
                ShowFailBoard();
            }
            if (bSuccess == true)
            {
                {
                    CBRegDungeonScore(GameValues.g_nDungeonType, m_nLevel, nScore);
                    int ncnt = 0;
                    // Polls the native side up to three times, with two 2-second waits. It then
                    // carries on whether or not the native side has confirmed the score.
                    while (CBIsDungeonScoreEnd() != 1)
                    {
                        ncnt++;
                        if(ncnt >2)
                        {
                            break;
                        }
                        yield return new WaitForSeconds(2.0f);
                    }

                    // The personal-best and ranking boards appear only when this run beats the
                    // score captured at Begin. Each wait loop holds until its board's flag turns
                    // true.
                    if (nScore > m_nPreScore)
                    {
                        ShowMyHighBoard();
                        while (GameValues.g_bScoreBoardStop == false)
                        {
                            yield return null;
                        }
                        GameValues.g_bGamePause = false;
                        CWAICtrl.g_bAIStop = false;
                        int nRank = CBGetDungeonRanking();
                        // Any rank of 3 or below, including 0 or negative values, goes to
                        // ShowHighBoard.
                        if (nRank <= 3)
                        {
                            ShowHighBoard(nRank);
                            while (GameValues.g_bScoreBoardStop == false)
                            {
                                yield return null;
                            }
                            GameValues.g_bGamePause = false;
                            CWAICtrl.g_bAIStop = false;
                        }
                    }
                    // Reached on every success path; its close calls ExitDungeon.
                    ShowScoreBoard();                    
                }
            }            
        }
        yield return null;
    }

    /// <summary>
    /// Polls every 0.1 s until RunFuction reports the end, then waits for GameBoardCoroutine to
    /// finish.
    /// </summary>
    IEnumerator RunCoroutine()
    {
        while (RunFuction() == true)
        {
            yield return new WaitForSeconds(0.1f);
        }

        yield return StartCoroutine("GameBoardCoroutine");        
    }
    #endregion
}
