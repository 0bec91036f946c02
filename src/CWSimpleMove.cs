/*
 * Eases an actor toward a target position each frame. Once close enough, it fires the optional
 * close callback, snaps to a look rotation and destroys either its GameObject or only itself.
 */
using UnityEngine;

public class CWSimpleMove : MonoBehaviour {

    public delegate void DgCloseEvent();
    public enum DESTORYTYPE{THIS_GAMEOBJECT = 0 ,THISSCRIPTFILE =1 };

	public DESTORYTYPE m_nType = DESTORYTYPE.THIS_GAMEOBJECT;
	public DgCloseEvent dgCloseEvent;

    public GameObject m_gActor;
    public GameObject m_gTarget;
    public GameObject m_gLook;

	public Vector3 m_gTargetPosition;

    Vector3 m_vDir;
    Quaternion m_qt;

    public float m_fCheckDist = 0.2f;
	public float m_fSpeed = 25.0f;
	public float m_fLifetime = 5.0f; 
	public bool m_bDeleteGameObject = false;

    void Start()
    {
        if (m_gActor == null)
        {
            m_gActor = gameObject;
        }
        if (m_gTarget != null)
        {
            m_gTargetPosition = m_gTarget.transform.position;
        }
        if (m_gLook != null)
        {
            // The final facing points from the target position toward m_gLook.
            m_vDir = m_gLook.transform.position - m_gTargetPosition;
            m_vDir.Normalize();
            m_qt = Quaternion.LookRotation(m_vDir);
        }
    }
    // Update is called once per frame
    void Update()
    {
        // Arrival is judged by m_fCheckDist, because the lerp below closes in on the target but
        // rarely lands on it exactly.
        float fDist = Vector3.Distance(m_gActor.transform.position, m_gTargetPosition);
        if (fDist < m_fCheckDist)
        {
			if(dgCloseEvent != null)
			{
				if(dgCloseEvent != null) dgCloseEvent();
			}
			if(m_gLook != null)
			{
				m_gActor.transform.rotation = m_qt;
			}
			if(m_nType == DESTORYTYPE.THIS_GAMEOBJECT)
			{
				// Destroys the GameObject this component is on, which need not be m_gActor.
				Destroy(gameObject);
			}
			else
			{
				Destroy(this);
			}
            return;
        }

		// Each frame closes a fraction deltaTime × speed of the remaining gap; at speed 25 and 60
		// fps that is about 42%.
		m_gActor.transform.position = Vector3.Lerp(m_gActor.transform.position, m_gTargetPosition, Time.deltaTime * m_fSpeed);

        if (m_gLook != null)
        {
            {
                m_gActor.transform.localRotation = Quaternion.Lerp(m_qt, m_gActor.transform.localRotation, Time.deltaTime);
            }
        }
    }
}
