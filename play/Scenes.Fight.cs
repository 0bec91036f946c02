// The fight's part of the game scene: the streamed world the hero flies over (its map and cell
// prefabs), the turret prefabs the world's buildings name, the hero's weapons and their shots, the
// pools the shots and the broken blocks come from, the launch path, and the main camera the aiming
// goes through.
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
    static partial void WireFight()
    {
        // the main camera (CWMainCamera publishes it; the aim and the block picking go through it)
        GameObject cam = Roots.Find(r => r.GetComponent<CWMainCamera>() != null);
        if (cam != null && cam.GetComponent<Camera>() == null)
            cam.AddComponent<Camera>();
        // the hero's camera rig: the camera trails the hero from behind and above, looking ahead of it
        GameObject hero = GameObj.GetComponent<CWGame>().m_gHero;
        var rig = Child(hero, "CameraRig", true, "CWShipCamera").GetComponent<CWShipCamera>();
        rig.m_gCamera = cam;
        rig.m_gFollowTarget = Child(hero, "CameraFollow", true);
        rig.m_gFollowTarget.transform.localPosition = new Vector3(0, 8, -24);
        rig.m_gLookTarget = Child(hero, "CameraLook", true);
        rig.m_gLookTarget.transform.localPosition = new Vector3(0, 0, 12);
        rig.m_bLink = true;
        // (the launch's own camera path is another rig: ShipMainUI switches it off when the WAR panel shows)
        if (Main.m_nStageCamera == null)
            Main.m_nStageCamera = Child(UiRoot, "m_nStageCamera", true, "CWShipCamera").GetComponent<CWShipCamera>();

        // the aim on the WAR panel: a cursor for each weapon type (CWFocusUI.SelectCursor)
        var focus = Child(UiRoot, "FocusUI", true, "CWFocusUI").GetComponent<CWFocusUI>();
        focus.m_gCursor = Enumerable.Range(0, 4).Select(i => Child(focus.gameObject, "Cursor" + i, false)).ToArray();
        Main.m_FocusUI = focus;
        var war = Main.m_gPanelList[(int)ShipMainUI.GAMETYPE.WAR].GetComponent<CWWarGame>();
        war.m_FocusUI = focus;
        // the area a tap aims in: the whole screen (CWWarGame.OnClickFuction)
        war.m_kTargetArea = Child(war.gameObject, "TargetArea", true, "UITexture").GetComponent<UITexture>();
        war.m_kTargetArea.width = Screen.width;
        war.m_kTargetArea.height = Screen.height;

        // the HUD: energy, stars and level, HP (CWResourceUI; the money is the stores'), the energy a
        // shot takes, the level-up line and the big message (ShipMainUI.MessageLineText, MessageShow)
        foreach (CWResourceUI.RESTYPE t in new[] { CWResourceUI.RESTYPE.ENERGY, CWResourceUI.RESTYPE.EXP, CWResourceUI.RESTYPE.HP })
        {
            var hud = Child(UiRoot, "HUD_" + t, true, "CWResourceUI").GetComponent<CWResourceUI>();
            hud.m_ResType = t;
            hud.m_AniText = Child(hud.gameObject, "Value", true, "UILabel", "CWAniText").GetComponent<CWAniText>();
            hud.m_AniText.m_kLabel = hud.m_AniText.GetComponent<UILabel>();
            hud.m_fDelayTime = 0;
        }
        Main.m_gEnergyUseUI = Child(UiRoot, "EnergyUse", false, "UILabel");
        Main.m_gMessageLineText = Asset("MessageLineText", "UILabel", "CWHideTimer");
        Main.m_gMessageShow = Asset("MessageShow", "UILabel", "CWMessageShow");
        // (and the warning over an area above or below the player's level: CWWarGame.CheckArea)
        Main.m_gWarningMessageShow = Asset("WarningMessageShow", "UILabel", "CWMessageShow");

        // the picked blocks carried in flight (ShipMainUI.PickingInvenShow1): the list of slots in its
        // window (a slot's button moves its blocks into the inventory), with the sell-all and take-all
        // buttons beside it
        GameObject pickWindow = Child(UiRoot, "PickWindow", false);
        Main.m_gPickInven = Child(pickWindow, "PickInven", false, "CWPickInven");
        Child(Main.m_gPickInven.transform.parent.gameObject, "SellAll", true);
        Child(Main.m_gPickInven.transform.parent.gameObject, "AddAll", true);
        GameObject pickSlot = Asset("PickSlot", "UIButton", "CWPickSlot");
        var slot = pickSlot.GetComponent<CWPickSlot>();
        pickSlot.GetComponent<UIButton>().onClick.Add(new EventDelegate(slot, "SlotClick"));
        Child(pickSlot, "Texture", true, "UITexture");
        slot.m_Text = Child(pickSlot, "Label", true, "UILabel").GetComponent<UILabel>();
        slot.m_bkImage = Child(pickSlot, "Back1", false, "UITexture").GetComponent<UITexture>();
        slot.m_bkImage2 = Child(pickSlot, "Back2", false, "UITexture").GetComponent<UITexture>();
        slot.m_bkImage3 = Child(pickSlot, "Back3", false, "UITexture").GetComponent<UITexture>();
        Main.m_gPickInven.GetComponent<CWPickInven>().m_gSlot = pickSlot;
        // (and on the WAR panel, the mark of how full the picked blocks' box is: CWPickblockMark)
        Child(war.gameObject, "PickMark", true, "CWPickblockMark");

        // the WAR panel's buttons for the flight aids and the consumables (auto move, high auto, turbo,
        // shield, bomb, compass), each showing how many the player has
        foreach (string aid in new[] { "CWAuto", "CWHighAuto", "CWTurbo", "CWDetecting", "CWBomb", "CWCompass" })
            Child(war.gameObject, aid.Substring(2), true, aid);
        // (the shield button shows the energy it takes; the bomb button fires its own weapon, the data's bomb)
        var shield = war.GetComponentInChildren<CWDetecting>(true);
        shield.m_gEnergy = Child(shield.gameObject, "EnergyUse", false, "UILabel");
        war.GetComponentInChildren<CWBomb>(true).gameObject.AddComponent<CWWeapon>();
        // (a compass used shows the world from high above the hero for ten seconds, then its view closes)
        var compass = war.GetComponentInChildren<CWCompass>(true);
        compass.m_gCompassObject = Child(compass.gameObject, "CompassView", false, "Camera", "CWCompassPlay", "TweenScale");
        compass.m_gCompassObject.GetComponent<CWCompassPlay>().m_fHeight = 300;
        var timer = compass.m_gCompassObject.GetComponent<TweenScale>();
        timer.duration = 10;
        timer.onFinished.Add(new EventDelegate(compass, "CloseCompass"));
        timer.onFinished.Add(new EventDelegate(timer, "ResetToBeginning"));
        timer.onFinished.Add(new EventDelegate(timer, "PlayForward"));

        // the stage's inventory-size store: five tiers, each bought for cash at the tier before it
        // (CWInvenStore.OnBuy1..5)
        var sizes = Child(UiRoot, "InvenStore", false, "CWInvenStore").GetComponent<CWInvenStore>();
        sizes.m_kInveData = new[]
        {
            new CWInvenStore.INVENSTORE { m_nCount = 20, m_nDepth = 96, m_nPrice = 50 },
            new CWInvenStore.INVENSTORE { m_nCount = 24, m_nDepth = 128, m_nPrice = 100 },
            new CWInvenStore.INVENSTORE { m_nCount = 28, m_nDepth = 256, m_nPrice = 200 },
            new CWInvenStore.INVENSTORE { m_nCount = 32, m_nDepth = 512, m_nPrice = 400 },
            new CWInvenStore.INVENSTORE { m_nCount = 40, m_nDepth = 1024, m_nPrice = 800 },
        };
        sizes.m_kButton = new UIButton[5];
        sizes.m_kInvenInfo = new UILabel[5];
        sizes.m_kPrice = new UILabel[5];
        sizes.m_kBack = new UISprite[5];
        for (int i = 0; i < 5; i++)
        {
            GameObject tier = Child(sizes.gameObject, "Tier" + (i + 1), true, "UIButton", "UISprite");
            sizes.m_kButton[i] = tier.GetComponent<UIButton>();
            sizes.m_kBack[i] = tier.GetComponent<UISprite>();
            sizes.m_kInvenInfo[i] = Child(tier, "Size", true, "UILabel").GetComponent<UILabel>();
            sizes.m_kPrice[i] = Child(tier, "Price", true, "UILabel").GetComponent<UILabel>();
        }

        // the storage window (opened by its button): 24 slots, the first ones open, the others locked
        // until bought for cash (CWStorageSlot), and the take-all button (CWStorageInven.OnTakeAll)
        var storage = Child(UiRoot, "Storage", false, "CWStorageInven").GetComponent<CWStorageInven>();
        storage.m_gInvenList = Child(storage.gameObject, "List", true);
        GameObject storeSlot = Asset("StorageSlot", "UIButton", "CWStorageSlot");
        Child(storeSlot, "Texture", true, "UITexture");
        storeSlot.GetComponent<CWStorageSlot>().m_Text = Child(storeSlot, "Label", true, "UILabel").GetComponent<UILabel>();
        storeSlot.GetComponent<CWStorageSlot>().m_gKey = Child(storeSlot, "Key", true);
        storage.m_gSlot = storeSlot;

        // the items' icons (CWPrefabList loads the folder; a slot looks its item's icon up there)
        if (Resources.LoadAll("Icons").Length == 0)
            Resources.HostRegister("Icons/empty", new Texture2D(2, 2) { name = "empty" });

        // the follow button of the WAR panel (CWUserSlot: the player followed, or none)
        Child(Main.m_gPanelList[(int)ShipMainUI.GAMETYPE.WAR], "UserSlot", true, "CWUserSlot");

        // the damage figure over what a shot hits (ShipMainUI.DamageShow copies it)
        Main.m_DamageShow = Child(UiRoot, "DamageShow", false, "UILabel", "CWDamageShow").GetComponent<CWDamageShow>();

        // the launch: the hero flies out along this path, then the WAR panel shows (ShipMainUI.ShowWar)
        GameObject departure = Asset("Departure", "CWMovePath");
        departure.GetComponent<CWMovePath>().m_kMoveList = new[] { new CWMovePath.CMoveList { m_fSpeed = 20f, m_fLifetime = 1f, m_Curve = new CWMovePath.CMoveList.CurveData() } };
        Main.m_gDeparturegActor = departure;

        // a ship out of HP or energy falls (CWShipManager.DownFly), then the game is over: the GAMEOVER
        // panel with its title
        GameObject fall = Asset("DownFly", "CWDownShipAction", "CWMovePath");
        fall.GetComponent<CWMovePath>().m_kMoveList = new[] { new CWMovePath.CMoveList { m_MoveType = CWMovePath.CMoveList.MOVETYPE.GRAVITY, m_fLifetime = 2f, m_Curve = new CWMovePath.CMoveList.CurveData() } };
        hero.GetComponent<CWShipManager>().m_gDownflyPrefab = fall;
        Child(Main.m_gPanelList[(int)ShipMainUI.GAMETYPE.GAMEOVER], "Title", true, "UILabel").GetComponent<UILabel>().text = "GAME OVER";

        // the world: the map manager streams 256x256 maps around the hero, each in 32x32 cells whose
        // CWBlockMesh hands the cell's buildings over (CBBuildBuilding -> the building callback)
        GameObject world = Roots.FirstOrDefault(r => r.GetComponent<CWMapManager>() != null) ?? Root("World", "CWMapManager");
        var maps = world.GetComponent<CWMapManager>();
        if (maps.m_gPrefab == null)
        {
            GameObject map = Asset("Map", "CWMap");
            GameObject cell = Asset("BlockMesh", "MeshFilter", "MeshRenderer", "CWBlockMesh");
            GameObject stage = Asset("Stage");
            stage.tag = "Stage";
            map.GetComponent<CWMap>().m_gPrefab = cell;
            map.GetComponent<CWMap>().m_gStagePrefab = stage;
            maps.m_gPrefab = map;
        }

        // the turrets the maps' buildings name: the building (its hit point, its explosion, its body
        // on the layer the aim looks for, its bar) and the gun put on it
        GameObject effects = Roots.First(r => r.GetComponent<CWTurretManager>() != null);
        var turrets = effects.GetComponent<CWTurretManager>();
        GameObject turret = Asset("Turret01", "CWBlockBuild");
        var build = turret.GetComponent<CWBlockBuild>();
        build.m_gHitDummy = Child(turret, "HitDummy", true);
        build.m_gHitDummy.transform.localPosition = new Vector3(0, 2, 0);
        build.m_gExplore = Asset("TurretExplore");
        GameObject body = Child(turret, "Body", true, "BoxCollider");
        body.GetComponent<BoxCollider>().size = new Vector3(8, 8, 8);
        body.transform.localPosition = new Vector3(0, 4, 0);
        body.layer = 13;
        Child(turret, "barpos", true).transform.localPosition = new Vector3(0, 5, 0);
        GameObject gun = Asset("TurretGun01", "CWTurret");
        Child(gun, "Dummy", true).transform.localPosition = new Vector3(0, 1, 1);
        gun.GetComponent<CWTurret>().m_szDummy = "Dummy";
        turrets.m_gPrefab = new[] { turret };
        turrets.m_gObectPrefabs = new[] { gun };
        turrets.m_fMaxDist = 400;

        // a destroyed building breaks into the blocks of its block list
        var boom = effects.GetComponent<CWBuildBoomManager>();
        boom.m_szBuild = new[] { "BuildBoom1" };
        boom.m_gBlockBoom = Asset("BlockBoom", "CCWBlockBoom");

        // the prefab list: the turrets' textures by level, the pools of shots (named by the weapons'
        // models) and of the turrets' stars, and the flying block of a broken block
        var prefabs = Roots.First(r => r.GetComponent<CWPrefabList>() != null).GetComponent<CWPrefabList>();
        prefabs.g_TerrinTex = new[] { new Texture2D(2, 2), new Texture2D(2, 2), new Texture2D(2, 2) };
        string[] shots = { "Cannon", "Laser", "Missile", "Bomb", "TurretGun" };
        prefabs.m_gInstGameData = Append(prefabs.m_gInstGameData, shots.Select(s => new GameData { m_gGameObject = Shot(s), m_nCount = 10 }));
        // the stars over a turret (CWBlockBuild.CreateStar)
        prefabs.m_gInstGameData = Append(prefabs.m_gInstGameData, new[] { "BuildStar3D", "BuildBigStar3D" }.Select(s => new GameData { m_gGameObject = Asset(s), m_nCount = 20 }));
        prefabs.g_PrefabList = Append(prefabs.g_PrefabList, new[] { Asset("BlockBoomBox", "MeshRenderer", "CCWBlockBoom") });

        // the hero's weapons as the ship's blocks make them (CWMainShipEditor.CreateEquip by the
        // item's name): the weapon and the point its shots leave from
        var editor = Roots.First(r => r.GetComponent<CWMainShipEditor>() != null).GetComponent<CWMainShipEditor>();
        string[] weapons = { "Cannon", "Laser", "Missile", "Cannon_D", "Laser_D", "Missile_D", "Cannon_E", "Laser_E", "Missile_E", "Cannon_R", "Laser_R", "Missile_R" };
        editor.m_gEquipPrefab = Append(editor.m_gEquipPrefab, weapons
            .Where(w => editor.m_gEquipPrefab == null || !editor.m_gEquipPrefab.Any(d => d.m_gGameObject != null && d.m_gGameObject.name == w))
            .Select(w => new GameData { m_gGameObject = Weapon(w) }));
    }

    // A prefab asset (outside the scene) with its scripts.
    static T[] Append<T>(T[] list, System.Collections.Generic.IEnumerable<T> more) => (list ?? new T[0]).Concat(more).ToArray();

    // A shot: flies to its target in one straight move and bursts there.
    static GameObject Shot(string name)
    {
        GameObject shot = Asset(name, "CWShooter");
        var shooter = shot.GetComponent<CWShooter>();
        shooter.m_kDataList = new[] { new CWShootStruct { m_Curve = new CWShootStruct.CurveData(), m_fSpeed = 60f, m_fAcceleration = 20f, m_fLifetime = 4f, m_fWaitTime = 0f } };
        shooter.m_gExplore = Asset(name + "Explore");
        return shot;
    }

    static GameObject Weapon(string name)
    {
        GameObject weapon = Asset(name, "CWWeapon");
        Child(weapon, "Dummy", true).transform.localPosition = new Vector3(0, 0, 1);
        return weapon;
    }
}
