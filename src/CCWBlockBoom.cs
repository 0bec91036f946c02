/*
 * Launches a block fragment as a spinning projectile with a random upward pitch and a random or
 * direction-based yaw, then either hides it or pulls it to the player's ship. Begin seeds the
 * trajectory and sets m_nMoveType to 1. Update then calls Play each frame, which adds the frame's
 * share of a speed-plus-acceleration distance along the launch direction and of a separate
 * downward gravity distance. When Play reports the flight over, a block launched with bRes
 * switches to type 2 and follows the ship through CWMove; otherwise it is deactivated.
 */
using UnityEngine;

public class CCWBlockBoom : MonoBehaviour {

    public float m_fSpeed = 6f;
    public float m_fAcceleration = 9f;
    public float m_fGravityspeed = 16f;

    private float m_fLifetime;
    private float m_fStarttime;
    /// <summary>
    /// Total distances already applied by Move and CalGravity. Each frame adds only the growth
    /// since the previous frame, so Begin resets both to 0.
    /// </summary>
    private float m_fPrevdist;
    private float m_fGPrevdist;

    public float m_fPitchMin = -85f;
    public float m_fPitchMax = -35f;

    /// <summary>
    /// Per-launch copies of the public speed, acceleration and gravity, scaled by fPower in Begin.
    /// These initializers are overwritten on every launch.
    /// </summary>
    private float m_flcSpeed = 20f;
    private float m_flcAcceleration = -10f;
    private float m_flcGravityspeed = 0.6f;

    private float m_fPasstime;

    private Vector3 m_vAngle;
    private Vector3 m_vForward;

    /// <summary>
    /// 0 is idle, 1 is ballistic flight through Play, and 2 is following the ship through CWMove.
    /// Begin is ignored while this is above 0.
    /// </summary>
    private int m_nMoveType;
    private bool m_bRes;

    /// <summary>
    /// Resetting to 0 here is what lets Begin launch this object again after it is hidden.
    /// </summary>
    private void Close()
    {
        m_nMoveType = 0;
        this.gameObject.SetActive(false);
    }
    
    public float m_fFollowSpeed = 20f;
    public float m_fFollowASpeed = 20f;
	// Use this for initialization
	void Start () {

    }
    private CWMove m_kMove;
    private void FollowMove()
    {
        Vector3 vPos = m_kMove.GetMove();
        // A zero step from CWMove is treated as arrival. The block is parked at y = -100 before
        // being hidden, and the picking UI is refreshed.
        if(vPos == Vector3.zero)
        {
            this.transform.position = new Vector3(0f, -100f, 0f);
            Close();
            ShipMainUI.UpdatePickingData();
            return;
        }
        // Follow speed decays by 5 units per second and is floored at 5.
        m_kMove.m_fSpeed -= UnityEngine.Time.deltaTime * 5;
        if(m_kMove.m_fSpeed < 5f)
        {
            m_kMove.m_fSpeed = 5;
        }
        this.transform.position += vPos;
        // Eases toward half size. The lerp factor is deltaTime*0.5, so the shrink slows as it
        // nears 0.5.
        this.transform.localScale = Vector3.Lerp(this.transform.localScale, new Vector3(0.5f, 0.5f, 0.5f), UnityEngine.Time.deltaTime * 0.5f);
    }

    // Update is called once per frame
    void Update () {
        if(m_nMoveType == 0)
        {
            return;
        }
        

        if (m_nMoveType == 1)
        {
            if (Play() == false)
            {
                if(m_bRes == true)
                {
                    m_nMoveType = 2;
                    m_kMove = new CWMove(this.transform, CWGame.m_ShipManager.transform, Vector3.up, m_fFollowSpeed, m_fFollowASpeed);
                }
                else
                {
                    Close();
                }
            }
        }
        else if (m_nMoveType == 2)
        {
            FollowMove();
        }
    }
    private bool Play()
    {

        m_fPasstime = UnityEngine.Time.time - m_fStarttime;
        if (m_fPasstime > m_fLifetime)
        {
            return false;
        }
        //블럭이 아래로 다시 낙하함.
        if (transform.position.y < 0)
        {
            return false;
        }
        transform.position += Move();
        transform.position += CalGravity(m_fPasstime);
        transform.eulerAngles = m_vAngle;
        // Spins 400 degrees of yaw per second. The new angle is applied on the next frame, and the
        // motion uses the m_vForward stored at launch, not this angle.
        m_vAngle.y += UnityEngine.Time.deltaTime * 400;

        return true;
    }
    Vector3 CalGravity(float fPasttime)
    {
        // Example: gravity 16 and power 1 at 0.5 s gives 0.25*0.5*16 = 2 units. A frame ending at
        // 0.6 s gives 2.88, so that frame drops 0.88.
        float dist = fPasttime * fPasttime * 0.5f * m_flcGravityspeed;
        float move_dist = dist - m_fGPrevdist;
        m_fGPrevdist = dist;
        return move_dist * Vector3.down;
    }
    Vector3 Move()
    {
        // Example with defaults 6 and 9 at power 1: at t = 1, dist = 6 + 4.5 = 10.5 units along
        // m_vForward in total.
        float dist = m_flcSpeed * m_fPasstime + (0.5f * m_flcAcceleration * (m_fPasstime * m_fPasstime));

        float move_dist = dist - m_fPrevdist;
        m_fPrevdist = dist;
        return move_dist * m_vForward;
    }

    public void Begin(int nBlock, float fLifetime, float fPower, bool bRes, Vector3 vDir)
    {
        if (m_nMoveType > 0)
        {
            return;
        }
        
        this.gameObject.SetActive(true);
        
        MeshRenderer rr = this.gameObject.GetComponent<MeshRenderer>();
        if(rr != null)
        {
            rr.material.mainTexture = CWPrefabList.GetPrefabBlockTexture(nBlock);
        }

        // Negative Euler pitch tilts forward upward, so the block is thrown upward at between 35
        // and 85 degrees.
        float fPitch = UnityEngine.Random.Range(m_fPitchMin, m_fPitchMax);
        float fYaw;
        if(vDir == Vector3.zero)
        {
            // The integer overload of Random.Range gives a whole-number yaw from 0 to 359.
            fYaw = UnityEngine.Random.Range(0, 360);
        }
        else
        {
            float fRad = CyraLio.CWMath.CalRadian_Yaw(vDir);
            // Spreads the yaw around vDir's yaw: the integer Range(0, 100) gives 0..99, so the
            // offset runs from +50 down to -49. For example, a base of 90 and a roll of 30 give
            // 110.
            float fAngle = (fRad + 50 - (UnityEngine.Random.Range(0, 100)));
            fYaw = (fAngle) % 360f;
        }
      
        m_vAngle = new Vector3(fPitch, fYaw, 0f);
        transform.eulerAngles = m_vAngle;
        // The forward vector is captured once, so the later spinning of the transform does not
        // bend the path.
        m_vForward = transform.forward;

        m_fStarttime = UnityEngine.Time.time;
        m_fLifetime = fLifetime;


        m_flcSpeed = m_fSpeed;
        m_flcAcceleration = m_fAcceleration;
        m_flcGravityspeed = m_fGravityspeed;

        // One factor scales all three, so power 2 doubles speed, acceleration and gravity alike.
        m_flcSpeed *= fPower;
        m_flcAcceleration *= fPower;
        m_flcGravityspeed *= fPower;

        m_bRes = bRes;
        
        m_fPrevdist = 0f;
        m_fGPrevdist = 0f;

        m_nMoveType = 1;
    }
}
