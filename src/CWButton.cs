/*
 * Toggles the target object's active state each time OnClick is called.
 */
using UnityEngine;

public class CWButton : MonoBehaviour {

	public GameObject m_gTarget;
	
	public void OnClick() {
		if ( m_gTarget.activeSelf == true ) {
			m_gTarget.SetActive(false);
		} else {
			m_gTarget.SetActive(true);
		}
		
		
	}
}
