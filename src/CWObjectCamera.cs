/*
 * Orbit camera that keeps m_gCamera at distance m_fDist from m_gTarget and is driven by touch
 * input through a CWNGIEvent. The event is bound to either the edit or the normal touch area.
 * Dragging rotates the camera around the target's vertical axis, and scale gestures zoom between
 * m_fMinDist and m_fMaxDist. Static entry points forward to m_kThis, which Awake sets, so they
 * reach only the most recently awakened instance. Run waits for the world to start, then performs
 * one setup pass. That pass either moves toward m_gFollowTarget first or measures and clamps the
 * distance, adds a rotate effect and sets m_bInitflag. After that it optionally eases toward the
 * orbit position and runs touch input every frame.
 */
using UnityEngine;
using CyraLio;

public class CWObjectCamera : CWBehaviour
{
	public static void SetFirstDist(float fdist)
	{
		m_kThis.SetFirstDist_Sub(fdist);
	}

	private void SetFirstDist_Sub(float fdist)
	{
		// Pins both the current and maximum distance to fdist, so zooming out can never pass it,
		// and makes CreateTouch use fdist instead of the measured distance.
		m_bFirstDist = true;
		m_fFirstDist = fdist;
		m_fDist = fdist;
		m_fMaxDist = fdist;
		CreateTouch();
		// m_vCameraPos is recomputed only if CreateTouch found a target; otherwise the camera
		// moves to the previous value.
		m_gCamera.transform.position = m_vCameraPos;
     
	}

	private void Awake()
	{
		m_kThis = this;
	}

	private void SubCameraHeight(float fval)
	{
		//카메라의 y좌표를 타겟위치로 맞추고 거리를 유지하면서 
		//y좌표를 바꾼다.

		Vector3 vCameraPos = m_gCamera.transform.position;
		vCameraPos.y = fval;
		m_gCamera.transform.position = vCameraPos;
		m_gCamera.transform.LookAt(m_gTarget.transform.position);
		// The given y only sets the viewing angle: after LookAt, the camera is moved back along
		// its new forward so its distance from the target is m_fDist again.
		m_gCamera.transform.position = m_gTarget.transform.position - m_gCamera.transform.forward * m_fDist;
	}
	
	//---------------------------------------------------------------
	public static void CameraHeight(float fval)
	{
		m_kThis.SubCameraHeight(fval);
	}

	//---------------------------------------------------------------
	public static void ChangeEditFuction(CWNGIEvent.DgTouchClickFuc gClick)
	{
		m_kThis.SubChangeEditFuction(gClick);
	}
	//---------------------------------------------------------------
	public static void ChangeFuction(CWNGIEvent.DgTouchClickFuc gClick, CWNGIEvent.DgTouchDraging gDrag = null, CWNGIEvent.DgTouchScale gScale = null)
	{
		m_kThis.SubChangeFuction(gClick, gDrag, gScale);
	}
	//---------------------------------------------------------------
	public static void CameraReset()
	{
		m_kThis.SubCameraReset();
	}
	//---------------------------------------------------------------
	void SubCameraReset()
	{
		// Keeps the current rotation and only restores the distance along the current forward.
		m_gCamera.transform.position = m_gTarget.transform.position - m_gCamera.transform.forward * m_fDist;
	}
	//---------------------------------------------------------------
	void SubChangeEditFuction(CWNGIEvent.DgTouchClickFuc gClick)
	{
		// The old event is closed before a new one is created, so only one touch handler is
		// active.
		if (m_TouchEvent != null)
		{
			m_TouchEvent.Close();
			m_TouchEvent = null;
		}

		m_gObjectAreaEdit.SetActive(true);
		m_gObjectArea.SetActive(false);

		m_TouchEvent = new CWNGIEvent();
		m_TouchEvent.Create(m_gObjectAreaEdit, null , DgTouchDraging, DgTouchScale);

		// Create installs this class's own drag and zoom handlers, then ChangeFuction adds the
		// given click handler.
		m_TouchEvent.ChangeFuction(gClick, DgTouchDraging, DgTouchScale);

		m_gCamera.transform.position = m_gTarget.transform.position - m_gCamera.transform.forward * m_fDist;
	}
	//---------------------------------------------------------------
	void SubChangeFuction(CWNGIEvent.DgTouchClickFuc gClick, CWNGIEvent.DgTouchDraging gDrag, CWNGIEvent.DgTouchScale gScale)
	{
		// Null drag or scale arguments fall back to this class's own handlers.
		if (gDrag == null)
		{
			gDrag = DgTouchDraging;
		}
		if (gScale == null)
		{
			gScale = DgTouchScale;
		}
		if (m_TouchEvent != null)
		{
			m_TouchEvent.Close();
			m_TouchEvent = null;
		}

		m_gObjectAreaEdit.SetActive(false);
		m_gObjectArea.SetActive(true);

		m_TouchEvent = new CWNGIEvent();
		m_TouchEvent.Create(m_gObjectArea, null , DgTouchDraging, DgTouchScale);
		m_TouchEvent.ChangeFuction(gClick, gDrag, gScale);
		
		m_gCamera.transform.position = m_gTarget.transform.position - m_gCamera.transform.forward * m_fDist;
	}
	//---------------------------------------------------------------
	protected override void Init()
	{
		m_TouchEvent = new CWNGIEvent();
		//EDIT는 터치창부터 다르다.
		if (ShipMainUI.GetGameType() == ShipMainUI.GAMETYPE.EDIT)
		{
			m_gObjectAreaEdit.SetActive(true);
			m_gObjectArea.SetActive(false);	
			m_TouchEvent.Create(m_gObjectAreaEdit, null, DgTouchDraging, DgTouchScale);
			
		}
		else
		{
			m_gObjectAreaEdit.SetActive(false);
			m_gObjectArea.SetActive(true);
			m_TouchEvent.Create(m_gObjectArea, null, DgTouchDraging, DgTouchScale);
		}
  

        if (CWGame.IsPcUser())
        {
            // PC users rotate faster on drag: 35 instead of the default 20.
            m_fSencer = 35.0f;
        }

		if (ShipMainUI.g_bFromEdit == true)
		{
			// Coming back from edit marks setup as done, so Run skips its first-pass measuring and
			// the rotate effect.
			m_bInitflag = true;
		}
		base.Init();
	}
	//---------------------------------------------------------------                    
    private void SmoothLookAt()
    {
        Transform target = m_gCamera.transform;
        Vector3 relativePos = m_gTarget.transform.position - target.position;
        Quaternion rotation = Quaternion.LookRotation(relativePos, Vector3.up);
        // Each frame turns a fraction smooth * deltaTime toward the target, e.g. 1.5 * 0.016 =
        // 0.024 of the remaining angle.
        target.rotation = Quaternion.Lerp(target.rotation , rotation, smooth * Time.deltaTime);
    }
	//---------------------------------------------------------------
	private void SubInitEditCamera()
	{
		if (m_gEditCameraDummy != null)
		{
			m_gCamera.transform.eulerAngles = m_gEditCameraDummy.transform.eulerAngles;
		}

		// One zoom-out step also places the camera behind the target along the copied rotation,
		// unless that step would pass m_fMaxDist. Clearing the flag makes Run redo its setup pass.
		DgTouchScale(false);
		m_bInitflag = false;
	}
	//---------------------------------------------------------------
	public static void InitCamera()
	{
		m_kThis.SubInitEditCamera();
	}
	//---------------------------------------------------------------
	bool CreateTouch()
	{
		if (m_gTarget == null)
		{
			return false;
		}


		//WORLD에서 에디트로 넘어와서, 창이 이상해지는 경우가 있다. 
		//월드에서 에디터를 갔다가 다시 월드로 들어오면 처음과 동일하게 카메라를 만든다.
		m_fDist = (Vector3.Distance(m_gCamera.transform.position, m_gTarget.transform.position));
		// The measured distance is clamped to the maximum, but a distance set through SetFirstDist
		// overrides it entirely.
		if (m_fDist >= m_fMaxDist)
		{
			m_fDist = m_fMaxDist;
		}
		if (m_bFirstDist == true)
		{
			m_fDist = m_fFirstDist;
		}
		
		m_vCameraPos = m_gTarget.transform.position - m_gCamera.transform.forward * m_fDist;
		m_vTarget = m_gTarget.transform.position;

		return true;
	}
	//-------------------------------------------------------------------------------
	void DgTouchScale(bool bflag)
	{
		float fZoomspead = 1.0f;
		fZoomspead = 1.0f;

		// Step size per call: m_fWheelSpeed 2 at a 0.02 s frame gives 0.04. bflag true shortens
		// the distance (zoom in) and false lengthens it.
		float fVal = m_fWheelSpeed * Time.deltaTime;

		if (bflag == true)
		{
			fVal = -m_fWheelSpeed * Time.deltaTime;
		}
		fVal *= fZoomspead;

		// A step that would cross a limit is dropped whole rather than clamped, so the distance
		// can stop up to one step short of either limit.
		if (m_fDist + fVal < m_fMinDist)
		{
			return;
		}

        if (m_fDist + fVal > m_fMaxDist)
		{
			return;
		}

		m_fDist += fVal;
		m_gCamera.transform.position = m_gTarget.transform.position - m_gCamera.transform.forward * m_fDist;
		m_vCameraPos = m_gCamera.transform.position;
	}
	//-------------------------------------------------------------------------------
	void DgTouchDraging(Vector3 vDrag)
	{
        // Degrees to turn this frame: a drag of 10 with m_fSencer 20 at 0.02 s gives 4. The sign
        // of the drag picks the axis direction, while the angle passed is always positive.
        float fSpeed = vDrag.x * m_fSencer * Time.deltaTime;
		
		m_vTarget = m_gTarget.transform.position;		
		if (vDrag.x > 0)
		{
            m_gCamera.transform.RotateAround(m_vTarget, Vector3.up, Mathf.Abs(fSpeed));
		}
		if (vDrag.x < 0)
		{
            m_gCamera.transform.RotateAround(m_vTarget, -Vector3.up, Mathf.Abs(fSpeed));
		}
	}
	//-----------------------------------------------------------
	public override bool OnceRun()
	{

		return base.OnceRun();
	}

	//-----------------------------------------------------------
	protected override void Close()
	{
		

		m_bInitflag = false;

		if (m_TouchEvent != null)
		{
			m_TouchEvent.Close();

		}

		m_TouchEvent = null;

		base.Close();
	}
	//-----------------------------------------------------------
	public override void Run()
	{
		// While a move effect plays, or before the world starts, the camera is left untouched and
		// touch input is not processed.
		if (GameValues.g_bMoveEffecting)
			return;

		if (GameValues.g_bWorldStart == false)
			return;

		
		if (m_bInitflag == false)
		{
			if (CreateTouch() == false)
			{
				return;
			}

			if (m_gFollowTarget != null )
			{
				float fDist  = (Vector3.Distance(m_gCamera.transform.position, m_gFollowTarget.transform.position));

				//만일 숫자가 크다면..한방에 
				if (fDist > 1000)
				{
					m_gCamera.transform.position = m_gFollowTarget.transform.position;
					return;
				}
				else
				if (fDist > 1)
				{
					SmoothLookAt();
					m_gCamera.transform.position = Vector3.Lerp(m_gCamera.transform.position, m_gFollowTarget.transform.position, Time.deltaTime * 3);
					return;
				}
			}
			
			
			m_fDist = (Vector3.Distance(m_gCamera.transform.position, m_gTarget.transform.position));
			SmoothLookAt();
			if (m_fDist >= m_fMaxDist)
			{
				m_fDist = m_fMaxDist;
			}
	
			m_vCameraPos = m_gTarget.transform.position - m_gCamera.transform.forward * m_fDist;
			m_vTarget = m_gTarget.transform.position;
			m_bInitflag = true;
			
			//한바퀴 돌아가는 효과.
			CWRoundRotate csRotation = m_gCamera.AddComponent<CWRoundRotate>();
			if (csRotation != null)
			{
				csRotation.m_gTargetPosition = m_vTarget;
				csRotation.m_gActor = m_gCamera;
				csRotation.m_fAngle = 180.0f;
				csRotation.m_fLifetime = 0.3f;
			}
		}

		// When enabled, the camera is steered back toward the orbit position each frame at 3 *
		// deltaTime of the remaining gap, keeping m_fDist along its current facing.
		if (m_bCameramove == true)
		{
			SmoothLookAt();
			m_vCameraPos = m_gTarget.transform.position - m_gCamera.transform.forward * m_fDist;
			m_gCamera.transform.position = Vector3.Lerp(m_gCamera.transform.position ,m_vCameraPos, Time.deltaTime * 3);
		}

		if (m_TouchEvent != null)
		{
			m_TouchEvent.Run();
		}


	}
	//------------------------------------------------------------
	public float smooth = 1.5f;//회전이동
	public float m_fWheelSpeed = 2;//줌인줌아웃
    public float m_fSpeed = 2;//좌우 이동
	public float m_fMinDist = 3;//줌인 제한
    public float m_fMaxDist = 30; // 줌이웃 제한
    public float m_fSencer = 20;


	public GameObject m_gTarget = null;
	public GameObject m_gFollowTarget = null;
	public GameObject m_gCamera = null;
	public GameObject m_gEditCameraDummy = null;
	public bool m_bCameramove = false;

	private Vector3 m_vCameraPos;
	private CWNGIEvent m_TouchEvent;

	private float m_fDist;
	private Vector3 m_vDir;
	private Vector3 m_vTarget;

	private bool m_bInitflag = false;


	/// <summary>
	/// Overwritten by SetFirstDist, which is also the only place that sets m_bFirstDist, so this
	/// default is never used for positioning.
	/// </summary>
	private float m_fFirstDist = 12;
	static CWObjectCamera m_kThis;


	public GameObject m_gObjectArea = null;
	public GameObject m_gObjectAreaEdit =null;
	private bool m_bFirstDist = false;
	
}
