/*
 * Turns touch drags into ship movement through an on-screen stick. The stick's centre in screen
 * space is captured on Init and on each press. A drag gives a unit direction, which is rotated by
 * the ship's heading and sent to the client manager. The bar is drawn at most m_fRadius from the
 * centre and eases back after release.
 */
using UnityEngine;
using CyraLio;
using System;

public class CWUIJoystick : CWBehaviour {
	public float m_fRadius = 100.0f;
	public float m_fSpeed = 2.0f;
	public GameObject m_gJoyBar;
	private Vector2 m_v2Center;
	public Vector2 m_vDir;
	private float m_fDist;
	private bool m_bPressed = false;	
	private bool m_bStartMove = false;	
	protected override void Init()
	{
		if(null == UICamera.currentCamera) {
			return;
		}
		m_gJoyBar.transform.localPosition = Vector3.zero;
		m_v2Center = UICamera.currentCamera.WorldToScreenPoint(m_gJoyBar.transform.position);
		m_vDir = Vector2.zero;
		base.Init ();
	}

	public override void Run ()
	{
		if(false == m_bPressed) {
			m_gJoyBar.transform.localPosition = Vector3.Lerp(m_gJoyBar.transform.localPosition, Vector3.zero, Time.deltaTime*m_fSpeed);		
			m_vDir = Vector2.zero;
		}
		base.Run ();
	}

	void OnRelease ()
	{
	}

	public void OnPress(bool pressed) {
		// Presses and drags are ignored entirely while CWAboid.g_bAvoidflag is set.
		if(CWAboid.g_bAvoidflag) {
			return;
		}
		m_bPressed = pressed;
		m_fDist = 0;		
		if(pressed) {	
			CWRecordPlay.RecordAddData(CWRecordPlay.FUCTIONTYPE.JOYONPRESS, Vector3.zero);
			m_bStartMove = true;
			m_gJoyBar.transform.localPosition = Vector3.zero;
			m_v2Center = UICamera.currentCamera.WorldToScreenPoint(m_gJoyBar.transform.position);	
		} else {	
			m_gJoyBar.transform.localPosition = Vector3.Lerp(m_gJoyBar.transform.localPosition, Vector3.zero, Time.deltaTime*m_fSpeed);		
			m_vDir = Vector2.zero;
			CWClientManager.GetInstance.StopMove();
			
		}
	}

	public void StartMove(Vector2 vDir, float fdelta = 1) {
		// The stick's x and y become world x and z, so after rotation, pushing up moves along the
		// ship's forward axis.
		Vector3 dir = new Vector3(vDir.x, 0, vDir.y);
		Quaternion r = CWGame.m_ShipManager.gameObject.transform.rotation;
		Vector3 vDirPos = r * dir;

		CWClientManager.GetInstance.StartMove(vDirPos, CWGame.m_ShipManager.GetSpeed()*fdelta);
	}

	public void OnDragFuction(Vector2 vPos) {
		if(CWAboid.g_bAvoidflag) {
			return;
		}
		CWRecordPlay.RecordAddData(CWRecordPlay.FUCTIONTYPE.JOYONDRAG, vPos);
		// With radius 100 and a touch 150 px right of centre, fdist is clamped to 100, d becomes
		// (1,0) and the bar sits at (100,0); movement speed does not depend on this distance.
		Vector2 d = vPos - m_v2Center;
			float fdist = Vector3.Distance(d, Vector2.zero);
			if(fdist > m_fRadius) {
				fdist = m_fRadius;
			}
			d.Normalize();
			
			StartMove(d);

			m_gJoyBar.transform.localPosition = fdist*d;
			m_vDir = d;
			m_fDist = fdist;
	}


	public void OnDrag(Vector2 delta) {
		Vector2 vPos = UICamera.lastTouchPosition;
		OnDragFuction(vPos);
	}

	public void OnStop()
	{
		OnPress(false);
	}

	
}
