// The ship editor (J6), block and equipment upgrades (J7) and weapon enchants (J8), run from the start
// as a player runs them: log in, name, skip the tutorial, then the editor's buttons and touches on blocks.
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

public class EditorTests
{
    // A new player at home with the starter ship: main block 16,4,16, stone blocks around it at y 4,
    // an engine at 16,4,14 and a cannon at 16,5,17.
    const string Home = @"
frames 30
type CWLogindlg.m_kInput pilot1
type CWLogindlg.m_kInput2 pass1
click CWLogindlg.SubmitText
seconds 3
click ShipMainUI.GameStart
seconds 1
type CWGameNameInput.m_kInput Pilot
click CWGameNameInput.OnSendName
seconds 3
click CWTutorial.SkipFuction
seconds 2
";

    // The player who has played before: log in and start.
    const string Again = @"
frames 30
type CWLogindlg.m_kInput pilot1
type CWLogindlg.m_kInput2 pass1
click CWLogindlg.SubmitText
seconds 3
click ShipMainUI.GameStart
seconds 2
";

    // The edit button: the editor panel, and the ship's blocks each to touch.
    const string Edit = @"
click ShipMainUI.ShowShipEdit
click CWShipManager.SetEditMode
seconds 1
";

    const string BlockCount = "show UI Root/EDIT/m_nInfoText/m_kUIBlockCountInfo\n";

    // A touch on the ship's block at x,y,z (its face by the triangle touched).
    static string Touch(int x, int y, int z, int triangle = 0) =>
        $"touch {CyraLio.CWLib.GetNumber(x, y, z)} {triangle}\nseconds 1\n";

    // What the screen showed last after the text.
    static string Last(string output, string text) => output.Substring(output.LastIndexOf(text) + text.Length);

    static string DataDir(string inventory = null)
    {
        string dir = Play.NewDataDir();
        if (inventory != null)
            File.WriteAllText(Path.Combine(dir, "cwinven.dat"), inventory);
        return dir;
    }

    [Fact]
    public void EditedShipIsSavedAndComesBackAfterARestart()
    {
        string dir = DataDir(), block = "show " + CyraLio.CWLib.GetNumber(14, 4, 16) + "\n";
        string output = Play.Run("game", Home + Edit +
            "click CWSelectBox.SelectGItem 4\nclick ShipMainUI.ClickSHAPE_WEDGE\n" + Touch(16, 4, 16, 2) +
            "click ShipMainUI.ClickSHAPE_WEDGE2\n" + Touch(17, 4, 16, 2) +
            "click ShipMainUI.ClickSHAPE_BOX\n" + Touch(15, 4, 16, 8) +
            "click ShipMainUI.ClickColor_Red\n" + Touch(17, 4, 16) +
            "click ShipMainUI.ClickSHAPE_DELETE\n" + Touch(16, 4, 17) +
            block + "click CWShipEditor.RotateSide\n" + block + "click ShipMainUI.ClickUndo\nseconds 1\n" + BlockCount +
            "click CWShipEditor.SaveOut\nshow\nquit\n", dir);
        // the turn moves the blocks with the ship's body
        MatchCollection at = Regex.Matches(output, "m_gChildList/[0-9]+ .* at (.*)");
        Assert.NotEqual(at[0].Groups[1].Value, at[1].Groups[1].Value);
        Assert.Contains("m_kUIBlockCountInfo: \"16/70\"", output);
        Assert.Contains("\"SaveComplete\"", output);
        Assert.DoesNotContain("Exception", output);
        string ship = File.ReadAllText(Path.Combine(dir, "MySlot-0.pck"));
        Assert.Contains("16 5 16 4 0 6", ship);     // an iron wedge on top of the main block
        Assert.Contains("17 5 16 4 0 12", ship);    // an iron wedge of the second kind on the right block
        Assert.Contains("14 4 16 4 0 1", ship);     // an iron box left of the left block
        Assert.Contains("17 4 16 2 1 1", ship);     // the right block painted red
        Assert.Contains("16 4 17 2 ", ship);        // the deleted block back by the undo

        output = Play.Run("game", Again + Edit + BlockCount + "show Hero/Body/m_gChildList\nquit\n", dir);
        Assert.Contains("m_kUIBlockCountInfo: \"16/70\"", output);
        Assert.Contains("m_gChildList/" + CyraLio.CWLib.GetNumber(16, 5, 16), output);
        Assert.Contains("m_gChildList/" + CyraLio.CWLib.GetNumber(14, 4, 16), output);
        Assert.Contains("m_gChildList/" + CyraLio.CWLib.GetNumber(17, 5, 16), output);
        Assert.Single(Regex.Matches(output, "m_gChildList/" + CyraLio.CWLib.GetNumber(16, 5, 17) + " "));   // the cannon, once
    }

    [Fact]
    public void CancelLeavesWithoutSavingWhileCashSaveAndSaveToTheStoreKeepIt()
    {
        string dir = DataDir();
        string output = Play.Run("game", Home + Edit + "click CWSelectBox.SelectGItem 4\n" + Touch(16, 4, 16, 2) + BlockCount +
            "click CWShipEditor.CashSave\nshow MessageLine(Clone)\n" +
            "click CWShipEditor.CancelFuction\nclick CWPopupMenu.OnButton2\nseconds 1\n" + Edit + BlockCount +
            "click CWSelectBox.SelectGItem 4\n" + Touch(17, 4, 16, 2) + "click CWShipEditor.SaveOut_Store\nshow\nquit\n", dir);
        Assert.Contains("m_kUIBlockCountInfo: \"14/70\"", output);
        Assert.Contains("\"CashSave\"", output);
        Assert.Contains("[MessageBox] SaveTitle1: SaveTitle2 [OK] [Cancel]", output);
        Assert.StartsWith("\"13/70\"", Last(output, "m_kUIBlockCountInfo: "));
        Assert.Equal(16, File.ReadAllLines(Path.Combine(dir, "CashShip.pck")).Length);   // 14 blocks
        Assert.Contains("\"SaveComplete\"", output);
        string ship = File.ReadAllText(Path.Combine(dir, "MySlot-0.pck"));
        Assert.Contains("17 5 16 4 0 1", ship);
        Assert.DoesNotContain("16 5 16", ship);     // the cancelled block
    }

    // Without saving, the inventory is as the editor found it: the iron blocks and the laser fitted from it
    // are back in it, the block taken off the ship is not.
    [Fact]
    public void CancelGivesTheInventoryBack()
    {
        string dir = DataDir("inv 6 2\ninv 15 1\n");
        Play.Run("game", "set CWGame.m_SuperUser false\n" + Home + Edit + "click CWSelectBox.SelectGItem 6\n" + Touch(16, 4, 16, 2) +
            Touch(17, 4, 16, 2) + "click CWSelectBox.SelectGItem 15\n" + Touch(15, 4, 16, 2) + "click ShipMainUI.ClickSHAPE_DELETE\n" +
            Touch(17, 4, 15) + "click CWShipEditor.CancelFuction\nclick CWPopupMenu.OnButton2\nseconds 1\nquit\n", dir);
        Assert.EndsWith("\ninv 6 2\ninv 15 1\n", File.ReadAllText(Path.Combine(dir, "cwinven.dat")));
    }

    [Fact]
    public void WithoutSuperUserBlocksComeFromTheInventoryAndTheRulesRefuse()
    {
        string output = Play.Run("game", "set CWGame.m_SuperUser false\n" + Home + Edit +
            "click CWSelectBox.SelectGItem 18\n" + Touch(16, 4, 16, 2) + "show\n" +
            "click ShipMainUI.ClickSHAPE_DELETE\n" + Touch(16, 4, 14) + "show\n" + Touch(16, 4, 17) + "show UI Root/EDIT/EditInven\n" +
            "click CWEquipStoreItem.SelectClick\n" + Touch(16, 4, 16, 2) + "show UI Root/EDIT/EditInven\n" +
            Touch(15, 4, 16) + "show\nquit\n");
        Assert.Contains("\"EquipError_3\"", output);          // a second engine where one is allowed
        Assert.Contains("\"DeleteError2\"", output);          // the last engine stays
        Assert.Contains("ESlot-0/Count: \"1\"", output);      // the deleted block went to the inventory
        Assert.DoesNotContain("ESlot-0", Last(output, "SelectClick"));   // and was used up on the ship
        Assert.Contains("\"Please select block!\"", output);
        Assert.StartsWith("\"13/70\"", Last(output, "m_kUIBlockCountInfo: "));
    }

    // The equipment held is listed by type beside the blocks (a laser under the weapons): picked and
    // tapped onto the ship, it is fitted there and leaves the list.
    [Fact]
    public void EquipmentHeldIsListedByTypeAndFitted()
    {
        string dir = DataDir("inv 15 1\n");
        string output = Play.Run("game", "set CWGame.m_SuperUser false\n" + Home + Edit + "open Weapons\nframes 2\nshow Weapons\n" +
            "click Weapons/EquipSlot-1/CWEquipSlot.SlotClick\n" + Touch(16, 4, 16, 2) + "show Weapons\nclick CWShipEditor.SaveOut\nquit\n", dir);
        Assert.Contains("Weapons/EquipSlot-1/Texture", output);
        Assert.DoesNotContain("EquipSlot-1/Texture", Last(output, "show Weapons"));
        Assert.Contains("16 5 16 15 ", File.ReadAllText(Path.Combine(dir, "MySlot-0.pck")));
        Assert.DoesNotContain("Exception", output);
    }

    [Fact]
    public void EditorIsRefusedUntilTheShipIsRestored()
    {
        // Leaving the editor for the block store keeps the unsaved block: the ship and its backup differ.
        string output = Play.Run("game", Home + Edit + "click CWSelectBox.SelectGItem 4\n" + Touch(16, 4, 16, 2) +
            "click ShipMainUI.BlockStore\nseconds 1\nclick ShipMainUI.ShowShipEdit\nshow\n" +
            "click ShipMainUI.OnLoadShip\nseconds 1\n" + BlockCount + "quit\n");
        Assert.Contains("m_kText: \"Need Restore\"", output);
        Assert.StartsWith("\"13/70\"", Last(output, "m_kUIBlockCountInfo: "));
    }

    [Fact]
    public void UpgradeSwapsBlocksAndEquipmentForBetterOnesHeld()
    {
        // Two iron-8 blocks and a missile in the inventory.
        string dir = DataDir("inv 11 2\ninv 17 1\n");
        string output = Play.Run("game", Home + Edit +
            "click ShipMainUI.ChangeBlock\nclick CWPopupMenu.OnButton1\nseconds 1\nshow UpgradeBox\n" +
            "click ShipMainUI.ChangeBlock\nclick CWPopupMenu.OnButton2\nseconds 1\nshow UpgradeBox\n" +
            "click ShipMainUI.ChangeBlock\nclick CWPopupMenu.OnButton2\nshow\nquit\n", dir);
        Assert.Contains("[MessageBox] Upgrade_title: Upgrade_text [Upgrade_btt1] [Upgrade_btt2]", output);
        Assert.Contains("m_kRecord: \"Blocks upgraded: 2\"", output);
        Assert.Contains("m_kHP1: \"195\"", output);
        Assert.Contains("m_kHP2: \"285\"", output);
        Assert.Contains("m_kRecord: \"Blocks upgraded: 1\"", output);
        Assert.Contains("m_kSubRecord: \"UpgreadRecord3\"", output);
        Assert.DoesNotContain("m_kHP1", output.Substring(output.IndexOf("OnButton2")));
        Assert.Contains("\"dont upgrade block\"", output);
        string ship = File.ReadAllText(Path.Combine(dir, "MySlot-0.pck"));
        Assert.Contains("15 4 16 11 ", ship);
        Assert.Contains("17 4 16 11 ", ship);
        Assert.Contains("16 5 17 17 ", ship);
    }

    [Fact]
    public void EnchantTurnsAWeaponAndAGemIntoTheEnchantedWeapon()
    {
        // A diamond and a cannon in the inventory; OK with a gem the player lacks changes nothing; the
        // enchanted cannon then upgrades the ship's cannon.
        string output = Play.Run("game", Home + Edit +
            "click CWSelectBox.SelectGItem 13\nclick CWSelectBox.OnEnchant\nseconds 1\n" +
            "click CWEnchant.OnGemClick_Emerald\nclick CWEnchant.OnOK\nshow MessageLine(Clone)\nclick CWEnchant.OnGemClick_Dia\nshow Enchant\nclick CWEnchant.OnOK\n" +
            "click ShipMainUI.ChangeBlock\nclick CWPopupMenu.OnButton2\nseconds 1\nshow UpgradeBox\n" +
            "click CWSelectBox.SelectGItem 13\nclick CWSelectBox.OnEnchant\nseconds 1\nquit\n", DataDir("inv 40 1\ninv 13 1\n"));
        Assert.Contains("\"Unable to find Gem\"", output);
        Assert.Contains("UI Root/Enchant/m_kCount_D: \"1\"", output);
        Assert.Contains("m_kAttack: \"20\"", output);
        Assert.Contains("m_kAttack2: \"26\"", output);
        Assert.Contains("m_kRecord: \"Blocks upgraded: 1\"", output);
        Assert.Contains("[MessageBox] GemNotFoundError [OK]", output);
    }
}
