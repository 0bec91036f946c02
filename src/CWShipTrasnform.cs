/*
 * Drives the player's ship every frame. Run skips the frame when the game, this component, a move
 * effect, the war-game move flag or m_Tvalues holds it. Otherwise it reports altitude to native
 * code, applies held height buttons to the slider, recomputes the target height and moves.
 * Direction comes from MoveVector or SetDir and is scaled by the ship manager's speed. Height
 * eases toward m_fEndHeight, which CalHeight derives from the slider and, with auto height on,
 * from terrain. InitHeight must supply the slider before the height buttons are used.
 */
using UnityEngine;
using System;
using System.Runtime.InteropServices;
using CyraLio;

public class CWShipTrasnform : CyraLio.CWBehaviour
{

  private TimerLoofValue m_LoofValue =  new TimerLoofValue(2);


	public int m_nDetectDemage = 10;
	public int m_nDetectRange = 3;
	private CWStruct.STRUCTCCWWeapon m_kWeaponData = new CWStruct.STRUCTCCWWeapon();

  private UISlider  m_HeightSlider;
  public CWWarGame m_WarGame;

  public CWShipManager m_ShipManager;


  public float m_fRotateSpeed = 1.0F;
  public float m_fHeightSpeed = 1.5F;
  public float m_fHeightSpeed2 = 1.5F;
  public  float m_fHeightRate = 0.5F;
  public float m_fMinHeightDelta = 5.0F;
  public float m_fSkyHeight = 80.0F;
  public  int m_nShipCheckRadius  = 5;
  private Vector3 m_vPreDir = Vector3.zero;

    private  Vector3 m_vDir = new Vector3();
    private   Quaternion m_qRot = new Quaternion();
    public  float m_fMinDeltaHeight = 10;

  float m_fSpeed = 0;
  float m_fEndHeight = 0;
  float m_fPrevHeight = 0;
  float m_fHeightDelta = 0;
  float m_fPrevHeightDelta = 0;

  private CWTimerValues m_Tvalues = new CWTimerValues();

   [DllImport("CWExport", EntryPoint = "CBSendHeight")]
   private static  extern  void CBSendHeight(int nUserID, float fheight) ;

    [DllImport("CWExport", EntryPoint = "CBGetStopBusterCount")]
    private extern static int CBGetStopBusterCount(  int nEntity) ;

  private GameObject m_gChildLook = null;
  public  float m_fLookSpeed = 1;


  public float AirMachineMaxPitch = 10.0F;
  public float AirMachineMaxRaw = 30.0F;


  private float m_fMachinPitch = 0F;
  private float m_fMachinRaw = 0F;

  
  [DllImport("CWExport", EntryPoint = "CBEnergyUse")]
  private extern static void  CBEnergyUse(int nEntity);

 	public void HitMove()
	{
    // Arms channel 0 of m_LoofValue, whose Result(0) AirMachineRotateRun multiplies by
    // AirMachineMaxPitch to tilt the ship.
    this.m_LoofValue.RegFlag(0, 0.13F, 1);
	}

  private void AirMachineRotateRun()
  {

    Transform gtrans = m_ShipManager.gameObject.transform;
    Quaternion qt = gtrans.rotation;
    Vector3 rt = qt.eulerAngles;
    m_fMachinPitch = this.m_LoofValue.Result(0) * this.AirMachineMaxPitch;
    // With t = deltaTime, pitch moves only a fraction of the way to its target each frame; roll is
    // eased only outside first-person camera.
    rt.x = Mathf.LerpAngle(rt.x, m_fMachinPitch, Time.deltaTime);

    if (!GameValues.g_bFirsonCamera)
    {
      rt.z = Mathf.LerpAngle(rt.z, m_fMachinRaw, Time.deltaTime);
    }

    qt.eulerAngles = rt;
    gtrans.rotation = qt;
  }

  bool m_bPause = false;
  public void Pause()
  {
    m_bPause = true;
  }

  public void Play()
  {
    m_bPause = false;
  }

  public void OnHeightRelease()
  {
    m_nHeightplay = 0;
  }

  private void HeightSendPlay()
  {
    Vector3 vPos = m_ShipManager.gameObject.transform.position;

    // Height is sent only after moving 8 units or more from the last report. From 20, a height of
    // 27.9 is not sent, but 28 is sent and becomes the new reference.
    if (Math.Abs(m_fPrevHeight - vPos.y) >= 8.0F)
    {
      CBSendHeight(m_ShipManager.m_nClientID, vPos.y);
      m_fPrevHeight = vPos.y;
    }
  }

  /// <summary>
  /// Set to +1 or -1 while a height button is held and 0 on release.
  /// </summary>
  int m_nHeightplay = 0; 

  private void HeightPlay()
  {
      if (m_nHeightplay == 0)
      {
          return;
      }

      // At m_fHeightSpeed2 1.5 the slider sweeps from 0 to 1 in about 0.67 s, clamped to 0..1.
      m_HeightSlider.value += Time.deltaTime * m_fHeightSpeed2 * m_nHeightplay;

      if( m_HeightSlider.value > 1.0F){
          m_HeightSlider.value = 1.0F;
      }
      if( m_HeightSlider.value < 0.0F){
          m_HeightSlider.value = 0.0F;
      }
      HeightFuc(m_HeightSlider.value);
  }

  public void OnHeightHigh()
  {
    m_nHeightplay = 1;
  }

  public void OnHeightLow()
  {
    m_nHeightplay = -1;
  }

  public void HeightFuc(float  fvalues)
  {
      float  fRange = this.m_fSkyHeight;
    float fMin =  this.m_fMinHeightDelta;
      float  fFull = fRange - fMin;

      // Maps the 0..1 slider onto m_fMinHeightDelta..m_fSkyHeight. With defaults 5 and 80, 0.5
      // gives 42.5; the target is recomputed only when this changes.
      m_fHeightDelta = fMin + (fFull * fvalues);
      if (this.m_fPrevHeightDelta != this.m_fHeightDelta)
      {
          CalHeight();
      }
      m_fPrevHeightDelta = this.m_fHeightDelta;

   }

   float GetEditHeight()
   {
        Vector3 vPos = m_ShipManager.gameObject.transform.position;

        // The easing is capped at the global maximum before the ground check, and otherwise kept
        // at least 3 units above terrain.
        vPos.y= Mathf.Lerp(vPos.y, m_fEndHeight, Time.deltaTime * m_fHeightSpeed);
        if (vPos.y > GameValues.g_fMaxHeight)
        {
            return GameValues.g_fMaxHeight;
        }

        if(vPos.y < CWLib.GetHeight(vPos) + 3.0F){
            vPos.y = CWLib.GetHeight(vPos) + 3.0F;
        }

        return vPos.y;
    }


    public void RotateLook(float fAnlge)
    {
        if (m_gChildLook == null)
        {
            return;
        }

        if(fAnlge > 0){
            // Turns by a fixed m_fLookSpeed per call about the world x axis through the ship; the
            // sign of fAnlge only picks the direction.
            m_gChildLook.transform.RotateAround(  gameObject.transform.position, Vector3.right,  m_fLookSpeed);
        }
        else{

            m_gChildLook.transform.RotateAround(gameObject.transform.position, -Vector3.right
                 , m_fLookSpeed);
        }

    }

    public void RotateVector(float fAnlge)
    {
        // The raw angle is recorded before clamping to ±90. At speed 16 and deltaTime 0.02, an
        // input of 90 yaws 28.8 degrees.
        CWRecordPlay.RecordAddData(CWRecordPlay.FUCTIONTYPE.KEYROTATE, new Vector3(fAnlge, 0, 0));
        if (fAnlge > 90) fAnlge = 90;
        if (fAnlge < -90) fAnlge = -90;
        Vector3 vEular = m_ShipManager.gameObject.transform.localEulerAngles;
        vEular.y += fAnlge * m_fRotateSpeed  * Time.deltaTime;
        m_ShipManager.gameObject.transform.localEulerAngles = vEular;
    }

    public void SetDir(Vector3 vdir, float fspeed)
    {
        m_fSpeed = fspeed;
        m_vDir = vdir;
    }

    Vector3 m_vJoy = new Vector3();
    public void MoveVector(float x, float z)
    {
        CWRecordPlay.RecordAddData(CWRecordPlay.FUCTIONTYPE.KEYMOVE, new Vector3(x, z, 0));
       
        m_vJoy.x = x;
        m_vJoy.z = z;
        Quaternion r = m_ShipManager.gameObject.transform.rotation;

        // Rotates the joystick input from the ship's frame into a world direction.
        m_vDir = r * m_vJoy;
    }

    Vector2[] m_vArray = new Vector2[] { new Vector2(1, 0), new Vector2(-1, 0), new Vector2(0, 1), new Vector2(0, -1) };

    void MoveRun()
    {

        float fSpeed = m_ShipManager.GetSpeed();

        Vector3 vPos = m_ShipManager.gameObject.transform.position;

        Vector3 vMove = m_vDir;

        vPos += (vMove * Time.deltaTime * fSpeed);

        
        // When the client manager flags the candidate position, the ship jumps to x=128, z=128 at
        // the candidate height, and this frame's height easing, hero globals and energy use are
        // skipped.
        if(CWClientManager.GetInstance.IsDetect(vPos))
        {
            m_ShipManager.gameObject.transform.position = new Vector3(128, vPos.y, 128);
            return;
        }
        vPos.y= GetEditHeight();

        m_ShipManager.gameObject.transform.position = vPos;

        GameValues.g_vHeroDir = m_vDir;
        GameValues.g_fHeroSpeed = fSpeed;
        // Energy is charged on every frame that reaches here, even when the direction is zero.
        CBEnergyUse(CWGame.m_ShipManager.m_nShipNumber);

    }

    float GetHeightPlan(Vector3 vPos, Vector3 vCenter, Vector3 vSize)
    {
        Vector3 vCheck = vPos;
        float fMaxHeight = 0;


        // A size of 4 gives a half-size of 2 and samples -2..2, i.e. 5 points per axis. The
        // maximum starts at 0, so terrain below 0 counts as 0.
        int nHalfTargetSizeZ = (int)((vSize.z + 1) / 2);
        int nHalfTargetSizeX = (int)((vSize.x + 1) / 2);

        //detect height
        for (int nz = -nHalfTargetSizeZ; nz <= nHalfTargetSizeZ; ++nz)
        {
            for (int nx = -nHalfTargetSizeX; nx <= nHalfTargetSizeX; ++nx)
            {

                vCheck.x = vPos.x + nx + vCenter.x;
                vCheck.z = vPos.z + nz + vCenter.z;

                float fheight = CWLib.GetHeight(vCheck);

                

                if (fheight > fMaxHeight)
                {
                    fMaxHeight = fheight;
                }
            }
        }

        return fMaxHeight;      
    }

    public void InitHeight(UISlider HeightSlider)
    {
        this.m_HeightSlider = HeightSlider;
        m_fPrevHeightDelta = 0.0F;
        HeightFuc(m_HeightSlider.value);
    }

    public void CalHeight()
    {

        float fSpeed = m_ShipManager.GetSpeed();
        Vector3 vPos = m_ShipManager.gameObject.transform.position;

        //계산전 미리 점프해본다
        vPos += (this.m_vDir * fSpeed* 0.3F);

        // Without auto height the target is just the slider offset. With it, the target is the
        // highest terrain at the look-ahead point plus the offset plus 2, e.g. peak 30 and offset
        // 42.5 give 74.5.
        float fOffset = m_fHeightDelta;
        if (GameValues.g_bHighAutoMove == true)
        {
            fOffset = GetHeightPlan(vPos, m_ShipManager.m_vCenter, m_ShipManager.m_vSize) + m_fHeightDelta + 2;
        }

        m_fEndHeight = fOffset;
    }


    public override bool OnceRun()
    {


        CWGame.m_ShipTransform = this;
        m_kWeaponData.m_nColrange = m_nDetectRange;
        m_kWeaponData.m_nDamage = m_nDetectDemage;

        // Windows editor and player builds replace the inspector rotation speed with 16.
        if (Application.platform == RuntimePlatform.WindowsEditor
         || Application.platform == RuntimePlatform.WindowsPlayer)
        {
            m_fRotateSpeed = 16;
        }

       m_gChildLook =  CWLib.FindChild(this.gameObject, "LookTarget");
        return true;
    }

    protected override void  Init()
    {
        m_vDir = Vector3.zero;
        CalHeight();
      
       base.Init();
    }


	public override void Run ()
	{
		if(GameValues.g_bGamePause == true) return;
		
		if(m_bPause == true){
			return;
		}
		
		if(GameValues.g_bMoveEffecting == true){
			return;
		}
		
		if(CWWarGame.m_gMoveflag) return;
		
		// Any nonzero result from m_Tvalues also skips the frame.
		if( m_Tvalues.Result() != 0) return;
		
	    // Height is reported from last frame's position, and CalHeight runs before MoveRun so the
	    // easing aims at this frame's target.
	    HeightSendPlay();
        HeightPlay();
        CalHeight();
        MoveRun();
	}
}
