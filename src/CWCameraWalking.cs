/*
 * Eases the camera toward a chain of waypoint objects, blending position and rotation toward the
 * current one every frame. NextCamera moves to the next waypoint and activates it; once the index
 * passes the array end, the camera stops moving.
 */
using UnityEngine;

public class CWCameraWalking : MonoBehaviour {

    public float m_fSpeed = 4.0f;
    public GameObject[] m_gLink;
    int nSelect = 0;
    public void NextCamera() {
        nSelect ++;
        if ( nSelect >= m_gLink.Length ) {
            return;
        }

        m_gLink [ nSelect ].SetActive ( true );
    }

	// Use this for initialization
	void Start () {

    }
	
	// Update is called once per frame
	void Update () {
        if ( nSelect >= m_gLink.Length ) {
            return;
        }

        while ( m_gLink [ nSelect ] == null ) {
            nSelect ++;
            if ( nSelect >= m_gLink.Length ) {
                return;
            }
        }

        // The blend factor is deltaTime times speed. At 60 fps with speed 4, each frame covers
        // about 6.7% of the remaining gap, so the camera slows as it nears the waypoint.
        transform.position = Vector3.Lerp ( transform.position, m_gLink[ nSelect ].transform.position, Time.deltaTime * m_fSpeed );
        transform.rotation = Quaternion.Lerp ( transform.rotation, m_gLink[ nSelect ].transform.rotation, Time.deltaTime * m_fSpeed );
    }


}
