/*
 * A MonoBehaviour whose click, start and update handlers do nothing.
 */
using UnityEngine;

public class CWEnchantGem : MonoBehaviour {

	void OnClick() {
		
	}
	
	void Start () {
		
	}
	
	void Update () {
		
	}

}
