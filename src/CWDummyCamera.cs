/*
 * Puts the look and follow camera objects back at their configured local positions each time the
 * component is enabled, and again in Start.
 */
using UnityEngine;

public class CWDummyCamera : MonoBehaviour {

    public GameObject m_gFollowCamera;
    public GameObject m_gLookCamera;
    public Vector3 m_vStart;
    public Vector3 m_vFollowStart;

    public void Init() {
        m_gLookCamera.transform.localPosition = m_vStart;
        m_gFollowCamera.transform.localPosition = m_vFollowStart;
    }

    void OnEnable() {
        Init();
    }

    void Start () {
	    Init();
	}

	void Update () {
	
	}
}
