/*
 * The "go to the gold mine" guide of the war screen; OnReset ends a trip once the ship has arrived.
 */
using UnityEngine;

public class CWGoGold : MonoBehaviour
{
    public bool m_bGoing;

    public void OnReset()
    {
        m_bGoing = false;
    }
}
