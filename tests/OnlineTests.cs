using System.IO;
using System.Text.RegularExpressions;
using Xunit;

// J12 friends, J13 other players and PvP, J14 chat and notices, J15 dungeon, J16 quests, J17 ranking.
public class OnlineTests
{
    const string LogIn = "frames 30\ntype CWLogindlg.m_kInput alice1\ntype CWLogindlg.m_kInput2 secret1\nclick CWLogindlg.SubmitText\nframes 60\n";
    // A returning player: the start button, then the launch into the open world.
    const string InWorld = LogIn + "click ShipMainUI.GameStart\nseconds 2\nclick ShipMainUI.ShowWar\nseconds 2\n";
    // Picks a player in the players dialog (what the player's slot in a list calls).
    const string Select = "open UserDlg\nclick CWShipInfo.SelectShip {0}\nframes 2\n";
    const string Challenge = "click CWShipInfo.OnPvpAsk\nclick CWPopupMenu.OnButton1\nframes 3\nclick CWActiveClose.OnClick\n";

    // A first session: the ID registers, the character is named Alice, the tutorial is skipped.
    static string NewPlayer()
    {
        string dir = Play.NewDataDir();
        Play.Run("game", LogIn + "click ShipMainUI.GameStart\ntype CWGameNameInput.m_kInput Alice\nclick CWGameNameInput.OnSendName\n" +
            "seconds 3\nclick CWTutorial.SkipFuction\nseconds 2\nquit\n", dir);
        return dir;
    }

    // The player's saved ship with a missile fitted for its cannon.
    static string WithMissile(string dir)
    {
        string slot = Path.Combine(dir, "MySlot-0.pck");
        File.WriteAllText(slot, File.ReadAllText(slot).Replace(" 13 0 1\n", " 17 0 1\n"));
        return dir;
    }

    static string Run(string dir, string commands) => Play.Run("game", InWorld + commands + "quit\n", dir);

    static string Pick(int id) => string.Format(Select, id);

    // The launch, down to the lowest height (the hero then hovers at 1,5,56 facing north).
    const string Launch = LogIn + "click ShipMainUI.GameStart\nseconds 2\nclick ShipMainUI.ShowWar\nseconds 4\nclick CWShipTrasnform.OnHeightLow\n" +
        "seconds 1\nclick CWShipTrasnform.OnHeightRelease\nclick CWWarGame.OnHeightSlider\nseconds 4\n";

    // Players 1002.. have uploaded ships to the file server (copies of the player's own starter ship).
    static void UploadShips(string dir, int count)
    {
        for (int i = 0; i < count; i++)
            File.Copy(Path.Combine(dir, "MySlot-0.pck"), Path.Combine(dir, "fileserver", (1002 + i) + "_Shipdata.pck"), true);
    }

    // Player id joins 30 ahead of the hovering hero, is challenged, and is shot down by taps on its ship.
    static string ShootDown(int id) => "server UserJoin 0 P" + id + " 1 8 86\nframes 10\n" + Pick(id) + Challenge +
        string.Concat(System.Linq.Enumerable.Repeat("click CWWarGame.OnClickFuction 635,439,0\nseconds 1\n", 13)) + "seconds 3\nclick CWPopupMenu.OnButton1\n";

    static int QuestCount(string dir, int type) => File.ReadAllBytes(Path.Combine(dir, "QuestCount"))[type];

    // J12: a friend request the player sends is accepted; the friends panel lists the friend, a request
    // to the player lights the alarm, and the friend call brings the friend's plane, its own ship from
    // the file server, into a PvP fight: it shoots the opponent down.
    [Fact]
    public void FriendsPanelListsTheAcceptedFriendAndTheFriendCallJoinsTheFight()
    {
        string dir = NewPlayer();
        UploadShips(dir, 3);
        string output = Play.Run("game", Launch + "server UserJoin 0 Bob 1160 30 1160\nframes 3\n" + Pick(1002) +
            "click CWShipInfo.OnFrienAsk\nclick CWPopupMenu.OnButton1\nserver AcceptFriend Bob\nserver FriendRequest Carol\nframes 3\n" +
            "open FriendList\nframes 3\nshow FriendList\nshow ClientManager\nclick CWActiveClose.OnClick\nserver UserLeave 1002\n" +
            "server UserJoin 0 Dave 1 8 86\nframes 10\n" + Pick(1004) + Challenge + "seconds 11\n" +
            "click CWFriendCall.OnClick\nframes 2\nshow\nshow UserDir\nseconds 20\nshow UserDir\nquit\n", dir);
        Assert.Contains("[MessageBox] Friend request: Would you like to request a friend? [Request] [Cancel]", output);
        Assert.Contains("FriendList/AchieveSlot-0/Name: \"Bob\"", output);
        Assert.DoesNotContain("AchieveSlot-1", output);
        Assert.Contains("ClientManager/FriendRequestAlarm: \"Friend request\"", output);
        Assert.Contains("\"A friend's plane joined.\"", output);
        string[] dirs = output.Split(new[] { "> show UserDir" }, System.StringSplitOptions.None);
        Assert.Equal(2, Count(dirs[1], "UserDir/UserObject(Clone)  [Transform, CWClientUser]"));
        Assert.Equal(1, Count(dirs[2], "UserDir/UserObject(Clone)  [Transform, CWClientUser]"));
        Assert.Contains("[Transform, CWWeapon]", dirs[2]);
        Assert.DoesNotContain("Exception", output);
    }

    // J12 refusals: no friend to call yet; a friend is not asked twice. Called outside a PvP fight, the
    // friend's plane still joins.
    [Fact]
    public void FriendCallWithoutFriendsAndASecondRequestAreRefused()
    {
        string output = Run(NewPlayer(), "click CWFriendCall.OnClick\nshow\nserver UserJoin 0 Bob 1160 30 1160\nframes 3\n" +
            Pick(1002) + "click CWShipInfo.OnFrienAsk\nclick CWPopupMenu.OnButton1\nserver AcceptFriend Bob\nseconds 11\n" +
            "click CWShipInfo.OnFrienAsk\nclick CWFriendCall.OnClick\nframes 2\nshow\n");
        Assert.Contains("MessageLine(Clone): \"nofriend\"", output);
        Assert.Contains("[MessageBox] Already a friend.", output);
        Assert.Equal(1, Count(output, "[MessageBox] Friend request:"));
        Assert.Contains("MessageLine(Clone): \"A friend's plane joined.\"", output);
        Assert.DoesNotContain("Exception", output);
    }

    // J13: another player joins, flies, stops, shoots, hits, challenges the player and leaves; its ship
    // does so in the scene.
    [Fact]
    public void AnotherPlayersShipAppearsMovesAndLeaves()
    {
        string output = Run(NewPlayer(), "server UserJoin 0 Dave 1100 30 1100\nframes 3\nshow UserObject(Clone)\n" +
            "server UserMove 1002 90 90 10\nseconds 2\nshow UserObject(Clone)\nserver UserStop 1002 1140 1100\nseconds 3\n" +
            "show UserObject(Clone)\nserver UserShoot 1002 0 1152 30 1152\nserver UserHit 1002 0 50\nframes 3\n" +
            "server PvpAsk 1002 0\nframes 2\nshow ClientManager\nserver UserLeave 1002\nframes 2\nshow UserDir\n");
        Assert.Contains("server UserJoin: 1002", output);
        Assert.Contains("UserObject(Clone)  [Transform, CWClientUser] at (1100, 30, 1100)", output);
        Assert.Contains("UserObject(Clone)  [Transform, CWClientUser] at (1120, 30, 1100)", output);
        Assert.Contains("UserObject(Clone)  [Transform, CWClientUser] at (1139, 30, 1100)", output);
        Assert.Contains("ClientManager/PVPAsk: \"PvP challenge\"", output);
        Assert.Contains("ClientManager/UserDir  [Transform] at (0, 0, 0)\n--- end ---", output);
        Assert.DoesNotContain("Exception", output);
    }

    // J13: another client's drone appears where the server adds it, flies where it is sent, attacks,
    // passes to the player and dies; the rest the server relays of a player reaches the scene: it
    // climbs, scans, hits the player (90) and shoots at it (20), a turret's AI event sets its HP, a hit
    // breaks it; its user closes.
    [Fact]
    public void AnotherClientsDroneAndTheRestTheServerRelaysReachTheScene()
    {
        string dir = NewPlayer();
        UploadShips(dir, 1);
        string output = Play.Run("game", Launch + "server UserJoin 0 Dave 1 8 86\nframes 10\nserver DroneAdd 7 0 10 8 80\nframes 2\nshow Drone0_0\n" +
            "server DroneMove 7 30 8 80\nseconds 1\nserver DroneAttack 7 1 8 86\nserver ChangeOwner 7 0\nframes 2\nshow Drone0_0\n" +
            "server DroneDie 7\nserver UserHeight 1002 30\nserver UserDetecting 1002 5\nserver UserHit 1002 0 90\nserver UserTargetShoot 1002 0 0 1\nseconds 3\n" +
            "show Drone0_0\nshow UserObject(Clone)\nshow HUD_HP\nserver AIEvent 1 0 1002 5\nserver UserHitTurret 1002 1 10\nseconds 2\n" +
            "show Turrets\nserver DroneUserClose 1002\nframes 2\nshow UserDir\nquit\n", dir);
        Assert.Contains("Drone0_0  [Transform, CWDrone] at (10, 8, 80)", output);
        Assert.Contains("Drone0_0  [Transform, CWDrone] at (19, 8, 80)", output);
        Assert.Contains("no object Drone0_0", output);
        Assert.Contains("UserObject(Clone)  [Transform, CWClientUser] at (1, 30, 86)", output);
        Assert.Contains("UserObject(Clone)/Ship/m_gDetector(Clone)", output);
        Assert.Contains("UI Root/HUD_HP/Value: \"85/195\"", output);
        Assert.DoesNotContain("Turrets/1 ", output);
        Assert.Contains("Turrets/2 ", output);
        Assert.Contains("ClientManager/UserDir  [Transform] at (0, 0, 0)\n--- end ---", output);
        Assert.DoesNotContain("Exception", output);
    }

    // J13: a PvP challenge starts the fight; the player's shots bring the opponent down (a win, a star, a
    // cash), a turret shoots the next opponent's ship, whose hits bring the player down (a loss): both
    // reach the PvP record and rank.
    [Fact]
    public void PvpChallengeStartsAFightWhoseKillAndDeathReachTheRecord()
    {
        string dir = NewPlayer();
        UploadShips(dir, 2);
        string output = Play.Run("game", Launch + ShootDown(1002) + "show Managers\nshow HUD_EXP\nshow UserDir\n" +
            "server UserJoin 0 Frank 1 8 86\nframes 3\n" + Pick(1003) + Challenge + "server UserStop 1003 190 60\nseconds 5\n" +
            "server AIEvent 1 1 1003 100\nseconds 5\nserver UserHit 1003 0 100000\nframes 3\nshow Managers\n" +
            "open UserDlg\nopen FriendList\nframes 3\nshow FriendList\nquit\n", dir);
        Assert.Contains("[MessageBox] PvP challenge: Challenge this pilot to a fight? [OK] [Cancel]", output);
        Assert.Contains("\"PvP battle with P1002!\"", output);
        Assert.Contains("\"You shot down P1002: +1 cash.\"", output);
        Assert.Contains("UI Root/HUD_EXP/Value: \"1/10\"", output);
        Assert.Contains("ClientManager/UserDir  [Transform] at (0, 0, 0)\n--- end ---", output);
        Assert.Contains("\"Frank shot you down.\"", output);
        Assert.Contains("FriendList/m_kCount: \"Score 5  Wins 1  Losses 1\"", output);
        Assert.Contains("FriendList/m_kRanking: \"PvP rank 2\"", output);
        Assert.Equal(1, QuestCount(dir, 20));
        Assert.DoesNotContain("Exception", output);
    }

    // J13 refusals: the same player is challenged once; a player of another rank group is not.
    [Fact]
    public void PvpChallengeIsRefusedTwiceAndAcrossRankGroups()
    {
        string output = Run(NewPlayer(), "server UserJoin 0 Dave 1160 30 1160\nserver UserJoin 0 Eve 1170 30 1170\n" +
            "server SetUserLevel 1003 8\nserver UserLeave 1003\nserver UserJoin 1003 Eve 1170 30 1170\nframes 3\n" +
            Pick(1002) + "click CWShipInfo.OnPvpAsk\nclick CWPopupMenu.OnButton2\nclick CWShipInfo.OnPvpAsk\n" +
            "click CWShipInfo.SelectShip 1003\nframes 2\nclick CWShipInfo.OnPvpAsk\n");
        Assert.Equal(1, Count(output, "[MessageBox] PvP challenge:"));
        Assert.Contains("[MessageBox] You can apply only once to the same user.", output);
        Assert.Contains("[MessageBox] The rank level is not the same.", output);
    }

    // J11, J17: the players dialog lists the players around; one picked there (after the friends page)
    // shows with the PvP button: a silver player (1100) challenges a silver one (level 12, 2000), not
    // a bronze one (level 12, 0), their groups from the levels and scores the server holds.
    [Fact]
    public void PlayersAroundAreListedAndChallengedWithinTheirRankGroup()
    {
        string dir = NewPlayer(), player = Path.Combine(dir, "player.txt"), server = Path.Combine(dir, "cwserver.dat");
        File.WriteAllText(player, Regex.Replace(File.ReadAllText(player), "(?m)^stars [0-9]+", "stars 600"));
        File.WriteAllText(server, Regex.Replace(File.ReadAllText(server), "(?m)^acct 1001 [0-9]+", "acct 1001 110") +
            "acct 1002 200 0 12 sbob1 sx sBob s\nacct 1003 0 0 12 scarol1 sx sCarol s\n");
        string output = Run(dir, "server UserJoin 1002 Bob 1160 30 1160\nserver UserJoin 1003 Carol 1170 30 1170\nframes 3\n" +
            "open UserDlg\nopen FriendList\nframes 3\nclick UserSlot-0/CWConnectUserSlot.OnClick\nframes 2\nshow UserDlg\n" +
            "click CWShipInfo.OnPvpAsk\nclick CWPopupMenu.OnButton2\nclick UserSlot-1/CWConnectUserSlot.OnClick\nframes 2\nclick CWShipInfo.OnPvpAsk\n");
        Assert.Contains("UserDlg/ConnectList/UserSlot-0/Name: \"Bob\"", output);
        Assert.Contains("UserDlg/ConnectList/UserSlot-1/Name: \"Carol\"", output);
        Assert.Contains("UserDlg/m_gPvpbtt", output);
        Assert.Contains("[MessageBox] PvP challenge:", output);
        Assert.Contains("[MessageBox] The rank level is not the same.", output);
    }

    // J14: a chat line goes out and comes back in the chat window; an admin notice of keys shows
    // translated; a duplicate-login notice shows its message and quits.
    [Fact]
    public void ChatLineAndNoticesShowInTheChatWindowAndADuplicateLoginQuits()
    {
        string output = Run(NewPlayer(), "type CWChatt.m_kInput hello all\nclick CWChatt.OnSendChatt\nframes 2\n" +
            "click CWChatt.OnSendChatt\nserver Notice 1 [Notice]|ServerCheck\nframes 2\nshow Managers\n" +
            "server Notice 4 -\nframes 2\nclick CWPopupMenu.OnButton1\nshow\n");
        Assert.Contains("\"[00ffff]Alic...:[ffffff]hello all\"", output);
        Assert.Contains("OnSendChatt FAIL", output);
        Assert.Contains("\"[Notice]The server restarts for maintenance in 10 minutes.\"", output);
        Assert.Contains("[MessageBox] This account has logged in elsewhere: the game closes. [OK]", output);
        Assert.Contains("[Application.Quit]", output);
        Assert.DoesNotContain("> show", output.Substring(output.IndexOf("[Application.Quit]")));
    }

    // J17: a new player is a beginner and starts at the beginners' stage; the stage shows the PvP ranking;
    // the leaderboard buttons answer that nobody is signed in to Google.
    [Fact]
    public void BeginnerStartsAtItsGroupsStageAndLeaderboardsNeedGoogle()
    {
        string output = Play.Run("game", LogIn + "click ShipMainUI.GameStart\nseconds 2\nshow Hero\nshow\n" +
            "click CWGPGBrige.OnRanking\nclick CWGPGBrige.OnAchieve\nquit\n", NewPlayer());
        Assert.Matches(@"Hero  \[Transform, CWShipManager, CWShipTrasnform\] at \(0, \d+, 0\)", output);
        Assert.Contains("UI Root/WAIT/Ranking/m_MaxLabel: \"[FFAA5CFF]0/0  PvP rank [9AEE3AFF]1\"", output);
        Assert.Contains("[GPGS] not signed in: leaderboard", output);
        Assert.Contains("[GPGS] not signed in: achievements", output);
    }

    // J17: past level 5 a player's group follows its ranking score that the server holds (the stage's
    // status bar shows it against the next group's mark, with the PvP rank among the players): levels 6
    // to 10 are unranked, then bronze, silver (over 1000) and gold (over 3000); each starts at its
    // group's stage.
    [Fact]
    public void PlayersPastLevelFiveStartAtTheirGroupsStage()
    {
        string dir = NewPlayer(), player = Path.Combine(dir, "player.txt"), server = Path.Combine(dir, "cwserver.dat");
        File.AppendAllText(server, "acct 1002 300 0 1 sbob1 sx sBob s\n");
        string Start(int stars, int wins)
        {
            File.WriteAllText(player, Regex.Replace(File.ReadAllText(player), "(?m)^stars [0-9]+", "stars " + stars));
            File.WriteAllText(server, Regex.Replace(File.ReadAllText(server), "(?m)^acct 1001 [0-9]+", "acct 1001 " + wins));
            return Play.Run("game", LogIn + "click ShipMainUI.GameStart\nseconds 2\nshow Hero\nshow Ranking\nquit\n", dir);
        }
        Assert.Matches(@"Hero  \[[^]]*\] at \(1152, \d+, 1664\)", Start(150, 0));
        Assert.Contains("savepos 1152 1664", File.ReadAllText(player));    // landed on the group's stage
        string bronze = Start(600, 0), silver = Start(600, 150), gold = Start(600, 400);
        Assert.Matches(@"Hero  \[[^]]*\] at \(1664, \d+, 1152\)", bronze);
        Assert.Contains("Ranking/m_MaxLabel: \"[FFAA5CFF]0/1000  PvP rank [9AEE3AFF]2\"", bronze);
        Assert.Matches(@"Hero  \[[^]]*\] at \(1664, \d+, 1664\)", silver);
        Assert.Contains("Ranking/m_MaxLabel: \"[FFAA5CFF]1500/3000  PvP rank [9AEE3AFF]2\"", silver);
        Assert.Matches(@"Hero  \[[^]]*\] at \(2176, \d+, 2176\)", gold);
        Assert.Contains("Ranking/m_MaxLabel: \"[FFAA5CFF]4000/0  PvP rank [9AEE3AFF]1\"", gold);
    }

    // The dungeon key (item 42) from the item panel: bought for gold, then entered with.
    const string BuyKey = "click ShipMainUI.ShowSelectEquip 42\nclick CalviVoUI.ChangeType BUY\nclick CalviVoUI.BuyClick\nframes 2\n";
    const string Enter = "click ShipMainUI.ShowSelectEquip 42\nclick CalviVoUI.OnInDungeon\nframes 3\nshow DungeonPopup\nclick CWDungeonInfoUI.DungeonOK\nseconds 3\n";
    // J15: a level is picked in the popup (its entry blocks, rewards and ranking shown) and entered with
    // its key; the timer runs against the level's turrets, and with turrets left when time runs out the
    // run fails and ends on the home stage; the key is spent.
    [Fact]
    public void DungeonRunTimesOutWithTurretsLeftAndSpendsTheKey()
    {
        string output = Run(NewPlayer(), BuyKey + Enter + "click CWDungeonUI.OnStart\nseconds 10\nshow DungeonUI\nshow Turrets\n" +
            "seconds 170\nshow DungeonUI\nclick CWScoreBoard.OnDelete\nseconds 3\nshow\n" + Enter);
        Assert.Contains("DungeonInfo/m_kLevelText: \"Level - 1\"", output);
        Assert.Contains("DungeonInfo/m_gInText: \"X1\"", output);
        Assert.Contains("DungeonRanking/m_kReward1: \"50\"", output);
        Assert.Contains("DungeonUI/m_kTimerText: \"2:50\"", output);
        Assert.Contains("DungeonUI/m_kTargetText: \"0/3\"", output);
        Assert.Equal(3, Count(output.Substring(output.IndexOf("> show Turrets"), 2000), "[Transform, CWBlockBuild]"));
        Assert.Contains("DungeonUI/FailBoard(Clone)/Line0: \"Time is up: mission failed.\"", output);
        Assert.Contains("UI Root/WAIT/m_kInvenInfo", output.Substring(output.LastIndexOf("> show\n")));
        Assert.Contains("[MessageBox] You lack the entry blocks for this level. [OK]", output);
    }

    // J15 refusal: without the entry blocks the level is not entered.
    [Fact]
    public void DungeonIsRefusedWithoutTheEntryBlocks()
    {
        string output = Run(NewPlayer(), Enter + "show DungeonUI\n");
        Assert.Contains("[MessageBox] You lack the entry blocks for this level. [OK]", output);
        Assert.Contains("UI Root/DungeonUI  [Transform, CWDungeonUI] at (0, 0, 0)\n--- end ---", output);
    }

    // The flight through level 1 (the hero enters at its far end): back over the three turrets, each
    // shot down with three taps on it; then a tap on the engine blocks ahead.
    static string Taps(string at) => string.Concat(System.Linq.Enumerable.Repeat("click CWWarGame.OnClickFuction " + at + "\nseconds 1.5\n", 3));
    static string Back(int seconds) => "click CWUIJoystick.OnDragFuction 0,-1\nseconds " + seconds + "\nclick CWUIJoystick.OnPress false\nseconds 1\n";
    const string Ok = "click OKButton/UIButton.OnClick\nseconds 3\n";
    static readonly string Level1 = BuyKey + "click CalviVoUI.BuyClick\nframes 2\nclick CalviVoUI.BuyClick\nframes 2\n" +
        "click ShipMainUI.ShowSelectEquip 42\nclick CalviVoUI.OnInDungeon\nframes 3\n" + Ok + "click CWDungeonUI.OnStart\n" +
        "click CWShipTrasnform.OnHeightLow\nseconds 1\nclick CWShipTrasnform.OnHeightRelease\nclick CWWarGame.OnHeightSlider\n" +
        Back(2) + Taps("640,315,0") + Back(5) + Taps("1008,377,0") + Back(3) + Taps("272,308,0") + "seconds 3\nshow DungeonUI\n" +
        "click CWScoreBoard.OnDelete\nframes 3\nclick CWScoreBoard.OnDelete\nseconds 1\nclick CWWarGame.OnClickFuction 640,365,0\nseconds 2\n";

    // J15: level 1 won: its turrets down (100 each), then, with the resources back on, engine blocks (100
    // each by CWDungeonUI's table); on leaving, the score reaches the server, a new personal best pays 5
    // cash and second place 30; level 2 unlocks (entered), level 3 stays shut; the level's ranking lists
    // the scores the server holds.
    [Fact]
    public void DungeonRunWonRegistersTheScorePaysTheRewardsAndUnlocksTheNextLevel()
    {
        string dir = WithMissile(NewPlayer());
        File.AppendAllText(Path.Combine(dir, "cwserver.dat"), "acct 1002 0 0 1 sbob1 sx sBob s\nacct 1003 0 0 1 scarol1 sx sCarol s\n" +
            "dscore 1 1 1002 250\ndscore 1 1 1003 1400\n");
        string boards = "click CWDungeonUI.OnExitDungeon\nseconds 3\nshow DungeonUI\nclick CWScoreBoard.OnDelete\nseconds 3\nshow DungeonUI\n" +
            "click CWScoreBoard.OnDelete\nseconds 3\nshow DungeonUI\nclick CWScoreBoard.OnDelete\nseconds 3\nshow HUD_DIAMOND\n";
        string levels = "click ShipMainUI.ShowSelectEquip 42\nclick CalviVoUI.OnInDungeon\nseconds 1\nclick ESlot-0/CWDungeonSlot.SelectClick\n" +
            "seconds 1\nshow DungeonPopup\nclick ESlot-2/CWDungeonSlot.SelectClick\n" + Ok + "show DungeonPopup\n" +
            "click ESlot-1/CWDungeonSlot.SelectClick\n" + Ok + "click CWDungeonUI.OnStart\nseconds 1\nshow DungeonUI\n";
        string output = Run(dir, Level1 + boards + levels);
        Assert.Contains("DungeonUI/SuccessBoard(Clone)/Line0: \"Mission complete: every turret is down!\"", output);
        Assert.Contains("DungeonUI/MyHighBoard(Clone)/Line2: \"Reward: 5 cash\"", output);
        Assert.Contains("DungeonUI/HighBoard(Clone)/Line1: \"Second place!\"", output);
        Assert.Contains("DungeonUI/HighBoard(Clone)/Line2: \"Reward: 30 cash\"", output);
        // (the shot's spread breaks some of the engine blocks)
        int blocks = int.Parse(Regex.Match(output, "ScoreBoard\\(Clone\\)/Line1: \"Turrets 300 \\+ blocks ([1-9][0-9]*00)\"").Groups[1].Value);
        Assert.Contains("DungeonUI/ScoreBoard(Clone)/Line0: \"Score " + (300 + blocks) + "\"", output);
        Assert.Contains("DungeonUI/ScoreBoard(Clone)/Line2: \"Rk. 2\"", output);
        Assert.Contains("UI Root/HUD_DIAMOND/Value: \"35\"", output);
        Assert.Contains("DungeonRanking/Rank0: \"1. [ffffff]Carol  [ffff00]1400\"", output);
        Assert.Contains("DungeonRanking/Rank1: \"2. [ffffff]Alice  [ffff00]" + (300 + blocks) + "\"", output);
        Assert.Contains("DungeonRanking/Rank2: \"3. [ffffff]Bob  [ffff00]250\"", output);
        string shut = output.Substring(output.LastIndexOf("> show DungeonPopup"));
        Assert.Contains("DungeonInfo/m_kLevelText: \"Level - 3\"", shut);
        Assert.Contains("DungeonUI/m_kTimerText: \"3:59\"", shut);
        Assert.Contains("DungeonUI/m_kTargetText: \"0/3\"", shut);
        string server = File.ReadAllText(Path.Combine(dir, "cwserver.dat"));
        Assert.Contains("dscore 1 1 1001 " + (300 + blocks), server);
        Assert.Contains("dlevel 1 1", server);
    }

    // J16: ten players shot down make level 2, the first quest's condition: its reward is offered, the
    // quest list pays its cash once and moves on; the shot-down count is kept in QuestCount and read
    // back by the next session, whose next kill adds to it.
    [Fact]
    public void QuestRewardIsPaidOnceItsConditionIsMetAndCountersPersist()
    {
        string dir = NewPlayer();
        UploadShips(dir, 11);
        string fights = "";
        for (int i = 0; i < 10; i++) fights += ShootDown(1002 + i);
        string output = Play.Run("game", Launch + "click CWAchievement.OnQuest\nframes 3\nshow QuestDlg\nclick CWAchievement.OnQuest\n" + fights +
            "seconds 2\nshow\nclick CWAchievement.OnQuest\nframes 3\nshow QuestDlg\nclick CWAchieveSlot.OnReward\nframes 3\nshow\n" +
            "seconds 6\nshow HUD_DIAMOND\nclick CWAchievement.OnQuest\nframes 3\nshow QuestDlg\nquit\n", dir);
        Assert.Contains("QuestList/AchieveSlot-0/Now: \"Now\"", output);
        Assert.Contains("UI Root/HUD_EXP/Value: \"10/30\"", output);
        Assert.Contains("Managers/QuestAlarm: \"Quest reward\"", output);
        Assert.Contains("\"Quest complete: take your reward.\"", output);
        Assert.Contains("QuestList/AchieveSlot-0/Reward: \"Reward\"", output);
        Assert.Contains("UI Root/m_kGemsText: \"10 + 5\"", output);
        Assert.Contains("UI Root/HUD_DIAMOND/Value: \"15\"", output);
        string after = output.Substring(output.LastIndexOf("> show QuestDlg"));
        Assert.Contains("QuestList/m_kCount: \"2/21\"", after);
        Assert.Contains("QuestList/AchieveSlot-0/Done: \"Done\"", after);
        Assert.Contains("QuestList/AchieveSlot-1/Now: \"Now\"", after);
        Assert.Equal(10, QuestCount(dir, 20));

        Play.Run("game", Launch + ShootDown(1012) + "quit\n", dir);
        Assert.Equal(11, QuestCount(dir, 20));
    }

    // J16: blue, red and gold stones mined (the block ids the quests count) and the tree turret shot down
    // (its block list's id 8827) add to their counters, kept in QuestCount; at the gold quest (the third, the step the server keeps) the next session reads the
    // count back: the condition is met, the reward offered, its cash paid and the quest done.
    [Fact]
    public void MinedQuestBlocksAreCountedAndReadBackForTheGoldQuest()
    {
        string dir = WithMissile(NewPlayer()), taps = "";
        foreach (int y in new[] { 300, 380, 460, 540 })
            taps += "click CWWarGame.OnClickFuction 640," + y + ",0\nseconds 2\n";
        taps += "click CWUIJoystick.OnDragFuction 0.38,0.93\nseconds 4\nclick CWUIJoystick.OnPress false\nseconds 1\n" +
            string.Concat(System.Linq.Enumerable.Repeat("click CWWarGame.OnClickFuction 828,450,0\nseconds 1\n", 6));
        Play.Run("game", Launch + taps + "seconds 2\nquit\n", dir);
        Assert.True(QuestCount(dir, 12) > 0 && QuestCount(dir, 10) > 0 && QuestCount(dir, 2) >= 5);
        Assert.Equal(1, QuestCount(dir, 8));
        string server = Path.Combine(dir, "cwserver.dat");
        File.WriteAllText(server, File.ReadAllText(server).Replace("quest 0 0 0", "quest 2 0 0"));
        string output = Play.Run("game", LogIn + "click ShipMainUI.GameStart\nseconds 3\nshow Managers\nclick CWAchievement.OnQuest\nframes 3\n" +
            "click AchieveSlot-2/CWAchieveSlot.OnReward\nseconds 6\nshow HUD_DIAMOND\nclick CWAchievement.OnQuest\nframes 3\nshow QuestDlg\nquit\n", dir);
        Assert.Contains("Managers/m_kSubLabel: \"5/5\"", output);
        Assert.Contains("Managers/QuestAlarm: \"Quest reward\"", output);
        Assert.Contains("UI Root/HUD_DIAMOND/Value: \"10\"", output);
        Assert.Contains("QuestList/AchieveSlot-2/Done: \"Done\"", output);
        Assert.Contains("QuestList/AchieveSlot-3/Now: \"Now\"", output);
    }

    static int Count(string text, string part)
    {
        int n = 0;
        for (int i = text.IndexOf(part); i >= 0; i = text.IndexOf(part, i + part.Length)) n++;
        return n;
    }
}
