using UnityEngine;

public class CWCoolTime : MonoBehaviour 
{

    public UISprite m_Sprite;

   // Use this for initialization
	void Start () 
    {

	
	}
	
	// Update is called once per frame
	void Update () 
    {
        if (CWGame.m_ShipManager == null) return;
        m_Sprite.fillAmount = CWGame.m_ShipManager.GetCoolTime();
	}
}
