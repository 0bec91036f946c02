// The developer scenes (blockedit, buildingedit, mapedit, mapview, custommesh, shootedit, shipedit,
// wartest): what each scene file would hold beyond its root scripts.
using UnityEngine;

public static partial class Scenes
{
    static void WireDev(string mode)
    {
        // The map cell prefab every block map instantiates (CWBlockManager, CWBuildMap, CWMapSave).
        GameObject terrain = EngineHost.CreateAsset("BlockTerrain");
        terrain.AddComponent<MeshFilter>();
        terrain.AddComponent<MeshRenderer>();
        Resources.HostRegister("BlockTerrain", terrain);

        // The tool scenes' hero is put in place by the tool, not flown (CWShipTrasnform is the game's
        // flight); the game scene of wartest keeps its own.
        GameObject hero = Roots[0].GetComponent<CWGame>().m_gHero;
        if (hero != null && mode != "wartest")
            Object.DestroyImmediate(hero.GetComponent<CWShipTrasnform>());

        switch (mode)
        {
            case "blockedit": BlockEdit(); break;
            case "buildingedit": BuildingEdit(terrain); Turrets(); break;
            case "mapedit": MapEditor(terrain); break;
            case "mapview": Script<MapLoad>("MapLoad").szMapName = "World"; Turrets(); break;
            case "custommesh": CustomMeshes(); break;
            case "shootedit": ShootEdit(); break;
            case "shipedit": ShipEdit(); break;
            case "wartest": WarTest(); break;
        }
    }

    // The map editor: the map it opens first, its cell and building prefabs, and the turret folder
    // (the turret manager); the NPC block lists of the map the hero views.
    static void MapEditor(GameObject terrain)
    {
        var save = Script<CWMapSave>("MapSave");
        save.m_szName = "BuildEdit";
        save.m_gTerrain = terrain;
        save.m_gBuildSample = EngineHost.CreateAsset("BuildSample");
        save.m_gBuildSample.AddComponent<BuildData>();
        save.m_gTurretDir = Turrets();
        // Its children are the map's cells only: the start and end marks are objects of their own.
        save.m_gStart = Root("Start");
        save.m_gEnd = Root("End");
        Script<MapEdit>("MapEdit").m_szMapName = "World";
    }

    // The turret manager with the turret prefab the maps' buildings name (CWTurretManager.CreateTurret).
    static GameObject Turrets()
    {
        var manager = Root("Turrets", "CWTurretManager").GetComponent<CWTurretManager>();
        GameObject turret = EngineHost.CreateAsset("Turret01");
        turret.AddComponent<CWBlockBuild>();
        GameObject gun = EngineHost.CreateAsset("TurretGun01");
        gun.AddComponent<CWTurret>();
        manager.m_gPrefab = new[] { turret };
        manager.m_gObectPrefabs = new[] { gun };
        manager.m_fMaxDist = 1000;
        // The turrets' textures by level (CWBlockBuild.SetTexture).
        Root("PrefabList", "CWPrefabList").GetComponent<CWPrefabList>().g_TerrinTex = new[] { new Texture2D(2, 2), new Texture2D(2, 2), new Texture2D(2, 2) };
        return manager.gameObject;
    }

    // The block editor: the camera over the edited place that the mouse picks blocks through,
    // PcEvent's mouse buttons (left builds, right deletes, middle turns the camera), the mesh that
    // BEMakeBlockTexture shows the selected block on, and the slot bars as CWMakeInven lays them out
    // from a template slot: the quick slots, the tool slots (blocks) and the object slots (models).
    static void BlockEdit()
    {
        var ui = Script<BEUiMain>("BEUiMain");
        ui.g_BEMain = Script<BEmain>("BEmain");
        GameObject cam = Root("Main Camera", "Camera", "CWMainCamera");
        cam.tag = "MainCamera";
        cam.transform.position = new Vector3(128, 100, 128);
        cam.transform.eulerAngles = new Vector3(90, 0, 0);
        var mouse = ui.g_BEMain.GetComponent<PcEvent>();
        mouse.DELETEKEY = PcEvent.KEYENUM.RIGHT;
        mouse.ROTATEKEY = PcEvent.KEYENUM.MIDDLE;
        ui.g_BEMain.gameObject.AddComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new Vector3[24], uv = new Vector2[24] };
        CWMakeInven quick = SlotBar(ui.gameObject, "Quick", CWSlot.TYPE.QUICKINVEN);
        quick.gameObject.AddComponent<CWQuickInven>();
        quick.maxRows = 1;
        quick.maxColumns = 5;
        SlotBar(ui.gameObject, "Tool", CWSlot.TYPE.TOOLINVEN);
        SlotBar(ui.gameObject, "Object", CWSlot.TYPE.OBJECTINVEN);
    }

    static CWMakeInven SlotBar(GameObject ui, string name, CWSlot.TYPE type)
    {
        var bar = Child(ui, name + "Inven", true, "CWMakeInven").GetComponent<CWMakeInven>();
        bar.template = Child(bar.gameObject, name + "Slot", true, "CWSlot", "UI.RawImage", "UI.Text");
        var slot = bar.template.GetComponent<CWSlot>();
        slot.InvenType = type;
        slot.m_Text = slot.GetComponent<UnityEngine.UI.Text>();
        return bar;
    }

    static T Script<T>(string root) where T : Component => Roots.Find(r => r.name == root).GetComponent<T>();

    // The building editor: the map it edits, and the building and the turret being placed on it.
    static void BuildingEdit(GameObject terrain)
    {
        var map = Script<CWBuildMap>("BuildMap");
        map.m_szName = "BuildEdit";
        map.m_gTerrain = terrain;
        var main = Script<CWBuildEditMain>("BuildEdit");
        main.m_kMap = map;
        main.m_gTurret = Child(main.gameObject, "Turret", true, "CWBlockBuild");
        main.m_gTurret.transform.position = new Vector3(64, 0, 64);
        var turret = main.m_gTurret.GetComponent<CWBlockBuild>();
        turret.m_bCloneObject = true;
        turret.m_szName = "Turret01";
        turret.m_szTurret = "Turret_Normal";
        turret.m_nStarCnt = 1;
        main.m_gBuilding = Child(main.gameObject, "Building", true, "BuildData");
        main.m_gBuilding.transform.position = new Vector3(100, 0, 100);
        var building = main.m_gBuilding.GetComponent<BuildData>();
        building.m_nSellX = 3;
        building.m_nSellZ = 3;
    }

    // The custom mesh prefabs (Resources/custommesh/<name>) the registered meshes are made from.
    static void CustomMeshes()
    {
        GameObject wedge = EngineHost.CreateAsset("Wedge");
        var mesh = new Mesh();
        mesh.vertices = new[] { new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(0, 0, 1), new Vector3(0, 1, 0), new Vector3(1, 1, 0), new Vector3(0, 1, 1) };
        mesh.uv = new Vector2[6];
        mesh.triangles = new[] { 0, 1, 2, 3, 5, 4, 0, 3, 1, 1, 3, 4, 0, 2, 3, 2, 5, 3, 1, 4, 2, 2, 4, 5 };
        wedge.AddComponent<MeshFilter>().sharedMesh = mesh;
        Resources.HostRegister("custommesh/Wedge", wedge);
    }

    // The shooting test: the practice map, the shooter on the hero side circling a target on the
    // enemy side.
    static void ShootEdit()
    {
        var main = Script<ShootMain>("ShootMain");
        main.DefaultMapName = "practice";
        main.m_HeroDir = Root("HeroDir");
        main.m_EnumyDir = Root("EnemyDir");
        GameObject target = Child(main.m_EnumyDir, "Target", true);
        target.transform.position = new Vector3(128, 30, 150);
        GameObject shooter = Roots.Find(r => r.name == "Shooter");
        shooter.transform.SetParent(main.m_HeroDir.transform, false);
        Roots.Remove(shooter);
        shooter.SetActive(true);
        shooter.GetComponent<TestStellarShooter>().g_tTarget = target.transform;
    }

    // The ship test: the hero's resource bars (gold, diamonds, stars) that GameTestValue's values show on.
    static void ShipEdit()
    {
        GameObject hud = Root("HUD");
        foreach (CWResourceUI.RESTYPE type in new[] { CWResourceUI.RESTYPE.GOLD, CWResourceUI.RESTYPE.DIAMOND, CWResourceUI.RESTYPE.EXP })
        {
            GameObject bar = Child(hud, type.ToString(), true, "CWResourceUI", "CWAniText", "UILabel");
            bar.GetComponent<CWResourceUI>().m_ResType = type;
            bar.GetComponent<CWResourceUI>().m_AniText = bar.GetComponent<CWAniText>();
            bar.GetComponent<CWAniText>().m_kLabel = bar.GetComponent<UILabel>();
            bar.GetComponent<CWResourceUI>().m_fDelayTime = 0;
        }
    }

    // The war test: the game scene with the input recorder and the debug panel's objects.
    static void WarTest()
    {
        Root("RecordPlay", "CWRecordPlay");
        var debug = Script<DebugTest>("DebugTest");
        debug.m_UI = UiRoot;
        debug.m_ShipHero = GameObj.GetComponent<CWGame>().m_gHero;
    }
}
