/*
 * Lobby scene controller. Init loads the world and starts the lobby music, but only if the world
 * manager exists. OnceRun schedules the fade object for destruction two seconds later. Each Run
 * shows the start button and hides the loading indicator once the client manager reports a
 * connection, then spawns the path prefab at the hero on the first call. It also updates a running
 * average of frame time in GameValues.g_fGameDeltaTime. Close destroys the spawned path.
 */
using UnityEngine;
using CyraLio;

public class CWLobby : CWBehaviour
{
	public GameObject m_gButtern = null;
	public GameObject m_gPathPrefab = null;
	public GameObject m_gLoading = null;
	public GameObject m_gFadeinout = null;
	private GameObject m_gPath = null;
	private int m_TotalCnt;
	private float m_fTotaltime;
	private CWTimer m_Timer = new CWTimer();

	//---------------------------------------------------------------                                   
	protected override void Init()
	{
		if (CWSingleton<CWWorldmanager>.GetInstance == null)
		{
			return;
		}

		CWSingleton<CWWorldmanager>.GetInstance.LoadWorld();
		CWSingleton<CWBgmManager>.GetInstance.PlayLobby();
	}
	//---------------------------------------------------------------                                   
	public override bool OnceRun()
	{
		Destroy(m_gFadeinout, 2.0f);
		return base.OnceRun();
	}
	//---------------------------------------------------------------                                   
	protected override void Close()
	{
		Destroy(m_gPath);
	}
	//---------------------------------------------------------------                                   
	void LoadPath()
	{
		// Only one path instance is ever created; later calls return here.
		if (m_gPath != null)
		{
			return;
		}

		m_gPath = Instantiate(m_gPathPrefab) as GameObject;
		if (m_gPath != null)
		{
			m_gPath.transform.position = CWGame.g_gHero.transform.position;
			CWPath csPath = m_gPath.GetComponent<CWPath>();
			if (csPath != null)
			{
				csPath.m_gActor = CWGame.g_gHero;
			}
			m_Timer.Begin(6.0f);
			// The button is hidden once here, but Run re-shows it on every frame where the client
			// manager reports a connection.
			m_gButtern.SetActive(false);
		}
	}
	//----------------------------------------------------------------
	void CalDeltime()
	{
		// Average of all frame times since start: frames of 0.016, 0.017 and 0.018 s give 0.051 /
		// 3 = 0.017 s.
		m_fTotaltime += Time.deltaTime;
		++m_TotalCnt;
		GameValues.g_fGameDeltaTime = m_fTotaltime / m_TotalCnt;
	}
	//---------------------------------------------------------------                                    
	public override void Run()
	{
		if (CWSingleton<CWClientManager>.GetInstance != null)
		{
			if (CWSingleton<CWClientManager>.GetInstance.m_bConnectFlag)
			{
				m_gButtern.SetActive(true);
				m_gLoading.SetActive(false);	
			}
		}

		LoadPath();
		CalDeltime();
		base.Run();
	}

}
