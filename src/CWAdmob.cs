/*
 * Runs rewarded video ads and pays the in-game reward for watching one to the end.
 * CWAdmob.ShowRewardedAd_Unity tries the Unity Ads "rewardedVideo" placement first and falls back
 * to the AdMobManager singleton, which keeps a Google Mobile Ads rewarded video loaded. The Unity
 * Ads path reports through the HandleShowResult callback. The AdMob path reports through static
 * flags: AdMobManager's event handlers set them and a coroutine in CWAdmob polls them. Either path
 * ends in AdResult, which pays the reward chosen by m_nType, or in CancelAD, and both return the
 * game to the stage state.
 */
using UnityEngine;
using CyraLio;
using GoogleMobileAds.Api;
using System;
using System.Collections;
using System.Runtime.InteropServices;

//애드몹 보상형 광고.

public class AdMobManager : CWSingleton<AdMobManager>
{
    public string android_banner_id;
    public string ios_banner_id;

    //전면배너..
    public string android_interstitial_id;
    public string ios_interstitial_id;
    public string android_interstitial_id2;
    BannerView bannerView;

    /// <summary>
    /// The single shared RewardBasedVideoAd.Instance; its reward and close handlers are attached
    /// once in Start.
    /// </summary>
    private RewardBasedVideoAd m_rewardBasedVideo;
    /// <summary>
    /// Unit id used for every reload, set once in Start from android_interstitial_id, so each later
    /// load asks for the same unit as the first.
    /// </summary>
    string m_adUnitId;

    /// <summary>
    /// Starts loading the next video with a fresh request, so another ad is on its way after one is
    /// consumed.
    /// </summary>
    private void RequestRewardBasedVideo()
    {
        AdRequest request = new AdRequest.Builder().Build();
        m_rewardBasedVideo.LoadAd(request, m_adUnitId);
    }

    /// <summary>
    /// Fires when AdMob grants the reward. It only raises g_bResult, and CWAdmob.RunFuction pays
    /// the reward on its next poll.
    /// </summary>
    public void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {
        string type = args.Type;
        double amount = args.Amount;
        print("User rewarded with: " + amount.ToString() + " " + type);

        CWAdmob.g_bResult = true;//완료 
    }

    /// <summary>
    /// Fires when the video is closed, watched or not; RunFuction treats a close with no reward
    /// flag as a cancel.
    /// </summary>
    public void HandleRewardBasedVideoClosed(object sender, EventArgs args)
    {
        CWAdmob.g_bClosed = true;
    }

    /// <summary>
    /// The handlers are subscribed before the first load so no reward or close event can arrive
    /// unhandled; the coroutine then keeps a video loaded.
    /// </summary>
    public void Start()
    {
        string adUnitId = android_interstitial_id;
        m_adUnitId = adUnitId;
        m_rewardBasedVideo = RewardBasedVideoAd.Instance;

        m_rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
        m_rewardBasedVideo.OnAdClosed += HandleRewardBasedVideoClosed;
        AdRequest request = new AdRequest.Builder().Build();

        m_rewardBasedVideo.LoadAd(request, adUnitId);
        StartCoroutine("RunCoroutine");
    }

    public void HandleOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        MonoBehaviour.print("Interstitial Failed to load: " + args.Message);
    }

    public void ShowBannerAd()
    {
        bannerView.Show();
    }
    //광고준비..
    public bool IsReady()
    {
        // Returns true only when a video is loaded; otherwise starts a new load as a side effect
        // and returns false, so a later call may succeed.
        if (m_rewardBasedVideo.IsLoaded())
        {
            return true;
        }
        
        AdRequest request = new AdRequest.Builder().Build();
        m_rewardBasedVideo.LoadAd(request, m_adUnitId);
        return false;
    }
    //광고실행..
    public void ShowInterstitialAd()
    {
        // The next video is requested right after the show, so the following button press can find
        // one ready.
        m_rewardBasedVideo.Show();
        RequestRewardBasedVideo();
    }

    /// <summary>
    /// Every 3 seconds, reloads if no video is loaded, e.g. after a failed load or once a shown ad
    /// has been used; loops for the object's lifetime.
    /// </summary>
    IEnumerator RunCoroutine()
    {
        while (true)
        {
            if(!m_rewardBasedVideo.IsLoaded())
            {
                AdRequest request = new AdRequest.Builder().Build();
                m_rewardBasedVideo.LoadAd(request, m_adUnitId); 
            }
            yield return new WaitForSeconds(3.0f);
        }
    }
}//광고 보상형  

public class CWAdmob : CWBehaviour 
{
    public CWLoadInfo m_LoadInfo;
    public CWRepairShipUI m_RepairInfo;
    /// <summary>
    /// Non-null only while the result label is on screen; Run drops it and stops the fade when it
    /// ends.
    /// </summary>
    CWTimer m_kTimer;

    public UILabel m_kResult;
    public UILabel m_kRepairtext;
    /// <summary>
    /// Chooses which reward AdResult pays for this button.
    /// </summary>
    public TYPE m_nType;
    public enum TYPE
    {
        GEMS = 0,
        FUEL ,
        REPAIR,
        RESTORE,
    }
    public GameObject m_gButten;
    /// <summary>
    /// Static, so shared by every CWAdmob. True from ShowRewardedAd_Unity until AdResult or
    /// CancelAD; AdResult pays nothing while it is false, so a second result for the same show is
    /// ignored.
    /// </summary>
    public static bool g_bShowAD ;//이미 보여지는 중이라면!!
    /// <summary>
    /// Set by AdMobManager's handlers on the AdMob path and reset to false before each AdMob show.
    /// </summary>
    public static bool g_bResult = false;
    public static bool g_bClosed = false;


	
    /// <summary>
    /// Per-frame check: once the timer of 5 started in AdResult ends, the label's alpha tween is
    /// switched off and the timer dropped.
    /// </summary>
    public override void Run()
    {
        if (m_kTimer != null && m_kTimer.IsEnd())
        {
            m_kTimer = null;
            TweenAlpha kComp = m_kResult.gameObject.GetComponent<TweenAlpha>();
            if (kComp)
                kComp.enabled = false;
        }
        base.Run();
    }

    protected override void Close()
    {
        base.Close();
    }

    /// <summary>
    /// Hides any earlier result text and re-enables the ad button, which a REPAIR ad hides while it
    /// plays.
    /// </summary>
    protected override void Init()
    {
        m_kResult.gameObject.SetActive(false);
        if(m_gButten)
            m_gButten.SetActive(true);

        base.Init();
    }

    /// <summary>
    /// Polls the AdMob flags every 0.3 s until either is set. A reward wins: if both g_bResult and
    /// g_bClosed are set, AdResult runs; a close alone cancels.
    /// </summary>
    IEnumerator RunFuction()
    {
        while (g_bResult == false && g_bClosed == false)
        {
            yield return new WaitForSeconds(0.3f);
        }
        if (g_bResult)
            AdResult();
        else
            CancelAD();
        yield return null;
    }
    public static void QuitClose()
    {
        Application.Quit();
    }

    [DllImport("CWExport", EntryPoint="CBPing" ) ]
    static extern void   CBPing();

    static int m_nCount = 0;

    //공용광고..
    public static void ShowAD()
    {
        // Shows an ad with no result handling and no reward: Unity Ads if its placement is ready,
        // else AdMob.
        if (UnityEngine.Advertisements.Advertisement.IsReady("rewardedVideo"))
        {
            UnityEngine.Advertisements.Advertisement.Show("rewardedVideo");
        }
        else
        {
            AdMobManager.GetInstance.ShowInterstitialAd();
        }
    }
    /// <summary>
    /// Entry point for an ad button. The ad flag and the ad game state are set first, so every
    /// branch below has to end in AdResult or CancelAD to get back to the stage.
    /// </summary>
    public void ShowRewardedAd_Unity()
    {
        g_bShowAD = true;
        m_nCount++;

        CWGame.SetNowState(CWGame.NOWSTATE.TYPE_AD);

        // A REPAIR ad first needs CWDayCount.AddData to return true; on false nothing is shown,
        // the state is undone and the button stays visible.
        if (m_nType == TYPE.REPAIR)
        {
            if (CWSingleton<CWDayCount>.GetInstance.AddData() == false)
            {
                CancelAD();
                return;
            }

            if(m_gButten)
                m_gButten.SetActive(false);
        }
        CBPing();
        // Unity Ads is preferred; its outcome comes back through HandleShowResult.
        if (UnityEngine.Advertisements.Advertisement.IsReady("rewardedVideo"))
        {
            Debug.Log("Advertisement.IsReady() ok1!");
            var options = new UnityEngine.Advertisements.ShowOptions { resultCallback = HandleShowResult };
            UnityEngine.Advertisements.Advertisement.Show("rewardedVideo", options);
        }
        else if (AdMobManager.GetInstance.IsReady())//아닐때는...
        {
            Debug.Log("AdMobManager.GetInstance.IsReady() ok1!");
            // Both flags are cleared before the poll starts, so values left from an earlier ad
            // cannot end it at once.
            g_bResult = false;
            g_bClosed = false;
            StartCoroutine("RunFuction");
            AdMobManager.GetInstance.ShowInterstitialAd();
        }
        else
        {
            // Neither network has a video ready: show an error and undo the ad state.
            CWGame.MessageBox("Aderror", Color.yellow, 0.0f);
            CancelAD();
        }
    }
    // An ad not shown or not watched to the end: back to the stage as before it.
    void CancelAD()
    {
        CWGame.SetNowState(CWGame.NOWSTATE.TYPE_STAGE);
        g_bShowAD = false;
        if (m_gButten)
            m_gButten.SetActive(true);
    }
    /// <summary>
    /// Pays the reward for a watched ad. The stage state is restored before the guard, so even an
    /// ignored duplicate call leaves the ad state.
    /// </summary>
    public void AdResult()
    {
        CWGame.SetNowState(CWGame.NOWSTATE.TYPE_STAGE);

        if (g_bShowAD == false)
            return;
        g_bShowAD = false;
        // RESTORE and REPAIR pay only once every max-count ads: with a maximum of 3, the first two
        // ads show empty text and the third pays and resets the count to 0.
        if (m_nType == TYPE.RESTORE)
        {
            CWGame.g_nRestoreAddcount++;
            if (CWGame.g_nRestoreAddcount >= CWGame.g_nRestoreAddMaxcount)// 애드몹과 상관없다..
            {
                CWGame.g_nRestoreAddcount = 0;//초기화..
                m_kResult.text = CWLocalization.GetString("Admobrestore");// "부상선 모두가 회복되었습니다!";
                CWGame.m_ShipManager.Resen();
                CWGame.UpdateCash_addmob(m_nType, 0);
                // The repair panel is hidden once the restore has been paid.
                m_RepairInfo.gameObject.SetActive(false);                
            }
            else
            {
                m_kResult.text = string.Empty;
            }
            // Progress is saved whether or not the maximum was reached, so a partial count
            // persists.
            CWGame.GameWriteInfo();
            m_RepairInfo.UpdateData();
        }
        else if (m_nType == TYPE.REPAIR)
        {
            CWGame.g_nRepairAddcount++;
            if (CWGame.g_nRepairAddcount >= CWGame.g_nRepairAddMaxcount)// 애드몹과 상관없다..
            {
                CWGame.g_nRepairAddcount = 0;//초기화..
                        m_LoadInfo.OkRestoreByRepair();        
                m_kResult.text = CWLocalization.GetString("Admobrepair");//"수리 코인이 지급되었습니다!";
                CWGame.UpdateCash_addmob(m_nType, 0);//일정간격으로 보상을 한다..(일정수준의 게임을 진행할수 있는 보상)
            }
            else
            {
                m_kResult.text = string.Empty;
            }
            m_LoadInfo.UpdateData();
            CWGame.GameWriteInfo();
        }
        else if (m_nType == TYPE.GEMS)
        {
            int nCash = 20;
            // Random.Range with int bounds excludes the upper bound, so the gem amount is 4, 5 or
            // 6, and the text shows the same number.
            nCash = UnityEngine.Random.Range(4, 7);
            CWGame.UpdateCash_addmob(m_nType, nCash);
            
            string szText = CWLocalization.GetString("Admobcash");
            m_kResult.text = string.Format(szText, nCash);
        }
        else if (m_nType == TYPE.FUEL)
        {
            m_kResult.text = CWLocalization.GetString("Chargeall");
            ShipMainUI.AllChargeADStatic();
     
            CWGame.UpdateCash_addmob(m_nType, 0);//일정간격으로 보상을 한다..(일정수준의 게임을 진행할수 있는 보상)
        }

        // Shows the result text with its fade and starts the timer of 5 that Run watches.
        TweenAlpha kComp = m_kResult.gameObject.GetComponent<TweenAlpha>();
        if (kComp)
            kComp.enabled = true;
        m_kResult.gameObject.SetActive(true);
        m_kTimer = new CWTimer();
        m_kTimer.Begin(5);
    }
    /// <summary>
    /// Unity Ads callback. Only Finished pays; Skipped and Failed show a fixed English message in
    /// the result label and cancel.
    /// </summary>
    void HandleShowResult(UnityEngine.Advertisements.ShowResult result)
    {
        switch (result)
        {
            case UnityEngine.Advertisements.ShowResult.Finished:
                Debug.Log("The ad was successfully shown.");
                AdResult();
                break;
            case UnityEngine.Advertisements.ShowResult.Skipped:
                Debug.Log("The ad was skipped before reaching the end.");
                m_kResult.gameObject.SetActive(true);
                m_kResult.text = "The ad was skipped before reaching the end.";
                CancelAD();
                break;
            case UnityEngine.Advertisements.ShowResult.Failed:
                m_kResult.gameObject.SetActive(true);
                Debug.LogError("The ad failed to be shown.");
                m_kResult.text = "The ad failed to be shown.";
                CancelAD();
                break;
        }
    }


}
