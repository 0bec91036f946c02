/*
 * Drives a trigger sequence. Init instantiates every prefab in m_gLoadPrefab and keeps the copies,
 * which Close destroys. Each Run retries the search for the start-tag object near the ship
 * manager; once the object is found, Begin moves the ship manager there, deactivates it and
 * activates the start trigger.
 */
using UnityEngine;
using CyraLio;
using System.Collections.Generic;

public class CWTriggerMain : CWBehaviour {

	public string m_szStartTag;

	List<GameObject> m_gPrefabList;

	public GameObject m_gStartTriiger;

	public GameObject[] m_gLoadPrefab;

    public GameObject m_gLandingActor;

	bool m_bFinded;

	GameObject m_gStage;

	protected override void Close() {
		m_gStage = null;
		foreach ( GameObject g in m_gPrefabList ) {
			if ( g != null )
				Object.Destroy(g);
		}
		base.Close();
	}

	protected override void Init() {
		m_gPrefabList = new List<GameObject> ();
		foreach ( GameObject g in m_gLoadPrefab ) {
			GameObject n = Object.Instantiate(g) as GameObject;
			m_gPrefabList.Add (n);
		}

		m_bFinded = false;
		base.Init();

	}

	private bool FindStage ()
	{
		m_gStage = CWLib.FindObject(m_szStartTag, CWGame.m_ShipManager.transform.position);
		if ( m_gStage == null )
			return false;

		return true;
	}

	private void Begin ()
	{
		CWGame.m_ShipManager.SetPostion(m_gStage.transform.position);
		CWGame.m_ShipManager.gameObject.SetActive(false);
		
		m_gStartTriiger.SetActive(true);

	}
	
	public override void Run () {
		// m_bFinded stays true after the first success, so Begin runs only once per Init.
		if ( m_bFinded == false ) {
			m_bFinded = FindStage();

			if ( m_bFinded == true )
				Begin();
		}

		base.Run();
	}
}
