using UnityEngine;

public class CWParentClose : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void OnButtonClick()
	{
		transform.parent.gameObject.SetActive(false);
	}

	public void OnClick()
	{
		Debug.Log("close click!!");
	}
}
