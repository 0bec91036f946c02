/*
 * Lets the player pick another user to follow and shows that user's name and distance. A static
 * instance set in Awake backs the static entry points, so Awake must run before they are called.
 * While following, a coroutine reads the target's position from native code once a second, passes
 * nonzero positions to CWWarGame and requests the target again.
 */
using UnityEngine;
using System.Collections;
using CyraLio;
using CWGameProtocol;
using System.Runtime.InteropServices;

public class CWUserSlot : CWBehaviour {
	enum TYPE {
		NONE,
		FOLLOW,
	}
	public UISprite m_gSprite;
	public UILabel m_kUserName;
	public UILabel m_kDist;
	public GameObject m_gPvpText;
	public GameObject m_gUserList;
	public GameObject m_gRankObject;
	public GameObject m_gFollowObject;
	private TYPE m_nType = TYPE.NONE;
	private static bool g_bAlarm = false;
	public static Vector3 m_vUserPos;
	private static CWUserSlot m_kThis;
	public static int m_nUserID = 0;
	[DllImport("CWExport")]
	private static extern void CBAskFollowUser(int nUserID);
	[DllImport("CWExport")]
	private static extern void CBAskFollowUserData(ref Vector3 vPos);

	public static void SetDist(int nDist) {
		m_kThis.m_kDist.text = nDist.ToString();
	}

	public static void BeginAlarm() {
	}

	/// <summary>
	/// Each pass reads data requested in the previous pass or by SubSelectFollow; a zero position,
	/// as set on selection, is skipped.
	/// </summary>
	IEnumerator RunFuction () {
		while(true) {
			CBAskFollowUserData(ref m_vUserPos);
			if(m_vUserPos != Vector3.zero) {
				CWWarGame.FollowTargetUser(m_vUserPos);
			}
			
			yield return new WaitForSeconds(1.0f);
			CBAskFollowUser(m_nUserID);
		}		
	}

	// Use this for initialization
	void Awake () {
		m_kThis = this;
	}

	void Start() {
		StopFollow();
	}

	public static void SelectFollow(int nID, string szUserName) {
		m_kThis.SubSelectFollow(nID, szUserName);
	}


	public void SubSelectFollow(int nID, string szUserName) {
		m_vUserPos = Vector3.zero;
		m_nType = TYPE.FOLLOW;
		m_nUserID = nID;
		CBAskFollowUser(m_nUserID);
		
		// Names longer than five characters are cut to five, so abcdefg shows as abcde.
		if(szUserName.Length > 5) {
			m_kUserName.text = szUserName.Substring(0, 5);
		} else {
			m_kUserName.text = szUserName;
		}
		UpdateData();

		m_gFollowObject.SetActive(true);
		m_gRankObject.SetActive(false);

		CWWarGame.m_nMoveType = 0;
		StartCoroutine("RunFuction");
	}

	public static void StopFollow() {
		m_kThis.SubStopFollow();
	}
	
	public void SubStopFollow() {
		m_gFollowObject.SetActive(false);
		m_gRankObject.SetActive(true);
		m_nType = TYPE.NONE;

		CWWarGame.FollowCancel();
		StopCoroutine("RunFuction");
		UpdateData();
	}

	/// <summary>
	/// Restarts the follow coroutine when the object is initialised again while still following.
	/// </summary>
	protected override void Init ()
	{
		if(TYPE.FOLLOW == m_nType) {
			StartCoroutine("RunFuction");
		}
		
		base.Init ();
	}

	protected override void Close()
	{
		StopFollow();
		base.Close ();
	}

	/// <summary>
	/// Sets the colour and shown labels by mode: following shows the name and distance, otherwise
	/// the PvP text is shown.
	/// </summary>
	void UpdateData() {
		if(TYPE.NONE == m_nType) {
			m_gSprite.color = new Color(225f/255, 251f/255, 117f/255);
			m_kUserName.gameObject.SetActive(false);
			m_kDist.gameObject.SetActive(false);
			m_gPvpText.SetActive(true);
		} else if(TYPE.FOLLOW == m_nType) {
			m_gSprite.color = new Color(177f/255, 193f/255, 251f/255);
			m_kUserName.gameObject.SetActive(true);
			m_kDist.gameObject.SetActive(true);
			m_gPvpText.SetActive(false);
		}
	}

	/// <summary>
	/// A click opens the user list when idle and stops following otherwise.
	/// </summary>
	public void CWClick() {
		if(TYPE.NONE == m_nType) {
			m_gUserList.SetActive(true);
		} else if(TYPE.FOLLOW == m_nType) {
			StopFollow();
		}
		
	}
}
