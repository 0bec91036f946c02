// The item store (J9), the ship store (J10) and the cash shop (J22), run from the start as a player runs
// them: log in, name, skip the tutorial; later sessions log in and press start. Money that a player has
// earned elsewhere is put into the save (player.txt) between sessions.
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

public class StoresTests
{
    const string LogIn = "frames 30\ntype CWLogindlg.m_kInput {0}\ntype CWLogindlg.m_kInput2 secret1\nclick CWLogindlg.SubmitText\nframes 60\n";
    const string Start = "click ShipMainUI.GameStart\nseconds 2\n";
    // The item store on a tab (0 weapons, 1 ship parts, 3 used-up items), with the slot's item chosen.
    const string Pick = "click CWStoreItemInfo.SelectType{0}\nframes 3\nclick StoreList/ESlot-{1}/CWEquipStoreItem.SelectClick\n";

    // A first session: the ID registers, the character is named, the tutorial is skipped.
    static string NewPlayer(string id = "pilot1", string name = "Captain")
    {
        string dir = Play.NewDataDir();
        Play.Run("game", string.Format(LogIn, id) + "click ShipMainUI.GameStart\ntype CWGameNameInput.m_kInput " + name +
            "\nclick CWGameNameInput.OnSendName\nseconds 3\nclick CWTutorial.SkipFuction\nseconds 2\nquit\n", dir);
        return dir;
    }

    // The save's line "key value" set (gold, cash, energy "now 1").
    static void Save(string dir, string key, string value)
    {
        string player = Path.Combine(dir, "player.txt");
        File.WriteAllText(player, Regex.Replace(File.ReadAllText(player), "^" + key + " .*$", key + " " + value, RegexOptions.Multiline));
    }

    static string Run(string dir, string commands, string id = "pilot1") =>
        Play.Run("game", string.Format(LogIn, id) + Start + commands + "quit\n", dir);

    static string Pick_(int tab, int slot) => string.Format(Pick, tab, slot);

    // J9: two stone blocks (the count held up) for 20 gold each, a shield for 2 gems and a coal for 10
    // gold; one stone sold back for 10 gold, the other with sell all; the coal burnt for energy.
    [Fact]
    public void ItemStoreBuysWithGoldAndCashSellsAndCharges()
    {
        string dir = NewPlayer();
        Save(dir, "cash", "5");
        Save(dir, "energy", "500 1");
        string output = Run(dir, "click ShipMainUI.BlockStore\nframes 3\n" + Pick_(1, 1) +
            "click CalviVoUI.BuyPlus_Down\nseconds 0.3\nclick CalviVoUI.BuyPlus_UP\nclick CalviVoUI.BuyClick\nseconds 1\nshow\n" +
            Pick_(3, 1) + "click CalviVoUI.BuyCashClick\n" + Pick_(3, 6) + "click CalviVoUI.BuyClick\nseconds 1\nshow m_kGemsText\n" +
            "open MyInven\nframes 3\nshow MyItemList\nclick MyItemList/ESlot-0/CWEquipStoreItem.SelectClick\n" +
            "click CalviVoUI.SellClick\nseconds 1\nshow HUD_GOLD\nclick CalviVoUI.SellAll\nseconds 1\nshow HUD_GOLD\n" +
            "click MyItemList/ESlot-0/CWEquipStoreItem.SelectClick\nclick ShipMainUI.RepairEnergy\nframes 2\nshow ItemInfo\n" +
            "click CalviVoUI.ChgPlus_Down\nframes 1\nclick CalviVoUI.ChgPlus_UP\nclick CalviVoUI.ChargeClick\nframes 2\nshow ItemInfo\n");
        Assert.Contains("MessageLine(Clone): \"Stone block/BuyItem\"", output);
        Assert.Contains("HUD_GOLD/Value: \"960\"", output);
        Assert.Contains("[CWExport] cash log: item", output);
        Assert.Contains("m_kGemsText: \"5 - 2\"", output);
        Assert.Contains("MyItemList/ESlot-0/Count: \"2\"", output);
        Assert.Contains("MyItemList/ESlot-1/Count: \"1\"", output);
        Assert.Contains("HUD_GOLD/Value: \"960\"", output.Substring(output.IndexOf("> click CalviVoUI.SellClick")));
        Assert.Contains("HUD_GOLD/Value: \"970\"", output);
        Assert.Contains("ItemInfo/m_kTitle: \"Coal\"", output);
        Assert.Contains("ItemInfo/EnergyInfo/GetEnergy: \"25\"", output);
        Assert.Contains("ItemInfo/m_kCount: \"0\"", output.Substring(output.IndexOf("> click CalviVoUI.ChargeClick")));
        Assert.DoesNotContain("Exception", output);
    }

    // J9 refusals: a weapon above the player's level, gems the player lacks, gold the player lacks, and a
    // cash-only item bought for gold: nothing is paid and nothing is added.
    [Fact]
    public void ItemStoreRefusesLowLevelTooLittleMoneyAndWhatGoldCannotBuy()
    {
        string dir = NewPlayer();
        Save(dir, "gold", "30");
        string output = Run(dir, "click ShipMainUI.BlockStore\nframes 3\n" + Pick_(0, 2) + "click CalviVoUI.BuyClick\nshow MESSAGEBOX\n" +
            "click CWMessageBox.OnOk\n" + Pick_(3, 1) + "click CalviVoUI.BuyClick\nclick CalviVoUI.BuyCashClick\nshow MESSAGEBOX\n" +
            "click CWMessageBox.OnOk\n" + Pick_(1, 11) + "click CalviVoUI.BuyClick\nshow MESSAGEBOX\nseconds 1\nshow HUD_GOLD\n" +
            "open MyInven\nframes 3\nshow MyItemList\n");
        Assert.Contains("MESSAGEBOX/m_kText: \"level is not enough!\"", output);
        Assert.Equal(2, Regex.Matches(output, "MESSAGEBOX/m_kText: \"Money is not enough!\"").Count);
        Assert.Contains("HUD_GOLD/Value: \"30\"", output);
        Assert.DoesNotContain("cash log", output);
        Assert.DoesNotContain("MyItemList/ESlot-0/Count: \"", output);
    }

    // J10: the store's premium ship is previewed and bought for its gems and becomes the player's ship
    // (a new saved slot); the player's own ship is photographed and put up for 30 gems, listed in the
    // store with its picture in Store/, and taken off again.
    [Fact]
    public void ShipStoreBuysAShipAndListsTheShipThePlayerPutsUp()
    {
        string dir = NewPlayer();
        Save(dir, "cash", "500");
        string output = Run(dir, "click ShipMainUI.ShowStore\nframes 3\nclick ShipList/ESlot-2/CWShipSlot.SelectClick\nframes 2\nshow STORE\n" +
            "click CWShipStore.StartGame\nclick CWPopupMenu.OnButton1\nseconds 1\nshow\n" +
            "click ShipMainUI.RegStorePop\nframes 2\nclick CWRegStorePop.RegStoreCapture\nclick CWRegStorePop.RegStoreOK\nshow MESSAGEBOX\n" +
            "click CWMessageBox.OnOk\nseconds 6\nshow HUD_DIAMOND\nclick ShipMainUI.ShowStore\nframes 3\nshow ShipList\n" +
            "click ShipList/ESlot-3/CWShipSlot.SelectClick\nframes 2\nclick CWShipStore.DeleteAir\nframes 1\nshow ShipList\nclick CWShipStore.OutStore\nframes 2\n");
        Assert.Contains("STORE/m_kUIPrice: \"300\"", output);
        Assert.Contains("STORE/m_kUIBlockCountInfo: \"13/70\"", output);
        Assert.Contains("[CWExport] cash log: item 3 price -300", output);
        Assert.Contains("m_kGemsText: \"500 - 300\"", output);
        Assert.Contains("MessageLine(Clone): \"InsertMyshp\"", output);
        Assert.Contains("slot 1 dead 0", File.ReadAllText(Path.Combine(dir, "ships.txt")));
        Assert.Contains("MESSAGEBOX/m_kText: \"Would you like to register?\"", output);
        Assert.Contains("HUD_DIAMOND/Value: \"170\"", output);
        Assert.Contains("ShipList/ESlot-3/Title: \"Lv.1\"", output);
        Assert.Single(Directory.GetFiles(Path.Combine(dir, "Store"), "User_*.png"));
        Assert.Contains("ShipList/ESlot-3/Deleted: \"Deleted\"", output);
        Assert.Empty(Directory.GetFiles(Path.Combine(dir, "Store"), "User_*.pck"));
        Assert.DoesNotContain("Exception", output);
    }

    // J10 refusals: a ship above the player's level, one that costs more gems than the player has left,
    // and putting a ship up without the gems for it.
    [Fact]
    public void ShipStoreRefusesALowLevelTooLittleCashAndRegistrationWithoutCash()
    {
        string dir = NewPlayer();
        Save(dir, "cash", "4100");
        const string Buy = "click ShipMainUI.ShowStore\nframes 3\nclick ShipList/ESlot-{0}/CWShipSlot.SelectClick\nframes 2\n" +
            "click CWShipStore.StartGame\nclick CWPopupMenu.OnButton1\nseconds 1\nshow\n";
        string output = Run(dir, string.Format(Buy, 1) + string.Format(Buy, 0) + string.Format(Buy, 1));
        Assert.Contains("MessageLine(Clone): \"Low level\"", output);
        Assert.Contains("[CWExport] cash log: item 3 price -1500", output);
        Assert.Contains("MessageLine(Clone): \"Cash is not enough!\"", output);
        Assert.DoesNotContain("price -4000", output);
        Save(dir, "cash", "10");
        output = Run(dir, "click ShipMainUI.RegStorePop\nframes 2\nclick CWRegStorePop.RegStoreCapture\nclick CWRegStorePop.RegStoreOK\nframes 1\nshow\n");
        Assert.Contains("MessageLine(Clone): \"Not enough cash!\"", output);
        Assert.DoesNotContain("Would you like to register?", output);
        Assert.Empty(Directory.GetFiles(Path.Combine(dir, "Store"), "User_*"));
    }

    // J22: the cash menu on this desktop player says it is not available; a pack bought anyway goes to
    // the billing stand-in, which answers unpaid, and no gems come.
    [Fact]
    public void CashShopIsNotAvailableOnThePcAndPacksStayUnpaid()
    {
        string output = Run(NewPlayer(), "click ShipMainUI.CashMenu\nshow MESSAGEBOX\nclick CWMessageBox.OnOk\n" +
            "click CWCash.Buy_1\nclick CWPopupMenu.OnButton1\nclick CWCash.Buy_5\nclick CWPopupMenu.OnButton1\nseconds 1\nshow\n");
        Assert.Contains("MESSAGEBOX/m_kText: \"Pcnotuse\"", output);
        Assert.DoesNotContain("UI Root/CashMenu", output);
        Assert.Contains("[CashManager] purchase of 1100 gems: not paid", output);
        Assert.Contains("[CashManager] purchase of 55000 gems: not paid", output);
        Assert.Contains("HUD_DIAMOND/Value: \"0\"", output);
        Assert.DoesNotContain("cash log", output);
    }
}
