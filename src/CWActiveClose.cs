using UnityEngine;


public class CWActiveClose : MonoBehaviour {

    public GameObject m_gTarget = null;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void OnClick() {
        if ( m_gTarget == null )
            gameObject.SetActive(false);
        else
            m_gTarget.SetActive(false);
    }
}
