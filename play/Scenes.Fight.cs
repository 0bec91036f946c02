// The fight's part of the game scene: the streamed world the hero flies over (its map and cell
// prefabs), the turret prefabs the world's buildings name, the hero's weapons and their shots, the
// pools the shots and the broken blocks come from, the launch path, and the main camera the aiming
// goes through.
using System;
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

        // the HUD: energy, stars and level, HP (CWResourceUI), the energy a shot takes, the level-up line
        // and the big message (ShipMainUI.MessageLineText, MessageShow)
        foreach (CWResourceUI.RESTYPE t in new[] { CWResourceUI.RESTYPE.ENERGY, CWResourceUI.RESTYPE.EXP, CWResourceUI.RESTYPE.HP })
        {
            var hud = Child(UiRoot, "HUD_" + t, true, "CWResourceUI").GetComponent<CWResourceUI>();
            hud.m_ResType = t;
            hud.m_AniText = Child(hud.gameObject, "Value", true, "UILabel", "CWAniText").GetComponent<CWAniText>();
            hud.m_fDelayTime = 0;
        }
        Main.m_gEnergyUseUI = Child(UiRoot, "EnergyUse", false, "UILabel");
        Main.m_gMessageLineText = Asset("MessageLineText", "UILabel", "CWHideTimer");
        Main.m_gMessageShow = Asset("MessageShow", "UILabel", "CWMessageShow");

        // the damage figure over what a shot hits (ShipMainUI.DamageShow copies it)
        Main.m_DamageShow = Child(UiRoot, "DamageShow", false, "UILabel", "CWDamageShow").GetComponent<CWDamageShow>();

        // the launch: the hero flies out along this path, then the WAR panel shows (ShipMainUI.ShowWar)
        GameObject departure = Asset("Departure", "CWMovePath");
        departure.GetComponent<CWMovePath>().m_kMoveList = new[] { new CWMovePath.CMoveList { m_fSpeed = 20f, m_fLifetime = 1f, m_Curve = new CWMovePath.CMoveList.CurveData() } };
        Main.m_gDeparturegActor = departure;

        // the message line (CWGame.MessageText): a label copied for each message
        CWGame game = GameObj.GetComponent<CWGame>();
        if (game.g_PopMessage == null)
            game.g_PopMessage = Child(UiRoot, "PopMessage", true, "CWPopMessage").GetComponent<CWPopMessage>();
        if (game.g_PopMessage.m_kPrefabInfo == null)
            game.g_PopMessage.m_kPrefabInfo = Asset("MessageLine", "UILabel");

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
        // models) and the flying block of a broken block
        var prefabs = Roots.First(r => r.GetComponent<CWPrefabList>() != null).GetComponent<CWPrefabList>();
        prefabs.g_TerrinTex = new[] { new Texture2D(2, 2), new Texture2D(2, 2), new Texture2D(2, 2) };
        string[] shots = { "Cannon", "Laser", "Missile", "Bomb", "TurretGun" };
        prefabs.m_gInstGameData = Append(prefabs.m_gInstGameData, shots.Select(s => new GameData { m_gGameObject = Shot(s), m_nCount = 10 }));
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
    static GameObject Asset(string name, params string[] scripts)
    {
        GameObject g = EngineHost.CreateAsset(name);
        AddScripts(g, scripts);
        return g;
    }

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
