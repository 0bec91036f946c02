/*
 * Keeps an on-screen chat log that is fed by the native "CWExport" library. Start hands that
 * library pointers to two managed callbacks. Incoming text is formatted by message type, localized
 * through CWLocalization and appended to a capped list of timed entries. After the game starts,
 * Update builds the label rows once, then a 0.2-second coroutine expires old entries and repaints.
 * Display maps the newest entries onto those rows, shifted by the slider.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;

public class CWChattWindow : CWSingleton< CWChattWindow > {

	private const int MAXLISTTEXT = 100;
	private const int MAXCOUNT = 5;

	public UILabel m_gLabel;
	/// <summary>
	/// Number of rows Display tries to fill; rows beyond the cloned labels are skipped.
	/// </summary>
	private int m_nCount = MAXCOUNT;
	public float m_fLifeTime = 30.0f;
	List< UILabel > m_gLists = new List< UILabel >();

	//	메시지
	struct MessageData
	{
		public string szText;
		public float m_fStartTime;
		public float m_fLifeTime;
		public Color  m_kColor;                  // 메시지의 색상
	}

	List< MessageData > m_kMessageData = new List< MessageData >();

	public delegate void CallBack_ChattMessageBox( [MarshalAs(UnmanagedType.LPStr)] [In] string szMessage );
	/// <summary>
	/// Static so the delegate stays referenced, and not garbage-collected, while native code holds
	/// its function pointer.
	/// </summary>
	private static CallBack_ChattMessageBox cbfuc_ChattMessageBox;
	private static System.IntPtr cbfucPtrChattMessageBox;

	[ DllImport ( "CWExport" ) ]
	extern static void CBChattMessageBoxPtr ( System.IntPtr pCallBack );
	
	//	채팅 메시지
	public delegate void CallBack_ChattMessage( int nType, [MarshalAs(UnmanagedType.LPStr)] [In] string szMessage );
	private static CallBack_ChattMessage cbfuc_ChattMessage;
	private static System.IntPtr cbfucPtrChattMessage;

	[ DllImport ( "CWExport" ) ]
	extern static void CBChattMessagePtr ( System.IntPtr pCallBack );

	public GameObject m_gWindow;
	public GameObject m_gBackGround;
	public Vector3 m_vStage;
	public Vector3 m_vWar;
	public Vector3 m_vEdit;

	public UISlider m_kSlider;

	bool m_bOnce = false;

	public void Hide()
	{
		m_gWindow.SetActive( false );
	}

	public void ShowEdit()
	{
		m_gWindow.SetActive( true );
		m_gBackGround.SetActive( false );
		this.transform.localPosition = m_vEdit;
		Display();
	}

	public void ShowWar()
	{
		m_gWindow.SetActive( true );
		m_gBackGround.SetActive( false );
		this.transform.localPosition = m_vWar;
		Display();
	}

	public void ShowState()
	{
		m_gBackGround.SetActive( true );
		m_gWindow.SetActive( true );
		this.transform.localPosition = m_vStage;		
		Display();
	}

	void CloseGame()
	{
		CWGame.Quit();
	}

	void Display()
	{
		for( int i = 0; i < m_gLists.Count; ++i)
			m_gLists[i].text = string.Empty;

		int nCount = m_kMessageData.Count;
		// Scroll offset in entries: with 20 messages and the slider at 0.5, nST is 15 and nOffST
		// is 7.5. The int cast below makes that 7, so the bottom row shows index 12.
		float nST = (float)( nCount - 5 );
		float nOffST = nST * m_kSlider.value;
		if( nCount <= 5 )
			nOffST = 0;

		int nLIndex = 0;
		int nLines = 0;
		for( int i = 0; i < m_nCount; ++i )
		{
			// Row 4 is the lowest clone, so the newest visible entry lands at the bottom and older
			// ones fill upward.
			nLines = (int)(MAXCOUNT - 1 - i);
			nLIndex = nCount - 1 - i - (int)nOffST;
			// With fewer messages than rows (say 3), only rows 4, 3 and 2 get text; the rest stay
			// cleared.
			if( nLIndex < 0 )
				break;

			if( nLIndex >= m_kMessageData.Count )
				continue;

			if( nLines >= m_gLists.Count )
				continue;

			m_gLists[ nLines ].text = m_kMessageData[ nLIndex ].szText;
			m_gLists[ nLines ].color = m_kMessageData[ nLIndex ].m_kColor;
		}
	}

	/// <summary>
	/// Removes at most one entry per call, so expired messages drain one per coroutine tick.
	/// </summary>
	void RemoveText()
	{
		if( m_kMessageData.Count > MAXLISTTEXT )
		{
			m_kMessageData.RemoveAt( m_kMessageData.Count - 1 );

			//	화면 재출력
			Display();

			return;
		}

		// Scans from the oldest entry, so the first expired message found is removed.
		for( int i = 0, nCount = m_kMessageData.Count; i < nCount; ++i )
		{
			float fLifeTime = Time.time - m_kMessageData[i].m_fStartTime;
			if( fLifeTime > m_kMessageData[i].m_fLifeTime )
			{
				m_kMessageData.RemoveAt( i );

				//	화면 재출력
				Display();

				return;
			}
		}
	}

	void AddString( string szMsg, Color kColor, float fTime = 30.0f )
	{
		MessageData kData;
		kData = new MessageData();
		kData.m_fStartTime = Time.time;
		kData.m_fLifeTime = fTime;
		kData.szText = szMsg;
		kData.m_kColor = kColor;
		m_kMessageData.Add( kData );

		// Once the list reaches 100 the oldest entry is dropped, so at most 99 remain after an
		// add.
		if( m_kMessageData.Count >= MAXLISTTEXT )
			m_kMessageData.RemoveAt( 0 );
	}

	public string GetString( string szKey )
	{
		if( szKey == null )
			return string.Empty;

		if( szKey.Length < 1 )
			return string.Empty;

		string kText = string.Empty;
		// Each '/'-separated key is localized and the pieces are joined with no separator. If "A"
		// translates to "X" and "B" has no entry, "A/B" becomes "XB".
		string[] kString = szKey.Split( '/' );
		if( kString.Length == 1 )
		{
			kText = szKey;
			string szString = CWLocalization.GetString( kText );
			if( szString.Length == 0 )
				return szKey;

			return szString;
		}

		for( int i = 0; i < kString.Length; ++i )
		{
			string kValue = CWLocalization.GetString( kString[ i ] );
			if( kValue.Length == 0 )
			{
				kText += kString[ i ];
			}
			else
			{
				kText += kValue;
			}
		}

		return kText;
	}

	public void MessageText( string szText, Color kColor, float fTime = 30.0f )
	{
		string szMessage = GetString( szText );
		AddString( szMessage, kColor, fTime );
        Display();
	}

	public void ChattMessageBoxFuc( string szMessage )
	{
		CWGame.MessageBox( szMessage, Color.yellow, 0.0f );
	}

	public void ChattMessageFuc( int nType, string szMessage )
	{
		if( szMessage == null )
			return;

		//	유저메시지
		if( nType == 0 )
		{
			// Splits only at the first colon: "Tom:hi:there" gives "Tom" as the sender and
			// "hi:there" as the body.
			string[] kMsg = szMessage.Split( new char[] { ':' }, 2 );
			if( kMsg.Length > 1 )
			{
				// The bracketed hex codes recolour the sender and the body inside the label text.
				string szUserMessage = string.Format( "[00ffff]{0}...:[ffffff]{1}", kMsg[0], kMsg[1] );
				AddString( szUserMessage, Color.white, 600.0f );
			}
			else
			{
				AddString( szMessage, Color.white, 600.0f );
			}
		}
		//	관리자 메시지
		else if( nType == 1 )
		{
			string[] kMsg = szMessage.Split( '|' );
			if( kMsg.Length >= 1 )
			{
				string szData = string.Empty;
				// The first '|' segment is kept verbatim; every later segment is localized and
				// appended.
				for( int i = 0; i < kMsg.Length; ++i )
				{
					if( i > 0 )
					{
						string szText = GetString( kMsg[ i ] );
						szData += szText;
					}
					else
					{
						szData = kMsg[ i ];
					}
				}

				AddString( szData, Color.cyan, 40.0f );
			}
			else
			{
				AddString( szMessage, Color.yellow, 40.0f );
			}
		}
		else if( nType == 2 )
		{
			ShipMainUI.MessageTitleShow( "전투시작" );

			string szTemp = GetString( "PVPAlram" );
			string szText = string.Format( szTemp, szMessage );
			AddString( szText, Color.white, 30.0f );
		}
		else if( nType == 3 )
		{
			string[] kMsg = szMessage.Split( '|' );
			// Expects "key|a|b": the localized key is a format string filled with the two
			// arguments. Shorter messages are ignored.
			if( kMsg.Length >= 3 )
			{
				string szTemp = GetString( kMsg[0] );

				string szString = string.Format( szTemp, kMsg[1], kMsg[2] );
				AddString( szString, Color.cyan, 40.0f );
			}
		}
		else if( nType == 4 )
		{
			// The popup's callback quits the game.
			CWSingleton<CWPopupManager>.GetInstance.MessageBox( "중복 접속", CloseGame );
		}

		Display();
	}

	IEnumerator RunCoroutine()
	{
		// Runs until stopped; OnEnable restarts it when the object is enabled again.
		while( true )
		{
			RemoveText();
			Display();

			yield return new WaitForSeconds( 0.2f );
		}
	}

	void OnEnable()
	{
		if( GameValues.g_bGameOver == true )
			return;

		if( CWGame.g_bGameStart == false )
			return;

		//	처음 들어 갈대 제일 아래로 내려놓아라
		m_kSlider.value = 0.0f;
		// Stops any running loop first so that only one polling coroutine exists.
		StopAllCoroutines();
		StartCoroutine( "RunCoroutine" );
	}

	void StartFuc()
	{
		Vector3 vPos = m_gLabel.gameObject.transform.localPosition;
		for( int i = 0; i < MAXCOUNT; ++i )
		{
			UILabel clone;
			clone = GameObject.Instantiate( m_gLabel ) as UILabel;
			// Each clone sits 30 units below the previous one, starting one step under the
			// template label.
			vPos.y -= 30;
			clone.transform.parent = m_gWindow.transform;
			clone.gameObject.transform.localPosition = vPos;
			clone.gameObject.transform.localScale = new Vector3( 1, 1, 1 );
			m_gLists.Add( clone );
		}

		//	비활성화 하고
		m_gWindow.SetActive( false );
		m_kSlider.value = 0;
		ShowState();

        StartCoroutine("RunCoroutine");
	}

	void Update()
	{
		if( GameValues.g_bGameOver == true )
			return;

		if( CWGame.g_bGameStart == false )
			return;

		// Ensures the rows are cloned and the coroutine started only once, on the first frame
		// after the game starts.
		if( m_bOnce == true )
			return;

		m_bOnce = true;
		StartFuc();
	}

	void Start()
	{
		cbfuc_ChattMessage = new CallBack_ChattMessage( ChattMessageFuc );
		cbfucPtrChattMessage = Marshal.GetFunctionPointerForDelegate( cbfuc_ChattMessage );
		// Native code can call ChattMessageFuc only after this registration.
		CBChattMessagePtr( cbfucPtrChattMessage );

		cbfuc_ChattMessageBox = new CallBack_ChattMessageBox( ChattMessageBoxFuc );
		cbfucPtrChattMessageBox = Marshal.GetFunctionPointerForDelegate( cbfuc_ChattMessageBox );
		CBChattMessageBoxPtr( cbfucPtrChattMessageBox );
	}
}
