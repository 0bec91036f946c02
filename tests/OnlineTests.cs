using System.IO;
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
    // to the player lights the alarm, and the friend call brings the friend's plane into a PvP fight.
    [Fact]
    public void FriendsPanelListsTheAcceptedFriendAndTheFriendCallJoinsTheFight()
    {
        string output = Run(NewPlayer(), "server UserJoin 0 Bob 1160 30 1160\nframes 3\n" + Pick(1002) +
            "click CWShipInfo.OnFrienAsk\nclick CWPopupMenu.OnButton1\nserver AcceptFriend Bob\nserver FriendRequest Carol\nframes 3\n" +
            "open FriendList\nframes 3\nshow FriendList\nshow ClientManager\nclick CWActiveClose.OnClick\nserver UserLeave 1002\n" +
            "server UserJoin 0 Dave 1170 30 1170\nframes 3\n" + Pick(1004) + Challenge + "seconds 11\n" +
            "click CWFriendCall.OnClick\nframes 2\nshow\nshow UserDir\n");
        Assert.Contains("[MessageBox] Friend request: Would you like to request a friend? [Request] [Cancel]", output);
        Assert.Contains("FriendList/AchieveSlot-0/Name: \"Bob\"", output);
        Assert.DoesNotContain("AchieveSlot-1", output);
        Assert.Contains("ClientManager/FriendRequestAlarm: \"Friend request\"", output);
        Assert.Contains("\"A friend's plane joined.\"", output);
        Assert.Equal(2, Count(output.Substring(output.LastIndexOf("> show UserDir")), "UserDir/UserObject(Clone)  [Transform, CWClientUser]"));
        Assert.DoesNotContain("Exception", output);
    }

    // J12 refusals: no friend to call yet; a friend is not asked twice.
    [Fact]
    public void FriendCallWithoutFriendsAndASecondRequestAreRefused()
    {
        string output = Run(NewPlayer(), "click CWFriendCall.OnClick\nshow\nserver UserJoin 0 Bob 1160 30 1160\nframes 3\n" +
            Pick(1002) + "click CWShipInfo.OnFrienAsk\nclick CWPopupMenu.OnButton1\nserver AcceptFriend Bob\nseconds 11\n" +
            "click CWShipInfo.OnFrienAsk\n");
        Assert.Contains("MessageLine(Clone): \"nofriend\"", output);
        Assert.Contains("[MessageBox] Already a friend.", output);
        Assert.Equal(1, Count(output, "[MessageBox] Friend request:"));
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

    // J13: a PvP challenge starts the fight; the player's shots bring the opponent down (a win, a star, a
    // cash), the next opponent's hits bring the player down (a loss): both reach the PvP record and rank.
    [Fact]
    public void PvpChallengeStartsAFightWhoseKillAndDeathReachTheRecord()
    {
        string dir = NewPlayer();
        UploadShips(dir, 1);
        string output = Play.Run("game", Launch + ShootDown(1002) + "show Managers\nshow HUD_EXP\nshow UserDir\n" +
            "server UserJoin 0 Frank 1 8 86\nframes 3\n" + Pick(1003) + Challenge + "server UserHit 1003 0 100000\nframes 3\nshow Managers\n" +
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

    static int Count(string text, string part)
    {
        int n = 0;
        for (int i = text.IndexOf(part); i >= 0; i = text.IndexOf(part, i + part.Length)) n++;
        return n;
    }
}
