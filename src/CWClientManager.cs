/*
 * Runs a networked client session through the native CWExport library as a singleton Unity
 * component. Start calls Begin, which launches StartLoading; that coroutine resolves the user
 * name, connects to one of the configured servers, waits for a client ID and a user-connect
 * confirmation, downloads per-user files, then starts ranking and SaveCoroutine. MoveCoroutine,
 * started partway through loading, reports the hero's position and heading, while StartMove and
 * StopMove send movement commands. Update pumps the native client every frame and shows or hides
 * alert objects. m_bCloseGame, set by CloseClient and cleared by Begin, halts Update and both
 * loops.
 */
using UnityEngine;
using System.Collections;
using System.Runtime.InteropServices;

public class CWClientManager : CWSingleton<CWClientManager> {

	public GameObject m_gIDPassDlg;
	public CWShipTrasnform m_ShipTransform;
	/// <summary>
	/// Parallel to m_nPort: the same index picks an address and its port, so this array needs at
	/// least m_nPort.Length entries.
	/// </summary>
	public string[] m_szServerIP;
	/// <summary>
	/// Must not be empty: the connect methods take a random value modulo its length, and modulo
	/// zero throws DivideByZeroException.
	/// </summary>
	public int[] m_nPort;
	public string m_szGameServerIP;
	/// <summary>
	/// Records the endpoint of the last successful connect or reconnect; ChangeServer compares the
	/// port with m_nGamePort.
	/// </summary>
	string m_szNowIP;
    int m_nNowPort;
	public int m_nGamePort;
	public string m_szUserName;
	public string m_szSystemName;
    public UILabel m_kszUserName;
    public int m_nVersionAPK;
	public float m_fSpeed = 10;
    public int m_HP = 100;
	public GameObject m_gHero;
	public Texture2D[] m_Flags;
	public GameObject m_gPVPAsk;
	/// <summary>
	/// False while StartLoading waits for a first user to enter a name; SetUserName sets it true to
	/// release that wait, and IsInputName returns its negation.
	/// </summary>
	bool m_bInputEndTask;
	public bool m_bConnectFlag;
    public GameObject m_gFriendRequestAlram;
    public GameObject m_gRestTime;
	
	[DllImport ("CWExport")]
	static extern int CBGetTutorial ();

	[DllImport ("CWExport")]
	static extern float CBGetRentalRestTime ();

	[DllImport ("CWExport")]
	static extern int CBGetFriendRequestAlarm ();

	[DllImport ("CWExport")]
	static extern void CBAskFriendRequestAlarm ();

	// 연결관련
	[DllImport ("CWExport")]
	static extern int CBIsReConnecting ();
	
	[DllImport ("CWExport")]
	static extern int CBGetLevel ();

	[DllImport ("CWExport")]
	static extern int CBGetStarCount ();
	
	[DllImport ("CWExport")]
	static extern void CBCheckPosition (float x,float z);
	
	[DllImport ("CWExport")]
	static extern void CBSendCharName (string szstr);
	
	[DllImport ("CWExport")]
	static extern void CBUpdateCountry (int nCounty);
	
	[DllImport ("CWExport")]
	static extern int CBIsConnectOK ();
	
	[DllImport ("CWExport")]
	static extern int CBIsFirstUser ();

	[DllImport ("CWExport")]
	static extern void CBConnectUser ();

	[DllImport ("CWExport")]
    static extern System.IntPtr CBGetCharName ();

	[DllImport ("CWExport")]
	static extern void CBAskDetailRankRecord ();

	[DllImport ("CWExport")]
	static extern void CBSetSingleMode(int nMode);

	[DllImport ("CWExport")]
	static extern int CBIsSingleMode();



	// 랭킹
	[DllImport ("CWExport")]
	static extern void CBAskRankRecord ();
	[DllImport ("CWExport")]
	static extern void CBStartRanking ();

	[DllImport ("CWExport")]
	static extern void CBSaveEntity ();
	
	[DllImport ("CWExport")]
	static extern int CBCheckServer ();

	[DllImport ("CWExport")]
	static extern int CBReConnect (string szIP,int nPort);
	
	[DllImport ("CWExport")]
	static extern int CBCreateClient (string szIP,int nPort,string szSysName,string szName,int nAPKVer,int nMemory);

	[DllImport ("CWExport")]
	static extern void CBWorldClose ();
	[DllImport ("CWExport")]
	static extern void CBWorldConnet ();

	[DllImport ("CWExport")]
	static extern int CBClientRun ();
	[DllImport ("CWExport")]
	static extern void CBClientClose ();

	[DllImport ("CWExport")]
	static extern void CBClientMove (int nUserID,int nMoveDir,int nAngle,int nSpeed);
	[DllImport ("CWExport")]
	static extern void CBClientStop (int nUserID,float x,float z);
	[DllImport ("CWExport")]
	static extern void CBClientDir (float fDir);

	[DllImport ("CWExport")]
	static extern int CBErrorAPKVersin ();

	[DllImport ("CWExport")]
	static extern int CBGetClientID ();

	[DllImport ("CWExport")]
	static extern int CBCheckPVPAsk ();

    [DllImport ("CWExport")]
    static extern System.IntPtr CBPVPAskName ();

	[DllImport ("CWExport")]
	static extern void CBPVPAsk (int nTargetID,int nCash,string szName);

	[DllImport ("CWExport")]
	static extern void CBLoadMyShip ();

	public void SendPvpAsk(int nTargetID,int nCash)
	{
		// The current m_szUserName goes along as the asking player's name, so it may be null
		// before loading has resolved one.
		CBPVPAsk (nTargetID, nCash,m_szUserName);
	}

	#region 이동 담당
	
	bool m_bCloseGame = false;
	bool m_bBegin;
	bool m_bWaitdlg;
	bool m_bIcon;
	float m_fStarttime;
	bool m_bMoving;
	
	public Vector2 m_StartBound;
	public Vector2 m_EndBound;
	float m_fDir = 0;

	
	Vector3 m_vPos = new Vector3( );
	
	public void SetSingleMode(bool bmode)
	{
        // The native side takes an int flag: 1 for single mode, 0 otherwise.
        int a = 0;
        if(bmode == true)
        {
            a = 1;
        }
 
		CBSetSingleMode(a);
	}

	public bool IsSingleMode()
	{
        int nValue = CBIsSingleMode();
        // Only exactly 1 counts as single mode; any other value reads as false.
        if (nValue == 1)
		{
			return true;
		}

		return false;
	}

	public void CloseClient()
	{
		CBClientClose ();
		// Update returns early once this is set, and MoveCoroutine and SaveCoroutine exit at their
		// next loop check.
		m_bCloseGame = true;
	}
	public void Begin()
	{
		m_bCloseGame = false;
		m_bReady = false;
		// Stopping every coroutine first keeps a repeated Begin from running two loading sequences
		// or leaving old move and save loops alive.
		StopAllCoroutines ();
		StartCoroutine ("StartLoading");

	}

	// Use this for initialization
	void Start () 
	{
	
		// Keeps the player running when it loses focus, so Update still calls CBClientRun.
		Application.runInBackground = true;
		Begin ();

	}
	
	void NameReceive()
	{
        System.IntPtr ptrName = CBGetCharName();
		
        // PtrToStringAnsi returns null for a zero pointer, and in that case the previous name is
        // kept.
        string strMsg = Marshal.PtrToStringAnsi(ptrName);

		if(strMsg != null)
		{
			m_szUserName = strMsg;

		}
	}
	bool m_bReady = false;
	public bool IsInputName()
	{
		if(!m_bInputEndTask)
		{
			return true;
		}
		return false;
	}
	

	public bool IsReady()
	{
		return m_bReady;
	}
	public void WorldClose()
	{
		CBWorldClose ();
		if (CWUserManager.GetInstance != null)
		{
			CWUserManager.GetInstance.ClearAllUser();
		}
	}
	public void WorldConnect()
	{
		CBWorldConnet ();
	}
	
	public void SetUserName(string szname)
	{
		// Set before the label check, so the loading wait is released even when no label is
		// assigned, though the name is then not stored.
		m_bInputEndTask = true;
		if(m_kszUserName == null)
		{
			return;
		}
        m_szUserName = szname;
        m_kszUserName.text = szname;
            if ((CWGame.m_ShipManager))
            {
                CWGame.m_ShipManager.SetName(m_szUserName);
            }

	}

    void reconnetfuc()
    {
        m_bWaitdlg = false;
    }
    public void OpenMarketUrl()
    {
        CWGame.m_bStarevent = true;
        CWGame.GameWriteInfo();
        Application.OpenURL ("market://details?id=com.valrilio.blockaircraft");
    }
    void Updatefucpc()
    {
        Application.OpenURL("market://details?id=com.valrilio.blockaircraft");
        Application.Quit();
    }
    void Updatefuc()
    {
        Application.OpenURL("http://cafe.naver.com/blockaircraft");
    }
    void closeGame()
    {
        m_bWaitdlg = false;
        CWGame.Quit();
    }
    void closefuc()
    {
        ShipMainUI.ReGameStart();
    }
	void ReConnecting()
	{
		string szGameServer = m_szGameServerIP;
		m_szNowIP = szGameServer;
		m_nNowPort = m_nGamePort;

		// Starts at a random server and tries each one once in cyclic order. For example, with
		// three ports and a random value of 7, it tries indices 1, 2, then 0.
		int idx = Random.Range (0, 10000) % m_nPort.Length;
		for (int i = 0; i < m_nPort.Length; i++)
		{
			if(CBReConnect(m_szServerIP[idx],m_nPort[idx])>0)
			{
		        Debug.Log("reconnecting." + m_szServerIP[idx] + " port =" + m_nPort[idx].ToString());

				m_szNowIP = m_szServerIP[idx];
				m_nNowPort = m_nPort[idx];

				return;
			}
			idx++;
			idx %= m_nPort.Length;
		}
        
		// If every server fails, the popup's callback is ReConnecting itself, so each confirmation
		// retries the whole round; m_szNowIP keeps the game server values set above.
		CWPopupManager.GetInstance.MessageBox("ConnectFail", new CWPopupMenu.delegateFuc(ReConnecting));
		Debug.Log("Connect Fail!! "+  szGameServer);
	}
	public void ChangeServer()
	{
		if(m_nGamePort == m_nNowPort)
		{
			return;
		}
	}
	IEnumerator GameServerconnect()
	{
		yield return new WaitForSeconds(3f);
		ReConnecting();
		yield return null;
	}
	IEnumerator StartLoading()
	{

		// Nothing proceeds until the game has signalled its start.
		while (!CWGame.g_bGameStart)
		{
			yield return null;
		}
        if (CWUserManager.GetInstance != null)
        {
            CWUserManager.GetInstance.RegFuction();
        }

		m_bInputEndTask = true;
		
		// On mobile, the device identifier becomes the system name and the user name is cleared,
		// so it must come from GameValues. Elsewhere, the inspector name seeds the global one if
		// that is unset.
		if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) 
		{
			m_szSystemName = SystemInfo.deviceUniqueIdentifier;
			m_szUserName = null;
		}
        else if (GameValues.g_szUserName == null)
        {
            GameValues.g_szUserName = m_szUserName;
        }
		
		if (!CWGame.IsPcUser())
		{
			// Waits for a signed-in name unless the not-logged-in flag is raised, in which case
			// m_szUserName may stay null.
			while (GameValues.g_szUserName == null) 
			{
				if(GameValues.g_bGoogleNotLogin)
				{
					break;
				}
				yield return null;
			}
		}
		else
		{
			// A PC user connects without a name or system name; the ID/password dialog below
			// supplies the name after connecting.
			GameValues.g_szUserName = null;
			m_szSystemName = null;
		}

		m_szUserName = GameValues.g_szUserName;

		// Each failed round opens a dialog: reconnetfuc clears m_bWaitdlg to retry, and closeGame
		// quits; the check runs once per second.
		while (!ConnectGame ()) 
		{
			Debug.Log ("while (!ConnectGame())!!! error!");
            m_bWaitdlg = true;
            CWPopupManager.GetInstance.MessageBoxOK("ConnectFailTitle", "ConnectFail", "reconnectbtt", "closegamebtt", new CWPopupMenu.delegateFuc(reconnetfuc), new CWPopupMenu.delegateFuc(closeGame));
            while (m_bWaitdlg)
            {
                yield return new WaitForSeconds(1f);
            }
		}

		if(CWGame.IsPcUser())
		{
			m_gIDPassDlg.SetActive(true);
			while (GameValues.g_szUserName == null) 
			{
				yield return null;
			}
	    }
		
		StartCoroutine("MoveCoroutine");
		
		int nCount = 0;
		// Polls about every half second. After 50 tries (roughly 25 seconds), it reconnects, waits
		// until CBIsReConnecting reports nonzero, then resumes polling.
		while (CBGetClientID () == 0) 
		{
			yield return null;
			nCount++;
			yield return new WaitForSeconds(0.5f);
			if(nCount>=50)
			{
				nCount = 0;
			Debug.Log ("while (CBGetClientID() == 0)!!! error!");
            ReConnecting();
			while (CBIsReConnecting () == 0)
				{ 
					yield return new WaitForSeconds(1f);
				}
			}
		}

		bool bFirstuser = false;

		// A first-time user blocks here until SetUserName sets m_bInputEndTask again.
		if (CBIsFirstUser () == 1) 
		{
			bFirstuser = true;
			m_bConnectFlag = true;
			m_bInputEndTask = false;
			
			while(!m_bInputEndTask)
			{
				yield return new WaitForSeconds(0.5f);
			}
		}
        {
            System.IntPtr ptrName = CBGetCharName();
            string strName = Marshal.PtrToStringAnsi(ptrName);
            if (strName != null)
            {
                m_szUserName = strName;
            }
            // Same 50-poll recovery as above, except that after a reconnect the user-connect
            // request is issued again over the new connection.
            CBConnectUser();
            nCount = 0;
            GameObject gPopupdlg = null;
            while (CBIsConnectOK() == 0)
            {
                nCount++;
                yield return new WaitForSeconds(0.5f);
                if (nCount >= 50)
                {
                    nCount = 0;
                    ReConnecting();
                    while (CBIsReConnecting() == 0)
                    {
                        yield return new WaitForSeconds(1f);
                    }

                    CBConnectUser();
                }
            }

            if (gPopupdlg != null)
            {
                gPopupdlg.SetActive(false);
            }
        }
		if(bFirstuser)
		{
			ShipMainUI.StaticGameStart();
		}
		
		// On a version mismatch, Android and Windows players see an update popup and quit after 30
		// seconds whatever the choice; other platforms carry on.
		if(CBErrorAPKVersin() == 1)
		{
			if(Application.platform == RuntimePlatform.Android)
			{
                CWPopupManager.GetInstance.MessageBoxOK("UpdateApkTile", "UpdateApk", "UpgradeStore", "closegamebtt", new CWPopupMenu.delegateFuc(Updatefucpc), new CWPopupMenu.delegateFuc(closeGame));
                yield return new WaitForSeconds(30f);
                Application.Quit();
			}
			if(Application.platform == RuntimePlatform.WindowsPlayer)
			{
                CWPopupManager.GetInstance.MessageBoxOK("UpdateApkTile", "UpdateApk", "UpdateApkTile", "closegamebtt", new CWPopupMenu.delegateFuc(Updatefuc), new CWPopupMenu.delegateFuc(closeGame));
                yield return new WaitForSeconds(30f);
                Application.Quit();
			}
		}

		int nID = CBGetClientID ();

        if ((CWGame.m_ShipManager))
        {
            CWGame.m_ShipManager.m_nClientID = nID;
        }

		if(m_kszUserName)
		{
			m_kszUserName.text = m_szUserName;
		}
		
		// When the tutorial value is at least 1, four per-ID files are downloaded in order, each
		// awaited before the next.
		if( CBGetTutorial() >= 1)
		{
            {
                string szFile = string.Format("MyShipData-{0}.pck", nID);
                yield return StartCoroutine(CWWebManager.GetInstance.DownLoadFuc_Cor(szFile));
            }
            {
                string szFile = string.Format("{0}_Shipdata.pck", nID);
                yield return StartCoroutine(CWWebManager.GetInstance.DownLoadFuc_Cor(szFile));
            }
            {
                string szFile = string.Format("{0}_Img.jpg", nID);
                yield return StartCoroutine(CWWebManager.GetInstance.DownLoadFuc_Cor(szFile));
            }
            {
                string szFile = string.Format("{0}_UserInven.pck", nID);
                yield return StartCoroutine(CWWebManager.GetInstance.DownLoadFuc_Cor(szFile));
            }

        }
        
        m_bConnectFlag = true;
		CBLoadMyShip ();
		NameReceive ();

        if ((CWGame.m_ShipManager))
        {
            CWGame.m_ShipManager.SetName(m_szUserName);
        }

		// From here IsReady is true, and MoveCoroutine starts sending position and heading.
		m_bReady = true;

		CBAskRankRecord ();
        
		// Ranking and the periodic save loop start only after the main UI reports its game start.
		while (!ShipMainUI.g_bGameStart) 
		{
			yield return null;
		}
        
		CBStartRanking ();
		CBAskDetailRankRecord ();
		
		StartCoroutine ("SaveCoroutine");

		SetSingleMode (false);

		CBUpdateCountry (CWLocalization.g_nCountry);
		LoadCountryImage ();
        CWGame.GameWriteInfo();
        int nStarCount = CBGetStarCount();
        CWGPGBrige.GetInstance.SendLeaderBoard(nStarCount);
        // 초대장 알람
        CBAskFriendRequestAlarm();
		yield return null;
	}
	
	bool ConnectGame()
	{
		int nApkVer = m_nVersionAPK;
		
		// Uses the same random-start cyclic scan as ReConnecting and also reports the graphics
		// memory size. It returns false once every server has refused.
		int idx = Random.Range (0, 10000) % m_nPort.Length;
		for (int i = 0; i < m_nPort.Length; i++)
		{
			if(CBCreateClient(m_szServerIP[idx],m_nPort[idx],m_szSystemName,m_szUserName,nApkVer,SystemInfo.graphicsMemorySize)>0)
			{
		        Debug.Log("connecting." + m_szServerIP[idx] + " port =" + m_nPort[idx].ToString());
				
				m_szNowIP = m_szServerIP[idx];
				m_nNowPort = m_nPort[idx];
				return true;
			}
			idx++;
			idx %= m_nPort.Length;
		}
		Debug.Log(" Connect  "+  m_szSystemName);
		return false;
		
	}

	/// <summary>
	/// Checks the server about every 2 seconds and calls CBSaveEntity every tenth iteration, about
	/// every 20 seconds while healthy. When the check returns 0, it waits 3 seconds, reconnects,
	/// and polls every 10 seconds until reconnecting reports nonzero.
	/// </summary>
	IEnumerator SaveCoroutine()
	{
		int nCount = 0;
		float fDeltatime = 2f;
		while (m_bCloseGame == false) 
		{

			int nState = CBCheckServer();
			
			if(nState == 0)
			{
				Debug.Log ("server error!");
				yield return new WaitForSeconds(3f);
				ReConnecting();
				while (CBIsReConnecting () == 0)
				{ 
					yield return new WaitForSeconds(10f);
				}
			}
			else
			{
				fDeltatime = 2f;
			}
			
			// The counter also advances on iterations that went through a reconnect, so a save can
			// follow right after recovery.
			nCount++;
			if(nCount ==10)
			{
				nCount = 0;
                CBSaveEntity();
			}
			
            yield return new WaitForSeconds(fDeltatime);
		}
	}
	
	
	void LoadCountryImage()
	{
		// Loads every object under the Country resources folder.
		Object[] objs = Resources.LoadAll ("Country");
		if (objs.Length > 0) 
		{
			int nTemp = 0;
			m_Flags = new Texture2D[objs.Length];
			for (int i=0; i<objs.Length;i++)
			{
				// Textures are packed to the front in load order; if some loaded objects are not
				// textures, the trailing slots stay null.
				Texture2D t = objs[i] as Texture2D;
				if(t)
				{
					m_Flags[nTemp]= t;
					nTemp++;
				}
			}
		}
	}
	
	public bool IsRental()
	{
		// Exact comparison: any nonzero rest time, negative included, counts as a rental.
		if(CBGetRentalRestTime () == 0)
		{
			return false;
		}
		return true;
	}
	// Update is called once per frame
	void Update ()
	{
		if (m_bCloseGame) 
		{
			return;
		}
        CBClientRun();
		// The PVP request object is only switched on here; the friend alarm and rental timer below
		// are switched both ways to follow the native state. Checking activeSelf first avoids
		// redundant SetActive calls.
		if(CBCheckPVPAsk() >0)
		{
			if(!m_gPVPAsk.activeSelf)
			{
				m_gPVPAsk.SetActive(true);
			}
		}
        if (CBGetFriendRequestAlarm() > 0)
        {
            if (!m_gFriendRequestAlram.activeSelf)
            {
                m_gFriendRequestAlram.SetActive(true);
            }
        }
        else if (m_gFriendRequestAlram.activeSelf)
        {
            m_gFriendRequestAlram.SetActive(false);
        }

        if (IsRental())
        {
            if (!m_gRestTime.activeSelf)
            {
                m_gRestTime.SetActive(true);
            }
        }
        else if (m_gRestTime.activeSelf)
        {
            m_gRestTime.SetActive(false);
        }
	}
	public bool IsDetect(Vector3 vPos)
	{
		// Reports out of bounds only on dungeon maps that are also PVP maps; everywhere else it
		// returns false.
		if(!GameValues.g_bDungeonmap)
		{
			return false;
		}
		if(CWPvpManager.GetInstance.IsPVPMap())
		{
			// The bounds are a rectangle in which Vector2.x is world x and Vector2.y is world z.
			// For example, with bounds (0,0) to (100,100), the position (120, any, 50) fails the x
			// > 100 test and returns true.
			if(vPos.x < m_StartBound.x)
			{
				return true;
			}
			if(vPos.z < m_StartBound.y)
			{
				return true;
			}
			if(vPos.x > m_EndBound.x)
			{
				return true;
			}
			if(vPos.z > m_EndBound.y)
			{
				return true;
			}
		}
		return false;
	}
	
	Vector3 m_fvDir = Vector3.zero;
	
	public void StartMove (Vector3 vDir,float fSpeed)
	{

        if (!(CWGame.m_ShipManager))
        {
            return;
        }

		// While already moving, a new direction whose yaw differs from the current one by less
		// than 30 is ignored, so small stick changes send nothing.
		if(m_bMoving)
		{
		
			float fDir = CyraLio.CWMath.CalRadian_Yaw(m_fvDir);
			float fTarDir = CyraLio.CWMath.CalRadian_Yaw(vDir);

			if(Mathf.Abs(fDir - fTarDir) < 30)
			{
				return;
			}
		}
		m_fStarttime = Time.time;

		
		float fMyDir = CWGame.m_ShipManager.transform.eulerAngles.y;
		float fTargetDir = CyraLio.CWMath.CalRadian_Yaw(vDir);

		// The target yaw, the ship's current euler yaw and the speed are all truncated to int
		// before sending.
		CBClientMove(CWGame.m_ShipManager.m_nClientID,(int)fTargetDir,(int)fMyDir,(int)fSpeed);

		m_ShipTransform.SetDir(vDir,fSpeed);
		m_fvDir = vDir;
		m_bMoving = true;
	}
	
	public void StopMove()
	{

		if (!(CWGame.m_ShipManager))
        {
            return;
        }

		Vector3 vTarget = m_gHero.transform.position;
		// The hero position is cast to int, so the fractional part is dropped even though the
		// native call takes floats.
		CBClientStop(CWGame.m_ShipManager.m_nClientID,(int)vTarget.x,(int)vTarget.z);
		m_fStarttime = 0;
		m_fvDir = Vector3.zero;
		float fSpeed = CWGame.m_ShipManager.GetSpeed();
		// A zero direction with the ship's own speed tells the transform to stop steering while
		// keeping the current speed value.
		m_ShipTransform.SetDir(Vector3.zero,fSpeed);
		m_bMoving = false;
	}
	
	IEnumerator MoveCoroutine()
	{
		while (!m_bCloseGame) 
		{
			
			// In single mode nothing is sent, and each pass waits 0.2 seconds plus the shared 0.5
			// seconds.
			if( IsSingleMode() )
			{
				yield return new WaitForSeconds( 0.2f );
			}
			else if (!GameValues.g_bGamePause && ShipMainUI.GetGameType() == ShipMainUI.GAMETYPE.WAR && m_bReady && m_gHero != null) 
			{
				float fCheckValue = 60.0f;
				if(CWPvpManager.GetInstance.IsPVPMap())
				{
					// PVP maps report more finely: position after more than 8 units of travel and
					// heading after more than 3 degrees, against 16 units and 60 degrees
					// elsewhere.
					fCheckValue = 3f;
					float fTemp = Vector3.Distance(m_vPos,m_gHero.transform.position);
					if(fTemp > 8)
					{
						m_vPos = m_gHero.transform.position;
						CBCheckPosition(m_vPos.x,m_vPos.z);
					}
				}
				else
				{
					float fTemp = Vector3.Distance(m_vPos,m_gHero.transform.position);
					if(fTemp > 16)
					{
						m_vPos = m_gHero.transform.position;
						CBCheckPosition(m_vPos.x,m_vPos.z);
					}
				}
				
				
				float fDir = m_gHero.transform.eulerAngles.y;
				// For example, on a normal map with a last sent yaw of 10 and a hero yaw of 75,
				// the difference of 65 exceeds 60, so 75 is sent and stored.
				if(Mathf.Abs(m_fDir - fDir) > fCheckValue)
				{
					m_fDir = fDir;
					CBClientDir(m_fDir);
				}
				
			}
			yield return new WaitForSeconds (0.5f);
		}
	}
	#endregion
}
