/*
 * Presents one chosen ship for inspection and launches play with it. SetShip borrows the ship
 * object by moving it under m_gPos, remembering its former parent and local position so CloseShip
 * can put it back. The panel also lists the ship's block, engine, weapon and booster counts from
 * the native library. StartGame needs a prior SetShip; it then loads the matching slot into the
 * game's ship manager, fills energy and places the ship at the world map start.
 */
using UnityEngine;
using CWEnum;
using System.Runtime.InteropServices;
using CWUpdateSystem;
using CyraLio;

public class CWCashShipInfo : CWBehaviour
{
    [DllImport("CWExport")]
    static extern void CBGetWorldMapStart(ref int sx, ref int sz);
    [DllImport("CWExport")]
    static extern int CBGetBlockNowCount(int nEntity);
    [DllImport("CWExport")]
    static extern int CBGetEngineNowCount(int nEntity);
    [DllImport("CWExport")]
    static extern int CBGetWeaponNowCount(int nEntity);
    [DllImport("CWExport")]
    static extern int CBGetBusterNowCount(int nEntity);  
    [DllImport("CWExport")]
    static extern void CBSetEnergy(int nEntity, int nEnergy);
    [DllImport("CWExport")]
    static extern int CBGetMaxEnergy(int nEntity);
    [DllImport("CWExport")]
    static extern int CBSetSelectShip(int nShipNumber);


    public UILabel m_title;
    public GameObject m_gPos = null;
    public UILabel m_InfoText;

    Transform m_gParent ;
    Vector3 m_vLocalPos;
    GameObject m_gSelect = null;

    public void StartGame()
    {
        CWShipManager ship = m_gSelect.GetComponent<CWShipManager>();
        if (ship == null) return;
        // The native call turns the ship number into a save slot, which is then loaded into the
        // active ship manager.
        int nSlot = CBSetSelectShip(ship.m_nShipNumber);
        CWGame.m_ShipManager.LoadSlot(nSlot);
        int nMaxEnergy = CBGetMaxEnergy(CWGame.m_ShipManager.m_nShipNumber);
        // Energy starts full, at the ship's native maximum.
        CBSetEnergy(CWGame.m_ShipManager.m_nShipNumber, nMaxEnergy);

        int x = 0, z = 0;
        CBGetWorldMapStart(ref x, ref z);
        // Height is fixed at 30; x and z come from the world map start.
        Vector3 vPos = new Vector3(x , 30f , z);
        CWGame.m_ShipManager.SetPostion(vPos);
        ShipMainUI.GoStage();
    }

	public void CloseShip()
	{
		if (m_gSelect == null) return;
		CWLib.SetParent(m_gSelect, m_gParent.gameObject);
		m_gSelect.transform.localPosition = m_vLocalPos;
	}


    public void SetShip(GameObject gg , string szName)
    {
        // Returns any previously shown ship to its place before the new one is borrowed.
        CloseShip();
        m_gSelect = gg;

        m_vLocalPos = gg.transform.localPosition;
        m_gParent = gg.transform.parent;

        CWLib.SetParent(gg, m_gPos);

        m_title.text = szName;


        CWShipManager ship = gg.GetComponent<CWShipManager>();
        if (ship != null)
        {
            int nBlockSlotCount = CBGetBlockNowCount(ship.m_nShipNumber);
            int nEngineSlotCount = CBGetEngineNowCount(ship.m_nShipNumber);
            int nWeaponSlotCount = CBGetWeaponNowCount(ship.m_nShipNumber);
            int nBoosterSlotCount = CBGetBusterNowCount(ship.m_nShipNumber);

            string szText = "Block      : " + nBlockSlotCount.ToString() + "\n";
            szText += "Engine     : " + nEngineSlotCount.ToString() + "\n";
            szText += "Weapon     : " + nWeaponSlotCount.ToString() + "\n";
            szText += "Buster     : " + nBoosterSlotCount.ToString() + "\n";

            m_InfoText.text = szText;
        }
    }

    protected override void Close()
    {
        CloseShip();

        base.Close();
    }



    protected override void Init()
    {
        base.Init();
    }

    public override void Run()
    {
        base.Run();
    }

}
