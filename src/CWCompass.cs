/*
 * Shows how many compass items the native inventory holds. A click opens the compass view, removes
 * one compass item through the ship manager by its native item number, and re-reads the count for
 * the label.
 */
using UnityEngine;
using System.Runtime.InteropServices;
using CyraLio;

public class CWCompass : CWBehaviour {
    public UISprite m_Sprite;
    public UILabel m_kCount;
    public GameObject m_gCompassObject;

    [DllImport("CWExport")]
    private static extern int CBGetCompassGItemNumber();

    [DllImport("CWExport")]
    private static extern int CBGetCompassCount(int nEntity);

    void CWDisable() {
        m_Sprite.enabled = false;
    }

    void CWActive() {
        m_Sprite.enabled = true;
    }

    protected override void Init() {
        int nVal = CBGetCompassCount(CWGame.m_ShipManager.m_nShipNumber);
        m_kCount.text = nVal.ToString();

        base.Init();
    }

    public void CloseCompass() {
        m_gCompassObject.SetActive(false);
    }

    public void UseCompass() {
        m_gCompassObject.SetActive(true);
    }

    /// <summary>
    /// The count is read again after DeleteItem, so the label shows the value after removal.
    /// </summary>
    public void Click() {
        UseCompass();
        int nType = CBGetCompassGItemNumber();
        CWGame.m_ShipManager.DeleteItem(nType);
        int nVal = CBGetCompassCount(CWGame.m_ShipManager.m_nShipNumber);
        m_kCount.text = nVal.ToString();
    }
}
