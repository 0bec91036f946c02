// The online part of the game scene: friends and the friend call, other players and PvP, the chat,
// the dungeon, quests and the rankings (jobs J12 to J17).
using UnityEngine;

public static partial class Scenes
{
    static partial void WireOnline()
    {
        // Chat: the input line the player sends from.
        Child(UiRoot, "Chatt", true, "CWChatt");

        // The friend-request alarm (a badge on the friends button).
        Client.GetComponent<CWClientManager>().m_gFriendRequestAlram = Badge(Client, "FriendRequestAlarm", "Friend request");
        Find<CWClientManager>().m_gPVPAsk = Badge(Client, "PVPAsk", "PvP challenge");

        // Shared with other parts (kept where one of them made it): the short messages the game pops
        // up (CWGame.MessageText), the title line of a battle start, the launch into the world.
        CWGame game = GameObj.GetComponent<CWGame>();
        if (game.g_PopMessage == null)
            game.g_PopMessage = Child(UiRoot, "PopMessage", true, "CWPopMessage").GetComponent<CWPopMessage>();
        if (game.g_PopMessage.m_kPrefabInfo == null)
            game.g_PopMessage.m_kPrefabInfo = Template("MessageLine", "UILabel");
        if (Main.m_gMessageShow == null)
            Main.m_gMessageShow = Template("MessageShow", "UILabel", "CWMessageShow");
        if (Main.m_gMessageTitle == null)
            Main.m_gMessageTitle = Template("MessageTitle", "UILabel");
        if (Main.m_gDeparturegActor == null)
        {
            Main.m_gDeparturegActor = Template("Departure", "CWMovePath");
            Main.m_gDeparturegActor.GetComponent<CWMovePath>().m_kMoveList = new[] { new CWMovePath.CMoveList { m_fSpeed = 20f, m_fLifetime = 1f, m_Curve = new CWMovePath.CMoveList.CurveData() } };
        }

        // The home stage of each player group (the beginners' is the data's HomeStage map, whose
        // 256-wide square starts at 1024,1024; the others lie further out).
        var stages = Find<CWStageInfo>();
        stages.m_vStagePosChobo = new Vector3(1152, 32, 1152);
        stages.m_vStagePosHasu = new[] { new Vector3(1152, 32, 1664) };
        stages.m_vStagePosJoongsu = new[] { new Vector3(1664, 32, 1152) };
        stages.m_vStagePosGosu = new[] { new Vector3(1664, 32, 1664) };
        stages.m_vStagePosChogosu = new[] { new Vector3(2176, 32, 2176) };
        // The PvP ranking on the home stage's status bar.
        var ranking = Child(Main.m_gPanelList[(int)ShipMainUI.GAMETYPE.WAIT], "Ranking", true, "CWResourceUI").GetComponent<CWResourceUI>();
        ranking.m_ResType = CWResourceUI.RESTYPE.RANKING;

        // Other players' ships: the prefab CWUserManager instantiates, under its user folder.
        var users = Client.GetComponent<CWUserManager>();
        GameObject user = Template("UserObject", "CWClientUser");
        CWShipManager ship = ShipOf(user, "Ship");
        user.GetComponent<CWClientUser>().m_ShipManager = ship;
        // A shot-down ship falls for two seconds (its path starts when the action enables it).
        GameObject fall = Template("DownFly", "CWMovePath", "CWDownShipAction");
        var path = fall.GetComponent<CWMovePath>();
        path.m_kMoveList = new[] { new CWMovePath.CMoveList { m_MoveType = CWMovePath.CMoveList.MOVETYPE.GRAVITY, m_fLifetime = 2f, m_Curve = new CWMovePath.CMoveList.CurveData() } };
        path.enabled = false;
        ship.m_gDownflyPrefab = fall;
        user.GetComponent<CWClientUser>().m_gflag = Child(user, "Flag", true, "MeshRenderer").GetComponent<MeshRenderer>();
        FillTemplate(user);
        users.m_gUserObject = user;
        users.m_gUserDir = Child(Client, "UserDir", true);
        Root("Friends", "CWFriendManager");

        // The players dialog (opened from the menu): the selected player's ship and what to do with
        // it (CWShipInfo), with the friend list; and the friend-call button of the battle screen.
        GameObject dlg = Child(UiRoot, "UserDlg", false, "CWShipInfo");
        var info = dlg.GetComponent<CWShipInfo>();
        info.m_kShipManager = ShipOf(dlg, "ShipView");
        // the rental time on the HUD (shown while a rented ship flies)
        var client = Client.GetComponent<CWClientManager>();
        if (client.m_gRestTime == null)
            client.m_gRestTime = Child(UiRoot, "RestTime", false, "CWRentalTimr");
        info.m_kRentaltimer = client.m_gRestTime.GetComponent<CWRentalTimr>();
        info.m_kConnectList = Child(dlg, "ConnectList", true, "CWConnectUserList").GetComponent<CWConnectUserList>();
        info.m_gRequestFriendAram = Badge(dlg, "RequestAlarm", "Friend request");
        Child(dlg, "CloseButton", true, "CWActiveClose").GetComponent<CWActiveClose>().m_gTarget = dlg;
        GameObject friends = Child(dlg, "FriendList", false, "CWFriendList");
        GameObject slot = Template("FriendSlot", "CWFriendSlot");
        slot.GetComponent<CWFriendSlot>().m_kTitle = Child(slot, "Name", true, "UILabel").GetComponent<UILabel>();
        slot.GetComponent<CWFriendSlot>().m_kBackground = Child(slot, "Background", true, "UISprite").GetComponent<UISprite>();
        friends.GetComponent<CWFriendList>().m_gPreb = slot;
        Child(Main.m_gPanelList[(int)ShipMainUI.GAMETYPE.WAR], "FriendCall", true, "CWFriendCall");
    }

    // A template outside the scene carrying the scripts.
    static GameObject Template(string name, params string[] scripts)
    {
        GameObject g = EngineHost.CreateAsset(name);
        AddScripts(g, scripts);
        return g;
    }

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
