/*
 * Patrols m_gActor through this object's children as waypoints, looping in order. ChangeNextMove
 * picks the next child, optionally jittered in x and z, reports it through cbfuc_OnSendMove and
 * sets the heading. Update moves flat toward the waypoint at m_fSpeed and switches within 0.5
 * units horizontally. It also turns the actor toward the heading and eases its height between the
 * ground and m_fSkyHeight. Choosing a child named "Wait" first holds the actor for 4 seconds while
 * it turns toward that child's rotation.
 */
using UnityEngine;

public class CWPath : MonoBehaviour {
    public float m_fSpeed = 10f;
    public float m_fRoateSpeed = 10f;

    public GameObject m_gActor;
    /// <summary>
    /// Starts at 0 and is incremented before first use, so the first waypoint is child 1, or child
    /// 0 when there is only one child.
    /// </summary>
    int m_nChildNumber;

    private Vector3 m_vDir;
    private Vector3 m_vNext;
    private Quaternion m_qNext = new Quaternion();
    private Quaternion m_qWait = new Quaternion();

    private float m_fStartTime;
    public float m_fWaitTime = 1f;

    public float m_fSkyHeight = 40f;
    public float m_fEndHeight;

    public bool m_bRandom;
    public delegate void CallBack_OnSendMove(Vector3 vPos);
    public CallBack_OnSendMove cbfuc_OnSendMove;
	// Use this for initialization
	void Start () {
        ChangeNextMove();
	}

    void RotateRun(Quaternion qq)
    {
        if (m_gActor == null)
        {
            return;
        }
        m_gActor.transform.rotation = Quaternion.Lerp(m_gActor.transform.rotation, qq, UnityEngine.Time.deltaTime * m_fRoateSpeed);
    }

    void HeightPlay()
    {
        float CLOUD_HEIGHT = 32f;
        Vector3 vv = m_gActor.transform.position;
        float fHeight = CyraLio.CWLib.GetHeight(vv);

        // Higher ground raises the cruise height. Example with sky 40: ground 20 gives 40 - 12*0.3
        // = 36.4, and ground 10 gives 33.4. The result is never less than 1 above the ground.
        m_fEndHeight = m_fSkyHeight - (CLOUD_HEIGHT - fHeight) * 0.3f;
        if (m_fEndHeight < fHeight + 1f)
        {
            m_fEndHeight = fHeight + 1f;
        }

        vv.y = GetEditHeight();
        m_gActor.transform.position = vv;
    }

    float GetEditHeight()
    {
        Vector3 vBase = m_gActor.gameObject.transform.position;
        // Moves a deltaTime fraction of the way to m_fEndHeight, then caps at m_fSkyHeight and
        // keeps at least 3 units above the ground.
        vBase.y = Mathf.Lerp(vBase.y, m_fEndHeight, Time.deltaTime);

        if (vBase.y > m_fSkyHeight)
        {
            return m_fSkyHeight;
        }
        else
        {
            if (vBase.y < CyraLio.CWLib.GetHeight(vBase) + 3)
            {
                vBase.y = CyraLio.CWLib.GetHeight(vBase) + 3;
            }
        }
        return vBase.y;
    }
    void ChangeNextMove()
    {
        m_fStartTime = UnityEngine.Time.time;
        m_nChildNumber++;
        // Wraps back to the first child after the last, so the patrol loops.
        if (m_nChildNumber >= this.transform.childCount)
        {
            m_nChildNumber = 0;
        }
		// The waypoint counter and timer still advance when there is no actor.
		if (m_gActor == null) { return; }
        Transform child = this.transform.GetChild(m_nChildNumber);
        if(m_bRandom == true)
        {
            float x = child.position.x;
            float y = child.position.y;
            float z = child.position.z;

            // The integer Range gives offsets from -30 to 29.
            x += UnityEngine.Random.Range(-30, 30);
            z += UnityEngine.Random.Range(-30, 30);

            m_vNext = new Vector3(x, y, z);
        }
        else
        {
            m_vNext = child.position;
        }
        
        if (cbfuc_OnSendMove != null)
        {
            cbfuc_OnSendMove(m_vNext);
        }

        m_vDir = m_vNext - m_gActor.transform.position;
        m_vDir.Normalize();
        // Height is dropped after normalizing, so this first heading can be shorter than 1. Update
        // rebuilds a flat unit heading each frame.
        m_vDir.y = 0f;

        if (child.name == "Wait")
        {
            m_fWaitTime = 4f;
            m_qWait = child.rotation;
        }
        else
        {
            m_fWaitTime = 0f;
        }
        m_qNext = Quaternion.LookRotation(m_vDir);
    }

    // Update is called once per frame
    void Update () {
		if (m_gActor == null) { return; }
        // During a wait the actor does not move and only turns toward the Wait child's rotation.
        if (UnityEngine.Time.time - m_fStartTime < m_fWaitTime)
        {
            RotateRun(m_qWait);
            return;
        }
        m_gActor.transform.position += m_vDir * UnityEngine.Time.deltaTime * m_fSpeed;

        Vector3 vWheel = m_gActor.transform.position;
        Vector3 vFollow = m_vNext;

        vWheel.y = 0f;
        vFollow.y = 0f;

        // Heading is recomputed on the flat plane every frame, so height changes never steer it.
        m_vDir = vFollow - vWheel;
        m_vDir.Normalize();

        float fDist = Vector3.Distance(vWheel, vFollow);

        if (fDist < 0.5f)
        {
            ChangeNextMove();
        }
        RotateRun(m_qNext);
        HeightPlay();
    }
}
