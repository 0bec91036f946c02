/*
 * Configures the sibling CWMovePath at Start to move either the given ship manager's object or
 * m_gActor, with terrain checking on. It hands over EndEventFuc and enables the path. When the
 * ship is the game's own ship, the UI movement effect is shown here and hidden again in OnDestroy.
 */
using UnityEngine;

public class CWDownShipAction : MonoBehaviour
{
    private CWMovePath m_Move;
    public GameObject m_gActor;
    public CWShipManager m_ShipManager;

    public CWMovePath.Callback_EndEvent EndEventFuc;
	// Use this for initialization
	void Start () {
        m_Move = this.gameObject.GetComponent<CWMovePath>();
        if(m_ShipManager != null)
        {
            if(m_ShipManager == CWGame.m_ShipManager)
            {
                ShipMainUI.MoveEffectShow(true);
                
            }
            m_Move.m_gActor = m_ShipManager.gameObject;
        }
        else
        {
            m_Move.m_gActor = m_gActor;
        }

        m_Move.m_bBlockCheck = true;

        m_Move.EndEvent = EndEventFuc;
        m_Move.enabled = true;
	}
    void OnDestroy()
    {
        if(m_ShipManager != null)
        {
            if (m_ShipManager == CWGame.m_ShipManager)
            {
                ShipMainUI.MoveEffectShow(false);
            }
        }
    }
}
