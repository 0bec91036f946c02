/*
 * The bonus drone a player gets on restarting after a game over: a drone beside the player's ship
 * that follows it for a while.
 */
using UnityEngine;

public static class CWGuestDrone
{
    const float LIFETIME = 60f;

    public static void StartBonusDrone()
    {
        if (CWGame.m_ShipManager == null)
            return;
        Transform tHero = CWGame.m_ShipManager.transform;
        GameObject gDrone = CWDroneManager.GetNewDrone(0, CWGame.GetLevel(), tHero.position + tHero.right * 4f);
        CWDrone kDrone = gDrone.GetComponent<CWDrone>();
        kDrone.m_gFollow = tHero.gameObject;
        kDrone.SetAI(true);
        Object.Destroy(gDrone, LIFETIME);
    }
}
