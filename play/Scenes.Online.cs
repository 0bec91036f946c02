// The online part of the game scene: friends and the friend call, other players and PvP, the chat,
// the dungeon, quests and the rankings (jobs J12 to J17).
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
    static partial void WireOnline()
    {
        // Chat: the input line the player sends from.
        Child(UiRoot, "Chatt", true, "CWChatt");

        // The badges of a friend request and of a PvP challenge to the player.
        var client = Client.GetComponent<CWClientManager>();
        client.m_gFriendRequestAlram = Badge(Client, "FriendRequestAlarm", "Friend request");
        client.m_gPVPAsk = Badge(Client, "PVPAsk", "PvP challenge");

        // Shared with other parts (kept where one of them made it): the title line of a battle start,
        // the launch into the world.
        if (Main.m_gMessageShow == null)
            Main.m_gMessageShow = Asset("MessageShow", "UILabel", "CWMessageShow");
        if (Main.m_gMessageShow2 == null)
            Main.m_gMessageShow2 = Asset("MessageCash", "UILabel", "CWMessageShow");
        if (Main.m_gMessageTitle == null)
            Main.m_gMessageTitle = Asset("MessageTitle", "UILabel");
        if (Main.m_gDeparturegActor == null)
        {
            Main.m_gDeparturegActor = Asset("Departure", "CWMovePath");
            Main.m_gDeparturegActor.GetComponent<CWMovePath>().m_kMoveList = new[] { new CWMovePath.CMoveList { m_fSpeed = 20f, m_fLifetime = 1f, m_Curve = new CWMovePath.CMoveList.CurveData() } };
        }

        // The home stage of each player group past the beginners (theirs is left where the scene has it).
        var stages = Find<CWStageInfo>();
        stages.m_vStagePosHasu = new[] { new Vector3(1152, 32, 1664) };
        stages.m_vStagePosJoongsu = new[] { new Vector3(1664, 32, 1152) };
        stages.m_vStagePosGosu = new[] { new Vector3(1664, 32, 1664) };
        stages.m_vStagePosChogosu = new[] { new Vector3(2176, 32, 2176) };
        // and at each group's position its stage, what the landing there looks for (CWStage.MoveStage)
        foreach (Vector3 p in stages.m_vStagePosHasu.Concat(stages.m_vStagePosJoongsu).Concat(stages.m_vStagePosGosu)
            .Concat(stages.m_vStagePosChogosu).Concat(new[] { stages.m_vStagePosChobo }))
        {
            GameObject stage = Root("Stage");
            stage.tag = "Stage";
            stage.transform.position = p;
        }
        // The PvP ranking on the home stage's status bar.
        var ranking = Child(Main.m_gPanelList[(int)ShipMainUI.GAMETYPE.WAIT], "Ranking", true, "CWResourceUI").GetComponent<CWResourceUI>();
        ranking.m_ResType = CWResourceUI.RESTYPE.RANKING;

        // Other players' ships: the prefab CWUserManager instantiates, under its user folder.
        var users = Client.GetComponent<CWUserManager>();
        GameObject user = Asset("UserObject", "CWClientUser");
        CWShipManager ship = ShipOf(user, "Ship");
        user.GetComponent<CWClientUser>().m_ShipManager = ship;
        // A shot-down ship falls for two seconds (its path starts when the action enables it).
        GameObject fall = Asset("DownFly", "CWMovePath", "CWDownShipAction");
        var path = fall.GetComponent<CWMovePath>();
        path.m_kMoveList = new[] { new CWMovePath.CMoveList { m_MoveType = CWMovePath.CMoveList.MOVETYPE.GRAVITY, m_fLifetime = 2f, m_Curve = new CWMovePath.CMoveList.CurveData() } };
        path.enabled = false;
        ship.m_gDownflyPrefab = fall;
        // its body on the layer the aim looks for
        GameObject body = Child(ship.gameObject, "Body", true, "BoxCollider");
        body.GetComponent<BoxCollider>().size = new Vector3(4, 4, 4);
        body.layer = 13;
        user.GetComponent<CWClientUser>().m_gflag = Child(user, "Flag", true, "MeshRenderer").GetComponent<MeshRenderer>();
        FillTemplate(user);
        users.m_gUserObject = user;
        users.m_gUserDir = Child(Client, "UserDir", true);
        Root("Friends", "CWFriendManager");

        // The players dialog (opened from the menu): the selected player's ship and what to do with
        // it (CWShipInfo), with the players around and the friend list; and the friend-call button of
        // the battle screen.
        GameObject dlg = Child(UiRoot, "UserDlg", false, "CWShipInfo");
        var info = dlg.GetComponent<CWShipInfo>();
        info.m_kShipManager = ShipOf(dlg, "ShipView");
        // the rental time on the HUD (shown while a rented ship flies)
        if (client.m_gRestTime == null)
            client.m_gRestTime = Child(UiRoot, "RestTime", false, "CWRentalTimr");
        info.m_kRentaltimer = client.m_gRestTime.GetComponent<CWRentalTimr>();
        info.m_kConnectList = Child(dlg, "ConnectList", true, "CWConnectUserList").GetComponent<CWConnectUserList>();
        GameObject around = Asset("ConnectUserSlot", "CWConnectUserSlot");
        around.GetComponent<CWConnectUserSlot>().m_kTitle = Child(around, "Name", true, "UILabel").GetComponent<UILabel>();
        around.GetComponent<CWConnectUserSlot>().m_kBackground = Child(around, "Background", true, "UISprite").GetComponent<UISprite>();
        info.m_kConnectList.m_gPreb = around;
        info.m_gRequestFriendAram = Badge(dlg, "RequestAlarm", "Friend request");
        Child(dlg, "CloseButton", true, "CWActiveClose").GetComponent<CWActiveClose>().m_gTarget = dlg;
        GameObject friends = Child(dlg, "FriendList", false, "CWFriendList");
        GameObject slot = Asset("FriendSlot", "CWFriendSlot");
        slot.GetComponent<CWFriendSlot>().m_kTitle = Child(slot, "Name", true, "UILabel").GetComponent<UILabel>();
        slot.GetComponent<CWFriendSlot>().m_kBackground = Child(slot, "Background", true, "UISprite").GetComponent<UISprite>();
        friends.GetComponent<CWFriendList>().m_gPreb = slot;
        Child(Main.m_gPanelList[(int)ShipMainUI.GAMETYPE.WAR], "FriendCall", true, "CWFriendCall");

        WireDungeon();

        // The cash on the HUD (what quests, fights and dungeons pay), unless another part shows it.
        if (!UiRoot.GetComponentsInChildren<CWResourceUI>(true).Any(r => r.m_ResType == CWResourceUI.RESTYPE.DIAMOND))
        {
            var cash = Child(UiRoot, "HUD_DIAMOND", true, "CWResourceUI").GetComponent<CWResourceUI>();
            cash.m_ResType = CWResourceUI.RESTYPE.DIAMOND;
            cash.m_AniText = Child(cash.gameObject, "Value", true, "UILabel", "CWAniText").GetComponent<CWAniText>();
            cash.m_fDelayTime = 0;
        }

        // Quests: the cash and item each of the 21 pays, the reward alarm, the quest dialog with its list.
        var quest = Find<CWAchievement>();
        quest.m_nCashReword = new[] { 5, 5, 10, 10, 10, 10, 10, 10, 15, 15, 15, 15, 20, 20, 20, 20, 30, 30, 30, 40, 50 };
        quest.m_szItems = new string[quest.m_nCashReword.Length];
        for (int i = 0; i < quest.m_szItems.Length; i++)
            quest.m_szItems[i] = i % 5 == 4 ? "DungeonKey" : "";
        quest.m_gAlarm = Badge(quest.gameObject, "QuestAlarm", "Quest reward");
        quest.m_gQuestDlg = Child(UiRoot, "QuestDlg", false);
        var list = Child(quest.m_gQuestDlg, "QuestList", true, "CWAchieveList").GetComponent<CWAchieveList>();
        GameObject qslot = Asset("QuestSlot", "CWAchieveSlot");
        var qs = qslot.GetComponent<CWAchieveSlot>();
        qs.m_gButtons = new[] { Badge(qslot, "Locked", "Locked"), Badge(qslot, "Now", "Now"), Badge(qslot, "Reward", "Reward"), Badge(qslot, "Done", "Done") };
        qs.m_kTitle = Child(qslot, "Title", true, "UILabel").GetComponent<UILabel>();
        qs.m_kSubTitle = Child(qslot, "Hint", true, "UILabel").GetComponent<UILabel>();
        qs.m_kRewardcash = Child(qslot, "Cash", true, "UILabel").GetComponent<UILabel>();
        qs.m_kTexture = Child(qslot, "Picture", true, "UITexture").GetComponent<UITexture>();
        qs.m_kItemTexture = Child(qslot, "Item", true, "UITexture").GetComponent<UITexture>();
        list.m_gPreb = qslot;
    }

    // The dungeon: the item panel a dungeon key is entered from, the popup with the levels, their
    // details and ranking, the dungeon's own screen with its score boards.
    static void WireDungeon()
    {
        if (Main.m_gSelectEquipUI == null)
        {
            GameObject item = Child(UiRoot, "ItemInfo", false, "CalviVoUI");
            var ui = item.GetComponent<CalviVoUI>();
            ui.m_kEnchant = Find<CWEnchant>() ?? Child(UiRoot, "Enchant", false, "CWEnchant").GetComponent<CWEnchant>();
            ui.m_InfoUI = new GameObject[5];
            for (int i = 0; i < ui.m_InfoUI.Length; i++)
                ui.m_InfoUI[i] = Child(item, "Info" + i, false);
            ui.m_BuyLists = new UITexture[5];
            ui.m_BuyListText = new UILabel[5];
            for (int i = 0; i < ui.m_BuyLists.Length; i++)
            {
                ui.m_BuyLists[i] = Child(item, "Bought" + i, false, "UITexture").GetComponent<UITexture>();
                ui.m_BuyListText[i] = Child(ui.m_BuyLists[i].gameObject, "Count", true, "UILabel").GetComponent<UILabel>();
            }
            Main.m_gSelectEquipUI = item;
        }

        // The pictures of the dungeon levels, their blocks and the key (the art is not here: blank ones).
        foreach (string n in new[] { "Level_1_0", "Level_1_1", "Level_1_2", "Gold", "Coal", "Diamond", "Ruby", "Emerald", "DungeonKey" })
            Resources.HostRegister("Icons/" + n, new Texture2D(64, 64) { name = n });

        GameObject popup = Child(UiRoot, "DungeonPopup", false);
        Main.m_gDungeonPopup = popup;
        var info = Child(popup, "DungeonInfo", true, "CWDungeonInfoUI").GetComponent<CWDungeonInfoUI>();
        // the enter button (switched off for a level past the cleared one + 1)
        info.m_gOKButton = Child(info.gameObject, "OKButton", true, "UIButton").GetComponent<UIButton>();
        info.m_gOKButton.onClick.Add(new EventDelegate(info, "DungeonOK"));
        info.m_kRanking = Child(popup, "DungeonRanking", true, "CWDungeonRanking").GetComponent<CWDungeonRanking>();
        info.m_kRanking.m_kTexts = Labels(info.m_kRanking.gameObject, "Rank", 3);
        GameObject slot = Asset("DungeonSlot", "CWDungeonSlot");
        slot.GetComponent<CWDungeonSlot>().m_kBkSprite = Child(slot, "Background", true, "UISprite").GetComponent<UISprite>();
        slot.GetComponent<CWDungeonSlot>().m_kTexture = Child(slot, "Map", true, "UITexture").GetComponent<UITexture>();
        var levels = Child(popup, "DungeonLevels", true, "CWDungeonInven").GetComponent<CWDungeonInven>();
        levels.m_gSlot = slot;
        levels.m_gInfoUI = info;
        levels.m_nWidth = 100;

        // The fade the dungeon starts behind.
        var war = Main.m_gPanelList[(int)ShipMainUI.GAMETYPE.WAR].GetComponent<CWWarGame>();
        if (war.m_kBackImage == null)
            war.m_kBackImage = Child(war.gameObject, "BackImage", false, "UISprite", "TweenAlpha").GetComponent<UISprite>();

        // The dungeon's screen: timer, score, the turrets (under the turret manager) and the boards.
        var dungeon = Child(UiRoot, "DungeonUI", false, "CWDungeonUI").GetComponent<CWDungeonUI>();
        Main.m_gDungeonUI = dungeon;
        // The turret manager's object holds the turrets alone (the dungeon counts its children): it
        // gets a root of its own, with the turret prefabs that other parts gave it.
        CWTurretManager turrets = Find<CWTurretManager>();
        if (turrets.GetComponents<MonoBehaviour>().Length > 1)
        {
            var own = Root("Turrets", "CWTurretManager").GetComponent<CWTurretManager>();
            own.m_gPrefab = turrets.m_gPrefab;
            own.m_gObectPrefabs = turrets.m_gObectPrefabs;
            own.m_fMaxDist = turrets.m_fMaxDist;
            Object.DestroyImmediate(turrets);
            turrets = own;
        }
        dungeon.m_gTurretmanaer = turrets.gameObject;
        dungeon.m_gSuccessBoardPrb = Board("SuccessBoard", "Mission complete: every turret is down!");
        dungeon.m_gMiddleBoardPrb = Board("MiddleBoard", "Collect blocks for more score.", "", "{0} seconds left");
        dungeon.m_gFaileBoardPrb = Board("FailBoard", "Time is up: mission failed.");
        dungeon.m_gMyHighBoardPrb = Board("MyHighBoard", "New personal best!", "", "Reward: {0} cash");
        dungeon.m_gHighBoardPrb = Board("HighBoard", "Top three!", "", "Reward: {0} cash");
        dungeon.m_gScoreBoardPrb = Board("ScoreBoard", "Score {0}", "Turrets {0} + blocks {1}", "");
    }

    // A score board: its lines as the inspector holds them (format strings the code fills in).
    static GameObject Board(string name, params string[] lines)
    {
        GameObject g = Asset(name, "CWScoreBoard");
        var board = g.GetComponent<CWScoreBoard>();
        board.m_szTextArray = lines;
        board.m_kTextArray = Labels(g, "Line", lines.Length);
        for (int i = 0; i < lines.Length; i++)
            board.m_kTextArray[i].text = lines[i];
        board.m_nStartArray = new int[0];
        board.m_kItem = new UITexture[0];
        return g;
    }

    static UILabel[] Labels(GameObject parent, string name, int n)
    {
        var labels = new UILabel[n];
        for (int i = 0; i < n; i++)
            labels[i] = Child(parent, name + i, true, "UILabel").GetComponent<UILabel>();
        return labels;
    }

    // A template outside the scene carrying the scripts.
    // A template's serialized fields as the scene's (its own widgets).
    static void FillTemplate(GameObject g)
    {
        foreach (MonoBehaviour c in g.GetComponentsInChildren<MonoBehaviour>(true))
            Fill(c, 0);
    }

    // A ship of its own (not the hero's) under the parent.
    static CWShipManager ShipOf(GameObject parent, string name)
    {
        GameObject g = Child(parent, name, true, "CWShipManager");
        g.GetComponent<CWShipManager>().m_gMesh = Child(g, "Mesh", true, "MeshFilter", "MeshRenderer");
        return g.GetComponent<CWShipManager>();
    }

    // An indicator that shows its text while active.
    static GameObject Badge(GameObject parent, string name, string text)
    {
        GameObject g = Child(parent, name, false, "UILabel");
        g.GetComponent<UILabel>().text = text;
        return g;
    }
}
