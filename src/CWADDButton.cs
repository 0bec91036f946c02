using UnityEngine;

public class CWADDButton : MonoBehaviour {

	public CWEquipSlot m_Equipslot;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void ButtonClick()
	{
		m_Equipslot.AddButtonClick();
	}
}
