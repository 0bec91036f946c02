/*
 * Runs a timed practice map. Confirming the popup opened by OnBttClick calls Begin, which closes
 * the world, swaps the client ID for 0, loads a random ship and the practice map, backs up native
 * data and starts RunGame. RunGame refreshes the timer and kill labels every frame until HP
 * reaches zero, time runs out or every enemy is killed, and then offers ReStart or EndTask.
 * EndTask restores the ID, the native data, the world and the saved ship. The static g_bFlag marks
 * a running practice, so Init on a new instance resumes RunGame.
 */
using UnityEngine;
using System.Collections;
using CyraLio;
using System.Runtime.InteropServices;

public class CWTutoMap : CWBehaviour {

	/// <summary>
	/// Holds the real client ID while practice runs under ID 0; EndTask puts it back.
	/// </summary>
	private int m_nID;
	private bool m_bRunGame;

    public GameObject m_gUI;
	public static bool g_bFlag = false;

	[DllImport("CWExport")]
	private static extern void CBSetID(int nID);

	[DllImport("CWExport")]
	private static extern void CBBackupData();
	
	[DllImport("CWExport")]
	private static extern void CBReStoreData();

	public float m_fLifetime = 60.0f;

	private float m_fStartTime;

	public UILabel m_kKillinfo;
	public UILabel m_kTimelabel;

	public CWTipMessage m_kTipMessage;
    


	void Begin ()
	{
		CWSingleton<CWClientManager>.GetInstance.WorldClose();

		g_bFlag = true;

		// Must be read before the ID is overwritten with 0 two lines below.
		m_nID = CWGame.m_ShipManager.m_nClientID;
		CBSetID(0);
		CWGame.m_ShipManager.m_nClientID = 0;

		// The upper bound of the integer Random.Range is exclusive, so this picks Store8.pck to
		// Store11.pck.
		int nkind = Random.Range(8, 12);
		string szname = string.Format("Store{0}.pck", nkind);
		CWGame.m_ShipManager.LoadGamefile(szname);
		CWGame.m_ShipManager.Reset ();

		szname = string.Format("practice");
		CWSingleton<CWWorldmanager>.GetInstance.LoadTutoMap (szname, 256, 0.5f);

		m_bRunGame = true;
        m_gUI.SetActive(true);


		GameValues.g_nKillEnemy = 0;
		m_fStartTime = Time.time;
		// Paired with CBReStoreData in EndTask, which runs after the real ID is set again.
		CBBackupData ();

		// Started by name, so the StopAllCoroutines calls in EndTask and ReStart can stop it.
		StartCoroutine ( "RunGame" );

        ShipMainUI.BackFadeIn();
	}

	void EndTask ()
	{
		m_bRunGame = false;
		g_bFlag = false;

		StopAllCoroutines();
		CWSingleton<CWWorldmanager>.GetInstance.LoadWorld ();

		CWGame.m_ShipManager.m_nClientID = m_nID;
		CBSetID(m_nID);
		

	
		CBReStoreData ();

		// For ID 42 this gives "<persistentDataPath>/42_Shipdata.pck"; if that load fails,
		// Store1.pck is loaded instead.
		string szfile = string.Format ("{0}_Shipdata.pck", m_nID);
		string szpath = string.Format("{0}/{1}", Application.persistentDataPath, szfile);
		if ( CWGame.m_ShipManager.LoadExShipFile (szpath) == false ) {
			CWGame.m_ShipManager.LoadGamefile ("Store1.pck");
			Debug.LogError("??");
		}


		

		ShipMainUI.ShowGame (ShipMainUI.GAMETYPE.WAIT);

		m_gUI.SetActive(false);


	}

	void Closepopup ()
	{
	}

	public void OnBttClick ()
	{
        // While a practice runs, the button asks to end it; otherwise it asks to start one.
        if ( m_bRunGame ) {            
            CWSingleton<CWPopupManager>.GetInstance.MessageBox("EndTutoMessage", EndTask);
        } else {
            CWSingleton<CWPopupManager>.GetInstance.MessageBoxOK("popupTutoMessage", "popupTutoMessage2", "OK", "Cancel", Begin, Closepopup);
		}
	}


	void ReStart () {
		g_bFlag = true;

		// Picks Store15.pck to Store21.pck, a different range from Begin's.
		int nkind = Random.Range(15, 22);
		string szname = string.Format("Store{0}.pck", nkind);
		CWGame.m_ShipManager.LoadGamefile(szname);
		CWGame.m_ShipManager.Reset ();

		szname = string.Format("practice");
		CWSingleton<CWWorldmanager>.GetInstance.LoadTutoMap (szname, 256, 0.5f);

		m_bRunGame = true;

		m_gUI.SetActive(true);

		GameValues.g_nKillEnemy = 0;
		m_fStartTime = Time.time;

		// Stopping first guarantees that only one RunGame loop updates the labels.
		StopAllCoroutines();
		StartCoroutine ( "RunGame" );

        ShipMainUI.BackFadeIn();
	}

	IEnumerator RunGame () {
        m_kTipMessage.gameObject.SetActive(true);
		while ( true ) {

			// Checks run in order HP, time, kills. Each one opens a popup and breaks, which ends
			// the loop until the popup's buttons call ReStart or EndTask.
			if ( CWGame.m_ShipManager.GetHP() <= 0 ) {
				CWSingleton<CWPopupManager>.GetInstance.MessageBoxOK("EndTutoMessage", "EndTutoMessageTimeout2", "ExpRestart", "Expclose", ReStart, EndTask);
				break;
			}
			
			// Seconds left: with a lifetime of 60 and 12.7 s elapsed this is 47.3, shown as "47"
			// after the int cast.
			float fcheck = m_fLifetime - (Time.time - m_fStartTime);
            
			if ( fcheck <= 0.0f ) {
				CWSingleton<CWPopupManager>.GetInstance.MessageBoxOK("EndTutoMessageTimeout", "EndTutoMessageTimeout2", "ExpRestart", "Expclose", ReStart, EndTask);
				break;
			}

			// The kills > 0 test keeps a map whose enemy count is 0 from counting as a success
			// straight away.
			if ( GameValues.g_nKillEnemy > 0 && GameValues.g_nKillEnemy == GameValues.g_nEnemyCount ) {
				CWSingleton<CWPopupManager>.GetInstance.MessageBoxOK("EndTutoSuccess", "EndTutoMessageTimeout2", "ExpRestart", "Expclose", ReStart, EndTask);
				break;
			}

			int nTime = (int)(fcheck);

			m_kTimelabel.text = nTime.ToString();
			m_kKillinfo.text = string.Format("{0}/{1}", GameValues.g_nKillEnemy, GameValues.g_nEnemyCount);

			yield return null;
		}
	}

    public GameObject[] m_gBtt;
    public GameObject m_gWorldbtt;

	public void Closetuto()
	{
        Destroy(gameObject);
        Destroy(m_gBtt[0]);
        Destroy(m_gBtt[1]);
	}

	protected override void Init()
	{
        // At level 6 and above the practice UI is removed and the world button shifts to x 544;
        // below that it sits at 590 and the practice buttons are shown.
        if (CWGame.GetLevel() >= 6)
        {
            m_gWorldbtt.transform.localPosition = new Vector3(544, -62, 0);
            Destroy(gameObject);
            Destroy(m_gBtt[0]);
            Destroy(m_gBtt[1]);
            return;
        }



        m_gWorldbtt.transform.localPosition = new Vector3(590, -62, 0);
        m_gBtt[0].SetActive(true);
        m_gBtt[1].SetActive(true);

        // If a practice begun earlier is still flagged, the timer loop resumes without calling
        // Begin again.
        if (g_bFlag == true)
        {
            StartCoroutine("RunGame");
        }

		base.Init();
	}

}
