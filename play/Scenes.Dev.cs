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
            case "buildingedit": BuildingEdit(terrain); Turrets(); break;
            case "mapedit": MapEditor(terrain); break;
            case "mapview": Script<MapLoad>("MapLoad").szMapName = "World"; break;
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
}
