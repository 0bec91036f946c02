/*
 * Runs the war (flight) screen: one instance, stored by Awake in m_kThis, serves static wrappers
 * that the rest of the game calls. Init starts two loops. RunCoroutine calls RunFuction every 0.2
 * s after a 2 s delay, handling death checks, area warnings and auto-move input. TimerCoroutine
 * calls Timer_05Sec every 0.5 s to measure the distance to GameValues.g_vCenterStage and end a
 * trip on arrival. Navigation state is shared through m_bToggleStage, the static m_nMoveType and
 * GameValues.g_bAutoMove. Weapon hits reach UpdateBombBlock through BombFuc, which fills handoff
 * fields and starts a coroutine that destroys a ball of voxels through native calls, spreading the
 * deletions over several frames.
 */
using System.Runtime.InteropServices;
using System.Collections;
using System.Globalization;
using UnityEngine;
using CyraLio;
using CWEnum;
using CWNet;

public class CWWarGame : CWBehaviour
{
	public static bool g_bUserWarmode;
	public UISprite m_kBackImage;
	public UITexture m_kTargetArea;
	public TweenAlpha m_kAlpha;
	public CWShipTrasnform m_ShipTransform;
	public GameObject m_UIHPBar;

	public GameObject m_gHeroExplore;
	public CWUIJoystick m_Jostick;
	public UISlider m_HeightSlider;
	public CWFocusUI m_FocusUI;
	public GameObject m_gPicking;
	public GameObject m_gPickingDummy;
	public GameObject m_gChoboHelp;

	public GameObject m_gUI;

	/// <summary>
	/// True while auto-navigation toward GameValues.g_vCenterStage is running; Run turns the hero
	/// toward the target only while this is set.
	/// </summary>
	private bool m_bToggleStage = false;
	/// <summary>
	/// Flipped on every OnStageClick and reset in Init; it is tracked apart from m_bToggleStage, so
	/// the two can disagree after a follow or position trip.
	/// </summary>
	public static bool m_bToggleStageButton;

	public CWDungeonUI m_DungeonUI;

	public UISprite m_gStageIcon;
	public UILabel  m_gStageDistLabel;
	public GameObject m_gArrow;
	public GameObject m_gCamArrow;

	public TweenColor m_TwEnergyColor;
	public GameObject m_gTwEnergyPos;
	public GameObject m_gStarUI;

	public UILabel m_gReturnLabel;
	public UILabel m_kNowPos;
	public UILabel m_kGameOverText;
	public GameObject m_gDungeonSkip;

	public CWBlockGetMessage m_BlockMessage;

	/// <summary>
	/// Set when ForwadMove attaches its CWForwardMove and cleared by that component's close
	/// callback, CloseFowardmove.
	/// </summary>
	public static bool m_gMoveflag;
	

	public CWGoGold m_kGoGold;

	// test(최초 월드맵에 필요한 자원의 비율 조절 UI이다.
	public int StonRate = 100;
	/// <summary>
	/// These rates, together with StonRate, go to CBSetResourceRandom in OnceRun in the order
	/// stone, iron, gold, uranium, diamond.
	/// </summary>
	public int IronRate = 50;
	public int GoldRate = 20;
	public int UraniumRate = 10;
	public int DiamondRate = 5;

	public float m_fSencerX = 0.2f;

	/// <summary>
	/// Cycles through 1..10 in TimerCoroutine: when it reaches 10 it is reset to 0 and then
	/// incremented to 1 on the same tick.
	/// </summary>
	int m_nTimerCount;

	/// <summary>
	/// Handoff fields: StartCoroutine by name passes no arguments, so UpdateBombBlock writes the
	/// blast parameters here. The coroutine copies them into locals before its first yield, which
	/// happens synchronously inside StartCoroutine.
	/// </summary>
	Vector3 m_vCoPos;
	int m_nCoDamage;
	Vector3 m_vCoHitDir;
	int m_nCoRadius;

	/// <summary>
	/// Trip kind, which Timer_05Sec uses to choose its arrival rule: 0 is set by stage navigation,
	/// 1 by PosMove and OnPosSaveMove, 2 by OnFollowTargetUser.
	/// </summary>
	public static int m_nMoveType;

	/// <summary>
	/// Incremented once per blast and printed in the debug log by the bomb variant of the blast
	/// coroutine.
	/// </summary>
	int m_nTestcount;
	int m_nDieCount;

	/// <summary>
	/// Every extern below binds to the native CWExport library. Block lookups such as CBGetBlock
	/// return a value above zero for an occupied cell, and callers test that.
	/// </summary>
	[DllImport("CWExport")]
	static extern void CBSaveShip();
	[DllImport("CWExport")]
	static extern int CBGameOverShipData();
	[DllImport("CWExport")]
	static extern void CBSetClearRental();
	[DllImport("CWExport")]
	static extern void CBSelectFileLoad();
	[DllImport("CWExport")]
	static extern float CBGetRentalRestTime();
	[DllImport("CWExport")]
	static extern float CBGetHPRate();
	
	[DllImport("CWExport")]
	static extern int CBGetMaxEnergy(int nEntity);

	[DllImport("CWExport")]
	static extern void CBRestoreMyShip(int nSlot);

	[DllImport("CWExport")]
	static extern int CBGetCoalblock(int nBlock);

	[DllImport("CWExport")]
	static extern int CBGetTreeblock(int nBlock);

	[DllImport("CWExport")]
	static extern int CBGetTutorial();

	[DllImport("CWExport")]
	static extern void CBGetPVPStartPOS(ref Vector3 vPos);

	[DllImport("CWExport")]
	static extern int CBGetStopBusterCount(int nEntity);

	
	[DllImport("CWExport")]
	static extern void CBUserDie(int nID);

	[DllImport("CWExport")]
	static extern void CBUserHit(int nHitterID, int nTargetID, int nDamage);

	[DllImport("CWExport")] 
	static extern int CBBlockItemFromGItem(int nGItemNumber);

	[DllImport("CWExport")]
	static extern int CBShipDataCount(int nEntity);

	[DllImport("CWExport")]
	static extern int CBShipData(int nEntity, int num, ref int x, ref int y, ref int z, ref int nItemNumber, ref int nColor, ref int nShape, ref int nCash);

	[DllImport("CWExport")]
	static extern int CBGetLevel();

	[DllImport("CWExport")]
	static extern int CBWorldLevel(int x, int z);

	[DllImport("CWExport")]
	static extern int CBGetDiamondlock();
	[DllImport("CWExport")]
	static extern int CBGetRubyBlock();
	[DllImport("CWExport")]
	static extern int CBGetEmeraldBlock();
	[DllImport("CWExport")]
	static extern int CBGetGoldBlock();
	
	[DllImport("CWExport")]
	static extern void CBAddEnergy(int nEnergy);	

	[DllImport("CWExport")]
	static extern int CBGetNearStagePos(int mode, Vector3 vPos, ref Vector3 vStagePos);

	[DllImport("CWExport")]
	static extern void CBGetRoundNumber(int nIndex, ref int x, ref int z);

	[DllImport("CWExport")]
	static extern void CBWorldampSave();

	[DllImport("CWExport")]
	static extern void CBMainShipDie();

	[DllImport("CWExport")]
	static extern void CBGameOver(int nEntity);

	[DllImport("CWExport")]
	static extern int CBGetNowEnergy(int nEntity);

	[DllImport("CWExport")]
	static extern int CBCalEnergy(int nEntity, int nsec);

	[DllImport("CWExport")]
	static extern int CBISCtrlBuster(int nEntity);
	
	[DllImport("CWExport")]
	static extern void CBDelegate_StarDelete(System.IntPtr pCallBack);

	[DllImport("CWExport")]
	static extern int CBSetBlockDamage(int x, int y, int z, int nDamage);
	
	[DllImport("CWExport")]
	static extern void CBSetResourceRandom(int nStone, int nIron, int nGold, int nUra, int nDia);

	[DllImport("CWExport")]
	static extern int CBBlockType(int nBlock);

	[DllImport("CWExport")]
	static extern void CBDeleteEntityTimer(int nNumber, float fTime);

	[DllImport("CWExport")]
	static extern int CBBlockDelete(int x, int y, int z);

	[DllImport("CWExport")]
	static extern int CBGetBlock(int x, int y, int z);

	/// <summary>
	/// Both strings are marshalled as null-terminated ANSI (LPStr) for the native side.
	/// </summary>
	[DllImport("CWExport")]
	static extern int CBFindEntityID([In, MarshalAs(UnmanagedType.LPStr)] string szClass, [In, MarshalAs(UnmanagedType.LPStr)] string szName);

	[DllImport("CWExport")]
	static extern int CBBuildingDamage(int number, int nDamage);

	[DllImport("CWExport")]
	static extern float CBBuildingDummy(int nNumber);

	[DllImport("CWExport")]
    static extern int CBUseEnergy(int nEntity, int nEnergy);

	[DllImport("CWExport")]
	static extern void CBGetWorldMapStart(ref int sx, ref int sz);

	/// <summary>
	/// Set by Awake of the last instance to wake. Only GetBackImage and SetDungeon check it for
	/// null; every other static wrapper dereferences it directly.
	/// </summary>
	static CWWarGame m_kThis;

	int m_nWorldLevel;

	
	/// <summary>
	/// Copied from GameValues.g_vStage in Init and on every RunFuction tick.
	/// </summary>
	Vector3 m_vNearStagepos = new Vector3();

	/// <summary>
	/// Latch for CheckArea, so a warning is shown once per stay in a mismatched area rather than on
	/// every 0.2 s tick.
	/// </summary>
	bool m_bFlag;

	public Vector3 m_vMsgPos = new Vector3(-309,0,0);
	/// <summary>
	/// Returns null while no instance has woken.
	/// </summary>
	public static UISprite GetBackImage()
	{
		if(m_kThis==null) return null;
		return m_kThis.m_kBackImage;
	}

	void Awake()
	{
		m_kThis = this;
	}
	/// <summary>
	/// Keeps m_bToggleStage, GameValues.g_bAutoMove, the CWAuto child and the direction arrow in
	/// step with bflag. The arrow is aimed only when it is being shown.
	/// </summary>
	void ArrowMove(bool bflag)
	{
		m_bToggleStage = bflag;
		// the auto move button is told, or it takes the change for a stop
		CWAuto kAuto = GetComponentInChildren<CWAuto>();
		if (kAuto != null)
		{
			if (bflag) kAuto.ActiveAuto(); else kAuto.ActiveAutoStop();
		}
		GameValues.g_bAutoMove = bflag;
		m_gArrow.SetActive(bflag);
		if(bflag)
			m_gArrow.transform.LookAt(GameValues.g_vCenterStage);
	}

	public static void StopPosStatice()
	{
		m_kThis.OnStopPos();
	}

	public static void FollowCancel()
	{
		m_kThis.OnFollowCancel();
	}

	public static void FollowTargetUser(Vector3 vPos)
	{
		m_kThis.OnFollowTargetUser(vPos);
	}


	/// <summary>
	/// Unlike ArrowMove(false) alone, this also stops the joystick, so the ship halts instead of
	/// coasting on the last input.
	/// </summary>
	public void OnStopPos()
	{
		ArrowMove(false);
		GameValues.g_bAutoMove = false;
		m_Jostick.OnStop();
		m_bToggleStage = false;
	}

	/// <summary>
	/// Does nothing while no user is being followed (user ID 0), so a stray cancel doesn't end an
	/// unrelated stage or position trip.
	/// </summary>
	public void OnFollowCancel()
	{
		if(CWUserSlot.m_nUserID == 0)
			return;

		CWUserSlot.m_nUserID = 0;
		m_nMoveType = 0;
		OnStopPos();
	}

	/// <summary>
	/// Returns early without a user manager, on a zero position (taken as "no position"), or when a
	/// follow is already running. The target's height is replaced by the hero's, so the arrow and
	/// SmoothLookAt aim level. Unlike GoStageClick, this sets the toggle rather than flipping it.
	/// </summary>
	public void OnFollowTargetUser(Vector3 vPos)
	{
		if(CWSingleton<CWUserManager>.GetInstance == null)
			return;

		if(vPos == Vector3.zero)
			return;

		if(m_nMoveType ==2)
			return;


		GameValues.g_vCenterStage = vPos;
		GameValues.g_vCenterStage.y = CWGame.g_gHero.transform.position.y;
		
		
		
		m_nMoveType = 2;
		m_bToggleStage = true;
		ArrowMove(true);

		GameValues.g_bAutoMove = m_bToggleStage;

		if(GameValues.g_bFirsonCamera)
		{
			m_gCamArrow.SetActive(m_bToggleStage);
			m_gCamArrow.transform.LookAt(GameValues.g_vCenterStage);
		}
		if(m_bToggleStage)
			m_gReturnLabel.text = CWLocalization.GetString("return-2");
	}
	public void OnPrvStage()
	{
	}
	/// <summary>
	/// GoStageClick flips the toggle, so calling this while a trip is already running switches
	/// navigation off.
	/// </summary>
	public void OnNearStage_1()
	{
		m_nMoveType = 0;
		GameValues.g_vCenterStage = CWSingleton<CWStageInfo>.GetInstance.GetUserGroupStage();
		GoStageClick();
	}
	public void OnNearStage_2()
	{
	}

	/// <summary>
	/// Static entry for a trip to an arbitrary point; Timer_05Sec ends type-1 trips within 20 m.
	/// </summary>
	public static void PosMove(Vector3 vPos)
	{
		m_nMoveType = 1;
		GameValues.g_vCenterStage = vPos;

		m_kThis.GoStageClick();
	}

	public void OnPosSaveMove()
	{
		m_nMoveType = 1;
		GameValues.g_vCenterStage = GameValues.g_vSavePos;
		GoStageClick();
	}

	/// <summary>
	/// Uses the horizontal distance from CheckStageDist. Type 0 only raises the wait screen within
	/// 80 m. Type 1 stops under 20 m. Type 2 keeps re-aiming at the followed user until within 10
	/// m, then stops following. The distance label, area name and g_fDist are updated on every
	/// tick, and the return value is true on every path.
	/// </summary>
	bool Timer_05Sec()
	{
		float fDist = 0f;

		fDist = CheckStageDist();
		if(m_bToggleStage && m_nMoveType == 0)
		{
			CheekGoState(fDist);
		}

		
          

		// Example: a type-1 trip at 19.6 m is ended here: the arrow is hidden, gold state is reset
		// and the joystick is stopped.
		if(m_nMoveType == 1)
		{
			if(fDist < 20.0f)
			{
				m_bToggleStage = false;
				m_nMoveType = 0;

				ArrowMove(false);

				m_kGoGold.OnReset();
				GameValues.g_bAutoMove = false;
				m_Jostick.OnStop();

			}
		} else if(m_nMoveType == 2)
		{
			if(CWSingleton<CWUserManager>.GetInstance == null)
				return true;

			CWUserSlot.SetDist((int)fDist);
			if(fDist > 10.0f)
			{
				Vector3 vPos = CWUserSlot.m_vUserPos;
				// A zero position means the user's location is unknown, so the previous target and
				// arrow heading are kept.
				if(vPos != Vector3.zero)
				{		
					GameValues.g_vCenterStage = vPos;
					GameValues.g_vCenterStage.y = CWGame.g_gHero.transform.position.y;

					m_gArrow.transform.LookAt(GameValues.g_vCenterStage);
				}
			}
			else
			{
				CWUserSlot.StopFollow();

				m_bToggleStage = false;
				m_nMoveType = 0;

				ArrowMove(false);

				GameValues.g_bAutoMove = false;
				m_Jostick.OnStop();
			}
		}

		int nMeter = (int)fDist;
		//str목적지 까지의 거리
		m_gStageDistLabel.text = nMeter.ToString("#,0",CultureInfo.InvariantCulture)+"m";
		int nPosType = (int)CWMapManager.g_NowGroup;
		m_kNowPos.text = CWLocalization.GetString( CWGame.GetGroupNameArea(nPosType));

		g_fDist = fDist;

		return true;
	}

	/// <summary>
	/// Called every 0.5 s while a type-0 trip is on, so under 80 m the client move stop and the
	/// wait screen are re-issued on each tick; m_bToggleStage is left unchanged.
	/// </summary>
	void CheekGoState(float fDist)
	{
		if( fDist < 80.0f)
		{
			
			CWSingleton<CWClientManager>.GetInstance.StopMove();
			ShipMainUI.ShowGame(ShipMainUI.GAMETYPE.WAIT);
		}
	}

	/// <summary>
	/// Button handler: any follow is cancelled and the trip kind becomes 0 before the button flag
	/// flips. Turning the flag off stops everything. Turning it on starts a stage trip only when
	/// none is running. If a trip is already running, it is stopped and the flag stays on, so the
	/// next press takes the off branch.
	/// </summary>
	public void OnStageClick()
	{		
		CWGuidManager.g_bGO_WORLD = false;
		CWUserSlot.StopFollow();
		m_nMoveType = 0;

		
		

		m_bToggleStageButton = !m_bToggleStageButton;
		if(m_bToggleStageButton==false)
		{
			ArrowMove(false);

			GameValues.g_bAutoMove = false;
			m_Jostick.OnStop();
			
			m_gReturnLabel.text = CWLocalization.GetString("return");

			m_bToggleStage = false;
		}else
		{		
			if(m_bToggleStage==false)
			{
				OnNearStage_1();

			}else
			{
				m_bToggleStage = false;	
				m_gReturnLabel.text = CWLocalization.GetString("return");
				ArrowMove(false);
			
				GameValues.g_bAutoMove = false;
				m_Jostick.OnStop();
			}
		}
	}

	/// <summary>
	/// Flips navigation rather than setting it. The camera arrow is hidden first and shown again
	/// only in first-person camera mode, so it never stays visible in other views.
	/// </summary>
	public void GoStageClick()
	{		
		m_bToggleStage = !m_bToggleStage;
		ArrowMove(m_bToggleStage);
			
		m_gArrow.transform.LookAt(GameValues.g_vCenterStage);	

		m_gCamArrow.SetActive(false);
		if(GameValues.g_bFirsonCamera)
		{
			m_gCamArrow.SetActive(m_bToggleStage);
			m_gCamArrow.transform.LookAt(GameValues.g_vCenterStage);
		}

		if(m_bToggleStage)
		{
			m_gReturnLabel.text = CWLocalization.GetString("return-2");
			GameValues.g_bAutoMove = true;
		}
		else
		{
			m_gReturnLabel.text = CWLocalization.GetString("return");
			GameValues.g_bAutoMove = false;
		}

	}
	/// <summary>
	/// Height is zeroed on both points, so altitude is ignored: a hero at (3, 40, 4) and a target
	/// at (0, 32, 0) are 5 m apart. The 100000 start value is overwritten in every case.
	/// </summary>
	float CheckStageDist()
	{
		Vector3 vPos = CWGame.g_gHero.transform.position;
		float fDist = 100000.0f;
		vPos.y = 0;
		Vector3 vGPos = GameValues.g_vCenterStage;
		vGPos.y = 0;
		fDist = Vector3.Distance(  vPos , vGPos  );
		return fDist;
	}

	/// <summary>
	/// Restarts the child TweenPosition from its first frame, so repeated blasts replay the
	/// animation from the start.
	/// </summary>
	void PickingTweenAni()
	{
		Transform trans = m_gPicking.transform;
		if(trans == null) return;

		TweenPosition tw = trans.GetComponentInChildren<TweenPosition>();
		if(tw!=null)
		{
			tw.ResetToBeginning();
			tw.PlayForward();
		}
	}

	/// <summary>
	/// Prefers the ship manager's current block target when that cell is occupied. Otherwise it
	/// walks 64 offsets from CBGetRoundNumber around the rounded position and probes the same
	/// height, then one above, then one below. Vector3.zero is returned when nothing is found.
	/// </summary>
	public static Vector3 FindNearBlock(Vector3 vPos)
	{
		int ret = CBGetBlock((int)CWGame.m_ShipManager.m_vBlockTarget.x,
		                     (int)CWGame.m_ShipManager.m_vBlockTarget.y,
		                     (int)CWGame.m_ShipManager.m_vBlockTarget.z);

		if(ret > 0) {
			return CWGame.m_ShipManager.m_vBlockTarget;
		}


		int nx = 0;
		int nz = 0;
		for(int n=0; n<64; n++) {
			CBGetRoundNumber(n, ref nx, ref nz);
			// Adding 0.5 before the int cast rounds non-negative coordinates to the nearest cell
			// (3.6 becomes 4). The cast truncates toward zero, so -3.6 becomes -3.
			int xx = (int)(vPos.x + 0.5f) + nx;
			int yy = (int)(vPos.y + 0.5f);
			int zz = (int)(vPos.z + 0.5f) + nz;
			int block = CBGetBlock(xx, yy, zz);
			if(block > 0) {
				return new Vector3(xx, yy, zz);
			}
			yy++;
			block = CBGetBlock(xx, yy, zz);
			if(block > 0) {
				return new Vector3(xx, yy, zz);
			}
			// After the +1 probe, subtracting 2 lands one cell below the starting height.
			yy-=2;
			block = CBGetBlock(xx, yy, zz);
			if(block > 0) {
				return new Vector3(xx, yy, zz);
			}
		}

		return Vector3.zero;
	}


	/// <summary>
	/// Maps the listed BLOCKITEM values to their enum names; any other number yields a single
	/// space.
	/// </summary>
	public static string BlockTypeName(int nType)
	{
		if(nType==(int)BLOCKITEM.STONE) return BLOCKITEM.STONE.ToString();
		if(nType==(int)BLOCKITEM.GRASS) return BLOCKITEM.GRASS.ToString();
		if(nType==(int)BLOCKITEM.SAND) return BLOCKITEM.SAND.ToString();
		if(nType==(int)BLOCKITEM.DIRT) return BLOCKITEM.DIRT.ToString();
		if(nType==(int)BLOCKITEM.SNOW) return BLOCKITEM.SNOW.ToString();
		if(nType==(int)BLOCKITEM.GOLD) return BLOCKITEM.GOLD.ToString();
		if(nType==(int)BLOCKITEM.TREE) return BLOCKITEM.TREE.ToString();
		if(nType==(int)BLOCKITEM.SHIPMAIN) return BLOCKITEM.SHIPMAIN.ToString();
		if(nType==(int)BLOCKITEM.SHIPSTONE1) return BLOCKITEM.SHIPSTONE1.ToString();
		if(nType==(int)BLOCKITEM.SHIPSTONE2) return BLOCKITEM.SHIPSTONE2.ToString();
		if(nType==(int)BLOCKITEM.SHIPIRON1) return BLOCKITEM.SHIPIRON1.ToString();
		if(nType==(int)BLOCKITEM.SHIPIRON2) return BLOCKITEM.SHIPIRON2.ToString();
		if(nType==(int)BLOCKITEM.SHIPIRON3) return BLOCKITEM.SHIPIRON3.ToString();
		if(nType==(int)BLOCKITEM.SHIPIRON4) return BLOCKITEM.SHIPIRON4.ToString();
		if(nType==(int)BLOCKITEM.SHIPIRON5) return BLOCKITEM.SHIPIRON5.ToString();
		if(nType==(int)BLOCKITEM.SHIPIRON6) return BLOCKITEM.SHIPIRON6.ToString();
		if(nType==(int)BLOCKITEM.SHIPIRON7) return BLOCKITEM.SHIPIRON7.ToString();
		if(nType==(int)BLOCKITEM.SHIPIRON8) return BLOCKITEM.SHIPIRON8.ToString();
		if(nType==(int)BLOCKITEM.DIAMOND) return BLOCKITEM.DIAMOND.ToString();
		if(nType==(int)BLOCKITEM.URANIUM) return BLOCKITEM.URANIUM.ToString();
		if(nType==(int)BLOCKITEM.COAL) return BLOCKITEM.COAL.ToString();
		if(nType==(int)BLOCKITEM.RUBY) return BLOCKITEM.RUBY.ToString();
		if(nType==(int)BLOCKITEM.EMERALD) return BLOCKITEM.EMERALD.ToString();
		if(nType==(int)BLOCKITEM.COLOR) return BLOCKITEM.COLOR.ToString();
		
		return " ";
	}

	//-------------------
	//폭파 
	IEnumerator UpdateBombBlockCoFuc_Bomb()
	{
		// These copies are taken before the first yield, so a later hit that overwrites the
		// handoff fields doesn't change this blast.
		int nTest = m_nTestcount;
		int nCoRadius = m_nCoRadius;
		Vector3 vCoPos = m_vCoPos;
		int nCoDamage = m_nCoDamage;
		Vector3 vCoHitDir = m_vCoHitDir;
		
		int nn = 0;
		int nn2 = 0;
		int nn3 = 0;
		int nn4 = 0;
		int nTcount = 0;
		int nCount = 0;
		int[] nBlockArray = new int[255];
		Debug.Log("UpdateBombBlockCoFuc start! "+nTest);
		int nTree=0;
		int nCoal=0;
		// Scans x and z over -r..r and y over -r/2..r/2 (integer division), keeping cells with
		// x²+y²+z² ≤ r². The result is a sphere flattened to half height: for r=3, y runs -1..1,
		// cell (2,1,2) gives 9 and is kept, and (3,1,0) gives 10 and is dropped.
		for(int z=-nCoRadius;z<=nCoRadius;z++) {
			for(int y=-nCoRadius/2;y<=(nCoRadius/2);y++) {
				for(int x=-nCoRadius;x<=nCoRadius;x++) {	
					nn++;						

				
					int len = (z*z)+(x*x)+(y*y);
					if(len <= (nCoRadius*nCoRadius))
					{

						int tx = (int)vCoPos.x + x;
						int ty = (int)vCoPos.y + y;
						int tz = (int)vCoPos.z + z;

						int nBlock = CBGetBlock(tx, ty, tz);
						if (nBlock > 0) {
							nn2++;
							// Only a return of 1 counts as destroyed; other results leave the
							// block in place with no debris or resource.
							if(CBSetBlockDamage(tx, ty, tz, nCoDamage) ==1)
							{
								nn3++;
								int nType = 1;

								bool bflag = false;
								// While charging, tree blocks add 2 energy and coal blocks add 25
								// instead of a resource. A block matching both checks would add
								// both amounts.
								if(CWGame.IsCharge())
								{

									if(CBGetTreeblock(nBlock) >0)
									{
										
										bflag = true;
										CBAddEnergy(2);
										nTree++;
									}

									if(CBGetCoalblock(nBlock) > 0)
									{
										
										bflag = true;
										CBAddEnergy(25);
										nCoal++;
									}
								}

								if(! bflag)
								{

									// In a dungeon that isn't a PvP map, the resource goes to the
									// dungeon tally and the message shows its running count;
									// elsewhere a plain pickup message is shown.
									nType = CWGame.AddResource(nBlock);

									 //던전에서 자원을 획득했다면.
									if( GameValues.g_bDungeonmap && (! CWSingleton<CWPvpManager>.GetInstance.IsPVPMap()) )
									{
										int nCount2 = m_DungeonUI.AddBlockResource(nType);

										m_BlockMessage.AddDataScore(nType, nCount2);
 
									}else
									{
										m_BlockMessage.AddData(nType);
									}
								}

								// nType starts at 1, so energy blocks, which skip AddResource,
								// still make debris flagged as a resource.
								int nRes = 0;
								if(nType>0) nRes = 1;

								GameObject gg = CTBlockbomb.MakeBlockBox(tx, ty, tz, nBlock, nRes, vCoHitDir, 8.0f);
								
								if(gg!=null) 
								{
									nn4++;

									nTcount++;
									// The world cell is deleted only when MakeBlockBox produced a
									// debris object; when it returns null, the damaged block
									// stays.
									CBBlockDelete(tx, ty, tz);
									nCount ++;
									// The counter reaches 11 before the test passes, so the
									// coroutine yields after every 11th removal, spreading native
									// deletions over frames.
									if(nCount > 10) {
										nCount = 0;
										yield return null;
									}
								}
							}
						}
					} // pow check
				}
			}
		}
		PickingTweenAni();

		// The energy totals are reported once after the whole sweep, with each count substituted
		// into its localized format string.
		if(nTree >0) 
		{
			string szstr = CWLocalization.GetString("Energycharge_tree");
			string szstr1 = string.Format(szstr, nTree);
			CWGame.MessageText(szstr1, Color.yellow,60);
		}
		if(nCoal>0)
		{
			string szstr = CWLocalization.GetString("Energycharge_coal");
			string szstr1 = string.Format(szstr, nCoal);
			CWGame.MessageText(szstr1, Color.yellow,60);
		}
		yield return null;
	}

	IEnumerator UpdateBombBlockCoFuc()
	{
		// Same sweep as the bomb variant, without the debug log; its energy messages are
		// suppressed in dungeon maps and are passed 10 instead of 60.
		int nTest = m_nTestcount;
		int nCoRadius = m_nCoRadius;
		Vector3 vCoPos = m_vCoPos;
		int nCoDamage = m_nCoDamage;
		Vector3 vCoHitDir = m_vCoHitDir;
		
		int nn = 0;
		int nn2 = 0;
		int nn3 = 0;
		int nn4 = 0;

		int nTcount = 0;
		int nCount = 0;
		int[] nBlockArray = new int[255];
		int nTree=0;
		int nCoal=0;
		for(int z=-nCoRadius;z<=nCoRadius;z++) {
			for(int y=-nCoRadius/2;y<=(nCoRadius/2);y++) {
				for(int x=-nCoRadius;x<=nCoRadius;x++) {	
					nn++;						

				
					int len = (z*z)+(x*x)+(y*y);
					if(len <= (nCoRadius*nCoRadius))
					{

						int tx = (int)vCoPos.x + x;
						int ty = (int)vCoPos.y + y;
						int tz = (int)vCoPos.z + z;

						int nBlock = CBGetBlock(tx, ty, tz);
						if (nBlock > 0) {
							nn2++;
							if(CBSetBlockDamage(tx, ty, tz, nCoDamage) ==1)
							{
								nn3++;
								int nType = 1;

								bool bflag = false;
								if(CWGame.IsCharge())
								{

									if(CBGetTreeblock(nBlock) >0)
									{
										
										bflag = true;
										CBAddEnergy(2);
										nTree++;
									}

									if(CBGetCoalblock(nBlock) > 0)
									{
										
										bflag = true;
										CBAddEnergy(25);
										nCoal++;
									}
								}

								if(! bflag)
								{

									nType = CWGame.AddResource(nBlock);

									//던전에서 자원을 획득했다면.
									if( GameValues.g_bDungeonmap && (! CWSingleton<CWPvpManager>.GetInstance.IsPVPMap()) )
									{
										int nCount2 = m_DungeonUI.AddBlockResource(nType);

										m_BlockMessage.AddDataScore(nType, nCount2);
 
									}else
									{
										m_BlockMessage.AddData(nType);
									}
								}

								int nRes = 0;
								if(nType>0) nRes = 1;

								GameObject gg = CTBlockbomb.MakeBlockBox(tx, ty, tz, nBlock, nRes, vCoHitDir, 8.0f);
								
								if(gg!=null) 
								{
									nn4++;

									nTcount++;
									CBBlockDelete(tx, ty, tz);
									nCount ++;
									if(nCount > 10) {
										nCount = 0;
										yield return null;
									}
								}
							}
						}
					} // pow check
				}
			}
		}
		PickingTweenAni();

		if(!GameValues.g_bDungeonmap) {
		if(nTree >0) {
			string szstr = CWLocalization.GetString("Energycharge_tree");
			string szstr1 = string.Format(szstr, nTree);
			CWGame.MessageText(szstr1, Color.yellow,10);
		}
		if(nCoal>0) {
			string szstr = CWLocalization.GetString("Energycharge_coal");
			string szstr1 = string.Format(szstr, nCoal);
			CWGame.MessageText(szstr1, Color.yellow,10);
		}
		}
		yield return null;
	}


	/// <summary>
	/// Rejected in the tutorial or when the object is inactive, because a coroutine can't start on
	/// an inactive object. Radius is the weapon range times the handicap, truncated and raised to
	/// at least 1: 5×0.5 gives 2, and 0.3 gives 0, which becomes 1. Returns true when a blast
	/// coroutine was started.
	/// </summary>
	bool UpdateBombBlock(Vector3 vPos, CWStruct.STRUCTCCWWeapon kWeaponData, float fHandicap, Vector3 vHitDir)
	{
		if(GameValues.g_bTutorial) {
			return false;
		}

		if(! gameObject.activeSelf) {
			return false;
		}
		int nColrange = (int)(kWeaponData.m_nColrange * fHandicap);

		if(nColrange <= 1) {
			nColrange = 1;
		}

		vPos = FindNearBlock(vPos);
		if(vPos == Vector3.zero) {
			return false;
		}

		m_vCoPos = vPos;
		m_nCoDamage = kWeaponData.m_nDamage;
		m_vCoHitDir = vHitDir;
		m_nCoRadius = nColrange;

		m_nTestcount++;

		// The bomb flag is one-shot: it is cleared here, so only this blast uses the bomb variant.
		if(CWSingleton<CWBomb>.GetInstance && CWSingleton<CWBomb>.GetInstance.m_bUseBomb)
		{
			CWSingleton<CWBomb>.GetInstance.m_bUseBomb = false;
			StartCoroutine("UpdateBombBlockCoFuc_Bomb");
			return true;
		}

		StartCoroutine("UpdateBombBlockCoFuc");
		
		return true;
	}


	/// <summary>
	/// Static entry for weapon hits; it needs a woken instance.
	/// </summary>
	public static bool BombFuc(Vector3 vPos, CWStruct.STRUCTCCWWeapon kWeaponData, float fHandicap, Vector3 vHitDir)
	{
		return m_kThis.UpdateBombBlock(vPos, kWeaponData, fHandicap, vHitDir);
	}

	public static void OnHitFuc()
	{
		m_kThis.OnHit();
	}

	public void OnHit()
	{
		m_ShipTransform.HitMove();
	}

	// true : 미사일 계속 진행
	// false : 삭제
	bool BuildingDetect(GameObject gOwner, GameObject gHitter, Vector3 vHitPos, bool bIsHero,
		                GameObject gg, CWStruct.STRUCTCCWWeapon kWeaponData)
	{

		// Registered as GameValues.CBDetectBuilding in OnceRun and returns true on every path.
		// Damage goes to the nearest CWObject among the hit object's parents, and hits by the hero
		// also trigger HitMove.
		CWObject kObject = gg.GetComponentInParent<CWObject>();
		if(kObject != null) {
			kObject.HitDamage(gOwner, gHitter, vHitPos,  kWeaponData.m_nDamage, kWeaponData.m_nColrange);

			if(bIsHero) {
				m_ShipTransform.HitMove();
			}
		}
		return true;
	}

	/// <summary>
	/// Only x and y are copied, so the focus keeps its z value.
	/// </summary>
	public void SetFocus(Vector3 vPos)
	{
		GameValues.g_vFocus.x = vPos.x;
		GameValues.g_vFocus.y = vPos.y;
		m_FocusUI.SetMove(GameValues.g_vFocus);

	}

	public static void ClickFuction(Vector3 vPos)
	{
		m_kThis.OnClickFuction(vPos);
	}

	/// <summary>
	/// Records the click first. The target rectangle in screen pixels is the screen centre plus the
	/// widget's local offset, minus half its size. A click more than 100 px outside the rectangle
	/// flashes the area and shows AreaError. Example: with the left edge at 100, x=50 passes but
	/// x=-10 fails.
	/// </summary>
	public void OnClickFuction(Vector3 vPos)
	{
		CWRecordPlay.RecordAddData(CWRecordPlay.FUCTIONTYPE.WAR_ONCLIC, vPos);
		int nWidth = (int)m_kTargetArea.localSize.x;
		int nHeight = (int)m_kTargetArea.localSize.y;

		int nX = (Screen.width/2) + (int)m_kTargetArea.transform.localPosition.x - (nWidth/2);
		int nY = (Screen.height/2) + (int)m_kTargetArea.transform.localPosition.y - (nHeight/2);
		int nX2 = nX + nWidth;
		int nY2 = nY + nHeight;

		bool bError = false;
		int nSenser = -100;
		if( (nX+nSenser > (int)vPos.x) ||
		    (nY+nSenser > (int)vPos.y) ||
			(nX2 < (int)vPos.x+nSenser) ||
			(nY2 < (int)vPos.y+nSenser)) {
			bError = true;
		}

		// The click is clamped into the rectangle even when it wasn't flagged as an error, so the
		// focus never leaves the target area.
		if(nX > (int)vPos.x) {vPos.x = nX;}
		if(nY > (int)vPos.y) {vPos.y = nY;}
		if(nX2 < (int)vPos.x) {vPos.x = nX2;}
		if(nY2 < (int)vPos.y) {vPos.y = nY2;}

		if(bError) {

			m_kAlpha.ResetToBeginning();
			m_kAlpha.PlayForward();

			CWGame.MessageText("AreaError");
		}

		GameValues.g_vFocus.x = vPos.x;
		GameValues.g_vFocus.y = vPos.y;
		m_FocusUI.SetMove(GameValues.g_vFocus);

		// The shot fires in every case, including after an area error, aimed at the clamped focus.
		CWGame.m_ShipManager.Shoot();
	}
	public void OnScroll(GameObject go, float delta)
	{
		CWLib.DebugLog("scroll " + delta.ToString());
	}

	public void OnClick(GameObject kObject)
	{
		// Uses the current touch position from the UI camera as the screen point.
		OnClickFuction(UICamera.currentTouch.pos);
	}
	void OnScaleFuction(bool bflag)
	{
	}

	/// <summary>
	/// Resets per-session counters, registers the building hit callback, seeds the native resource
	/// rates and switches the game state to war mode.
	/// </summary>
	public override bool OnceRun()
	{
		base.OnceRun();

		GameParams.g_nBuildDestoryCount =0;

		GameParams.g_SelectWeaponSlot = 0;

		// Detect에 대한 콜백함수 등록
		GameValues.CBDetectBuilding = BuildingDetect;
		GameValues.g_bGamePlaying = true;
		
		CBSetResourceRandom(StonRate, IronRate, GoldRate, UraniumRate, DiamondRate);

		GameValues.g_nGamemode = GameValues.STATES.WARMODE;

		return true; 
	}

	/// <summary>
	/// Starts the red energy warning when current energy drops below what CBCalEnergy returns for
	/// 15. The message and the charge-guide flag fire only when the tween was still disabled; the
	/// tween is then left enabled until Init or Close turns it off. Returns false only at zero
	/// energy or below.
	/// </summary>
	public bool CheckEnergy()
	{
		
			int nEnergy = CBGetNowEnergy(CWGame.m_ShipManager.m_nShipNumber);
			int nErrorEnergy = CBCalEnergy(CWGame.m_ShipManager.m_nShipNumber, 15);
			if(nEnergy < nErrorEnergy)
			{
				if(m_TwEnergyColor != null)
				{
					if(m_TwEnergyColor.enabled == false)
					{
						CWGame.MessageText("Energysiren", Color.red, 60);
						CWGuidManager.g_bNeedEnergyCharge = true;
					}
					m_TwEnergyColor.enabled = true;
					if(m_gTwEnergyPos !=null)
						m_gTwEnergyPos.SetActive(true);
				}
			}
			if(nEnergy <= 0)
			{
				return false;
			}
		
		return true;
	}

	void choborestart()
	{
		CWGame.m_ShipManager.Reset();
		GameValues.g_vCenterStage = CWSingleton<CWStageInfo>.GetInstance.GetUserGroupStage();
					
		CWGame.m_ShipManager.SetPostion(GameValues.g_vCenterStage);
		ShipMainUI.ShowGame(ShipMainUI.GAMETYPE.WAIT);
		ShipMainUI.MoveEffectShow(false);

					
		GameValues.g_bGameOver = false;
		GameValues.g_bGamePause = false;

		CBRestoreMyShip(0);
	}

	/// <summary>
	/// Unpauses, clears the rental and reloads ship data; CBGetHPRate is read only after these
	/// loads, and the ship is saved after that HP is applied. The world is then reloaded and the
	/// ship is placed at the native world-map start cell at height 32.
	/// </summary>
	void RentalClose()
	{
		GameValues.g_bGamePause = false;
		GameValues.g_bGameOver = false;

		CBSetClearRental();
		CBGameOverShipData();//회복된시점에서 로딩.
		CBSelectFileLoad();
		float fRecory = CBGetHPRate();

		CWGame.m_ShipManager.SetHPLoad(fRecory);
					
		CBSaveShip();
		ShipMainUI.MoveEffectShow(false);
		CWSingleton<CWWorldmanager>.GetInstance.LoadWorld();

		int rx = 0;
		int rz = 0;
		CBGetWorldMapStart(ref rx, ref rz);
		GameValues.g_vStage = new Vector3(rx, 32f, rz);
		float fx = (int)GameValues.g_vStage.x;
		float fz = (int)GameValues.g_vStage.z;
		CWGame.m_ShipManager.SetPostion(new Vector3(fx, 32f, fz));

		ShipMainUI.ShowGame(ShipMainUI.GAMETYPE.WAIT);
	}

	void GameOverPVP(GameObject gg)
	{
	}
	

	/// <summary>
	/// DownFly callback after death. With rental time left, the rental is closed and play resumes
	/// instead of ending. In the tutorial map nothing happens. Otherwise the death effects and
	/// game-over screen run, and the native side is told last.
	/// </summary>
	void GameOver(GameObject gg)
	{
		if(CBGetRentalRestTime()> 0.0f)
		{
			CWGame.MessageBox("The airplane was destroyed and the rental was terminated.", Color.yellow,0);
			RentalClose();
	

		}else
		{

			if(CWTutoMap.g_bFlag){
            }else
			{	
				CWGame.m_ShipManager.MainShipDieFuction();

				BombEffectList.Show(m_gHeroExplore.name, CWGame.m_ShipManager.transform.position, null);

				GameValues.g_bGameOver = true;
				ShipMainUI.MoveEffectShow(false);
				ShipMainUI.ShowGame(ShipMainUI.GAMETYPE.GAMEOVER);

				
				CBGameOver(CWGame.m_ShipManager.m_nShipNumber);
			}
		}
	}


	/// <summary>
	/// Waits one frame; on PvP maps the ship is then placed at the native start position, followed
	/// by a 2 s pause before the 0.2 s loop. The UI is re-enabled after each tick if something hid
	/// it.
	/// </summary>
	IEnumerator RunCoroutine()
	{
		
		yield return null;
		
		if( CWSingleton<CWPvpManager>.GetInstance.IsPVPMap()) {
			Vector3 vPos = Vector3.zero;
			CBGetPVPStartPOS(ref vPos);
			
			CWGame.m_ShipManager.SetPostion(vPos);
		}
		yield return new WaitForSeconds(2f);

		while(true) {
			RunFuction();
			yield return new WaitForSeconds(0.2f);
			if(!m_gUI.activeSelf)
				m_gUI.SetActive(true);
		}
	}

	IEnumerator TimerCoroutine()
	{
		while(true)
		{
			Timer_05Sec();
			if(m_nTimerCount ==10)
			{
				m_nTimerCount = 0;
			}
			m_nTimerCount++;

			yield return new WaitForSeconds(0.5f);
		}
	}
	/// <summary>
	/// Damage batching: the first UserHit after HeroShoot (target 0) schedules ShootRun, and later
	/// hits within 0.05 s add to the sum. Two hits of 30 and 20 on client 7 therefore send one
	/// CBUserHit with 50. Only HeroShoot clears these values.
	/// </summary>
	static int m_nDamageHap = 0;
	static int m_nTargetID = 0;
	/// <summary>
	/// Handoff fields filled by AddDroneBlock for UpdateDroneBlock, which is started by name
	/// without arguments.
	/// </summary>
	static bool m_bGuestDrone = false;
	static int m_nDroneNumber = 0;
	static Vector3 m_vDronePos = Vector3.zero;

	public static void HeroShoot()
	{
		m_nTargetID = 0;
		m_nDamageHap = 0;
	}

	public static void UserHit(int nClientID, int nDamage)
	{
		if(nClientID == 0)
			return;

		if(m_nTargetID == 0)
		{
			m_kThis.StartCoroutine("ShootRun");
		}
		// The last hit's client ID wins, so a batch that touches several targets is reported
		// entirely against the final one.
		m_nTargetID = nClientID;		
		m_nDamageHap += nDamage;
	}

	IEnumerator ShootRun()
	{
		yield return new WaitForSeconds(0.05f);

		CBUserHit(CWGame.m_ShipManager.m_nClientID, m_nTargetID, m_nDamageHap);
		ShipMainUI.DamageShow(CWGame.g_gHero, m_nDamageHap, Color.red);
	}




	public override void  Run()
	{
		// Steers every frame while navigating, on top of the slower 0.2 s and 0.5 s loops.
		if(m_bToggleStage)
		{
			SmoothLookAt();
		}
		base.Run();
	}




	/// <summary>
	/// Each frame covers 1.5×deltaTime of the remaining turn, about 2.5% at 60 fps. Pitch and roll
	/// are then zeroed, so only the heading changes.
	/// </summary>
	void SmoothLookAt()
	{
		float smooth = 1.5f;	
		Vector3 dir = GameValues.g_vCenterStage-CWGame.g_gHero.transform.position;
		Quaternion rot = Quaternion.LookRotation(dir, Vector3.up);


		CWGame.g_gHero.transform.rotation = Quaternion.Lerp(CWGame.g_gHero.transform.rotation, rot, smooth*Time.deltaTime);
		Vector3 vCamRot = CWGame.g_gHero.transform.eulerAngles;
		vCamRot.x = 0;
		vCamRot.z = 0;    
		CWGame.g_gHero.transform.eulerAngles = vCamRot;
	}
  
	/// <summary>
	/// Compares the current map group with the group for the player's level. Entering a higher or a
	/// lower group shows the matching warning once. The latch clears only back in the matching
	/// group, so going straight from higher to lower shows no second warning.
	/// </summary>
	void CheckArea()
	{
		CWGame.USERGROUP nGroup = CWMapManager.g_NowGroup;
		CWGame.USERGROUP nLevelGroup = CWGame.GetlevelGroup();
		if((int)nGroup > (int)nLevelGroup)
		{
			if(! m_bFlag)
			{

				string szstr = CWLocalization.GetString("Warning area");
				string szstr2 = CWLocalization.GetString(CWGame.GetGroupNameArea((int)nGroup));
				string szstr3= string.Format(szstr, szstr2);
				ShipMainUI.WarningMessageShow(szstr3,Color.yellow);
			}
			
			m_bFlag = true;
			
		}	else if((int)nGroup < (int)nLevelGroup)
		{
			if(! m_bFlag)
			{
				string szstr = CWLocalization.GetString("Warning area2");
				string szstr2 =CWLocalization.GetString( CWGame.GetGroupNameArea((int)nGroup));
				string szstr3= string.Format(szstr, szstr2);
				ShipMainUI.WarningMessageShow(szstr3,Color.yellow);
			}
			m_bFlag = true;
		}else
		{
			m_bFlag = false;
		}
	}

	public static void SetGameOverString(string szstr1)
	{
		m_kThis.m_kGameOverText.text = CWLocalization.GetString(szstr1);
	}

	/// <summary>
	/// Skipped while paused. Outside the tutorial map, running out of energy or HP reports the
	/// death, pauses the game so later ticks return early, and starts the fall with the PvP or
	/// normal callback.
	/// </summary>
	void RunFuction()
	{
		if(GameValues.g_bGamePause)
			return;

		CheckArea();

if(!CWTutoMap.g_bFlag && !GameValues.g_bGamePause)
		{// 튜토리얼 아니면..
			if(! CheckEnergy() || CWGame.m_ShipManager.GetHP()<=0 )
			{
				CBUserDie(CWGame.m_ShipManager.m_nClientID);
				GameValues.g_bGamePause = true;


				if(CWSingleton<CWPvpManager>.GetInstance.IsPVPMap()) 
				{
					CWGame.m_ShipManager.DownFly(GameOverPVP);
				} else {
					CWGame.m_ShipManager.DownFly(GameOver);
				}
				
				// CheckEnergy is run a second time here only to decide whether to add the energy
				// error message.
				if(! CheckEnergy()) 
				{
					ShipMainUI.MessageShow("Energy error", Color.red);
				}				
				return;
			}

		}
		
		if(GameValues.g_bAutoMove)
		{
			// Auto-move is fed as full-strength forward joystick input on each 0.2 s tick.
			m_Jostick.StartMove(new Vector2(0,1),1.0f);
		}

		if(m_HeightSlider!=null) 
		{
			m_ShipTransform.HeightFuc(m_HeightSlider.value);
		}



		if(m_gArrow!=null)
		{
			m_gArrow.transform.LookAt(GameValues.g_vCenterStage);
		}

		// Refreshed every tick, so m_vNearStagepos follows GameValues.g_vStage.
		m_vNearStagepos= GameValues.g_vStage;
	}

	public static void WallDetect()
	{
		m_kThis.m_Jostick.OnStop();
	}

	void CloseFowardmove()
	{
		m_gMoveflag = false;
		CWSingleton<CWClientManager>.GetInstance.StopMove();
	}

	/// <summary>
	/// Turns the hero slightly by adding 0.02 to the forward x before assigning it. A CWForwardMove
	/// at speed 20 is attached and destroyed after 2 s, which in turn ends the movement through
	/// CloseFowardmove.
	/// </summary>
	void ForwadMove()
	{

		Vector3 v = CWGame.g_gHero.transform.forward;
		v.x = v.x + 0.02f;
		CWGame.g_gHero.transform.forward = v;

		CWForwardMove kMove = CWGame.g_gHero.AddComponent<CWForwardMove>();
		kMove.m_fSpeed = 20.0f;
		kMove.dgCloseEvent = CloseFowardmove;

		Destroy(kMove, 2.0f);
		m_gMoveflag = true;
	}
	public void OnDetect()
	{

	}

	/// <summary>
	/// Hides the dungeon skip button on dungeon maps and shows it elsewhere; does nothing before an
	/// instance has woken.
	/// </summary>
	public static void SetDungeon()
	{
		if(m_kThis ==null)
			return;

		if(GameValues.g_bDungeonmap)
			m_kThis.m_gDungeonSkip.SetActive(false);
		else
			m_kThis.m_gDungeonSkip.SetActive(true);
	}

	/// <summary>
	/// Last horizontal distance to the target, written by Timer_05Sec.
	/// </summary>
	public static float g_fDist = 0;

	/// <summary>
	/// A value more than 0.2 away from 0.7 (below 0.5 or above 0.9) counts as real height use: 0.95
	/// sets the flag. Once set, the flag stops Init from showing the beginner help again.
	/// </summary>
	public void OnHeightSlider()
	{
		if(m_HeightSlider.value ==0)
					return;

		if(Mathf.Abs( m_HeightSlider.value -0.7f) > 0.2)
		{
			GameValues.g_bHeightCtrlflag = true;
			m_gChoboHelp.SetActive(false);
		}
	}

	/// <summary>
	/// Order matters: UI and weapon state are reset, energy use is zeroed, and then the loops
	/// start. Height is initialised from the slider, an optional forward launch runs, and finally
	/// the world connection is opened only outside dungeons.
	/// </summary>
	protected override void Init()
	{
		g_bUserWarmode = false;
		m_bToggleStageButton = false;
		m_gArrow.SetActive(false);
		m_gReturnLabel.text = CWLocalization.GetString("return");

		m_bToggleStage = false;

		m_gStageDistLabel.color = Color.white;

		if(m_TwEnergyColor != null) m_TwEnergyColor.enabled = false;
		if(m_gTwEnergyPos != null) 
			m_gTwEnergyPos.SetActive(false);

		
		CWGame.m_ShipManager.InitWeaponSlot();
		
		// 사용한 에너지 값을 0으로 돌려서 최대 에너지 값으로 맞춘다.
		CBUseEnergy(CWGame.m_ShipManager.m_nShipNumber, 0);
		
		StartCoroutine("RunCoroutine");
		StartCoroutine("TimerCoroutine");

		m_ShipTransform.InitHeight(m_HeightSlider);
		m_vNearStagepos = GameValues.g_vStage;

		if(CWStage.g_bMoveShow)
		{
			ForwadMove();
		}

		CWStage.g_bStagestop = false;

		CWGame.m_ShipManager.ShowNameBar();
		CWLib.SetGameObjectLayer(CWGame.g_gHero, 13);

		SetDungeon();


		GameValues.g_bAutoMove = false;
       

		if(CWSingleton<CWClientManager>.GetInstance!=null)
		{
			if( ! GameValues.g_bDungeonmap)
			{
				CWSingleton<CWClientManager>.GetInstance.WorldConnect();
				CWGame.SetNowState(CWGame.NOWSTATE.TYPE_ONLINE);
			}else
			{
				CWGame.SetNowState(CWGame.NOWSTATE.TYPE_EDIT);
			}
		}
		if(CWSingleton<CWChattWindow>.GetInstance !=null)
		{
			CWSingleton<CWChattWindow>.GetInstance.ShowWar();
		}

		CWSingleton<CWBgmManager>.GetInstance.PlayWar();

		// Beginner height help appears only when height control is unused, the tutorial value is
		// at least 1, the level is below 3, and the game is outside the tutorial map.
		if(!GameValues.g_bHeightCtrlflag && CBGetTutorial() >= 1 && CBGetLevel()<3)
		{
			if(!CWTutoMap.g_bFlag)
			{
				m_gChoboHelp.SetActive(true);
			}else
			{
				m_gChoboHelp.SetActive(false);
			}
		}

		CWSingleton<CWAchievement>.GetInstance.QuestGuid();
	}


	/// <summary>
	/// Clears the energy warning and the arrow. The world connection is closed only outside
	/// dungeons, matching where Init opened it.
	/// </summary>
	protected override void Close()
	{	
		if(m_TwEnergyColor != null) m_TwEnergyColor.enabled = false;
		if(m_gTwEnergyPos != null) 
			m_gTwEnergyPos.SetActive(false);
		
		m_gArrow.SetActive(false);

		if(CWSingleton<CWClientManager>.GetInstance!=null && ! GameValues.g_bDungeonmap)
			CWSingleton<CWClientManager>.GetInstance.WorldClose();
	}

	/// <summary>
	/// The parameters are stored before the active check, so they stay in place even when no
	/// coroutine is started.
	/// </summary>
	public static void AddDroneBlock(int nDronNumber, Vector3 vPos, bool bGuest)
	{
		m_nDroneNumber = nDronNumber;
		m_vDronePos = vPos;
		m_bGuestDrone = bGuest;
		
		if(! m_kThis.gameObject.activeSelf) {
			return;
		}
		
		m_kThis.StartCoroutine("UpdateDroneBlock");
	}


	/// <summary>
	/// Converts a ship-grid cell into a local offset centred on cell (16, 4, 16) at half a unit per
	/// cell: (20, 6, 16) becomes (2, 1, 0).
	/// </summary>
	Vector3 GetPos(int x, int y, int z)
	{
		Vector3 vPos = new Vector3();
		vPos.x = x - 16.0f;
		vPos.y = y - 4.0f;
		vPos.z = z - 16.0f;

		vPos = vPos * 0.5f;
		return vPos;
	}

	/// <summary>
	/// Turns a drone's blocks into resource debris. Guest drones ignore the native result and are
	/// capped at a third of their records; others are capped at 3. Item numbers 99, 100 and 40 are
	/// skipped. The cap test runs after the increment, so cap+1 pieces are made (4 for a cap of 3),
	/// with one frame between pieces.
	/// </summary>
	IEnumerator UpdateDroneBlock()
	{
		int[] nBlockArray = new int[255];

		int x = 0;
		int y = 0;
		int z = 0;
		int nItemNumber = 0;
		int nColor = 0;
		int nShape = 0;
		int nCash = 0;

		int tcnt = CBShipDataCount(m_nDroneNumber);
		int nMaxCount = 3;
		if(m_bGuestDrone) {
			nMaxCount = tcnt / 3;
		}

		int adcount = 0;
		for(int i=0; i<tcnt; i++) {

			int ret = CBShipData(m_nDroneNumber, i, ref x, ref y, ref z, ref nItemNumber, ref nColor, ref nShape, ref nCash);
			if(m_bGuestDrone) {
				ret = 0;
			}

			if(ret == 0) {
				Vector3 vPos = GetPos(x, y, z);
				Vector3 vv = m_vDronePos + vPos;

				if(nItemNumber == 99 || nItemNumber == 100 || nItemNumber == 40) {
					continue;
				}

				int nBlock = CBBlockItemFromGItem(nItemNumber);
				if(nBlock > 0) {

					int nType = CWGame.AddResource(nBlock);
					if(nType > 0) {
						m_BlockMessage.AddData(nType);
						GameObject gg = CTBlockbomb.MakeBlockBox((int)vv.x, (int)vv.y, (int)vv.z, nBlock, 1, Vector3.zero, 2.0f);
						adcount++;
						if(adcount > nMaxCount) {
							break;
						}
						yield return null;
					}
				}
			}
		}
		yield return null;
	}



}
