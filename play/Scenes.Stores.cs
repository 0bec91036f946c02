// The stores' part of the game scene: the item store (BLOCKSTORE panel: category tabs, the store's
// list, the player's items to sell or burn for energy, the item window), the ship store and the
// players' ship collection (STORE and RANKING panels), the registration of the player's own ship, the
// rental timer and the list of who bought the player's ships, and the cash shop window.
using UnityEngine;

public static partial class Scenes
{
    static partial void WireStores()
    {
        // The money on the HUD: gold and gems (cash).
        foreach (CWResourceUI.RESTYPE t in new[] { CWResourceUI.RESTYPE.GOLD, CWResourceUI.RESTYPE.DIAMOND })
        {
            var hud = Child(UiRoot, "HUD_" + t, true, "CWResourceUI").GetComponent<CWResourceUI>();
            hud.m_ResType = t;
            hud.m_AniText = Child(hud.gameObject, "Value", true, "UILabel", "CWAniText").GetComponent<CWAniText>();
            hud.m_AniText.m_kLabel = hud.m_AniText.GetComponent<UILabel>();
            hud.m_fDelayTime = 0;
        }

        // The item store: a tab for each item category over the store's list, and the item window
        // (ShipMainUI's) that the store and the player's items share.
        GameObject block = Main.m_gPanelList[(int)ShipMainUI.GAMETYPE.BLOCKSTORE];
        var info = Child(UiRoot, "ItemInfo", false, "CalviVoUI").GetComponent<CalviVoUI>();
        info.m_BuyLists = new UITexture[5];
        info.m_BuyListText = new UILabel[5];
        for (int i = 0; i < 5; i++)
        {
            info.m_BuyLists[i] = Child(info.gameObject, "Bought" + i, false, "UITexture").GetComponent<UITexture>();
            info.m_BuyListText[i] = Child(info.m_BuyLists[i].gameObject, "Count", true, "UILabel").GetComponent<UILabel>();
        }
        info.m_InfoUI = new GameObject[5];
        string[] infos = { "EnergyInfo", "BlockInfo", "WeaponInfo", "EtcInfo", "DungeonInfo" };
        for (int i = 0; i < 5; i++)
            info.m_InfoUI[i] = Child(info.gameObject, infos[i], false);
        // Each kind of item shows its figures in its own part of the window.
        info.m_kGetEnergy = StoreLabel(info.m_InfoUI[0], "GetEnergy");
        info.m_kLevel = StoreLabel(info.m_InfoUI[2], "Level");
        info.m_kAttack = StoreLabel(info.m_InfoUI[2], "Attack");
        info.m_kRange = StoreLabel(info.m_InfoUI[2], "Range");
        info.m_kCooltime = StoreLabel(info.m_InfoUI[2], "Cooltime");
        info.m_kUseEnergy = StoreLabel(info.m_InfoUI[2], "UseEnergy");
        info.m_kEnchant = Find<CWEnchant>() ?? Child(UiRoot, "Enchant", false, "CWEnchant").GetComponent<CWEnchant>();
        if (Main.m_gSelectEquipUI == null)
            Main.m_gSelectEquipUI = info.gameObject;

        var store = Child(block, "Store", true, "CWStoreItemInfo").GetComponent<CWStoreItemInfo>();
        store.m_nType = CalviVoUI.STORETYPE.BUY;
        store.m_gInfoUI = info.gameObject;
        store.m_kButton = new UIButton[5];
        for (int i = 0; i < 5; i++)
        {
            store.m_kButton[i] = Child(store.gameObject, "Tab" + i, true, "UIButton").GetComponent<UIButton>();
            Child(store.m_kButton[i].gameObject, "Background1", true);
            Child(store.m_kButton[i].gameObject, "Background2", false);
        }
        store.m_kInven = StoreList(store.gameObject, "StoreList", CWBaseInven.STORETYPE.STOREEQUIP);

        // The pictures of the items the store sells (the icon art is not here: blank ones).
        foreach (string n in StoreIcons.Split(' '))
            Resources.HostRegister("Icons/" + n, new Texture2D(64, 64) { name = n });

        // The player's items (ShipMainUI's inventory window, opened by its button): selling, and
        // charging energy (ShipMainUI.RepairEnergy) work on the item chosen in it.
        var mine = Child(UiRoot, "MyInven", false, "CWStoreItemInfo").GetComponent<CWStoreItemInfo>();
        mine.m_nType = CalviVoUI.STORETYPE.SELL;
        mine.m_gInfoUI = info.gameObject;
        mine.m_kInven = StoreList(mine.gameObject, "MyItemList", CWBaseInven.STORETYPE.INVEN);
        if (Main.m_gMyInven == null)
        {
            Main.m_gMyInven = mine.gameObject;
            Main.m_gMyBaseInven = mine.m_kInven;
        }
        // The energy window that charging opens: the energy blocks held.
        Main.m_gEnergeMenu = Child(UiRoot, "EnergeMenu", false);
        EquipList(Main.m_gEnergeMenu, "EnergyList", (int)CWEnum.EMITEMEQUIPTYPE.ENERGYBLOCK);

        // The ship store (STORE: the store's ships and those players put up) and the players' ships
        // (RANKING, the collection): a list of ships and a preview ship of the store's own.
        GameObject capture = Child(UiRoot, "Capture", true, "SaveTexture");
        ShipStore(Main.m_gPanelList[(int)ShipMainUI.GAMETYPE.STORE], CWShipStore.SHIPTYPE.SHIP, CWBaseInven.STORETYPE.SHIP, capture);
        ShipStore(Main.m_gPanelList[(int)ShipMainUI.GAMETYPE.RANKING], CWShipStore.SHIPTYPE.SHIPRANKING, CWBaseInven.STORETYPE.SHIPRANKING, capture);
        // The store ships' pictures, named as their ship files; beside them in the folder, a material.
        foreach (string n in new[] { "Store2.pck", "Store3.pck", "Store30.pck" })
            Resources.HostRegister("Icons/" + n, new Texture2D(64, 64) { name = n });
        Resources.HostRegister("Icons/IconMaterial", new Material(Shader.Find("Unlit/Texture")) { name = "IconMaterial" });

        // Putting the player's own ship up in the store: a picture of it, then the registration.
        var reg = Child(UiRoot, "RegStorePop", false, "CWRegStorePop").GetComponent<CWRegStorePop>();
        reg.m_gCapture = capture;
        Main.m_gStorePop = reg.gameObject;

        // The cash shop: five gem packs with their prices (a phone's; this desktop player shows
        // that it is not available instead of opening it).
        var cash = Child(UiRoot, "CashMenu", false, "CWCash").GetComponent<CWCash>();
        cash.m_kMoneyList = new UILabel[5];
        for (int i = 0; i < 5; i++)
            cash.m_kMoneyList[i] = StoreLabel(cash.gameObject, "Pack" + (i + 1));
        Main.m_gCashMenu = cash.gameObject;

        // Another player's ship flown for rent: the time left on the HUD (shown while renting).
        var client = Client.GetComponent<CWClientManager>();
        if (client.m_gRestTime == null)
            client.m_gRestTime = Child(UiRoot, "RestTime", false, "CWRentalTimr");
        // Who bought or rented the player's ships (a page of the players dialog, CWShipInfo, which
        // shows the selected buyer's ship): a line for each, whose button takes the gems they paid.
        var buyers = Child(UiRoot, "BuyUserList", false, "CWBuyUserList").GetComponent<CWBuyUserList>();
        GameObject line = EngineHost.CreateAsset("BuyUserSlot");
        var buyer = line.AddComponent<CWBuyUserSlot>();
        buyer.m_kTitle = StoreLabel(line, "Name");
        buyer.m_kPrice = StoreLabel(line, "Price");
        buyer.m_kType = StoreLabel(line, "Type");
        buyer.m_kAcceptText = StoreLabel(line, "Accept");
        buyer.m_kTexture = Child(line, "Texture", true, "UITexture").GetComponent<UITexture>();
        buyer.m_kBackground = Child(line, "Background", true, "UISprite").GetComponent<UISprite>();
        buyer.m_kAcceptmark = Child(line, "AcceptMark", true, "UISprite").GetComponent<UISprite>();
        buyer.m_kBSprite = Child(line, "BSprite", true, "UISprite").GetComponent<UISprite>();
        buyers.m_gPreb = line;
        buyers.m_kSelect = buyer;   // the selected line is the list's own at run time (Init clears it)
    }

    // A ship store panel: its script with the type, the list of ship slots and the preview ship.
    static void ShipStore(GameObject panel, CWShipStore.SHIPTYPE type, CWBaseInven.STORETYPE listType, GameObject capture)
    {
        var store = panel.GetComponent<CWShipStore>() ?? panel.AddComponent<CWShipStore>();
        store.m_nType = type;
        GameObject ship = Child(panel, "Preview", false, "CWShipManager");
        ship.GetComponent<CWShipManager>().m_gMesh = Child(ship, "Mesh", true, "MeshFilter", "MeshRenderer");
        store.m_gShipManager = ship.GetComponent<CWShipManager>();
        var list = Child(panel, "ShipList", true, "CWStoreInven").GetComponent<CWStoreInven>();
        list.m_nType = listType;
        list.m_nWidth = 120;
        list.m_kShipStore = store;
        list.m_gCapture = capture;
        list.m_kEmptyInven = Child(panel, "Empty", false, "UILabel").GetComponent<UILabel>();
        list.m_kEmptyInven.text = "Empty";
        GameObject slot = EngineHost.CreateAsset("ShipSlot");
        var item = slot.AddComponent<CWShipSlot>();
        item.m_kPrice = StoreLabel(slot, "Price");
        item.m_kTitle = StoreLabel(slot, "Title");
        item.m_kRanking = StoreLabel(slot, "Ranking");
        item.m_kTexture = Child(slot, "Texture", true, "UITexture").GetComponent<UITexture>();
        item.m_kBkSprite = Child(slot, "Background", true, "UISprite").GetComponent<UISprite>();
        item.m_kCoinImage = Child(slot, "Coin", true, "UISprite").GetComponent<UISprite>();
        item.m_kRank = Child(slot, "Rank", false, "UISprite").GetComponent<UISprite>();
        item.m_gDeletePan = Child(slot, "Deleted", false, "UILabel");
        item.m_gDeletePan.GetComponent<UILabel>().text = "Deleted";
        list.m_gSlot = slot;
    }

    const string StoreIcons = "ShipMain Stone1 Stone2 Iron1 Iron2 Iron3 Iron4 Iron5 Iron6 Iron7 Iron8 Cannon Laser Missile " +
        "Engine EngineRed EngineBlue PickBlock Booster Turbo Shield BombBlock Compass AutoPlay Tree Coal ColorBlock DungeonKey Crystal";

    static UILabel StoreLabel(GameObject parent, string name) => Child(parent, name, true, "UILabel").GetComponent<UILabel>();

    // A list of item slots (a copy of the slot template for each entry) under its window.
    static CWStoreInven StoreList(GameObject parent, string name, CWBaseInven.STORETYPE type)
    {
        var list = Child(parent, name, true, "CWStoreInven").GetComponent<CWStoreInven>();
        list.m_nType = type;
        list.m_nWidth = 120;
        GameObject slot = EngineHost.CreateAsset("ItemSlot");
        var item = slot.AddComponent<CWEquipStoreItem>();
        item.m_kCount = Child(slot, "Count", true, "UILabel").GetComponent<UILabel>();
        item.m_kPrice = Child(slot, "Price", true, "UILabel").GetComponent<UILabel>();
        item.m_kTitle = Child(slot, "Title", true, "UILabel").GetComponent<UILabel>();
        item.m_kTexture = Child(slot, "Texture", true, "UITexture").GetComponent<UITexture>();
        item.m_kBkSprite = Child(slot, "Background", true, "UISprite").GetComponent<UISprite>();
        item.m_kCoinImage = Child(slot, "Coin", true, "UISprite").GetComponent<UISprite>();
        list.m_gSlot = slot;
        list.m_kEmptyInven = Child(parent, "Empty", false, "UILabel").GetComponent<UILabel>();
        list.m_kEmptyInven.text = "Empty";
        return list;
    }
}
