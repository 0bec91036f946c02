/*
 * Moves the object in a straight line to a target at a fixed speed while turning its yaw toward
 * the target's, then stops. Begin captures the start, direction and total distance once, from
 * Start.
 */
using UnityEngine;

public class CWSetPos : MonoBehaviour {

	// Use this for initialization
	void Start () {
		Begin();	
	}

	public GameObject m_gTarget;
	public Vector3 m_vTargetPos;
	public Vector3 m_vTargetEuler;
	public float m_fSpeed = 12.0f;
	public float m_fRotateSpeed = 50.0f;

	Vector3 m_vDir;
	Vector3 m_vStart;
	float m_fDist;
	float m_fEndDist;
	public bool m_bStop = false;

    void Begin()
    {
		if(m_gTarget != null)
		{
			// A target object overrides the inspector position and angles.
			m_vTargetPos = m_gTarget.transform.position;
			m_vTargetEuler = m_gTarget.transform.eulerAngles;
		}

		m_vStart = transform.position;
		m_fEndDist = Vector3.Distance( m_vTargetPos , transform.position);
        m_vDir = m_vTargetPos - transform.position;
		m_vDir.Normalize();
		m_fDist = 0.0f;
		m_bStop = false;
    }

	void Move()
	{
		m_fDist += m_fSpeed * Time.deltaTime;
		// Travel is clamped at the total distance so the object ends exactly on the target;
		// m_bStop then halts Update, including the turning.
		if(m_fDist >= m_fEndDist)
		{
			m_fDist = m_fEndDist;
			m_bStop = true;
		}

		transform.position = m_vStart + m_vDir * m_fDist;

		Vector3 vEuler = transform.eulerAngles;
		// Only yaw turns; e.g. at rotate speed 50 and 60 fps each frame covers about 83% of the
		// remaining angle.
		vEuler.y = Mathf.LerpAngle( vEuler.y , m_vTargetEuler.y , Time.deltaTime * m_fRotateSpeed);
		transform.eulerAngles = vEuler;
	}
	
	// Update is called once per frame
	void Update () {
        if (m_bStop) return;
		Move();
	}
}
