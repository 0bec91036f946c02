/*
 * Starts and drives the game from the managed side: on startup it reads the packed game data,
 * loads the small settings file and hands everything to the native CWExport engine. After that it
 * tunes draw distances, fog, lighting and sky to the device's graphics memory. Its static helpers
 * wrap native calls for level, stars, energy, cash, maps and ranking groups, and show messages
 * through the single scene instance kept in m_kThis. Start must run before any static helper that
 * touches m_kThis, and Start_IEnumerator must finish, which sets g_bGameStart, before the native
 * state is queried.
 */
using System.Collections;
using System.IO;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using UnityEngine.EventSystems;



/// <summary>
/// One instance is expected per scene; Start stores it in the static m_kThis so that static helpers
/// can reach its inspector-assigned objects.
/// </summary>
public class CWGame : MonoBehaviour {
	/// <summary>
	/// Cast to int and passed to CBCreateUnity as its unityediter argument, so the numeric values
	/// must stay in step with the native side.
	/// </summary>
	public enum APPMODE {
		BLOCKEDIT = 0,
		STELLERCRAFT = 1,
		RPGONLINE = 2,
		MAPVIEW = 3,
		CUSTOMMEH =4,
		BUILDINGEDIT =5,
		SHOOTEDIT = 6,
		SHIPEDIT = 7
	};

	/// <summary>
	/// Sent to the native engine as an int by SetNowState.
	/// </summary>
	public enum NOWSTATE {
		TYPE_ONLINE=0,				//네트웍 상태
		TYPE_AIUSER=1,				//AI테스트 상태
		TYPE_STAGE=2,					//HTTP 로 스테이지 받아오는 상태.
		TYPE_WAIT=3,					//대기상태.
		TYPE_EDIT=4,					//편집중
		TYPE_AD=5,					//광고상태.
	};

	public enum PlayModeState {
		Stopped = 0,
		Playing = 1,
		Paused = 2,
	};

	/// <summary>
	/// The numeric value is the group index that CBGetGroupScore, GetGroupName and GetGroupNameArea
	/// all take.
	/// </summary>
	public enum USERGROUP{
		BEGINNER=0,
		UNRANKER=1,
		BRONZE=2,
		SILVER=3,
		GOLD=4,
		PlATINUM=5,
		DIAMOND=6,
		MASTER=7,
		GRANDMASTER=8,
	}

	public APPMODE m_nAppMode;
	public bool m_bSound = true;
	public bool m_SuperUser = true;
	public bool PackingMode = true;
	public int m_nWORLDMAPGRIDSIZE = 256;
	public AudioClip audioClip;
	public GraphicRaycaster  graphicRaycaster;
	public EventSystem eventSystem;
	public GameObject  ModelArray;
	public bool ExcelLoad = false;
	public GameObject m_gHero;
	public static CWShipManager m_ShipManager;
	public static CWShipTrasnform m_ShipTransform;
	public static GameObject g_gHero;
	public UILabel g_DebugInfo;
	public CWPopMessage g_PopMessage;
	public static int m_nWorldnumber = 1;
	public static int g_nWORLDMAPGRIDSIZE = 256;
	public static bool m_bEditallow = false;
	public static bool m_bStarevent = false;
	public static int m_kHighStarCount = 0;
	public static float g_fFPS;
	public static bool g_bInput;
	public static bool g_bGameStart = false;
	public static bool g_bSpashStart = false;
	public GameObject m_gSkySystem;
	public Light m_gMainLight;
	public AnimationCurve m_LevelCurve = new AnimationCurve( new Keyframe(0.0f,0.0f),new Keyframe(1.0f,1.0f) );
	/// <summary>
	/// Assigned in Start; static helpers such as MessageBox, SetMapSize and LevelRate dereference
	/// it without a null check.
	/// </summary>
	static CWGame m_kThis ;
	public static bool g_bLowSystem=false;
	/// <summary>
	/// The two current counts are saved to and restored from the gameinfo file; the Max counts are
	/// not.
	/// </summary>
	public static int g_nRepairAddcount=0;
	public static int g_nRepairAddMaxcount=0;
	public static int g_nRestoreAddcount=0;
	public static int g_nRestoreAddMaxcount=0;
	/// <summary>
	/// Distances that SetLowFuction and Start_IEnumerator switch between 128/96, 256/128 and
	/// 384/256 by device tier.
	/// </summary>
	public static int m_nCreateSellDist = 256;
	public static int m_nCreateMeshDist = 128;
	/// <summary>
	/// Delay between iterations of RunCoroutine; Start_IEnumerator sets it to 0 in block-edit mode
	/// and to 1 second otherwise.
	/// </summary>
	float m_fWait = 0.2f;
	public GameObject m_gHighSky;
	public GameObject m_gLowSky;
	public GameObject m_gGPGPrb;
	public UnityStandardAssets.Water.Water g_csWater;
	public GameObject m_gFadeObject;
	public CWPopupMessage m_gMessagedlg;
	public static bool g_bFirstGame = true;
	WWW g_gWWW;



	[DllImport("CWExport", EntryPoint="CBGetGroupScore")]
	static extern int CBGetGroupScore(int nGroup);
	/// <summary>
	/// Maps a group index to its area key; any index outside 0 to 8 returns "Beginner", without the
	/// "_Area" suffix.
	/// </summary>
	public static string GetGroupNameArea(int num){
		if(num == 0){
			return "Beginner_Area";
		}else if(num==1){
			return "UnRanker_Area";
		}else if(num==2){
			return "Bronze_Area";
		}else if(num==3){
			return "Silver_Area";
		}else if(num==4){
			return "Gold_Area";
		}else if(num==5){
			return "Platinum_Area";
		}else if(num==6){
			return "Diamond_Area";
		}else if(num==7){
			return "Master_Area";
		}else if(num==8){
			return "GrandMaster_Area";
		}

		return "Beginner";
	}
	public static string GetGroupName(int num){
		if(num == 0){
			return "Beginner";
		}else if(num==1){
			return "UnRanker";
		}else if(num==2){
			return "Bronze";
		}else if(num==3){
			return "Silver";
		}else if(num==4){
			return "Gold";
		}else if(num==5){
			return "Platinum";
		}else if(num==6){
			return "Diamond";
		}else if(num==7){
			return "Master";
		}else if(num==8){
			return "GrandMaster";
		}
		
		return "Beginner";
	}

	public static int GetRankerScore(){
		return CBAllRankingScore();
	}
	public static int GetGroupScore(USERGROUP kGroup){
		return CBGetGroupScore((int)kGroup);
	}
	/// <summary>
	/// Levels 1 to 5 give BEGINNER and levels 6 to 10 give UNRANKER without consulting any score;
	/// above that the total ranking score is compared against the native SILVER and GOLD
	/// thresholds. Example: with a SILVER threshold of 1000 and a GOLD threshold of 3000, a score
	/// of 1000 gives BRONZE, 1001 gives SILVER and 3001 gives GOLD. Only BEGINNER through GOLD can
	/// be returned.
	/// </summary>
	public static USERGROUP GetlevelGroup(){
		int nLevel = GetLevel();
		
		if(nLevel<=5){
			return USERGROUP.BEGINNER;
		}else if(nLevel>5 && nLevel<=10){
			return USERGROUP.UNRANKER;
		}
		
		int nScore = CBAllRankingScore();
		if( nScore <= GetGroupScore(USERGROUP.SILVER) ){
			return USERGROUP.BRONZE;
		}else if(nScore>GetGroupScore(USERGROUP.SILVER) && nScore <=GetGroupScore(USERGROUP.GOLD) ){
			return USERGROUP.SILVER;
		}else if(nScore>GetGroupScore(USERGROUP.GOLD) ){
			return USERGROUP.GOLD;
		}
		return USERGROUP.BRONZE;
	}

	/// <summary>
	/// The achievement is credited only when the native call reports a positive count, so a failed
	/// or empty add records nothing.
	/// </summary>
	public static int AddResource(int nBlock)
	{
		int nCount = CBADDResouce(nBlock);
		if (nCount > 0) {
			CWSingleton<CWAchievement>.GetInstance.AddBlock(nBlock);
		}
		return nCount;
	}

	[DllImport("CWExport", EntryPoint="CBNowState")]
	static extern void CBNowState(int nState);
	
	[DllImport("CWExport", EntryPoint="CBADDResouce")]
	static extern int CBADDResouce(int nBlock);

	[DllImport("CWExport", EntryPoint="CBAllRankingScore")]
	static extern int CBAllRankingScore();

	[DllImport("CWExport", EntryPoint="CBGetMaxEnergy")]
	static extern int CBGetMaxEnergy(int nEntity);

	[DllImport("CWExport", EntryPoint="CBGetNowEnergy")]
	static extern int CBGetNowEnergy(int nEntity);

	[DllImport("CWExport", EntryPoint="CBMyPvpRanking")]
	static extern int CBMyPvpRanking();

	[DllImport("CWExport", EntryPoint="CBAddEnergy")]
	static extern void CBAddEnergy(int nEnergy);

	[DllImport("CWExport", EntryPoint="CBAddStar")]
	static extern void CBAddStar(int nCount);

	[DllImport("CWExport", EntryPoint="CBGetStarCount")]
	static extern int CBGetStarCount();

	[DllImport("CWExport", EntryPoint="CBChatt")]
	static extern void CBChatt([In][MarshalAs(UnmanagedType.LPStr)] string szstr,int ntype);

	[DllImport("CWExport", EntryPoint="CBCashBuyItemLog")]
	static extern void CBCashBuyItemLog(int nItem, int nPrice);

	[DllImport("CWExport", EntryPoint="CBSetDontSavemap")]
	static extern void CBSetDontSavemap(int nmode);

	[DllImport("CWExport", EntryPoint="CBSetWorldDir")]
	static extern void CBSetWorldDir([In][MarshalAs(UnmanagedType.LPStr)] string szWorldName);

	[DllImport("CWExport", EntryPoint="CBGetCash")]
	static extern int CBGetCash();

	[DllImport("CWExport", EntryPoint="CBGamePause")]
	static extern int CBGamePause(int nflag);

	[DllImport("CWExport", EntryPoint="CBSetCash")]
	static extern void CBSetCash(int nval);

	[DllImport("CWExport", EntryPoint="CBGetLevel")]
	static extern int CBGetLevel();



	[DllImport("CWExport", EntryPoint="CBWorldLevelRate")]
	static extern float CBWorldLevelRate(int x,int z);
	
	[DllImport ("CWExport",  EntryPoint="CBSetMainMap")]
	static extern void CBSetMainMap(int nMapID);

	[DllImport("CWExport", EntryPoint="CBMapLoadNumber")] 
	static extern int CBMapLoadNumber(int nID);

	[DllImport("CWExport", EntryPoint="CBFindEntityID")]
	static extern int CBFindEntityID([In][MarshalAs(UnmanagedType.LPStr)] string szClass, [In][MarshalAs(UnmanagedType.LPStr)] string szName);

	[DllImport("CWExport", EntryPoint="CBGetMapSize")]
	static extern int CBGetMapSize(int nID);

	[DllImport("CWExport", EntryPoint="CBReLoadExcel")]
	static extern void CBReLoadExcel();
	[DllImport("CWExport", EntryPoint="CBGameEditorStop")]
	static extern void CBGameEditorStop();

	[DllImport("CWExport", EntryPoint="CBCreateUnity")]
	static extern void CBCreateUnity(byte[] pdata, int len,int unityediter,
		[In][MarshalAs(UnmanagedType.LPStr)] string szRootPath , int nPackagemode,
		 int nSuperUser, [In][MarshalAs(UnmanagedType.LPStr)] string szFilePath, [In][MarshalAs(UnmanagedType.LPStr)] string szWorldName);

	[DllImport("CWExport", EntryPoint="GameRun")]
	static extern void GameRun();

	[DllImport("CWExport", EntryPoint="CBEditStopMode")]
	static extern void CBEditStopMode();

	[DllImport("CWExport", EntryPoint="CBIsHeroDB")]
	static extern int CBIsHeroDB();

	/// <summary>
	/// Raycasts the UI at the current mouse position; it reports a hit only when more than one
	/// graphic is under the pointer, so a single hit counts as no collision.
	/// </summary>
	bool CheckForGuiCollision_Sub()
	{
		if (!graphicRaycaster){
			return false;
		}
		PointerEventData eventData = new PointerEventData(eventSystem);
		eventData.pressPosition = Input.mousePosition;
		eventData.position = Input.mousePosition;
		
		List<RaycastResult> list = new List<RaycastResult>();
		graphicRaycaster.Raycast(eventData, list);
		if(list.Count>1){
			return true;
		}


		return false;
	}
	void PlayStop()
	{
		CBGameEditorStop();
		if (CWSingleton<CWClientManager>.GetInstance != null)
			CWSingleton<CWClientManager>.GetInstance.CloseClient();
	}

	static void OnUnityPlayModeChanged()
	{
	}

	public static float GetCamDist( GameObject gg )
	{
		return CyraLio.CWMath.VectorDistSQ(CWMainCamera.g_Main.transform.position , gg.transform.position);
	}
	public static float GetHeroDist( GameObject gg )
	{
		return CyraLio.CWMath.VectorDistSQ(g_gHero.transform.position , gg.transform.position);
	}


	/// <summary>
	/// Keeps the instance field and the static copy equal; other code reads the static
	/// g_nWORLDMAPGRIDSIZE.
	/// </summary>
	public static void SetMapSize( int nSize)
	{
		m_kThis.m_nWORLDMAPGRIDSIZE = nSize;
		g_nWORLDMAPGRIDSIZE = m_kThis.m_nWORLDMAPGRIDSIZE;
	}

	public static void MessageBox(string str,Color kColor,float fWait = 0.0f)
	{
		if (m_kThis.m_gMessagedlg == null)
			return;
		m_kThis.m_gMessagedlg.Begin(str,kColor,fWait);
	}

	public static void MessageText(Vector3 vPos,Color kColor,string str,float fTimer=60.0f)
	{
		if (m_kThis.g_PopMessage == null)
			return;
		m_kThis.g_PopMessage.transform.localPosition = vPos;
		m_kThis.g_PopMessage.MessageText(str,kColor,fTimer);


	}

	/// <summary>
	/// The position is reset to zero because the positional overload leaves its last position on
	/// the shared popup.
	/// </summary>
	public static void MessageText(string str,Color kColor,float fTimer=60.0f, Transform tParent=null)
	{
		if (m_kThis.g_PopMessage == null)
			return;
		m_kThis.g_PopMessage.transform.localPosition = Vector3.zero;
		m_kThis.g_PopMessage.MessageText(str,kColor,fTimer, tParent);


	}

	public static void MessageText(string str)
	{
		if (m_kThis.g_PopMessage == null)
			return;
		m_kThis.g_PopMessage.transform.localPosition = Vector3.zero;
		m_kThis.g_PopMessage.MessageText(str,Color.red);

	}

	/// <summary>
	/// Resolves the map entity by name, turns it into a native map number and builds a GameObject
	/// whose CWBlockManager starts with that number. The grid size and the main native map are set
	/// only after MapStart has run.
	/// </summary>
	public static GameObject MapLoad(string szname)
	{
		int nID = CBFindEntityID("CCWMap", szname);
		int nMapNumber = CBMapLoadNumber(nID);
		GameObject gMap = new GameObject(szname);
		gMap.transform.position = new Vector3(0.0f,0.0f,0.0f);
		CWBlockManager kBlockManager = gMap.AddComponent<CWBlockManager>();
		kBlockManager.m_nMapNumber = nMapNumber;
		kBlockManager.MapStart();
		int nSize = CBGetMapSize(nID);
		SetMapSize(nSize);
		CBSetMainMap(nMapNumber);
		return gMap;
	}



	/// <summary>
	/// Needs m_ShipManager, which is set in Start_IEnumerator. It returns false when the maximum is
	/// 0 or the energy is already full; for example now 40 and max 100 returns true.
	/// </summary>
	public static bool IsCharge()
	{
		int nNow = CBGetNowEnergy(m_ShipManager.m_nShipNumber);
		int nMax = CBGetMaxEnergy(m_ShipManager.m_nShipNumber);
		if (nMax == 0)
			return false;

		if( nMax == nNow  )
			return false;
		return true;
	}

	/// <summary>
	/// The localized text is used as a format string with nval as its argument; nType 0 picks the
	/// turret text and any other value picks the tree text.
	/// </summary>
	public static void AddEnergy(int nval,int nType)
	{
		CBAddEnergy(nval);
		//nType : 0 타워용 충전,   
		//nType : 1 나무용 충전
		string szval;
		if (nType == 0) {
			szval = CWLocalization.GetString("Energycharge_turret");
		} else {
			szval = CWLocalization.GetString("Energycharge_tree");
		}
		string szmsg = string.Format( szval , nval);
		MessageText(szmsg,Color.yellow);
	}
		
	private void closefuc_Level2up()
	{
		//유저에게 정보를 얻을 수 있다고 설명한다.
		CWGuidManager.g_bNeedEnergyCharge = true;
	}
	public void Level2UpHelp()
	{
		CWSingleton<CWPopupManager>.GetInstance.MessageBoxOK("Levelup","Level2UPHelp"
		                                                     ,null,null,null,closefuc_Level2up);

	}
	static void Levelupfuc(  )
	{
		ShipMainUI.PlayTweenScale(4);

	}
	/// <summary>
	/// Stars work as experience: the level is read before and after adding stars, and only a rise
	/// triggers the level-up line and the leaderboard submission of the new star total. Nothing is
	/// added during the tutorial.
	/// </summary>
	public static void AddExp(int nval)
	{
		if (GameValues.g_bTutorial)
			return;
		int nCount = GetLevel();
		CBAddStar(nval);
		int nNowcount = GetLevel();
		if (nNowcount > nCount) {
			//Level Up 
			ShipMainUI.MessageLineText("Levelup", Levelupfuc);
			int nStarCount = CBGetStarCount();
			CWSingleton<CWGPGBrige>.GetInstance.SendLeaderBoard(nStarCount);
		}
	}


	public static int GetCash()
	{

		return CBGetCash();

	}
	public static void SetCash(int nCash)
	{
		CBSetCash(nCash);
	}
	/// <summary>
	/// Logs the purchase with the amount offset by 100000 as the item id; buying 50 logs item
	/// 100050 with price 50.
	/// </summary>
	public static void BuyCash(int nCash)
	{
		UpdateCash(nCash);
		MessageText("purchase",Color.yellow);
		CBCashBuyItemLog(nCash+100000,nCash);  //엔드포인트 로그용.

	}

	public static void BuyCashLog(int nItem,int nCash)
	{
		UpdateCash(nCash);
		CBCashBuyItemLog(nItem,nCash);  //엔드포인트 로그용.
		
	}

	/// <summary>
	/// The log item id is 200000 plus the ad type value.
	/// </summary>
	public static void UpdateCash_addmob(CWAdmob.TYPE nType,int nCash)
	{
		UpdateCash(nCash);
		CBCashBuyItemLog(200000+(int)nType,nCash);  //엔드포인트 로그용.
	}
	/// <summary>
	/// The gem animation receives the old balance and the delta before the change is applied. The
	/// new balance is clamped at zero: with 30 held, a delta of -50 stores 0.
	/// </summary>
	public static void UpdateCash(int nCash)
	{
		int nChagneCash = CBGetCash();
		ShipMainUI.AddGemShow( nChagneCash, nCash);
		nChagneCash += nCash;
		if(nChagneCash<0){
			nChagneCash = 0;
		}
		CBSetCash(nChagneCash);
	}

	/// <summary>
	/// In a dungeon the fixed dungeon level is returned and the position is ignored. A native rate
	/// above 1 is returned as 2.2 times itself (2.0 gives 4.4). Otherwise it goes through
	/// m_LevelCurve and is clamped to 0 to 1.5; with the default linear curve, 0.5 gives 0.5.
	/// </summary>
	public static float LevelRate(Vector3 vPos)
	{
		if (GameValues.g_bDungeonmap)
			return GameValues.g_nDungeonLevel;
		float fRate = CBWorldLevelRate((int)(vPos.x),(int)(vPos.z));
		if (fRate > 1.0f) {
			
			return  fRate+(fRate*1.2f);
		}
			
		return Mathf.Clamp( m_kThis.m_LevelCurve.Evaluate(fRate),0.0f,1.5f);
	}

	/// <summary>
	/// The ad count is the capped cash price divided by 20, with at least 1 ad, then capped by
	/// level: 4 below level 10, 8 below 20, 12 below 30, and 20 from level 30 up. Example: 90000
	/// gold gives 100 cash and 5 ads, which becomes 4 at level 5 and stays 5 at level 25.
	/// </summary>
	public static int GetADCount(int nGameMoney)
	{
		int nCash = GetCashPricebyAdd( nGameMoney);
		int nAdCount = nCash/20;
		if (nAdCount == 0)
			return 1;
		if (GetLevel () < 10) {
			if (nAdCount > 4) {
				return 4;
			}
		} else if (GetLevel () < 20) {
			if (nAdCount > 8) {
				return 8;
			}
		} else if (GetLevel () < 30) {
			if (nAdCount > 12) {
				return 12;
			}
		} 
		if( nAdCount > 20)
			return 20;
		return nAdCount;
	}

	/// <summary>
	/// Caps the cash price at 200, which limits GetADCount before its level caps apply.
	/// </summary>
	public static int GetCashPricebyAdd(int nGold)
	{
		int nCash = GetCashPrice(nGold);
		if (nCash >= 200)
			return 200;
		return nCash;
	}

	/// <summary>
	/// Truncates 80 percent of the gold; 1001 gives 800.
	/// </summary>
	public static int GetRepairPrice(int nGold)
	{
		float fPrice = nGold * 0.8f;
		return (int)fPrice;
	}

	/// <summary>
	/// 900 gold per unit of cash, using integer division, with a result of 0 raised to 1; 1799
	/// gives 1.
	/// </summary>
	public static int GetCashPrice(int nGold)
	{
		int nCash = nGold / 900;
		if (nCash == 0)
			nCash = 1;
		return nCash;
	}

	public static GameObject GetWater()
	{
		return m_kThis.g_csWater.gameObject;
	}

	public static int GetLevel()
	{
		return CBGetLevel();
	}


	/// <summary>
	/// The low tier shortens the create distances and ends the fog at 128. The normal tier restores
	/// 256/128, ends the fog at 192 and dims the main light. Start_IEnumerator resets the light
	/// colour afterwards based on g_bLowSystem.
	/// </summary>
	public static void SetLowFuction(bool blowflag)
	{
		if (blowflag) {
			m_nCreateSellDist = 128;
			m_nCreateMeshDist = 96;
			g_bLowSystem = true;
			RenderSettings.fogStartDistance = 64.0f;
			RenderSettings.fogEndDistance = 128.0f;
		} else {
			if ( m_kThis.m_gMainLight != null )
				m_kThis.m_gMainLight.color = new Color(0.1f,0.1f,0.1f);

			m_nCreateSellDist = 256;
			m_nCreateMeshDist = 128;
			g_bLowSystem = false;
			RenderSettings.fogStartDistance = 64.0f;
			RenderSettings.fogEndDistance = 192.0f;
		}
	}


	public static void DebugInfo(string strinfo)
	{
		if (m_kThis.g_DebugInfo == null)
			return;
		m_kThis.g_DebugInfo.text = strinfo;
	}

	public static void SetNowState(NOWSTATE nSate)
	{
		CBNowState((int)nSate);
	}

	public static GameObject GetModelObject()
	{
		return m_kThis.ModelArray;
	}

	public static bool IsLoadEnd()
	{
		return g_bGameStart;
	}

	/// <summary>
	/// Returns false on Android, iPhone and the Windows editor, and true on every other platform,
	/// including other editors.
	/// </summary>
	public static bool IsPcUser()
	{
		if (Application.platform == RuntimePlatform.Android)
			return false;
		if (Application.platform == RuntimePlatform.IPhonePlayer)
			return false;
		if(Application.platform == RuntimePlatform.WindowsEditor)
			return false;
		return true;
	}

	public static void SetDontSaveMap(bool bflag)
	{
		if (bflag) {
			CBSetDontSavemap(1);
		}else {
			CBSetDontSavemap(0);
		}
	}
	public static void CreateModel(Vector3 vPos,string szName)
	{
		m_kThis.LoadModelSub(vPos, new Quaternion(),szName,null);
	}


	 /// <summary>
	 /// Loads a prefab from Resources under "prefab/" and places the clone in local coordinates
	 /// under ModelArray, named after strName. A missing prefab or a failed instantiate is only
	 /// logged.
	 /// </summary>
	 public void LoadModelSub(Vector3 vPos, Quaternion vRot, string strName, string szParent)
	{
		GameObject ob;
		string szLoadname="prefab/";
		
		szLoadname += strName;
		ob = (GameObject)Resources.Load(szLoadname);
		if( ob == null )
		{
			Debug.Log("Model File not found!! " + szLoadname );
			return;
		}
		GameObject clone = (GameObject)Instantiate(ob);
		
		if( clone == null )
		{
			Debug.Log("Instantiate Fail!" + szLoadname );
			return;
		}
		clone.transform.parent = ModelArray.transform;
		clone.transform.localPosition = vPos;
		clone.transform.localRotation = vRot;
		clone.name = strName;
		
		
	}


	public static UnityEngine.AudioClip GetClickSound()
	{
		return m_kThis.audioClip;
	}
	
	/// <summary>
	/// Writes four lines in a fixed order that GameReadInfo reads back the same way: the login
	/// state, the star event flag, the repair count and the restore count. The file is overwritten
	/// on every call.
	/// </summary>
	public static void GameWriteInfo()
	{
		string path = Application.persistentDataPath;
		path += "/gameinfo";
		
		using (StreamWriter outputFile = new StreamWriter(path, false))
		{
			
			if (GameValues.g_bGoogleNotLogin)
				outputFile.WriteLine("googleNotlogin");			//			googleUnLogin		1				게임에서 알아서 googlelogin 시도 실패한경우.
			else
				outputFile.WriteLine("google");					//			googleLogin			0				보통은 이상태..
			if( m_bStarevent ){
				outputFile.WriteLine("Star");
			}else{
				outputFile.WriteLine("dontstar");
			}
			outputFile.WriteLine( g_nRepairAddcount.ToString() );
			outputFile.WriteLine( g_nRestoreAddcount.ToString() );
			outputFile.Close();
		}
		
		
		
	}

	/// <summary>
	/// A missing file marks the first game and writes the current defaults. The star line can only
	/// turn m_bStarevent on; any other text leaves its current value. Count lines are parsed with
	/// CWLib.ConvertInt.
	/// </summary>
	void GameReadInfo()
	{
		string path = Application.persistentDataPath;
		path += "/gameinfo";
		
		
		if(! File.Exists (path) )
		{
			g_bFirstGame = true;
			GameWriteInfo();
			return;
		}
		g_bFirstGame = false;
		StreamReader outputFile = new StreamReader(path);
		string readline = outputFile.ReadLine();
		if(readline == "googleNotlogin")
			GameValues.g_bGoogleNotLogin = true;
		else
			GameValues.g_bGoogleNotLogin = false;
		
		readline = outputFile.ReadLine();
		if(readline == "Star")
			m_bStarevent = true;
		
		readline = outputFile.ReadLine();
		g_nRepairAddcount = CyraLio.CWLib.ConvertInt(readline);
		
		readline = outputFile.ReadLine();
		g_nRestoreAddcount = CyraLio.CWLib.ConvertInt(readline);

		Debug.Log ("GameReadInfo " + GameValues.g_bGoogleNotLogin.ToString() );
		outputFile.Close();
	}


	public static void LoadWorld(int num)
	{

	}

	/// <summary>
	/// The existence check uses the full persistent path while MakeDir receives only the folder
	/// name.
	/// </summary>
	void CheckStoreDir()
	{
		string pathString = Application.persistentDataPath;
		string dirName = "Store";
		pathString = pathString + "/" + dirName;
		if(! Directory.Exists (pathString) )
		{
			CyraLio.CWLib.MakeDir(dirName);
		}

	}

	/// <summary>
	/// Must run before CBSetWorldDir so the native side finds the world folder present;
	/// Start_IEnumerator does this for "World" before CBCreateUnity.
	/// </summary>
	public static void CheckWorldDir(string szWorldname)
	{
		string pathString = Application.persistentDataPath;
		
		pathString = pathString +  "/" + szWorldname;
		if(! Directory.Exists (pathString) )
		{
			CyraLio.CWLib.MakeDir(szWorldname);
		}
		
	}

	public static void SetWorldDir(string szWorldName)
	{
		CheckWorldDir(szWorldName);
		CBSetWorldDir(szWorldName);
	}
	public static void SendChatt(string szstr)
	{
		CBChatt(szstr,0);
	}
	public static bool IsMobile()
	{
		if (Application.platform == RuntimePlatform.Android)
			return true;
		return false;
	}


	// Use this for initialization
	IEnumerator Start_IEnumerator ()
	{
		// Reads cwgame.data: on Android it is fetched through WWW, because streaming assets sit
		// inside the application package there; on other platforms other than iPhone it is read
		// straight from the StreamingAssets folder. Outside the Windows editor package mode is
		// always forced to 1.
		GameValues.g_nMapStates = GameValues.MAPLODINGSTATES.DONTLOAD; 

		byte[] bData = null;
		string strpath = string.Empty;
		if (Application.platform == RuntimePlatform.Android)
		{
			strpath = Path.Combine(Application.streamingAssetsPath, "cwgame.data");
			Debug.Log ("streamimgAssetspath ==> "+strpath);
			g_gWWW = new WWW(strpath);
			yield return g_gWWW;
			bData = g_gWWW.bytes;
		}
		else if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			
		}
		else
		{
			string path = Application.dataPath;
			path += "/StreamingAssets/cwgame.data";
			bData = File.ReadAllBytes(path);
		}		
		
		
		Debug.Log("--!!FirstStart--8!!--- cwgame.data size =>" +bData.Length.ToString());
		int nPackagemode=0;
		if (PackingMode)
			nPackagemode = 1;
		if (m_nAppMode == APPMODE.BUILDINGEDIT)
			GameValues.g_nGamemode = GameValues.STATES.BUILDINGEDIT;
		if (m_nAppMode == APPMODE.BLOCKEDIT)
			GameValues.g_nGamemode = GameValues.STATES.BLOCKEDIT;
		if (Application.platform != RuntimePlatform.WindowsEditor)
			nPackagemode = 1;
		int nSuperUser = 0;
		if (m_SuperUser)
			nSuperUser = 1;
		string szRoot ;
		szRoot = CyraLio.CWLib.pathForDocumentsPath();
		Debug.Log ("path = "+szRoot+" assetstreamPass = "+strpath);
		string filePath = Application.persistentDataPath;
		// The settings file and the Store and World folders are prepared before the native engine
		// is created with the "World" world name.
		GameReadInfo();
		CheckStoreDir();
		CheckWorldDir("World");
		
		if (Application.platform == RuntimePlatform.Android) {
			Instantiate( m_gGPGPrb );
			Debug.Log ("Load GPG");
		}
		// The app mode enum value is passed as its int.
		CBCreateUnity(bData,bData.Length,(int)m_nAppMode,szRoot,nPackagemode,nSuperUser,filePath,"World");

		// Block-edit mode only wires up the hero; other modes also create the hero ship as
		// SuperUser or User and load the registered ship store.
		if (m_nAppMode == APPMODE.BLOCKEDIT) {
			m_bEditallow = true;
			m_ShipManager = m_gHero.GetComponent<CWShipManager>();
			g_gHero = m_gHero;
			m_fWait = 0.3f;
		}else{
			if (m_gHero != null) {
				m_ShipManager = m_gHero.GetComponent<CWShipManager>();
				g_gHero = m_gHero;
				if( m_ShipManager != null ){
					if (m_SuperUser) {
						m_ShipManager.Create("SuperUser","Hero",true,0);
					} else {
						m_ShipManager.Create("User","Hero",true,0);
					}
				
				}
			}
		
			CWUserShipStore.LoadRegShipStore();
		}



		// From here IsLoadEnd reports true, until this scene's CWGame goes.
		g_bGameStart = true;
		Debug.Log ("CBCreateUnity End!");

		

		// Overrides the 0.3 set above: 0 seconds in block-edit mode, otherwise 1 second.
		if (GameValues.g_nGamemode == GameValues.STATES.BLOCKEDIT) {
			m_fWait = 0.0f;
		} else {
			m_fWait = 1.0f;
		}

		// Memory of 1900 MB or more gets the widest create distances (384/256) and fog ending at
		// 256; 512 MB or less takes the low path; anything between takes the normal path.
		if (SystemInfo.graphicsMemorySize >= 1900) {
			if ( m_kThis.m_gMainLight != null )
				m_kThis.m_gMainLight.color = new Color(0.1f,0.1f,0.1f);
			m_nCreateSellDist = 384;
			m_nCreateMeshDist = 256;
			g_bLowSystem = false;
			RenderSettings.fogStartDistance = 64.0f;
			RenderSettings.fogEndDistance = 256.0f;
		} else if (SystemInfo.graphicsMemorySize <= 512) {
			SetLowFuction(true);
		} else {
			SetLowFuction(false);
		}

		// The sky objects are swapped only when m_gHighSky is assigned; m_gLowSky is then used
		// without its own check.
		if (!g_bLowSystem) {
			if( m_gMainLight != null )
				m_gMainLight.color = new Color(0.1f,0.1f,0.1f);
			if( m_gHighSky != null){
				m_gHighSky.SetActive(true);
				m_gLowSky.SetActive(false);
			}
		} else {
			if( m_gMainLight != null )
				m_gMainLight.color = new Color(1f,1f,1f);
			if( m_gHighSky != null){
				m_gHighSky.SetActive(false);
				m_gLowSky.SetActive(true);
			}

		}
		CWPrefabList.LoadBlockImage();
	}



	//게임 메인루틴...
	//

	IEnumerator RunCoroutine()
	{
		// Block-edit mode steps the native game once per tick. Otherwise, on capable devices, the
		// main light follows the sky time: brightness is the distance of time from 0.5, so time
		// 0.2 gives 0.3 and time 0.5 gives 0.
		while(true) {
			if (GameValues.g_nGamemode == GameValues.STATES.BLOCKEDIT) {
				GameRun();
			} else {
				if( !g_bLowSystem ){
					if(m_gSkySystem != null ){
						MobileSkySystem kSky = m_gSkySystem.GetComponent<MobileSkySystem>();
						if( kSky != null ){
							float fRate = Mathf.Abs(kSky.time- 0.5f);
							m_gMainLight.color = new Color(fRate,fRate,fRate);
						}
					}
				}
			}
			yield return new WaitForSeconds(m_fWait);
		}
		
	}	

	/// <summary>
	/// Logs item 200005 with price 0 and quits, whatever the ad result was.
	/// </summary>
	public void HandleShowResult(ShowResult result)
	{
		CBCashBuyItemLog(200005,0);  

		Application.Quit();
	}


	public static void Quit()
	{
		Application.Quit();
	}


	/// <summary>
	/// Reapplies the system UI state every 0.1 seconds for as long as the object lives.
	/// </summary>
	IEnumerator SystemUIRun()
	{
		while(true) {
			yield return new WaitForSeconds(0.1f);
			systemUI.Run();
		}
	}

	void OnPause ()
	{
		
	}
	
	// OnResume event. put command(s) needed to be done when your app resumes:

	void OnResume ()
	{

	}

	DisableSystemUI systemUI;
	/// <summary>
	/// Acts only on Android and only after Start has created systemUI: losing focus pauses the
	/// native game, regaining it resumes it, and the navigation UI is hidden again in both cases.
	/// </summary>
	void OnApplicationFocus(bool flag)
	{
		if( systemUI == null )
			return;

		if (Application.platform != RuntimePlatform.Android)
			return;
		
		if( flag ){
			CBGamePause(0);
		}else{
			CBGamePause(1);
		}

		systemUI.DisableNavUI();
		systemUI.Run();
	}
	
	
	void Awake()
	{
		if( m_gFadeObject )
			m_gFadeObject.SetActive(true);
	}

	/// <summary>
	/// The shared parent objects, the delegate registration and the sound state are set on every
	/// Start. Native creation and the scene's hero run only while g_bGameStart is false; that flag
	/// is static, and OnDestroy clears it, so a scene loaded later (the game after the title) starts
	/// its own hero again.
	/// </summary>
	void Start () {
		systemUI = new DisableSystemUI();
		systemUI.DisableNavUI();
		StartCoroutine("SystemUIRun");
		m_kThis = this;
		GameValues.g_SuperUser = m_SuperUser;
		GameValues.g_gEnemyDir  = new GameObject("EnemyDir");
		GameValues.g_gHeroDir   = new GameObject("HeroDir");
		GameValues.g_MapTempObject  = new GameObject("MapDir");
		GameValues.g_UserTempObject = new GameObject("UserDir");
		GameValues.g_bGameOver = false;
		
		CWDelegateReg.RegDelegateFuc(); //자기자신이 정보를 불러들이는 델리게이트 하기로 변경.
		g_nWORLDMAPGRIDSIZE = m_nWORLDMAPGRIDSIZE;

		GameValues.g_bSoundOn = m_bSound;
		if (!m_bSound) {
			AudioListener.pause = true; // mute sound
		}	else {
			AudioListener.pause = false;
		}
		if (g_bGameStart)
			return;
		StartCoroutine ("Start_IEnumerator");
	}

	void OnDestroy()
	{
		g_bGameStart = false;
	}
	
	

	// Update is called once per frame
	void Update () {
		// Escape asks ShipMainUI.QuitGame; the method returns whatever the answer is.
		if( Input.GetKeyDown(KeyCode.Escape) ){
			Debug.Log ("put KeyCode.Escape");
			if( ShipMainUI.QuitGame() ){
				return;
			}
		}
	}

}
