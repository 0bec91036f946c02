// The saves part: repair and the saved ship slots (J20), rewarded ads (J21), saves, the file server and
// the offline report (J23), the tutorial and the practice range (J24), the rate and quit dialogs (J25).
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class SavesTests
{
    const string LogIn = "frames 30\ntype CWLogindlg.m_kInput tester\ntype CWLogindlg.m_kInput2 secret1\nclick CWLogindlg.SubmitText\nseconds 3\n";
    const string NewPilot = LogIn + "click ShipMainUI.GameStart\nseconds 1\ntype CWGameNameInput.m_kInput Pilot\nclick CWGameNameInput.OnSendName\nseconds 3\n";
    const string Skip = NewPilot + "click CWTutorial.SkipFuction\nseconds 3\n";
    // the ship flies into a block (50 damage) and the repair popup is opened
    const string Hit = "click CWShipManager.BlockDetect\n";
    const string Damage = Hit + "click ShipMainUI.RepairBlock\n";

    static int Number(string output, string pattern) =>
        int.Parse(Regex.Matches(output, pattern)[Regex.Matches(output, pattern).Count - 1].Groups[1].Value.Replace(",", ""));

    [Fact]
    public void RepairPaysTheComputedPriceInGoldOrCashAndIsRefusedWithoutMoney()
    {
        string output = Play.Run("game", Skip + Hit + Hit + Damage + "show RestoreUI\n" +
            "click CWRepairShipUI.Restore\nclick CWRepairShipUI.CashRestore\nshow\n" +
            "click AdGems/CWAdmob.ShowRewardedAd_Unity\nclick CWRepairShipUI.CashRestore\nshow\n" +
            Damage + "show RestoreUI\nclick CWRepairShipUI.Restore\nclick ShipMainUI.ShowLoadShip\nseconds 1\nshow LoadInfo\nquit\n");
        // three hits cost more gold than the 1000 a new player has, and there is no cash yet
        string refused = output.Substring(0, output.IndexOf("> click AdGems"));
        Assert.True(Number(refused, "m_RepairCost: \"([0-9,]+)\"") > 1000);
        Assert.Contains("\"Not enough money!\"", refused);
        Assert.Contains("\"Not enough cash!\"", refused);
        // with an ad's gems the cash repair goes through: 1 gem for up to 1799 gold (900 a gem)
        Assert.Contains("cash log: item 4 price -1", output);
        Assert.Matches("m_kGemsText: \"[4-6] - 1\"", output);
        // one hit: twice 80 % of the price the damage took, paid in gold
        int cost = Number(output, "m_RepairCost: \"([0-9,]+)\"");
        Assert.Equal(476, cost);
        Assert.Contains("m_kGold: \"" + (1000 - cost) + "\"", output);
    }

    [Fact]
    public void SavedShipSlotsAreShownSelectedAndDeleted()
    {
        string output = Play.Run("game", Skip + "click ShipMainUI.ShowLoadShip\nseconds 1\nshow LOADSHIP\n" +
            "click LoadSlot(Clone)/CWLoadSlot.OnClick\nclick CWLoadInfo.OnSelect\nseconds 1\nshow\n" +
            "click ShipMainUI.ShowLoadShip\nseconds 1\nclick CWLoadInfo.OnDeleteFile\nseconds 1\nshow LOADSHIP\nquit\n");
        Assert.Contains("LoadSlot(Clone)/m_kTitle: \"Slot-0\"", output);
        Assert.Contains("LoadInfo/m_kTitle: \"Slot -0\"", output);
        // the slot's price, and its restore at 80 % of it
        int price = Number(output, "m_kPrice: \"([0-9,]+)\"");
        string restore = ((int)(price * 0.8f)).ToString("#,#");
        Assert.Contains("m_kRepairPrice: \"" + restore + "\"", output);
        Assert.Contains("m_kGoldBtText: \"Restore for " + restore + "\"", output);
        // chosen: back at the stage; deleted: no slot left
        Assert.Contains("UI Root/WAIT/m_kInvenInfo", output);
        string afterDelete = output.Substring(output.LastIndexOf("> show LOADSHIP"));
        Assert.DoesNotContain("LoadSlot(Clone)", afterDelete);
    }

    [Fact]
    public void RewardedAdsPayGemsFuelRepairAndRestore()
    {
        string dir = Play.NewDataDir();
        string output = Play.Run("game", Skip + "click AdGems/CWAdmob.ShowRewardedAd_Unity\nshow\n" +
            "click ShipMainUI.ShowShipEdit\nseconds 1\nshow EDIT\nclick ShipMainUI.ShowWait\nseconds 2\n" +
            "click ShipMainUI.RepairEnergy\nclick AdFuel/CWAdmob.ShowRewardedAd_Unity\nclick ShipMainUI.ShowShipEdit\nseconds 1\nshow EDIT\n" +
            "click ShipMainUI.ShowWait\nseconds 2\n" +
            Damage + "click AdRestore/CWAdmob.ShowRewardedAd_Unity\nclick ShipMainUI.RepairBlock\nshow RestoreUI\n" +
            "click ShipMainUI.ShowLoadShip\nseconds 1\nclick AdRepair/CWAdmob.ShowRewardedAd_Unity\nshow LoadInfo\nquit\n", dir);
        Assert.Contains("[Ads] shown rewardedVideo", output);
        // gems: 4 to 6, logged as 200000 + the ad type
        int gems = Number(output, "cash log: item 200000 price ([0-9]+)");
        Assert.InRange(gems, 4, 6);
        Assert.Contains("m_kGemsText: \"0 + " + gems + "\"", output);
        Assert.Contains("AdGems/m_kResult: \"You received " + gems + " gems!\"", output);
        // fuel: the energy the flight used is back to full
        var energy = Regex.Matches(output, "m_kUIEnergy: \"([0-9]+)/([0-9]+)\"");
        Assert.NotEqual(energy[0].Groups[2].Value, energy[0].Groups[1].Value);
        Assert.Equal(energy[1].Groups[2].Value, energy[1].Groups[1].Value);
        Assert.Contains("cash log: item 200001 price 0", output);
        // restore: the ship is whole again, nothing left to repair
        Assert.Contains("cash log: item 200003 price 0", output);
        Assert.Matches("RestoreUI/m_kAddCount: \"0/0\"", output);
        // repair: the slot's repair coin
        Assert.Contains("cash log: item 200002 price 0", output);
        Assert.Contains("AdRepair/m_kResult: \"Admobrepair\"", output);
        // the counters are kept in gameinfo, the day's repair ads in dddd2
        Assert.Equal(new[] { "google", "dontstar", "0", "0" }, File.ReadAllLines(Path.Combine(dir, "gameinfo")));
        Assert.Equal("1", File.ReadAllLines(Path.Combine(dir, "dddd2"))[1]);
    }

    // An ad skipped, or the fallback ad closed unwatched: nothing paid, and the repair ad's button is back.
    [Fact]
    public void AnAdNotWatchedToTheEndPaysNothingAndGivesTheButtonBack()
    {
        const string Ad = "click AdRepair/CWAdmob.ShowRewardedAd_Unity\nseconds 1\nshow LoadInfo\n";
        string output = Play.Run("game", Skip + "click ShipMainUI.ShowLoadShip\nseconds 1\nset Advertisements.Advertisement.HostResult Skipped\n" + Ad +
            "set Advertisements.Advertisement.HostReady false\nset GoogleMobileAds.Api.RewardBasedVideoAd.HostRewarded false\n" + Ad + "quit\n");
        string[] shown = output.Split(new[] { "> show LoadInfo" }, System.StringSplitOptions.None);
        Assert.Equal(3, shown.Length);
        Assert.Contains("AdRepair/m_kResult: \"The ad was skipped before reaching the end.\"", shown[1]);
        Assert.Contains("[RewardBasedVideoAd] ad shown", shown[1]);
        foreach (string screen in new[] { shown[1], shown[2] })
        {
            Assert.Contains("LoadInfo/AdRepair/m_gButten", screen);
            Assert.Contains("LoadInfo/m_kRepairAddCount: \"0/1\"", screen);
        }
        Assert.DoesNotContain("cash log: item 200002", output);
    }

    [Fact]
    public void SavesGoUpToTheFileServerAndComeBackAtTheNextStart()
    {
        string dir = Play.NewDataDir();
        string first = Play.Run("game", Skip + "click AdGems/CWAdmob.ShowRewardedAd_Unity\nclick ShipMainUI.ShowLoadShip\nseconds 1\n" +
            "click AdRepair/CWAdmob.ShowRewardedAd_Unity\nclick CWLoadInfo.OnOut\nseconds 1\n" +
            Damage + "click CWRepairShipUI.Restore\nseconds 1\nclick ShipMainUI.ShowLoadShip\nseconds 1\nshow LoadInfo\n" +
            "click CWLoadInfo.OnOut\nseconds 1\nkey Escape\nclick CWStage.OnAutoHunterOK\n", dir);
        Assert.Contains("upload done", first);
        Assert.Contains("[Application.Quit]", first);
        foreach (string file in new[] { "1001_Shipdata.pck", "MyShipData-1001.pck", "1001_UserInven.pck" })
            Assert.Equal(File.ReadAllText(Path.Combine(dir, file)), File.ReadAllText(Path.Combine(dir, "fileserver", file)));
        File.WriteAllText(Path.Combine(dir, "fileserver", "1001_Img.jpg"), "picture");
        File.Delete(Path.Combine(dir, "1001_Shipdata.pck"));
        File.Delete(Path.Combine(dir, "fileserver", "1001_UserInven.pck"));

        string next = Play.Run("game", LogIn + "click ShipMainUI.GameStart\nseconds 2\nclick CWGameReport.OnClose\n" +
            "click ShipMainUI.ShowLoadShip\nseconds 1\nshow LoadInfo\nquit\n", dir);
        Assert.DoesNotContain("NameInput", next);
        Assert.Contains("GameReadInfo False", next);
        foreach (string file in new[] { "MyShipData-1001.pck", "1001_Shipdata.pck", "1001_Img.jpg" })
            Assert.Contains("WWWW Success " + file, next);
        // a file the server does not have: the error, and the local one stays
        Assert.Contains("WWWW error!! Couldn't open file", next);
        Assert.True(File.Exists(Path.Combine(dir, "1001_UserInven.pck")));
        Assert.Equal("picture", File.ReadAllText(Path.Combine(dir, "1001_Img.jpg")));
        Assert.True(File.Exists(Path.Combine(dir, "1001_Shipdata.pck")));
        // the ship, what was paid and what was earned are there again
        foreach (string label in new[] { "m_kBlockCount", "m_kPrice", "m_kHP" })
        {
            string shown = Regex.Match(first, "LoadInfo/" + label + ": \"[^\"]+\"").Value;
            Assert.NotEmpty(shown);
            Assert.Contains(shown, next);
        }
        Assert.Contains("m_kGold: \"524\"", next);
        Assert.Matches("m_kCash: \"[4-6]\"", next);
        // the day's repair ad count is read back and written again
        Assert.Equal("1", File.ReadAllLines(Path.Combine(dir, "dddd2"))[1]);
    }

    // The practice range won: down low, back over the middle turret, then on between the side ones,
    // each shot at with six taps.
    static string Taps(string at) => string.Concat(Enumerable.Repeat("click CWWarGame.OnClickFuction " + at + "\nseconds 1\n", 6));
    static string Back(int seconds) => "click CWUIJoystick.OnDragFuction 0,-1\nseconds " + seconds + "\nclick CWUIJoystick.OnPress false\nseconds 1\n";
    static readonly string Win = "click CWShipTrasnform.OnHeightLow\nseconds 1\nclick CWShipTrasnform.OnHeightRelease\nclick CWWarGame.OnHeightSlider\n" +
        Back(6) + Taps("640,368,0") + Back(5) + Taps("187,419,0") + Taps("1092,419,0") + "seconds 2\n";

    // Gems an ad paid and gold spent on a dungeon key just before a quit (the back key, the quit dialog) are
    // there at the next start. Progress is the account's: a second ID here starts as a new player, and the
    // first one on a fresh data folder holding only the server's files gets its own back, its files downloaded.
    [Fact]
    public void MoneyIsKeptAtOnceAndProgressBelongsToTheAccount()
    {
        string dir = Play.NewDataDir(), fresh = Play.NewDataDir(), start = "click ShipMainUI.GameStart\nseconds 2\nshow\nquit\n";
        Play.Run("game", Skip + "click AdGems/CWAdmob.ShowRewardedAd_Unity\nclick ShipMainUI.ShowSelectEquip 42\n" +
            "click CalviVoUI.ChangeType BUY\nclick CalviVoUI.BuyClick\nframes 2\nkey Escape\nclick CWStage.OnAutoHunterOK\n", dir);
        string next = Play.Run("game", LogIn + start, dir);
        string other = Play.Run("game", LogIn.Replace("tester", "rookie") + start, dir);
        Directory.CreateDirectory(Path.Combine(fresh, "fileserver"));
        foreach (string file in Directory.GetFiles(Path.Combine(dir, "fileserver")).Append(Path.Combine(dir, "cwserver.dat")))
            File.Copy(file, file.Replace(dir, fresh));
        string back = Play.Run("game", LogIn + start, fresh);
        foreach (string output in new[] { next, back })
        {
            Assert.Contains("HUD_GOLD/Value: \"800\"", output);
            Assert.Matches("HUD_DIAMOND/Value: \"[4-6]\"", output);
            Assert.Contains(Regex.Match(next, "HUD_HP/Value: \"[^\"]+\"").Value, output);
        }
        Assert.Contains("WWWW Success MyShipData-1001.pck", back);
        Assert.Contains("HUD_GOLD/Value: \"1,000\"", other);
        Assert.Contains("HUD_DIAMOND/Value: \"0\"", other);
        Assert.Contains("acct 1002 0 0 1 ", File.ReadAllText(Path.Combine(dir, "cwserver.dat")));
    }

    [Fact]
    public void PracticeRangeRunsSixtySecondsRestartsAndGivesTheShipBack()
    {
        // won, restarted, timed out, closed; the HP on the HUD tells which ship flies: the player's, a
        // practice ship, a bigger one at the restart, the player's again
        string output = Play.Run("game", Skip + Damage + "click CWRepairShipUI.Restore\nshow HUD_HP\n" +
            "click CWTutoMap.OnBttClick\nclick CWPopupMenu.OnButton1\nseconds 2\nshow TutoMap\nshow HUD_HP\n" + Win +
            "click CWPopupMenu.OnButton1\nseconds 30\nshow TutoMap\nshow HUD_HP\nseconds 31\nclick CWPopupMenu.OnButton2\nseconds 2\nshow\nquit\n");
        Assert.Contains("[MessageBox] popupTutoMessage: popupTutoMessage2 [OK] [Cancel]", output);
        Assert.Contains("TutoMap/m_kTimelabel: \"57\"", output);
        // the counter counts the practice map's three turrets; all three down win
        Assert.Contains("TutoMap/m_kKillinfo: \"0/3\"", output);
        Assert.Contains("[MessageBox] EndTutoSuccess: EndTutoMessageTimeout2 [ExpRestart] [Expclose]", output);
        Assert.Contains("[MessageBox] EndTutoMessageTimeout: EndTutoMessageTimeout2 [ExpRestart] [Expclose]", output);
        // restarted: the clock runs from 60 again
        Assert.Matches("TutoMap/m_kTimelabel: \"(29|30)\"", output);
        // the end: the player's own ship file is loaded back (no fallback ship) and the stage shows
        Assert.DoesNotContain("Error: ??", output);
        Assert.Contains("UI Root/WAIT/m_kInvenInfo", output.Substring(output.LastIndexOf("> show")));
        string[] hp = Regex.Matches(output, "HUD_HP/Value: \"([0-9/]+)\"").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
        Assert.Equal(4, hp.Length);
        Assert.NotEqual(hp[0], hp[2]);
        Assert.Equal(hp[0], hp[3]);
    }

    [Fact]
    public void QuitSavesThenOffersAutoHuntAndQuits()
    {
        string dir = Play.NewDataDir();
        // a block fitted in the editor and not saved there, then the back key
        string output = Play.Run("game", Skip + "click ShipMainUI.ShowShipEdit\nclick CWShipManager.SetEditMode\nseconds 1\n" +
            "click CWSelectBox.SelectGItem 4\n" + Touch(16, 4, 16) + "show UI Root/EDIT/m_nInfoText/m_kUIBlockCountInfo\n" +
            "key Escape\nshow AutoHunterDlg\nset m_kAutoAttack/UIToggle.value true\n" +
            "click CWReportStartDlg.OnToggleAttack\nclick CWReportStartDlg.OnStartReport\nshow\n", dir);
        Assert.Contains("m_kUIBlockCountInfo: \"14/70\"", output);
        Assert.Contains("CWStage.QuitGame()", output);
        Assert.Contains("AutoHunterDlg/m_kAutoAttack: UIToggle=False", output);
        Assert.Contains("[Application.Quit]", output);
        Assert.DoesNotContain("> show\n", output);
        // saved on the way out (14 blocks after the file's two header lines), and sent to the file server
        Assert.Equal(16, File.ReadAllLines(Path.Combine(dir, "MySlot-0.pck")).Length);
        Assert.Equal(File.ReadAllText(Path.Combine(dir, "1001_Shipdata.pck")), File.ReadAllText(Path.Combine(dir, "fileserver", "1001_Shipdata.pck")));
        Assert.Contains("autoattack 1", File.ReadAllText(Path.Combine(dir, "player.txt")));
    }

    [Fact]
    public void RateDialogOpensTheStorePageOnceAPlayerIsPastLevelTen()
    {
        string dir = Play.NewDataDir();
        string start = LogIn + "click ShipMainUI.GameStart\nseconds 2\nshow\n";
        string first = Play.Run("game", Skip + "show\nshow TutoMap\nquit\n", dir);
        Assert.DoesNotContain("StarEvent", first);
        // the saved game of a player who has come to level 11 (550 stars)
        string player = Path.Combine(dir, "player.txt");
        File.WriteAllText(player, File.ReadAllText(player).Replace("stars 0", "stars 600"));

        string rated = Play.Run("game", start + "show TutoMap\nclick CWClientManager.OpenMarketUrl\n" +
            "click StarEventDlg/CloseButton/CWActiveClose.OnClick\nshow\nquit\n", dir);
        Assert.Contains("StarEventDlg/Text: \"StarEvent\"", rated);
        Assert.DoesNotContain("StarEvent", rated.Substring(rated.LastIndexOf("> show")));
        // past level 5 the practice range is gone
        Assert.Contains("UI Root/TutoMap/m_gWorldbtt", first);
        Assert.Contains("no object TutoMap", rated);
        Assert.Contains("[Application.OpenURL] market://details?id=", rated);
        Assert.Equal("Star", File.ReadAllLines(Path.Combine(dir, "gameinfo"))[1]);
        // read back at the next start: not asked again
        Assert.DoesNotContain("StarEvent", Play.Run("game", start + "quit\n", dir));
    }

    // A touch on the ship's block at x,y,z, on the face of that triangle (2: the top).
    static string Touch(int x, int y, int z, int triangle = 2) =>
        $"touch {CyraLio.CWLib.GetNumber(x, y, z)} {triangle}\nseconds 3\n";
    const string Page = "click CWTutoPage.OnClick\nseconds 3\n";

    [Fact]
    public void TutorialRunsToTheEndOnBlocksFittedInTheEditor()
    {
        string dir = Play.NewDataDir();
        // pages 1 to 7 by clicks (page 5 opens the editor on the tutorial ship, page 7 picks the engine);
        // then each condition page waits for a block fitted: engine, cannon, picking block, booster (the items its pages
        // pick), 6 blocks (a colour block)
        string output = Play.Run("game", NewPilot + Page + Page + Page + Page + Page + Page + Page +
            "click CWShipManager.SetEditMode\nseconds 1\nshow Tutorial\n" + Touch(16, 4, 16) + "show Tutorial\n" +
            Page + Touch(15, 4, 16) + "show Tutorial\n" +
            Page + "show Tutorial\n" + Touch(17, 4, 16) + "show Tutorial\n" +
            Page + Touch(16, 4, 17) + "show Tutorial\n" +
            Page + Touch(15, 4, 16, 8) + "show Tutorial\n" +
            Page + Page + "show\nquit\n", dir);
        string[] pages = Regex.Matches(output, "UI Root/Tutorial/Page([0-9]+) ").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
        Assert.Equal(new[] { "8", "9", "11", "12", "13", "15", "17" }, pages);
        Assert.DoesNotContain("Exception", output);
        Assert.Contains("tutorial 2", File.ReadAllText(Path.Combine(dir, "player.txt")));
        Assert.Contains("UI Root/WAIT/m_kInvenInfo", output.Substring(output.LastIndexOf("> show")));
        Assert.True(File.Exists(Path.Combine(dir, "MySlot-0.pck")));
        // the editor's save took the ship's picture: it went up to the file server too
        Assert.True(File.Exists(Path.Combine(dir, "fileserver", "1001_Img.jpg")));
        // the next start goes past the tutorial
        Assert.DoesNotContain("Tutorial/Page1", Play.Run("game", LogIn + "click ShipMainUI.GameStart\nseconds 2\nshow Tutorial\nquit\n", dir));
    }

    // The launch, a flight right to the stone tower and three shots at it (blocks mined), then a
    // flight into the turret's sight and a wait there until the ship is shot down (GAME OVER).
    const string MineThenShotDown = "click ShipMainUI.ShowWar\nseconds 4\nclick CWShipTrasnform.OnHeightLow\nseconds 1\n" +
        "click CWShipTrasnform.OnHeightRelease\nclick CWWarGame.OnHeightSlider\n" +
        "click CWUIJoystick.OnDragFuction 1,0\nseconds 2\nclick CWUIJoystick.OnPress false\nseconds 1\n" +
        "click CWWarGame.OnClickFuction 779,463,0\nseconds 1\nclick CWWarGame.OnClickFuction 779,463,0\nseconds 1\n" +
        "click CWWarGame.OnClickFuction 779,463,0\nseconds 3\n" +
        "click CWUIJoystick.OnDragFuction 0.38,0.93\nseconds 8\nclick CWUIJoystick.OnPress false\nseconds 50\n";

    [Fact]
    public void OfflineReportPaysAtTheNextStartAndADeadShipIsRestoredForGoldOrCash()
    {
        string dir = Play.NewDataDir();
        string first = Play.Run("game", Skip + "click AdGems/CWAdmob.ShowRewardedAd_Unity\n" + MineThenShotDown + "show\n" +
            "key Escape\nset m_kAutoAttack/UIToggle.value true\nclick CWReportStartDlg.OnToggleAttack\nclick CWReportStartDlg.OnStartReport\n", dir);
        Assert.Contains("UI Root/GAMEOVER/Title: \"GAME OVER\"", first);
        Assert.Contains("[Application.Quit]", first);
        int gems = Number(first, "cash log: item 200000 price ([0-9]+)");
        string player = Path.Combine(dir, "player.txt");
        File.WriteAllText(player, Regex.Replace(File.ReadAllText(player), "(?m)^gold .*$", "gold 500") + "mined 3 4\n");
        // the last play was yesterday: the world's data kept on the device stay
        System.DateTime yesterday = System.DateTime.Today.AddDays(-1);
        File.WriteAllLines(Path.Combine(dir, "dddd2"), new[] { yesterday.ToString("yyyyMMdd"), "0", yesterday.Ticks.ToString() });
        File.WriteAllText(Path.Combine(dir, "World", "kept.txt"), "world");

        // the report comes from the server a moment late; the popup is opened once more after it is closed
        string next = Play.Run("game", LogIn + "server ReportWait 1\nclick ShipMainUI.GameStart\nseconds 2\nshow Report\n" +
            "click CWGameReport.OnClose\nseconds 1\nopen Report\nseconds 2\nshow Report\nclick CWGameReport.OnClose\nseconds 1\nshow\n" +
            "click CWLoadInfo.OnSelect\nclick CWPopupMenu.OnButton1\nclick CWLoadInfo.OnRestore\nclick CWPopupMenu.OnButton1\nclick CWPopupMenu.OnButton1\n" +
            "click CWLoadInfo.OnRestoreCash\nclick CWPopupMenu.OnButton1\nshow LoadInfo\nclick CWLoadInfo.OnSelect\nseconds 1\nshow\nquit\n", dir);
        // the report of the last session: one death, no kill, the stones mined; 2 x kills - deaths gems
        Assert.Contains("Report/m_kDieText: \"1 X 1 = -1\"", next);
        Assert.Contains("Report/m_kKillText: \"2 X 0 = +0\"", next);
        Assert.Contains("Report/m_kGemText: \"-1\"", next);
        Assert.Matches("Report/Mined/Slot/Count: \"[1-9][0-9]*\"", next);
        Assert.Contains("Report/Mined/Slot(Clone)/Count: \"4\"", next);
        // opened again: nothing new, no slot of the last report's left over
        string again = next.Substring(next.LastIndexOf("> show Report"));
        Assert.DoesNotContain("Mined/Slot", again.Substring(0, again.IndexOf("--- end ---")));
        Assert.True(File.Exists(Path.Combine(dir, "World", "kept.txt")));
        Assert.Contains("m_kGemsText: \"" + gems + " - 1\"", next);
        // the ship died: the slots come up; the dead ship can't fly, gold (500 left) is short for its restore
        Assert.Contains("LoadInfo/m_kHP: \"0/", next);
        Assert.Contains("[MessageBox] DeadMyshipMessage [OK]", next);
        int price = Number(next, "LoadInfo/m_kRepairPrice: \"([0-9,]+)\"");
        Assert.True(price > 500);
        Assert.Contains("[MessageBox] Not enough money! [OK]", next);
        // in cash (1 gem a 900 gold of the restore) it is whole again, and flies from the stage
        Assert.Contains("cash log: item 5 price -1", next);
        string restored = next.Substring(next.LastIndexOf("> show LoadInfo"));
        Assert.Contains("LoadInfo/m_kSelect", restored);
        Assert.DoesNotContain("LoadInfo/m_gDead", restored);
        Assert.Single(Regex.Matches(next, "DeadMyshipMessage \\[OK\\]"));
        string stage = next.Substring(next.LastIndexOf("> show"));
        Assert.Contains("UI Root/WAIT/m_kInvenInfo", stage);
        Assert.Matches("HUD_HP/Value: \"([0-9]+)/\\1\"", stage);
    }
}
