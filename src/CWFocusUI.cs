/*
 * Drives an aiming cursor in a 1280x720 virtual UI space centred on the origin, and mirrors its
 * position in screen pixels into GameValues.g_vFocus. SetMove and SetFocus move the cursor to a
 * screen point and start a wait timer. When the timer ends, Update returns the cursor to
 * m_vCenter. RunFuction probes around g_vFocus for a mesh ahead of the ship and stores it in
 * m_gTarget, and a coroutine started in OnEnable shows that result on the first cursor every 0.1
 * s.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic; 

public class CWFocusUI : CWSingleton<CWFocusUI> {

	public GameObject[] m_gCursor;
	public GameObject m_gTarget;

	public float m_fSpeed = 3.0f;
	public Vector3 m_vCenter;

	private Vector3 m_vCenterMousePos;
	private Vector3 m_vMovePos;

	public float m_fWaitTime = 3f;
	private CWTimer m_Timer = new CWTimer();

	public void SelectCursor(int nType)
	{
		for(int i = 0; i < m_gCursor.Length; i++)
		{
			m_gCursor[i].SetActive(false);
		}

		// nType must be a valid index into m_gCursor; every cursor is hidden first so that only
		// this one stays visible.
		m_gCursor[nType].SetActive(true);

		ResetPostion();
	}

	void ResetPostion()
	{
		SetPos(m_vCenter);
		m_vCenterMousePos = GameValues.g_vFocus;
	}

	void SetPos(Vector3 v)
	{
		m_vMovePos = v;
		// Maps virtual coordinates to screen pixels: with Screen.width 1920, v.x 0 gives
		// (0+640)*1920/1280 = 960, the screen centre.
		GameValues.g_vFocus.x = (m_vMovePos.x + 640) * Screen.width / 1280;
		GameValues.g_vFocus.y = (m_vMovePos.y + 360) * Screen.height / 720;
	}

	void SetFocus(Vector3 vPos)
	{
		GameValues.g_vFocus = vPos;
	
		// This is the inverse of SetPos: at 1920 wide, vPos.x 960 gives 640, and subtracting 640
		// below gives 0.
		float fHalfWidth = vPos.x * 1280 / Screen.width;
		float fHalfHeight = vPos.y * 720 / Screen.height;

		m_vMovePos.x = fHalfWidth - 640;
		m_vMovePos.y = fHalfHeight - 360; 
		m_vMovePos.z = 0;
		
		m_Timer.Begin(m_fWaitTime);
	}

	public void SetMove(Vector3 vPos)
	{ 
		// Unlike SetFocus, this does not update g_vFocus, so the probe point stays where it was
		// until SetPos or SetFocus changes it.
		m_gTarget = null; 

		float fHalfWidth = vPos.x * 1280 / Screen.width;
		float fHalfHeight = vPos.y * 720 / Screen.height;
		
		m_vMovePos.x = fHalfWidth - 640;
		m_vMovePos.y = fHalfHeight - 360;
		m_vMovePos.z = 0;
		
		m_Timer.Begin(m_fWaitTime);
	}

	public void ResetTimer()
	{ 
		m_Timer.Begin(m_fWaitTime);
	}

	void Start () { 
		ResetPostion();
	}

	void OnEnable(){

		if(CWGame.g_bGameStart == false) return;

		if(CWGame.m_ShipManager == null)
		{
			return; 
		} 

		m_vMovePos = transform.position;

		for(int i = 0; i < m_gCursor.Length; i++)
		{
			m_gCursor[i].SetActive(false);
		} 

		CWGame.m_ShipManager.ResetWeapon(); 
		// RunFuction returns true on every path, so the loop condition never ends this coroutine.
		StartCoroutine("RunCoroutine"); 
	} 

	IEnumerator RunCoroutine()
	{
		while(RunFuction())
		{
			if(m_gTarget != null)
			{
				TweenScale scale = m_gCursor[0].GetComponent<TweenScale>();
				if(scale != null) scale.enabled = true;
				UISprite sprite = m_gCursor[0].GetComponent<UISprite>();
				if(sprite != null) sprite.color = Color.red;
			}
			else
			{
				TweenScale scale = m_gCursor[0].GetComponent<TweenScale>();
				if(scale != null) scale.enabled = false;
				UISprite sprite = m_gCursor[0].GetComponent<UISprite>();
				if(sprite != null) sprite.color = Color.white;

				// The tween may have left the scale changed, so the scale is restored whenever no
				// target is held.
				m_gCursor[0].transform.localScale = Vector3.one;
			}

			yield return new WaitForSeconds(0.1f);
		}
	}
    void Update()
    { 
		// Once the timer reports that it has ended, the cursor is recentred and g_vFocus is reset
		// to the screen centre.
		if(m_Timer.IsEnd())
		{
			ResetPostion();
		} 

		// Eases toward m_vMovePos: with m_fSpeed 3 at 60 fps the factor is 0.05, which closes 5%
		// of the remaining gap each frame.
		transform.localPosition = Vector3.Lerp(transform.localPosition, m_vMovePos, Time.deltaTime * m_fSpeed); 

		RunFuction();
    } 

    bool RunFuction()
    {
		// Cleared first so that m_gTarget stays null when no grid point finds a qualifying mesh.
		m_gTarget = null;
		
		Vector3 vPos = GameValues.g_vFocus;
		int nPickupNum = 35;
		int nPickupNum2 = 35;
		
		float xx = 0;
		float yy = 0;
		float zz = 0;
		
		// Probes a 3x3 grid of screen points spaced 35 pixels apart around g_vFocus, and the first
		// qualifying hit wins.
		for(int iX = -1; iX <= 1; iX++)
		{
			for(int iY = -1; iY <= 1; iY++)
			{
				vPos.x = GameValues.g_vFocus.x + nPickupNum * iX;
				vPos.y = GameValues.g_vFocus.y + nPickupNum2 * iY;
				
				GameObject oldhitMesh = CyraLio.CWLib.CheckMeshbyPos(vPos, 128f, 13);
				Ray ray = CWMainCamera.g_Main.ScreenPointToRay(vPos);
				
				xx = (iX+1f) / 2f;
				yy = (iY+1f) / 2f;
				
				if(oldhitMesh != null && oldhitMesh != CWGame.m_ShipManager)
				{ 
					Vector3 center = oldhitMesh.transform.position;
					Vector3 axisF = CWGame.m_ShipManager.gameObject.transform.position;
					Vector3 vP = axisF - center;
					vP.Normalize();
					// The vector runs from the hit object to the ship, so an object straight ahead
					// gives 180 degrees; anything under 130, beside or behind the ship, is
					// skipped.
					float fAngle = Vector3.Angle(vP, CWGame.m_ShipManager.gameObject.transform.forward);
					if(fAngle < 130.0f)
					{ 
						continue;
					}
					
					CWBlockBuild block = oldhitMesh.GetComponent<CWBlockBuild>();
					// Block builds are aimed at through their hit dummy object rather than through
					// the mesh itself.
					if(block != null)
					{
						m_gTarget = block.m_gHitDummy;
					}
					else
					{
						m_gTarget = oldhitMesh;
					}
					return true;
					
				}
			}
		}

        return true;
    }
}
