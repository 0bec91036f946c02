/*
 * Button handlers that rotate m_gActor by adding a preset Euler step to a running angle and
 * writing that angle as its local rotation.
 */
using UnityEngine;
using CyraLio;

public class CWShipRotate : MonoBehaviour { 

    public GameObject m_gActor;
    public Vector3 m_vRotate;
    public Vector3[] m_vv;
    /// <summary>
    /// m_vv needs at least four entries, used as left, right, up and down.
    /// </summary>
    public void OnLeft()
    {
        m_vRotate += m_vv[0];
        m_gActor.transform.localEulerAngles = m_vRotate;
    }
    public void OnRight()
    {
        m_vRotate += m_vv[1];
        m_gActor.transform.localEulerAngles = m_vRotate;
    }
    public void OnUp()
    {
        m_vRotate += m_vv[2];
        m_gActor.transform.localEulerAngles = m_vRotate;
    }
    public void OnDown()
    {
        m_vRotate += m_vv[3];
        m_gActor.transform.localEulerAngles = m_vRotate;
    }

    public void OnCenter()
    {
        m_vRotate = Vector3.zero;
        m_gActor.transform.localEulerAngles = m_vRotate;
    }
    // Use this for initialization

    void OnEnable()
    {
        // Resets the stored angle but not the actor's current rotation, so the next press applies
        // one step from zero.
        m_vRotate = Vector3.zero;
    }
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
}
