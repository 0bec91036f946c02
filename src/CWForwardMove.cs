/*
 * Slides the object along its current forward from where it stood at Start, at m_fSpeed units per
 * second. It stops after m_fDist units when that is positive, and calls dgCloseEvent when
 * destroyed.
 */
using UnityEngine;

public class CWForwardMove : MonoBehaviour {
    public float m_fSpeed = 24f;
    public float m_fDist = 0f;
    private float m_fNowDist = 0f;
    private Vector3 m_vStart;

    public bool m_bStop = false;

    public delegate void DgCloseEvent();
    public DgCloseEvent dgCloseEvent;

    void OnDestroy()
    {
        if(dgCloseEvent != null)
        {
            dgCloseEvent();
        }
    }

    // Use this for initialization
    void Start () {
        m_vStart = this.transform.position;
        m_fNowDist = 0f;
    }
	
	// Update is called once per frame
	void Update () {
        if(m_bStop)
        {
            return;
        }
        m_fNowDist += UnityEngine.Time.deltaTime * m_fSpeed;
        this.transform.position = m_vStart + (m_fNowDist * this.transform.forward);
        // An m_fDist of 0 or less means no limit. The check runs after the move, so the last frame
        // may pass the distance by up to one frame's travel.
        if (m_fDist > 0f && m_fDist <= m_fNowDist)
        {
            m_bStop = true;
        }

    }
}
