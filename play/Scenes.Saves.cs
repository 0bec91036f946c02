// The saves part of the game scene: the repair popup and the saved ship slots, the rewarded-ad buttons,
// the quit (auto hunter) dialog with its offline report, and the practice range's button and panel.
using UnityEngine;

public static partial class Scenes
{
    static partial void WireSaves()
    {
        // The upgrade help box is a popup (back closes it first): hidden until shown.
        if (Main.m_gHelpBox == null)
            Main.m_gHelpBox = Child(UiRoot, "HelpBox", false, "CWHelpBox").GetComponent<CWHelpBox>();

        // Repair (ShipMainUI.RepairBlock opens it) and the LOADSHIP panel: its slot prefab and info panel.
        Main.m_gRestoreUI = Child(UiRoot, "RestoreUI", false, "CWRepairShipUI");
        GameObject load = Main.m_gPanelList[(int)ShipMainUI.GAMETYPE.LOADSHIP];
        var inven = load.GetComponent<CWLoadInven>();
        inven.m_nWidth = 120;
        GameObject slot = EngineHost.CreateAsset("LoadSlot");
        Fill(slot.AddComponent<CWLoadSlot>(), 0);
        inven.m_gPrefab = slot;
        // The picture a slot shows when its ship has none (the icon art is not here: a blank one).
        Resources.HostRegister("Icons/Starter", new Texture2D(64, 64) { name = "Starter" });
        inven.m_kLoadInfo = Child(load, "LoadInfo", true, "CWLoadInfo").GetComponent<CWLoadInfo>();

        // A rewarded-ad button beside what it pays for: gems on the stage, fuel in the energy menu,
        // repair in the slot info, restore in the repair popup.
        AdButton(Main.m_gPanelList[(int)ShipMainUI.GAMETYPE.WAIT], "AdGems", CWAdmob.TYPE.GEMS);
        if (Main.m_gEnergeMenu == null)
            Main.m_gEnergeMenu = Child(UiRoot, "EnergeMenu", false);
        AdButton(Main.m_gEnergeMenu, "AdFuel", CWAdmob.TYPE.FUEL);
        AdButton(inven.m_kLoadInfo.gameObject, "AdRepair", CWAdmob.TYPE.REPAIR);
        AdButton(Main.m_gRestoreUI, "AdRestore", CWAdmob.TYPE.RESTORE);

        // The quit dialog (CWStage.QuitGame opens it): the auto-hunt toggle, then quit.
        var stage = Main.m_gPanelList[(int)ShipMainUI.GAMETYPE.WAIT].GetComponent<CWStage>();
        stage.m_gAutoHunterdlg = Child(UiRoot, "AutoHunterDlg", false, "CWReportStartDlg");
        // The rate-the-app dialog (its OK button calls CWClientManager.OpenMarketUrl), with its text and close button.
        stage.m_gStarEventdlg = Child(UiRoot, "StarEventDlg", false);
        Child(stage.m_gStarEventdlg, "Text", true, "UILabel").GetComponent<UILabel>().text = "StarEvent";
        Child(stage.m_gStarEventdlg, "CloseButton", true, "CWActiveClose").GetComponent<CWActiveClose>().m_gTarget = stage.m_gStarEventdlg;

        // The offline report (shown at the start): a slot for each kind of block mined, with its count.
        var report = Main.m_gReport.GetComponent<CWGameReport>();
        report.m_gInven = Child(Main.m_gReport, "Mined", true);
        report.m_gSlot = Child(report.m_gInven, "Slot", true);
        Child(report.m_gSlot, "Texture", true, "UITexture");
        Child(report.m_gSlot, "Count", true, "UILabel");

        // The practice range's button (shown up to level 5) and its two side buttons.
        Main.m_gTutomap = Child(UiRoot, "TutoMap", false, "CWTutoMap");
        Main.m_gTutomap.GetComponent<CWTutoMap>().m_gBtt = new[] { Child(UiRoot, "TutoBtt1", false), Child(UiRoot, "TutoBtt2", false) };
    }

    static void AdButton(GameObject parent, string name, CWAdmob.TYPE type)
    {
        var ad = Child(parent, name, true, "CWAdmob").GetComponent<CWAdmob>();
        ad.m_nType = type;
        ad.m_LoadInfo = Find<CWLoadInfo>();
        ad.m_RepairInfo = Find<CWRepairShipUI>();
    }
}
