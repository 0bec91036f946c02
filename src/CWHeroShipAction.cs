using UnityEngine;

public class CWHeroShipAction : MonoBehaviour {
    
    private CWMovePath m_Move;

    // Use this for initialization
    void Start () {
        m_Move = this.gameObject.GetComponent<CWMovePath>();
        ShipMainUI.MoveEffectShow(true);
        m_Move.m_gActor = CWGame.g_gHero;

        m_Move.enabled = true;        
	}

    void OnDestroy()
    {
        ShipMainUI.MoveEffectShow(false);
    }
	// Update is called once per frame
	void Update () {
	}
}
