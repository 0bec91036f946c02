using UnityEngine;
using CyraLio;

public class CWRewardBoard : MonoBehaviour {
	// Use this for initialization
	void Start () {
 	}
	
	// Update is called once per frame
	void Update () {
	}
}
