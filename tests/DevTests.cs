// The developer scenes (D1-D5), run from the start as their users run them.
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

public class DevTests
{
    static string Read(string dir, string file) => File.Exists(Path.Combine(dir, file)) ? File.ReadAllText(Path.Combine(dir, file)) : "";

    [Theory]
    [InlineData("blockedit", "(gui): PC")]
    [InlineData("buildingedit", "(gui): Load | Save | click | ChangeBlock | Save As")]
    [InlineData("mapedit", "(gui): CreateMap | Load | Apply | Save | AllSave")]
    [InlineData("custommesh", "(gui): Save")]
    [InlineData("shipedit", "HUD/GOLD")]
    [InlineData("wartest", "test8 | Record Start | Record Stop | Record Play")]
    public void EachDeveloperModeBootsWithItsRootScriptsRunning(string mode, string shown)
    {
        string output = Play.Run(mode, "frames 30\nshow\nquit\n");
        Assert.Contains("CBCreateUnity End!", output);
        Assert.Contains(shown, output);
        if (mode != "wartest")
            Assert.DoesNotContain("Exception", output);
    }

    [Fact]
    public void MapViewShowsItsMapAndItsTurretsAndShootEditLoadsItsMap()
    {
        string view = Play.Run("mapview", "frames 30\nshow World\nquit\n");
        Assert.Contains("World  [Transform, CWBlockManager]", view);
        Assert.DoesNotContain("Exception", view);
        string shoot = Play.Run("shootedit", "frames 30\nshow HeroDir\nquit\n");
        Assert.Contains("HeroDir/Shooter  [Transform, TestStellarShooter]", shoot);
        Assert.DoesNotContain("not found", shoot);
        // The shooter circles its target at its height.
        MatchCollection circling = Regex.Matches(Play.Run("shootedit", "frames 30\nshow Shooter\nseconds 3\nshow Shooter\nquit\n"), @"\nHeroDir/Shooter  \[.*\] at \((\d+), 10, (\d+)\)");
        Assert.Equal(2, circling.Count);
        Assert.NotEqual(circling[0].Groups[1].Value, circling[1].Groups[1].Value);
        Assert.Contains("map Nowhere not found", Play.Run("shootedit", "set ShootMain.DefaultMapName Nowhere\nframes 5\nquit\n"));
        // A map with a turret near the hero shows the turret.
        string dir = Play.NewDataDir();
        File.WriteAllText(Path.Combine(dir, "cwedit.txt"), "build BuildEdit name=\"Turret01\" turret=\"Turret_Normal\" model=\"TurretGun01\" x=64 y=0 z=64\n");
        view = Play.Run("mapview", "set MapLoad.szMapName BuildEdit\nseconds 5\nshow Turrets\nquit\n", dir);
        Assert.Contains("Turrets/1/TurretGun01(Clone)", view);
        Assert.DoesNotContain("Exception", view);
    }

    // D1: mark with B and E, move the marks with the arrows and End, fill, move the blocks up (PgUp),
    // turn them (R), save with the placed model, delete (Delete), then load the list back by name;
    // move the hero (BEHeroMove).
    [Fact]
    public void BlockEditorEditsSavesAndLoadsABlockListWithItsModels()
    {
        string dir = Play.NewDataDir();
        string output = Play.Run("blockedit", "frames 5\nclick BEUiMain.NewFuc\nclick ObjectSlot/CWSlot.OnClick\n" +
            "key B\nkey RightArrow\nkey E\nkey End\nset BEUiMain.FullBlock 5\nclick BEUiMain.PlayLoadFuc\nkey PageUp\nkey R\n" +
            "type BEUiMain.m_szFilename pair\nclick BEUiMain.SaveFuc\nquit\n", dir);
        Assert.Contains("New File!", output);
        string saved = Read(dir, "BlockList/pair.txt");
        Assert.Contains("128 30 128 5\n", saved);
        Assert.Contains("128 30 129 5\n", saved);
        Assert.Contains("model TurretGun01 16 2 16", saved);

        output = Play.Run("blockedit", "frames 5\ntype BEUiMain.m_szFilename pair\nclick BEUiMain.LoadFuc\nshow TurretGun01(Clone)\n" +
            "key B\nkey E\nkey Delete\nclick BEUiMain.SaveFuc\nquit\n", dir);
        Assert.Contains("Load pair", output);
        Assert.Contains("TurretGun01(Clone)  [Transform]", output);
        saved = Read(dir, "BlockList/pair.txt");
        Assert.Contains("128 30 129 5\n", saved);
        Assert.DoesNotContain("128 30 128 5", saved);

        // The hero moves forward with the editor's arrow button, and the marks follow it.
        Play.Run("blockedit", "frames 5\nclick BEHeroMove.UpArrowFuc 0\nclick BEHeroMove.UpArrowFuc 1\nkey B\nkey E\n" +
            "set BEUiMain.FullBlock 5\nclick BEUiMain.PlayLoadFuc\ntype BEUiMain.m_szFilename moved\nclick BEUiMain.SaveFuc\nquit\n", dir);
        Assert.Equal("128 30 148 5\n", Read(dir, "BlockList/moved.txt"));
    }

    // D1: the mouse builds (left button) in the cell it points at, at the hero's height, and deletes
    // (right button) the block it points at; a tool slot puts its block into the selected quick slot,
    // and the mouse builds with that block.
    [Fact]
    public void BlockEditorBuildsAndDeletesWithTheMouseAndTheSlotBar()
    {
        string dir = Play.NewDataDir();
        string output = Play.Run("blockedit", "frames 5\ntype BEUiMain.m_szFilename mouse\nmouse 640 360\nmouse 700 300\n" +
            "click QuickSlot(Clone)#2/CWSlot.OnClick\nclick ToolSlot(Clone)#11/CWSlot.OnClick\nmouse 640 200\nmouse 640 360 1\n" +
            "click BEUiMain.SaveFuc\nshow\nquit\n", dir);
        Assert.Contains("ToolInven/ToolSlot(Clone): \"Iron1\"", output);
        Assert.DoesNotContain("Exception", output);
        string saved = Read(dir, "BlockList/mouse.txt");
        Assert.Contains("135 30 121 2\n", saved);
        Assert.Contains("128 30 110 12\n", saved);
        Assert.DoesNotContain("128 30 128", saved);
    }

    // D1: the 60-second autosave keeps a named list; a new (unnamed) list is never saved; stop clears the edit.
    [Fact]
    public void BlockEditorAutosavesOnlyANamedListAndStopClearsTheEdit()
    {
        string dir = Play.NewDataDir();
        Play.Run("blockedit", "frames 5\nclick BEUiMain.NewFuc\nkey B\nkey E\nset BEUiMain.FullBlock 5\nclick BEUiMain.PlayLoadFuc\n" +
            "click BEUiMain.SaveFuc\nseconds 61\nquit\n", dir);
        Assert.Empty(Directory.Exists(Path.Combine(dir, "BlockList")) ? Directory.GetFiles(Path.Combine(dir, "BlockList")) : new string[0]);

        Play.Run("blockedit", "frames 5\nkey B\nkey E\nset BEUiMain.FullBlock 5\nclick BEUiMain.PlayLoadFuc\n" +
            "type BEUiMain.m_szFilename solo\nseconds 30\nset BEUiMain.TargetBlock 5\nset BEUiMain.FullBlock 7\nclick BEUiMain.PlayLoadFuc\nseconds 31\nquit\n", dir);
        Assert.Equal("128 30 128 7\n", Read(dir, "BlockList/solo.txt"));

        Play.Run("blockedit", "frames 5\ntype BEUiMain.m_szFilename solo\nclick BEUiMain.LoadFuc\nclick BEUiMain.PlayStop\n" +
            "click BEUiMain.SaveFuc\nquit\n", dir);
        Assert.Equal("", Read(dir, "BlockList/solo.txt"));
    }

    // D2: place a building and a turret on the map, change the building's blocks and save it as a new
    // list, save the map; the next session finds the new list by name and places it.
    [Fact]
    public void BuildingEditorPlacesSavesAndFindsBuildingsAgain()
    {
        string dir = Play.NewDataDir();
        string output = Play.Run("buildingedit", "frames 5\nset BuildData.m_szName House1\ngui Load\nshow Turrets\n" +
            "set CWAutoBuildBlock.m_nOldData 10\nset CWAutoBuildBlock.m_nNewData GOLD\ngui ChangeBlock\n" +
            "set CWAutoBuildBlock.m_szNewName House2\ngui Save As\ngui Save\n" +
            "set CWBuildTest.m_szBuildName Turret01\nset CWBuildTest.startX 200\nset CWBuildTest.startZ 200\ngui click\nshow Turrets\nquit\n", dir);
        Assert.Contains("Turrets/1/TurretGun01(Clone)", output);
        Assert.Equal(2, Regex.Matches(output.Substring(output.LastIndexOf("> show")), @"Turrets/\d+  \[Transform, CWBlockBuild\]").Count);
        Assert.StartsWith("0 0 0 59\n", Read(dir, "BlockList/House2.txt"));
        string map = Read(dir, "cwedit.txt");
        Assert.Contains("build BuildEdit name=\"Turret01\" turret=\"Turret_Normal\"", map);
        Assert.Contains("bdata BuildEdit cx=3 cz=3 x=100 y=0 z=100 blocklist=\"House1\"", map);

        Play.Run("buildingedit", "frames 5\nset BuildData.m_szName House2\ngui Load\ngui Save\nquit\n", dir);
        Assert.Contains("blocklist=\"House2\"", Read(dir, "cwedit.txt"));
    }

    // D2: a building whose block list is unknown is not placed; a one-letter name is not saved as; an
    // unknown map is not opened.
    [Fact]
    public void BuildingEditorRefusesUnknownListsShortNamesAndUnknownMaps()
    {
        string dir = Play.NewDataDir();
        Play.Run("buildingedit", "frames 5\nset BuildData.m_szName Nothing\ngui Load\n" +
            "set CWAutoBuildBlock.m_szNewName X\ngui Save As\ngui Save\nquit\n", dir);
        Assert.Contains("Nowhere file not found!", Play.Run("buildingedit", "set CWBuildMap.m_szName Nowhere\nframes 5\nquit\n"));
        Assert.DoesNotContain("bdata", Read(dir, "cwedit.txt"));
        Assert.Contains("build BuildEdit name=\"Turret01\"", Read(dir, "cwedit.txt"));
        Assert.False(File.Exists(Path.Combine(dir, "BlockList/X.txt")));
    }

    // D3: a map created from a loaded one and saved is loaded back with its data in the next session;
    // All Save loads, applies and saves the dungeon maps; the turret-adjust button (its label ends in
    // a space) sets the turrets' levels by the map type.
    [Fact]
    public void MapEditorCreatesSavesAndLoadsAMap()
    {
        string dir = Play.NewDataDir();
        string output = Play.Run("mapedit", "set CWMapSave.m_szName World\nframes 5\nshow Turrets\n" +
            "set 1/CWBlockBuild.m_szName Pb_batower_part3\ngui 터렛 조정 \ngui Apply\n" +
            "set CWMapSave.TilesetName Cave\nset CWMapSave.m_szName Island\ngui CreateMap\ngui Save\nquit\n", dir);
        Assert.Contains("Turrets/2/TurretGun01(Clone)", output);
        Assert.Contains("build World name=\"Pb_batower_part3\" turret=\"Turret_AIR\" model=\"TurretGun01\" x=200 y=0 z=60 modelpos=0,0,0 angle=0 speed=30 level=1 ", Read(dir, "cwedit.txt"));
        Assert.Contains("Island Save !!", output);
        Assert.Contains("mapdata Island type=1 level=1 width=256 imagemark=\"World\" tileset=\"Cave\"", Read(dir, "cwedit.txt"));

        output = Play.Run("mapedit", "set CWMapSave.m_szName Island\nframes 5\nshow MapSave\ngui Apply\ngui Save\n" +
            "set CWMapSave.m_szName Nowhere\ngui Load\ngui AllSave\nframes 130\nquit\n", dir);
        Assert.Contains("MapSave/0_0_7_7", output);
        Assert.Contains("Island Apply !!", output);
        Assert.Contains("tileset=\"Cave\"", Read(dir, "cwedit.txt"));
        Assert.Contains("Nowhere file not found!", output);
        Assert.Contains("Level_1_1 Save !!", output);
        Assert.Contains("End Task!!", output);
        Assert.Contains("mapdata Level_1_1 type=7", Read(dir, "cwedit.txt"));
    }

    // D3: the turrets of a map stay through two Applies and are saved.
    [Fact]
    public void MapEditorKeepsTheTurretsThroughApplies()
    {
        string dir = Play.NewDataDir();
        Play.Run("mapedit", "set CWMapSave.m_szName practice\nframes 5\ngui Apply\nframes 2\ngui Apply\nframes 2\ngui Save\nquit\n", dir);
        Assert.Equal(3, Regex.Matches(Read(dir, "cwedit.txt"), "build practice name=\"Turret01\"").Count);
    }

    // D3: the NPC block lists of a map (MapXml/<map>.txt) come up under the map editor's build list.
    [Fact]
    public void MapEditLoadsTheNpcBlockListsOfItsMap()
    {
        string dir = Play.NewDataDir();
        Directory.CreateDirectory(Path.Combine(dir, "MapXml"));
        File.WriteAllText(Path.Combine(dir, "MapXml/World.txt"), "House1 10 0 20\nBuildBoom1 40 0 60\n");
        string output = Play.Run("mapedit", "frames 5\nshow MapEdit\nquit\n", dir);
        Assert.Contains("MapEdit/BuildList/House1", output);
        Assert.Contains("MapEdit/BuildList/BuildBoom1", output);
    }

    // D4: the registered custom meshes come up as children, and Save registers each child mesh and saves them.
    [Fact]
    public void CustomMeshSaveRegistersEachChildMesh()
    {
        string dir = Play.NewDataDir();
        File.WriteAllText(Path.Combine(dir, "cwedit.txt"), "custommesh Wedge key=3 v=0 i=0\n");
        string output = Play.Run("custommesh", "frames 5\nshow CustomMesh\ngui Save\nquit\n", dir);
        Assert.Contains("CustomMesh/Wedge  [Transform, MeshFilter]", output);
        Assert.Equal("custommesh Wedge key=3 v=6 i=24\n", Read(dir, "cwedit.txt"));
    }

    // D5: GameTestValue's stars, gold and diamonds show on the ship test's resource bars.
    [Fact]
    public void ShipEditSetsStarsGoldAndDiamonds()
    {
        string output = Play.Run("shipedit", "set GameTestValue.nGoldCount 500\nset GameTestValue.nStarCount 35\n" +
            "set GameTestValue.nDiaCount 70\nframes 30\nshow\nquit\n");
        Assert.Contains("HUD/GOLD: \"500\"", output);
        Assert.Contains("HUD/DIAMOND: \"70\"", output);
        Assert.Contains("HUD/EXP: \"35/60\"", output);
        Assert.Contains("HUD/EXP/m_MaxLabel: \"3.Lv\"", output);
    }

    // D5: the war test records the shoot button, a war click, the joystick's press and drag, a key move
    // and a key turn to Recordfile.txt (only between start and stop) and plays them back (the hero flies
    // again); the debug panel hides the UI and freezes the scripts.
    [Fact]
    public void WarTestRecordsAndReplaysInputAndTogglesDebugObjects()
    {
        string dir = Play.NewDataDir();
        string output = Play.Run("wartest", "frames 30\nclick ShipMainUI.Shoot\ngui Record Start\nseconds 0.5\nclick ShipMainUI.Shoot\n" +
            "click CWWarGame.OnClickFuction 600,300,0\nclick CWUIJoystick.OnPress true\nclick CWUIJoystick.OnDragFuction 0,1\n" +
            "click CWShipTrasnform.MoveVector 1 0\nclick CWShipTrasnform.RotateVector 30\nseconds 0.5\ngui Record Stop\n" +
            "click CWUIJoystick.OnPress false\nclick ShipMainUI.Shoot\nseconds 1\nshow Hero\ngui Record Play\nseconds 2\nshow Hero\ngui test2\nshow\nquit\n", dir);
        Assert.Matches(@"^0\.5\d*,2,0,0,0\n[\d.]+,0,600,300,0\n[\d.]+,4,0,0,0\n[\d.]+,3,0,1,0\n[\d.]+,5,1,0,0\n[\d.]+,6,30,0,0\n$",
            Read(dir, "Recordfile.txt").Replace("\r", ""));
        MatchCollection hero = Regex.Matches(output, @"\nHero  \[.*\] at (.*)");
        Assert.NotEqual(hero[0].Groups[1].Value, hero[1].Groups[1].Value);
        Assert.DoesNotContain("CWRecordPlay", output);
        Assert.Contains("FPS :  30 FPS", output);
        Assert.DoesNotContain("UI Root/", output.Substring(output.LastIndexOf("> show")));

        // Under a culture whose decimal separator is a comma, the record is written and played back alike.
        string culture = System.Environment.GetEnvironmentVariable("CW_CULTURE");
        try
        {
            System.Environment.SetEnvironmentVariable("CW_CULTURE", "de-DE");
            output = Play.Run("wartest", "frames 30\ngui Record Start\nseconds 0.5\nclick CWShipTrasnform.MoveVector 1 0\nseconds 0.5\n" +
                "gui Record Stop\nclick CWShipTrasnform.MoveVector 0 0\nseconds 1\nshow Hero\ngui Record Play\nseconds 2\nshow Hero\nquit\n", dir);
        }
        finally
        {
            System.Environment.SetEnvironmentVariable("CW_CULTURE", culture);
        }
        Assert.Matches(@"^0\.5\d*,5,1,0,0\n$", Read(dir, "Recordfile.txt").Replace("\r", ""));
        hero = Regex.Matches(output, @"\nHero  \[.*\] at (.*)");
        Assert.NotEqual(hero[0].Groups[1].Value, hero[1].Groups[1].Value);
    }
}
