/*
 * Turns horizontal drags on this panel into yaw of the ship manager's transform, and passes clicks
 * to the game with the touch position. A press sets the reference point, each drag measures x
 * movement since the last event, and release clears it.
 */
using UnityEngine;
using CyraLio;

//运动控制面板
public class CWCtrlPanel : CWBehaviour
{
	Vector3 m_vStart;
	float m_fDist;
	Vector2 m_vMousePos = Vector2.zero;
	public float m_fRadius = 100f;
	public float m_fSpeed = 2f;
	public float m_fMaxAngle = 90f;

	public float GetAngle()
	{
		// Not clamped: with radius 100 and max angle 90, a 50-pixel step gives 45, and a 150-pixel
		// step gives 135.
		float fRadio = m_fDist/m_fRadius;
		float fAngle = m_fMaxAngle * fRadio;
		return fAngle;
	}
	
	protected override void Init()
	{
		if( UICamera.currentCamera == null )
		{
			return;
		}

		base.Init();
	}

	public override void Run()
	{
		base.Run();
	}

	void OnRelease()
	{
		m_fDist = 0f;
	}

	public void OnClick()
	{
		CWWarGame.ClickFuction( (Vector3)UICamera.currentTouch.pos );
	}
	
	public void OnPress( bool pressed )
	{
		if( pressed )
		{
			m_vMousePos.x = UICamera.lastTouchPosition.x - Screen.width / 2;
			m_vMousePos.y = UICamera.lastTouchPosition.y - Screen.height / 2;

			m_vStart = m_vMousePos;
			m_fDist = 0f;
		}else
		{
			m_fDist = 0f;
		}

	}
	
	public void OnDrag(Vector2 delta)
	{
		m_vMousePos.x = UICamera.lastTouchPosition.x - Screen.width / 2;
		m_vMousePos.y = UICamera.lastTouchPosition.y - Screen.height / 2;

		// Only the x difference since the previous drag event counts, because the start point is
		// moved on the next line.
		m_fDist = m_vMousePos.x - m_vStart.x;
		m_vStart = m_vMousePos;
		
		float fSpeed = GetAngle();
		
		Transform ctTransform = CWGame.m_ShipManager.transform;
		
		Vector3 v3Angle = ctTransform.localEulerAngles;
		// Turn per event is angle × speed × game delta time, for example 45 × 2 × 0.02 = 1.8
		// degrees.
		v3Angle.y += fSpeed * m_fSpeed * GameValues.g_fGameDeltaTime;
		ctTransform.localEulerAngles = v3Angle;

	}
}
