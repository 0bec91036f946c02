using UnityEngine;


public class test2 : MonoBehaviour {
	// Use this for initialization
	void Start () {
		Debug.Log ("start!!");
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
