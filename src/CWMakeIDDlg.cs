using UnityEngine;

public class CWMakeIDDlg : MonoBehaviour 
{
    public UILabel m_kCash;
    void Start () 
    {
        m_kCash.text = GameValues.g_nNameChangeCash.ToString();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
