using UnityEngine;
using CyraLio;

public class MakeShipMesh : MonoBehaviour {

	// Use this for initialization
	void Start () {
        
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    void OnGUI()
    {
        if (GUI.Button(new Rect(300 , 0, 100, 100), "makemesh"))
        {
            CWGame.m_ShipManager.MakeMergeMesh(gameObject);
        }

    }
}
