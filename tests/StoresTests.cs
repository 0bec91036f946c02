// The item store (J9), the ship store (J10) and the cash shop (J22), run from the start as a player runs
// them: log in, name, skip the tutorial; later sessions log in and press start. Money that a player has
// earned elsewhere is put into the save (player.txt) between sessions.
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class StoresTests
{
    const string LogIn = "frames 30\ntype CWLogindlg.m_kInput {0}\ntype CWLogindlg.m_kInput2 secret1\nclick CWLogindlg.SubmitText\nframes 60\n";
    const string Start = "click ShipMainUI.GameStart\nseconds 2\n";
    // The item store on a tab (0 weapons, 1 ship parts, 3 used-up items), with the slot's item chosen.
    const string Pick = "click CWStoreItemInfo.SelectType{0}\nframes 3\nclick StoreList/ESlot-{1}/CWEquipStoreItem.SelectClick\n";

    // A first session: the ID registers, the character is named, the tutorial is skipped.
    static string NewPlayer(string id = "pilot1", string name = "Captain", string dir = null)
    {
        dir = dir ?? Play.NewDataDir();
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
    // cash-only item bought for gold: nothing is paid and nothing is added; weapons held are not sold
    // with sell all by a beginner.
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
        // Two missiles held (blast range 2): below level 6 sell all is refused for weapons.
        File.AppendAllText(Path.Combine(dir, "cwinven.dat"), "inv 17 2\n");
        output = Run(dir, "click ShipMainUI.BlockStore\nframes 3\nopen MyInven\nframes 3\nclick MyItemList/ESlot-0/CWEquipStoreItem.SelectClick\n" +
            "show ItemInfo\nclick CalviVoUI.SellAll\nseconds 1\nshow HUD_GOLD\n");
        Assert.Contains("ItemInfo/WeaponInfo/Range: \"range 2\"", output);
        Assert.Contains("[MessageBox] chobodontsell", output);
        Assert.Contains("HUD_GOLD/Value: \"30\"", output.Substring(output.IndexOf("> click CalviVoUI.SellAll")));
    }

    // J10: the store's premium ship is previewed and bought for its gems and becomes the player's ship
    // (a new saved slot); the player's own ship is photographed and put up for 30 gems, listed in the
    // store with its picture in Store/; after another account has played here, the listing is still
    // there, bought for its gold price (1,000: a third slot), and taken off again.
    [Fact]
    public void ShipStoreBuysAShipAndListsTheShipThePlayerPutsUp()
    {
        string dir = NewPlayer();
        Save(dir, "cash", "500");
        string output = Run(dir, "click ShipMainUI.ShowStore\nframes 3\nclick ShipList/ESlot-2/CWShipSlot.SelectClick\nframes 2\nshow STORE\n" +
            "click CWShipStore.StartGame\nclick CWPopupMenu.OnButton1\nseconds 1\nshow\n" +
            "click ShipMainUI.RegStorePop\nframes 2\nclick CWRegStorePop.RegStoreCapture\nclick CWRegStorePop.RegStoreOK\nshow MESSAGEBOX\n" +
            "click CWMessageBox.OnOk\nseconds 6\nshow HUD_DIAMOND\n");
        NewPlayer("rookie1", "Rookie", dir);
        output += Run(dir, "click ShipMainUI.ShowStore\nframes 3\nshow ShipList\n" +
            "click ShipList/ESlot-3/CWShipSlot.SelectClick\nframes 2\nclick CWShipStore.StartGame\nclick CWPopupMenu.OnButton1\nseconds 1\n" +
            "show HUD_GOLD\nclick ShipMainUI.ShowStore\nframes 3\n" +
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
        Assert.Contains("HUD_GOLD/Value: \"0\"", output);
        Assert.Contains("slot 2 dead 0", File.ReadAllText(Path.Combine(dir, "ships.txt")));
        Assert.Single(Directory.GetFiles(Path.Combine(dir, "Store"), "User_*.png"));
        Assert.Contains("ShipList/ESlot-3/Deleted: \"Deleted\"", output);
        Assert.Empty(Directory.GetFiles(Path.Combine(dir, "Store"), "User_*.pck"));
        Assert.DoesNotContain("Exception", output);
    }

    // J10 collection: another pilot's ship (a second account on this machine, its ship on the file
    // server) is listed with its owner, previewed and bought for gold; it becomes the player's ship.
    [Fact]
    public void CollectionListsAnotherPilotsShipAndBuysItForGold()
    {
        string dir = NewPlayer("alice1", "Alice");
        Run(dir, "click ShipMainUI.ShowStore\nframes 2\nclick CWShipStore.OutStore\nframes 2\n", "alice1");
        File.Copy(Path.Combine(dir, "1001_Shipdata.pck"), Path.Combine(dir, "fileserver", "1001_Shipdata.pck"), true);
        string output = Play.Run("game", string.Format(LogIn, "bobby1") + "click ShipMainUI.GameStart\ntype CWGameNameInput.m_kInput Bobby\n" +
            "click CWGameNameInput.OnSendName\nseconds 3\nclick CWTutorial.SkipFuction\nseconds 2\n" +
            "click ShipMainUI.ShowCollection\nseconds 1\nshow RANKING\n" +
            "click CWShipStore.StartGame\nclick CWPopupMenu.OnButton1\nseconds 1\nshow\nquit\n", dir);
        Assert.Contains("WWWW Success 1001_Shipdata.pck", output);
        Assert.Contains("RANKING/ShipList/ESlot-0/Title: \"Lv.1 [00ffff]Alice\"", output);
        Assert.Contains("RANKING/m_kUIBlockCountInfo: \"13/70\"", output);
        Assert.Contains("RANKING/m_kUIPrice: \"2\"", output);
        Assert.Contains("RANKING/m_kRankInfo: \"Rank 1: score", output);
        Assert.Contains("HUD_GOLD/Value: \"998\"", output);
        Assert.Contains("MessageLine(Clone): \"InsertMyshp\"", output);
        Assert.Contains("slot 1 dead 0", File.ReadAllText(Path.Combine(dir, "ships.txt")));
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

    // Another pilot's ship on the file server: the store's crystal ship (HP 595).
    static void PilotShip(string dir, int id)
    {
        string[] blocks = { "16 4 16 1 4 1", "15 4 16 50 4 1", "17 4 16 50 4 1", "16 4 15 50 4 1", "16 4 17 50 4 1", "15 4 15 50 4 1",
            "17 4 15 50 4 1", "15 4 17 50 4 1", "17 4 17 50 4 1", "16 4 14 18 0 1", "16 5 17 13 0 1", "15 4 14 21 0 1", "16 3 16 19 0 1" };
        File.WriteAllText(Path.Combine(dir, "fileserver", id + "_Shipdata.pck"), "CWSHIP 1\nhp 1.0000\n" + string.Join("\n", blocks) + "\n");
    }

    // J11: a pilot in the world (the server's) shows the price of a copy of the ship (161 gems) and of a
    // rental (2 %, 3 gems); the rented ship flies until its minute runs out in the world, then the player's
    // own ship is back; the pilot picked again, a copy is bought then and becomes the player's ship.
    [Fact]
    public void AnotherPilotsShipIsRentedForAMinuteThenBought()
    {
        string dir = NewPlayer("alice1", "Alice");
        Save(dir, "cash", "200");
        PilotShip(dir, 1002);
        string output = Run(dir, "show HUD_HP\nserver UserJoin 0 Dave 1160 30 1160\nframes 3\nopen UserDlg\nclick CWShipInfo.SelectShip 1002\nframes 3\n" +
            "show UserDlg\nclick CWShipInfo.OnRental\nclick CWPopupMenu.OnButton1\nseconds 1\nshow HUD_HP\nshow m_kGemsText\n" +
            "click CWShipInfo.OnPrice\nclick ShipMainUI.ShowWar\nseconds 30\nshow RestTime\nseconds 32\nshow HUD_HP\n" +
            "click ShipMainUI.ShowWait\nopen UserDlg\nclick CWShipInfo.SelectShip 1002\nframes 3\nclick CWShipInfo.OnPrice\nclick CWPopupMenu.OnButton1\nseconds 1\n" +
            "show m_kGemsText\nshow HUD_HP\n", "alice1");
        Assert.Contains("UserDlg/m_kPrice: \"161\"", output);
        Assert.Contains("UserDlg/m_kPriceRental: \"3\"", output);
        Assert.Contains("[CWExport] cash log: item 7 price -3", output);
        Assert.Contains("m_kGemsText: \"200 - 3\"", output);
        Assert.Contains("[MessageBox] You can not purchase during rental", output);
        Assert.Matches("RestTime/m_kText: \"2[89] sec\"", output);
        Assert.Contains("[MessageBox] Rental time has ended.", output);
        Assert.Contains("[CWExport] cash log: item 8 price -161", output);
        Assert.Contains("m_kGemsText: \"197 - 161\"", output);
        // the hero's HP: its own ship, the rented one, its own again, the bought copy
        string[] hp = Regex.Matches(output, "HUD_HP/Value: \"([0-9/]+)\"").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
        Assert.Equal(new[] { hp[0], "595/595", hp[0], "595/595" }, hp);
        Assert.Contains("15 4 16 50 4 1", File.ReadAllText(Path.Combine(dir, "MySlot-1.pck")));
        Assert.DoesNotContain("Exception", output);
    }

    // J11 who bought my ship: a second pilot on this machine buys a copy of the player's ship (161 gems);
    // the player's list of buyers shows it, and taking the gems gives a tenth of the price, once.
    [Fact]
    public void WhoBoughtMyShipListsTheBuyerAndPaysItsShareOnce()
    {
        string dir = NewPlayer("alice1", "Alice");
        Save(dir, "cash", "500");
        Run(dir, "click ShipMainUI.ShowStore\nframes 3\nclick ShipList/ESlot-2/CWShipSlot.SelectClick\nframes 2\n" +
            "click CWShipStore.StartGame\nclick CWPopupMenu.OnButton1\nseconds 1\n", "alice1");
        File.Copy(Path.Combine(dir, "1001_Shipdata.pck"), Path.Combine(dir, "fileserver", "1001_Shipdata.pck"), true);
        Save(NewPlayer("bobby1", "Bobby", dir), "cash", "200");
        Run(dir, "open UserDlg\nclick CWShipInfo.SelectShip 1001\nframes 3\nclick CWShipInfo.OnPrice\nclick CWPopupMenu.OnButton1\nseconds 1\n", "bobby1");
        string output = Run(dir, "open UserDlg\nopen BuyUserList\nframes 3\nshow BuyUserList\nclick CWBuyUserSlot.OnAccept\n" +
            "click CWBuyUserSlot.OnAccept\nframes 2\nshow\n", "alice1");
        Assert.Contains("BuyUserList/AchieveSlot-0/Name: \"Bobby\"", output);
        Assert.Contains("BuyUserList/AchieveSlot-0/Price: \"16\"", output);
        Assert.Contains("BuyUserList/AchieveSlot-0/Accept: \"Receive Gem\"", output);
        Assert.Contains("m_kGemsText: \"200 + 16\"", output);
        Assert.Contains("BuyUserList/AchieveSlot-0/Accept: \"Confirm\"", output);
        Assert.Single(Regex.Matches(output, Regex.Escape("[MessageBox] You received 16 gems for your ship.")));
        Assert.DoesNotContain("AchieveSlot-1", output);
        Assert.DoesNotContain("Exception", output);
    }

    // J11 refusals: a rental or a copy that costs more gems than the player has offers the cash shop,
    // which this desktop player doesn't have.
    [Fact]
    public void RentalAndCopyWithoutTheGemsAreRefused()
    {
        string dir = NewPlayer("alice1", "Alice");
        Save(dir, "cash", "2");
        PilotShip(dir, 1002);
        string output = Run(dir, "server UserJoin 0 Dave 1160 30 1160\nframes 3\nopen UserDlg\nclick CWShipInfo.SelectShip 1002\nframes 3\n" +
            "click CWShipInfo.OnRental\nclick CWPopupMenu.OnButton1\nclick CWPopupMenu.OnButton1\nshow MESSAGEBOX\nclick CWMessageBox.OnOk\n" +
            "click CWShipInfo.OnPrice\nclick CWPopupMenu.OnButton1\nclick CWPopupMenu.OnButton2\nseconds 1\nshow\n", "alice1");
        Assert.Equal(2, Regex.Matches(output, Regex.Escape("[MessageBox] Cash is not enough!: BuyGems? [BuyGems] [Cancel]")).Count);
        Assert.Contains("MESSAGEBOX/m_kText: \"Pcnotuse\"", output);
        Assert.DoesNotContain("cash log", output);
        Assert.DoesNotContain("UI Root/RestTime", output);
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
