using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class FightTests
{
    // A new player: logs in, names the character, skips the tutorial (the starter ship: a cannon, a
    // picking block, a booster) and is at the home stage.
    const string NewPlayer = "frames 30\ntype CWLogindlg.m_kInput pilot1\ntype CWLogindlg.m_kInput2 secret1\n" +
        "click CWLogindlg.SubmitText\nframes 60\nclick ShipMainUI.GameStart\ntype CWGameNameInput.m_kInput Captain\n" +
        "click CWGameNameInput.OnSendName\nseconds 3\nclick CWTutorial.SkipFuction\nseconds 2\n";
    // Launch, and come down to the lowest flying height with the height buttons and the slider.
    const string Launch = "click ShipMainUI.ShowWar\nseconds 4\nclick CWShipTrasnform.OnHeightLow\nseconds 1\n" +
        "click CWShipTrasnform.OnHeightRelease\nclick CWWarGame.OnHeightSlider\n";
    // Fly with the joystick (a drag towards x,y) for some seconds, then let it go.
    static string Fly(string dir, int seconds) => $"click CWUIJoystick.OnDragFuction {dir}\nseconds {seconds}\nclick CWUIJoystick.OnPress false\nseconds 1\n";
    // Taps on the screen where the target shows: each aims there and shoots (the screen is shown between).
    static string Taps(string at, int n)
    {
        string s = "";
        for (int i = 0; i < n; i++) s += $"click CWWarGame.OnClickFuction {at}\nseconds 0.5\nshow\nseconds 0.5\n";
        return s;
    }

    static string Run(string commands, string dir = null) => Play.Run("game", NewPlayer + commands + "quit\n", dir);

    // The saved game of an earlier session (the native core's player.txt: "stars 9", "cash 100"...).
    static string Saved(string player)
    {
        string dir = Play.NewDataDir();
        File.WriteAllText(Path.Combine(dir, "player.txt"), player);
        return dir;
    }

    static string[] Screens(string output) => output.Split(new[] { "--- screen ---" }, System.StringSplitOptions.None);

    // J3: the launch shows the WAR panel; flown near the turret in front, the player's taps on it
    // hit it (20 a cannon shot, 1 energy each) until it breaks: its stars and its energy come in,
    // and with 9 stars saved its 2 stars reach level 2 (10 stars): the level-up line shows.
    [Fact]
    public void LaunchedHeroShootsATurretDownForStarsEnergyAndALevel()
    {
        string output = Run(Launch + "show\n" + Fly("0.38,0.93", 4) + Taps("828,450,0", 6) + "seconds 2\nshow\n", Saved("stars 9\n"));
        Assert.Contains("UI Root/WAR/m_gReturnLabel: \"return\"", output);
        Assert.Contains("UI Root/HUD_EXP/Value: \"9/10\"", output);
        Assert.Contains("UI Root/DamageShow(Clone): \"20\"", output);
        Assert.Contains("UI Root/EnergyUse: \"-1\"", output);
        Assert.Contains("MessageLine(Clone): \"Turret down: +10 energy.\"", output);
        Assert.Contains("UI Root/MessageLineText(Clone): \"Levelup\"", output);
        Assert.Contains("UI Root/HUD_EXP/Value: \"11/30\"", output);
        Assert.Contains("UI Root/HUD_EXP/m_MaxLabel: \"2.Lv\"", output);
        Assert.DoesNotContain("Exception", output);
    }

    // The same player logging in again at a next session, at the home stage.
    static readonly string Returning = NewPlayer.Substring(0, NewPlayer.IndexOf("type CWGameNameInput")) + "seconds 2\n";

    // The same player's next session, from its saved game changed in one file (pattern -> replacement).
    static string Again(string file, string pattern, string replacement, string commands)
    {
        string dir = Play.NewDataDir();
        Run("", dir);
        string saved = Path.Combine(dir, file);
        File.WriteAllText(saved, Regex.Replace(File.ReadAllText(saved), pattern, replacement));
        return Play.Run("game", Returning + commands + "quit\n", dir);
    }

    // J3: a saved game with no energy left: the launch is refused and the hero stays at the stage.
    [Fact]
    public void LaunchIsRefusedWithNoEnergyLeft()
    {
        string output = Again("player.txt", "(?m)^energy .*$", "energy 0 1", "click ShipMainUI.ShowWar\nseconds 1\nshow\n");
        Assert.Contains("UI Root/HUD_ENERGY/Value: \"0/1,200\"", output);
        Assert.Contains("MessageLine(Clone): \"Energy is not enough! war\"", output);
        Assert.DoesNotContain("UI Root/WAR/", output);
        Assert.DoesNotContain("Exception", output);
    }

    // The stone tower to the right of the launch point: flown to, tapped three times.
    static readonly string MineStone = Launch + Fly("1,0", 2) + Taps("779,463,0", 3) + "seconds 2\n";

    // J3: a shot at a block breaks the blocks around the hit; each gives its resource to the picked
    // blocks (a dozen stones here: the aim spreads with the distance); the return button brings the hero back to the stage (WAIT panel).
    [Fact]
    public void ShotBlocksGiveTheirResourceAndTheHeroReturnsToTheStage()
    {
        string output = Run(MineStone + "click CWWarGame.OnStageClick\nseconds 2\nclick ShipMainUI.PickingInvenShow1\nseconds 1\nshow\n");
        Assert.Contains("UI Root/WAIT/m_kInvenCountInfo: \"0/20\"", output);
        Assert.Matches("UI Root/PickWindow/PickInven/PickSlot\\(Clone\\)/Label: \"[1-9][0-9]*\"", output);
        Assert.DoesNotContain("UI Root/WAR/m_gReturnLabel", output.Substring(output.LastIndexOf("--- screen ---")));
        Assert.DoesNotContain("Exception", output);
    }

    // J18: the picked blocks: one slot's click moves them into the inventory (also a slot that was empty
    // when its window opened); take all moves the rest; sell all turns them into gold; the box says each
    // time that it is full.
    [Fact]
    public void PickedBlocksMoveToTheInventoryOrSellForGold()
    {
        string back = MineStone + "click CWWarGame.OnStageClick\nseconds 2\nclick ShipMainUI.PickingInvenShow1\nseconds 1\n";
        string taken = Run(back + "click CWPickSlot.SlotClick\nseconds 1\nshow\nclick ShipMainUI.AddAllPickingBlock1\nseconds 1\nshow\n");
        Assert.Contains("UI Root/WAIT/m_kInvenCountInfo: \"1/20\"", taken);
        Assert.DoesNotMatch("PickSlot\\(Clone\\)/Label: \"[1-9]", taken);
        string sold = Run(back + "show HUD_GOLD\nclick ShipMainUI.SellAllPickingBlock1\nseconds 1\nshow HUD_GOLD\n");
        Assert.Matches("HUD_GOLD/Value: \"1,000\"[\\s\\S]*HUD_GOLD/Value: \"1,0(0[1-9]|[1-9][0-9])\"", sold);
        // The window opened in flight: its empty slot fills as the blocks come in, and its button takes them.
        string pressed = Run(Launch + Fly("1,0", 2) + "click ShipMainUI.PickingInvenShow1\n" + Taps("779,463,0", 3) +
            "seconds 20\nclick PickSlot(Clone)/UIButton.OnClick\nclick CWWarGame.OnStageClick\nseconds 2\nshow\n");
        Assert.Contains("UI Root/WAIT/m_kInvenCountInfo: \"1/20\"", pressed);
        // A later flight with the box full and room for one block in the inventory: the box says it is
        // full; a block taken out and the next shots fill it again: it says so again.
        string dir = Play.NewDataDir();
        Run("", dir);
        File.WriteAllText(Path.Combine(dir, "cwinven.dat"), "cap 1 64\ninv 35 63\n" + string.Concat(Enumerable.Range(1, 6).Select(i => $"pick {i} 35 32\n")));
        string full = Play.Run("game", Returning + Launch + Fly("1,0", 2) + "click ShipMainUI.PickingInvenShow1\nframes 2\n" +
            "click PickSlot(Clone)/UIButton.OnClick\nclick CWWarGame.OnClickFuction 779,463,0\nseconds 1\nclick CWWarGame.OnClickFuction 779,463,0\n" +
            "seconds 20\nshow Managers\nquit\n", dir);
        Assert.Equal(2, Regex.Matches(full.Substring(full.LastIndexOf("> show")), "\"box is full\"").Count);
        Assert.DoesNotContain("Exception", taken + sold + pressed + full);
    }

    // J5: parked in the turret's sight, the hero is shot until its HP is gone: it falls and the
    // GAMEOVER panel shows; a launch is refused with no HP; below level 6 the game-over button resets
    // the ship for free at the stage.
    [Fact]
    public void HeroShotDownGetsGameOverAndAFreeResetBelowLevelSix()
    {
        string output = Run(Launch + Fly("0.38,0.93", 8) + "seconds 50\nshow\nclick ShipMainUI.ShowWar\nseconds 1\nshow\n" +
            "click ShipMainUI.GameOver\nseconds 3\nshow\n");
        string[] screens = Screens(output);
        Assert.Contains("UI Root/GAMEOVER/Title: \"GAME OVER\"", screens[1]);
        Assert.Contains("UI Root/HUD_HP/Value: \"0/", screens[1]);
        Assert.Contains("MessageLine(Clone): \"Blocks are not enough!  war\"", screens[2]);
        Assert.DoesNotContain("UI Root/WAR/", screens[2]);
        Assert.Contains("UI Root/WAIT/m_kInvenInfo", screens[3]);
        Assert.DoesNotContain("GAME OVER", screens[3]);
        Assert.DoesNotContain("HUD_HP/Value: \"0/", screens[3]);
        // the ship that was lost (the starter ship), not the tutorial's
        string max = Regex.Match(screens[1], "HUD_HP/Value: \"0/([0-9]+)\"").Groups[1].Value;
        Assert.Contains("HUD_HP/Value: \"" + max + "/" + max + "\"", screens[3]);
        Assert.DoesNotContain("Exception", output);
    }

    // J5: at level 6 (150 stars saved; the beginners' area warns of it) the game over leads to the
    // LOADSHIP panel, to pick or restore a saved ship, instead of the free reset.
    [Fact]
    public void GameOverFromLevelSixShowsTheShipSlots()
    {
        string output = Run(Launch + "show\n" + Fly("0.38,0.93", 8) + "seconds 50\nshow\nclick ShipMainUI.GameOver\nseconds 3\nshow LOADSHIP\nshow\n", Saved("stars 150\n"));
        string[] screens = Screens(output);
        Assert.Contains("\"You are entering the beginners' area, below your rank.\"", screens[1]);
        Assert.Contains("UI Root/HUD_EXP/m_MaxLabel: \"6.Lv\"", screens[2]);
        Assert.Contains("UI Root/GAMEOVER/Title: \"GAME OVER\"", screens[2]);
        Assert.Contains("UI Root/LOADSHIP/LoadInfo ", screens[3]);
        Assert.DoesNotContain("GAME OVER", screens[4]);
        Assert.DoesNotContain("Exception", output);
    }

    // J4: a ship saved without its booster: the auto move is refused and the hero stays where it is.
    [Fact]
    public void AutoMoveIsRefusedWithoutABooster()
    {
        string output = Again("MySlot-0.pck", "(?m)^[0-9]+ [0-9]+ [0-9]+ 21 .*\n", "",
            "click ShipMainUI.ShowWar\nseconds 4\nshow WAR\nclick CWAuto.CWClick\nseconds 2\nshow\n");
        Assert.Contains("MessageLine(Clone): \"cannot find the booster.\"", output);
        MatchCollection dist = Regex.Matches(output, "m_gStageDistLabel: \"([0-9]+)m\"");
        Assert.Equal(dist[0].Groups[1].Value, dist[dist.Count - 1].Groups[1].Value);
        Assert.DoesNotContain("Exception", output);
    }

    // J4: another player in the world, 87 m away, is picked from the follow button's list (its slot,
    // missing from the tree, calls CWUserSlot.SelectFollow): the button shows the name and the distance,
    // which shrinks as the hero flies towards them by itself; the button again ends the follow, and the
    // hero flown by hand past them is not stopped there. Followed again, the hero flies to within 10 m
    // of them; then the return button flies it to its stage.
    [Fact]
    public void FollowAndReturnFlyTheHero()
    {
        string output = Run("click ShipMainUI.ShowWar\nseconds 4\nserver UserJoin 0 Roberta 60 8 120\nframes 3\nclick CWUserSlot.CWClick\n" +
            "click CWUserSlot.SelectFollow 1002 Roberta\nseconds 2\nshow WAR\nclick CWUserSlot.CWClick\nshow WAR\n" + Fly("0.05,1", 7) + "show Hero\n" +
            "click CWUserSlot.SelectFollow 1002 Roberta\nseconds 8\nshow Hero\nclick CWWarGame.OnStageClick\nseconds 20\nshow\n");
        string[] screens = Screens(output);
        Assert.Contains("UI Root/WAR/UserSlot/m_kUserName: \"Rober\"", screens[1]);
        int near = int.Parse(Regex.Match(screens[1], "m_kDist: \"([0-9]+)\"").Groups[1].Value);
        Assert.True(near < 75, "distance " + near);
        Assert.DoesNotContain("UserSlot/m_kUserName", screens[2]);
        Match past = Regex.Match(screens[3], @"Hero  .* at \(([0-9-]+), [0-9-]+, ([0-9-]+)\)");
        int px = int.Parse(past.Groups[1].Value) - 60, pz = int.Parse(past.Groups[2].Value) - 120;
        Assert.True(px * px + pz * pz > 400, past.Value);
        Match at = Regex.Match(screens[4], @"Hero  .* at \(([0-9-]+), [0-9-]+, ([0-9-]+)\)");
        int dx = int.Parse(at.Groups[1].Value) - 60, dz = int.Parse(at.Groups[2].Value) - 120;
        Assert.True(dx * dx + dz * dz <= 100, at.Value);
        Assert.Contains("UI Root/WAIT/m_kInvenInfo", screens[5]);
        Assert.DoesNotContain("Exception", output);
    }

    // J4: the high auto keeps the hero above the ground under it: flown at the lowest height into the
    // tree tower it climbs its side (without it the hero only comes down); a shield bought for 2 cash
    // takes 10 energy and is used up.
    [Fact]
    public void HighAutoClimbsOverTheTowerAndTheShieldBoughtWithCashIsUsed()
    {
        string output = Run("click ShipMainUI.BlockStore\nframes 3\nclick CWStoreItemInfo.SelectType3\nframes 3\n" +
            "click StoreList/ESlot-1/CWEquipStoreItem.SelectClick\nclick CalviVoUI.BuyCashClick\nseconds 1\nclick ShipMainUI.ShowWait\nseconds 2\n" +
            Launch + "click CWHighAuto.CWClick\nclick CWUIJoystick.OnDragFuction 0.95,-0.32\n" +
            string.Concat(Enumerable.Repeat("seconds 0.5\nshow Hero/Body/Mesh\n", 6)) + "show WAR\nclick CWDetecting.Click\nshow WAR\nshow HUD_DIAMOND\n", Saved("cash 10\n"));
        int[] y = Regex.Matches(output, "Hero/Body/Mesh .* at \\([0-9-]+, ([0-9-]+),").Cast<Match>().Select(m => int.Parse(m.Groups[1].Value)).ToArray();
        Assert.True(Enumerable.Range(1, y.Length - 1).Any(i => y[i] >= y[i - 1] + 3), string.Join(",", y));
        string[] screens = Screens(output);
        Assert.Contains("UI Root/WAR/Detecting/m_kCount: \"1\"", screens[screens.Length - 3]);
        Assert.Contains("UI Root/WAR/Detecting/m_kCount: \"0\"", screens[screens.Length - 2]);
        Assert.Contains("UI Root/WAR/Detecting/EnergyUse: \"-10\"", screens[screens.Length - 2]);
        Assert.Contains("HUD_DIAMOND/Value: \"8\"", screens[screens.Length - 1]);
        Assert.DoesNotContain("Exception", output);
    }

    // J4: with the starter ship's booster the auto move flies the hero on by itself; the turbo, the
    // shield and the bomb are refused while the player has none (their counts show 0).
    [Fact]
    public void AutoMoveFliesOnAndConsumablesAreRefusedWithoutThem()
    {
        string output = Run(Launch + "seconds 1\nshow\nclick CWAuto.CWClick\nseconds 3\nshow\nclick CWHighAuto.CWClick\nclick CWTurbo.Click\n" +
            "click CWDetecting.Click\nclick CWBomb.Click\nseconds 1\nshow\n");
        string[] screens = Screens(output);
        int before = int.Parse(Regex.Match(screens[1], "m_gStageDistLabel: \"([0-9,]+)m\"").Groups[1].Value.Replace(",", ""));
        int after = int.Parse(Regex.Match(screens[2], "m_gStageDistLabel: \"([0-9,]+)m\"").Groups[1].Value.Replace(",", ""));
        Assert.True(after > before + 20, before + " -> " + after);
        Assert.Contains("UI Root/WAR/Turbo/m_kCount: \"0\"", screens[1]);
        Assert.Contains("MessageLine(Clone): \"Turbo not found!\"", screens[3]);
        Assert.Contains("MessageLine(Clone): \"Defence not found!\"", screens[3]);
        Assert.Contains("MessageLine(Clone): \"Bomb not found!\"", screens[3]);
        Assert.DoesNotContain("Exception", output);
    }

    // J19 (and J3): shots at the tree tower behind the launch point turn the broken trees into energy;
    // back at the stage, the energy window's charge for cash fills the energy up.
    [Fact]
    public void TreesShotDownChargeEnergyAndTheCashChargeFillsItUp()
    {
        string output = Run(Launch + Fly("0.68,-0.73", 4) + "show HUD_ENERGY\n" + Taps("710,480,0", 3) +
            "click CWWarGame.OnStageClick\nseconds 2\nclick ShipMainUI.RepairEnergy\nclick ShipMainUI.AllChargecash\nseconds 1\nshow HUD_ENERGY\n");
        Assert.Matches("MessageLine\\(Clone\\): \"Energy charged from [1-9][0-9]* tree blocks.\"", output);
        MatchCollection energy = Regex.Matches(output, "HUD_ENERGY/Value: \"1,([0-9]{3})/1,200\"");
        int before = int.Parse(energy[0].Groups[1].Value), charged = int.Parse(energy[energy.Count - 1].Groups[1].Value);
        Assert.True(before < 195, "energy " + before);
        Assert.True(charged >= 199, "energy " + charged);
        Assert.DoesNotContain("Exception", output);
    }

    // J4: a turbo, two bombs and a compass bought in the item store (its consumables tab) show on the WAR
    // panel; each button uses its item up (the bomb with the next shot; a second bomb waits out the
    // first one's cooldown); the compass shows its view for ten seconds.
    [Fact]
    public void TurboBombAndCompassAreUsedUpFromTheInventory()
    {
        string buy = "click ShipMainUI.BlockStore\nframes 3\nclick CWStoreItemInfo.SelectType3\nframes 3\n";
        foreach (int slot in new[] { 0, 2, 2, 3 })
            buy += $"click StoreList/ESlot-{slot}/CWEquipStoreItem.SelectClick\nclick CalviVoUI.BuyClick\nseconds 1\n";
        string output = Run(buy + "click ShipMainUI.ShowWait\nseconds 2\nclick ShipMainUI.ShowWar\nseconds 4\nshow WAR\n" +
            "click CWTurbo.Click\nclick CWCompass.Click\nclick CWBomb.Click\nclick ShipMainUI.Shoot\nclick CWBomb.Click\nclick ShipMainUI.Shoot\nseconds 2\nshow WAR\n" +
            "show UI Root/WAR/Compass\nseconds 9\nshow UI Root/WAR/Compass\nclick ShipMainUI.Shoot\nseconds 1\nshow WAR\n");
        string[] screens = Screens(output);
        Assert.Contains("Compass/CompassView  [Transform, Camera, CWCompassPlay", screens[3]);
        Assert.DoesNotContain("CompassView", screens[4]);
        foreach (string aid in new[] { "Turbo", "Compass" })
        {
            Assert.Contains($"UI Root/WAR/{aid}/m_kCount: \"1\"", screens[1]);
            Assert.Contains($"UI Root/WAR/{aid}/m_kCount: \"0\"", screens[2]);
        }
        Assert.Contains("UI Root/WAR/Bomb/m_kCount: \"2\"", screens[1]);
        Assert.Contains("UI Root/WAR/Bomb/m_kCount: \"1\"", screens[2]);
        Assert.Contains("UI Root/WAR/Bomb/m_kCount: \"0\"", screens[5]);
        Assert.DoesNotContain("Exception", output);
    }

    // J19: two coal blocks bought, the energy spent on an auto flight: back at the stage the energy window
    // lists the coal and charges it back from the blocks, all of them at once (ShipMainUI.AllCharge), the
    // chosen one's (CalviVoUI.ChangeAll) or a block a press of its add button; closed, the inventory
    // window's list holds no coal.
    [Fact]
    public void EnergyChargesBackFromEnergyBlocks()
    {
        const string Spend = "click ShipMainUI.BlockStore\nframes 3\nclick CWStoreItemInfo.SelectType3\nframes 3\n" +
            "click StoreList/ESlot-6/CWEquipStoreItem.SelectClick\nclick CalviVoUI.BuyClick\nseconds 1\nclick CalviVoUI.BuyClick\nseconds 1\n" +
            "click ShipMainUI.ShowWait\nseconds 1\nclick ShipMainUI.ShowWar\nseconds 4\nclick CWAuto.CWClick\nseconds 20\nshow HUD_ENERGY\n" +
            "click ShipMainUI.ShowWait\nseconds 1\nclick ShipMainUI.RepairEnergy\nframes 2\nshow EnergyList\n";
        const string Add = "click EquipSlot-1/AddButton/CWADDButton.ButtonClick\n";
        foreach (string charge in new[] { "click ShipMainUI.AllCharge\n", "click EquipSlot-1/CWEquipSlot.SlotClick\nclick CalviVoUI.ChangeAll\n", Add + Add })
        {
            string output = Run(Spend + charge + "seconds 1\nshow HUD_ENERGY\nshow EnergyList\nclick ShipMainUI.EnergyInvenClose\nshow MyItemList\n");
            Assert.Contains("EnergyList/EquipSlot-1/Texture", output);
            Assert.DoesNotContain("Count: \"", output.Substring(output.LastIndexOf("> show EnergyList")));
            MatchCollection energy = Regex.Matches(output, "HUD_ENERGY/Value: \"1,([0-9]{3})/1,200\"");
            int spent = int.Parse(energy[0].Groups[1].Value), charged = int.Parse(energy[energy.Count - 1].Groups[1].Value);
            Assert.True(spent < 180 && charged >= 199, spent + " -> " + charged);
            Assert.DoesNotContain("Exception", output);
        }
    }

    // J18: the inventory-size store lists its tiers; buying the next size asks for its cash and is
    // refused without it, the inventory staying 20 slots of 64.
    [Fact]
    public void InventorySizePurchaseIsRefusedWithoutCash()
    {
        string output = Run("open InvenStore\nshow InvenStore\nclick CWInvenStore.OnBuy1\nshow MESSAGEBOX\nclick CWMessageBox.OnOk\nseconds 1\nshow\n");
        Assert.Contains("UI Root/InvenStore/Tier1/Size: \"20 X 96\"", output);
        Assert.Contains("UI Root/MESSAGEBOX/m_kText: \"Inventory size : 20 X 96\"", output);
        Assert.Contains("UI Root/MESSAGEBOX/m_kCostText: \"50\"", output);
        Assert.Contains("MessageLine(Clone): \"Not enough cash!\"", output);
        Assert.Contains("UI Root/WAIT/m_kInvenInfo: \"20X64\"", output.Substring(output.LastIndexOf("--- screen ---")));
        Assert.DoesNotContain("Exception", output);
    }

    // J18: with 100 cash saved the next inventory size (20 X 96, 50 cash) and a locked storage slot
    // (30 cash) are bought: 20 cash is left, and one key less shows in the storage.
    [Fact]
    public void InventorySizeAndAStorageSlotAreBoughtWithCash()
    {
        string output = Run("open InvenStore\nclick CWInvenStore.OnBuy1\nclick CWMessageBox.OnOk\nopen Storage\nframes 2\n" +
            "click StorageSlot(Clone)#7/CWStorageSlot.OnClick\nclick CWPopupMenu.OnButton1\nseconds 6\nshow\nshow Storage\n", Saved("cash 100\n"));
        string[] screens = Screens(output);
        Assert.Contains("UI Root/WAIT/m_kInvenInfo: \"20X96\"", screens[1]);
        Assert.Contains("HUD_DIAMOND/Value: \"20\"", screens[1]);
        Assert.Equal(17, Regex.Matches(screens[2], "StorageSlot\\(Clone\\)/Key ").Count);
        Assert.DoesNotContain("Exception", output);
    }

    // J18: the storage window: an open slot's click does nothing, a locked one offers its unlock for
    // 30 cash, refused without it; take all with nothing stored closes the window without an error.
    [Fact]
    public void StorageUnlockIsRefusedWithoutCashAndTakeAllCloses()
    {
        string output = Run("open Storage\nframes 2\nclick StorageSlot(Clone)#1/CWStorageSlot.OnClick\n" +
            "click StorageSlot(Clone)#7/CWStorageSlot.OnClick\nclick CWPopupMenu.OnButton1\nseconds 1\nshow\n" +
            "click CWStorageInven.OnTakeAll\nshow Storage\n");
        Assert.Single(Regex.Matches(output, "\\[MessageBox\\].*30"));
        Assert.Contains("MessageLine(Clone): \"Not enough cash!\"", output);
        Assert.Contains("HUD_DIAMOND/Value: \"0\"", output);
        Assert.DoesNotContain("Inven Error", output);
        Assert.DoesNotContain("UI Root/Storage/List", output.Substring(output.LastIndexOf("--- screen ---")));
        Assert.DoesNotContain("Exception", output);
    }
}
