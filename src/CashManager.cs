/*
 * Stands in for the in-app purchase (billing) service that sells the gem packs. This stand-in
 * answers every purchase as unpaid: nothing is charged and no gems are given; the answer is
 * printed and shown to the player.
 */
using UnityEngine;

public class CashManager
{
    public static CashManager Instance = new CashManager();

    void Buy(int nGems)
    {
        Debug.Log("[CashManager] purchase of " + nGems + " gems: not paid");
        CWPopupManager.GetInstance.MessageBox("PurchaseFail");
    }

    public void Buy1100()
    {
        Buy(1100);
    }

    public void Buy5500()
    {
        Buy(5500);
    }

    public void Buy11000()
    {
        Buy(11000);
    }

    public void Buy22000()
    {
        Buy(22000);
    }

    public void Buy55000()
    {
        Buy(55000);
    }
}
