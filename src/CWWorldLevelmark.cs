/*
 * Every three seconds, finds the parent CWMap and writes the localised area group name for its
 * level into this object's TextMesh; without a parent map, the text stays unchanged.
 */
using UnityEngine;
using System.Collections;
using CyraLio;

public class CWWorldLevelmark : CWBehaviour {
	TextMesh m_TextMesh;
	void CalLevel() {
		CWMap map =  gameObject.GetComponentInParent<CWMap>();
		if(null != map) {
			string szName = CWGame.GetGroupNameArea(map.m_kMapData.m_nLevel);
			m_TextMesh.text = CWLocalization.GetString(szName);
		}
	}

	protected override void Init ()
	{
		m_TextMesh = GetComponent<TextMesh>();
		StartCoroutine("RunCoroutine");
		
		base.Init ();
	}
	
	void RunFuction() {
		CalLevel();
	}
	
	IEnumerator RunCoroutine ()
	{
		while(true) {
			RunFuction();
			yield return new WaitForSeconds(3.0f);
		}
	}	

	protected override void Close ()
	{
		base.Close ();
	}

}
