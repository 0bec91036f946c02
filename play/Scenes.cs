// The scenes, built in code as the engine would load them: each mode's root objects and scripts, the
// inspector values that the scripts need, and a blank placeholder for every inspector reference left
// empty (what Unity's serializer gives: "" for strings, empty arrays and lists, new serializable records).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static partial class Scenes
{
    public static readonly string[] Modes = { "game", "title", "blockedit", "buildingedit", "mapedit", "mapview", "custommesh", "shootedit", "shipedit", "wartest" };
    static readonly Assembly Game = Assembly.Load("Assembly-CSharp");
    static readonly Assembly FirstPass = Assembly.Load("Assembly-CSharp-firstpass");
    static readonly List<GameObject> Roots = new List<GameObject>();
    static string DataDir;
    // The current scene's main objects, for the wiring of each part (Scenes.*.cs).
    static GameObject GameObj, UiRoot, Client;
    static ShipMainUI Main;

    // Each part of the game scene wires what its jobs need (in play/Scenes.<Part>.cs).
    static partial void WireStart();
    static partial void WireFight();
    static partial void WireEditor();
    static partial void WireStores();
    static partial void WireOnline();
    static partial void WireSaves();

    public static Type FindType(string name) =>
        Game.GetType(name) ?? FirstPass.GetType(name) ?? typeof(GameObject).Assembly.GetType("UnityEngine." + name);

    public static UnityEngine.Object FindObject(string name, Type type)
    {
        if (name == "null") return null;
        GameObject g = EngineHost.AllGameObjects().FirstOrDefault(o => o != null && (o.name == name || Commands.Path(o) == name));
        if (g == null || type == typeof(GameObject) || type == typeof(UnityEngine.Object)) return g;
        return g.GetComponent(type);
    }

    public static bool Build(string mode, string dataDir)
    {
        DataDir = dataDir;
        Roots.Clear();
        switch (mode)
        {
            case "game": GameScene(); break;
            case "title": TitleScene(); break;
            case "blockedit": Game_(CWGame.APPMODE.BLOCKEDIT, true); Root("BEmain", "BEmain", "BEHeroMove", "PcEvent", "BEMakeBlockTexture"); Root("BEUiMain", "BEUiMain"); WireDev(mode); break;
            case "buildingedit": Game_(CWGame.APPMODE.BUILDINGEDIT, false); Root("BuildEdit", "CWBuildEditMain", "CWBuildTest"); Root("BuildMap", "CWBuildMap"); Root("AutoBuild", "CWAutoBuildBlock"); Root("BuildData", "BuildData"); WireDev(mode); break;
            case "mapedit": Game_(CWGame.APPMODE.MAPVIEW, true); Root("MapSave", "CWMapSave"); Root("MapEdit", "MapEdit"); WireDev(mode); break;
            case "mapview": Game_(CWGame.APPMODE.MAPVIEW, true); Root("MapLoad", "MapLoad"); Root("WorldTest", "WorldTest"); WireDev(mode); break;
            case "custommesh": Game_(CWGame.APPMODE.CUSTOMMEH, false); Root("CustomMesh", "CustomMesh"); WireDev(mode); break;
            case "shootedit": Game_(CWGame.APPMODE.SHOOTEDIT, true); Root("ShootMain", "ShootMain"); Root("Shooter", "TestStellarShooter"); Root("TurretTest", "TurretTest"); WireDev(mode); break;
            case "shipedit": Game_(CWGame.APPMODE.SHIPEDIT, true); Root("ShipEdit", "CWShipListSave", "GameTestValue"); WireDev(mode); break;
            case "wartest": GameScene(); Root("WarTest", "WarTest"); Root("DebugTest", "DebugTest"); WireDev(mode); break;
            default: return false;
        }
        // As a scene loads: every object's serialized fields are in place before the first Awake.
        for (int i = 0; i < Roots.Count; i++)
            foreach (MonoBehaviour c in Roots[i].GetComponentsInChildren<MonoBehaviour>(true))
                Fill(c, 0);
        foreach (GameObject g in Roots)
            g.SetActive(true);
        return true;
    }

    // The object that holds CWGame, and the hero ship where the mode has one.
    static GameObject Game_(CWGame.APPMODE mode, bool hero)
    {
        GameObject game = Root("CWGame", "CWGame");
        CWGame cw = game.GetComponent<CWGame>();
        cw.m_nAppMode = mode;
        cw.ModelArray = new GameObject("ModelArray");
        if (hero || mode == CWGame.APPMODE.BLOCKEDIT)
            Hero(cw, "CWShipManager", "CWShipTrasnform");
        return game;
    }

    // The hero ship: its scripts, and its body (turned and centred by the editor) holding the mesh object
    // they upload to and the list of the ship's blocks.
    static void Hero(CWGame cw, params string[] scripts)
    {
        GameObject h = Root("Hero", scripts);
        h.tag = "Hero";
        var ship = h.GetComponent<CWShipManager>();
        ship.m_gBody = Child(h, "Body", true);
        ship.m_gMesh = Child(ship.m_gBody, "Mesh", true, "MeshFilter", "MeshRenderer");
        ship.m_gChildList = Child(ship.m_gBody, "m_gChildList", true);
        cw.m_gHero = h;
    }

    static void GameScene()
    {
        GameObject game = Game_(CWGame.APPMODE.STELLERCRAFT, true);
        GameObject ui = Root("UI Root", "ShipMainUI");
        var main = ui.GetComponent<ShipMainUI>();
        string[] panels = { "CWStage", "CWWarGame", "CWShipEditor", "CWShipStore", "CWMessageBox", null, null, null, null, null, "CWLoadInven" };
        main.m_gPanelList = new GameObject[panels.Length];
        for (int i = 0; i < panels.Length; i++)
            main.m_gPanelList[i] = Child(ui, ((ShipMainUI.GAMETYPE)i).ToString(), false, panels[i]);
        GameObject client = ClientScene(game, ui);
        Root("Managers", "CWPrefabList", "CWAchievement", "CWChattWindow", "CWSystem", "CWDayCount", "CWStageInfo", "CWMainShipEditor");
        GameObject cam = Root("Main Camera", "Camera", "CWMainCamera", "CWObjectCamera");
        cam.tag = "MainCamera";
        cam.GetComponent<CWObjectCamera>().m_gCamera = cam;
        cam.GetComponent<CWObjectCamera>().m_gTarget = game.GetComponent<CWGame>().m_gHero;
        Root("Effects", "BombEffectList", "CTBlockbomb", "CWBuildBoomManager", "CWTurretManager");
        Root("Ads", "AdMobManager", "CWGPGBrige");
        GameObj = game; UiRoot = ui; Client = client; Main = main;
        // The UI's camera, that a joystick press measures from (the joystick at the screen's bottom-left corner).
        var uiCamera = Child(ui, "UICamera", true, "Camera").GetComponent<Camera>();
        uiCamera.orthographic = true;
        uiCamera.orthographicSize = Screen.height / 2;
        uiCamera.transform.position = new Vector3(Screen.width / 2, Screen.height / 2, -10);
        UICamera.currentCamera = uiCamera;
        // The message line (CWGame.MessageText: results and refusals): a label copied for each message.
        var message = Child(ui, "PopMessage", true, "CWPopMessage").GetComponent<CWPopMessage>();
        message.m_kPrefabInfo = Asset("MessageLine", "UILabel");
        game.GetComponent<CWGame>().g_PopMessage = message;
        WireStart(); WireFight(); WireEditor(); WireStores(); WireOnline(); WireSaves();
    }

    // The scene's instance of a script.
    static T Find<T>() where T : Component => Roots.Select(r => r.GetComponentInChildren<T>(true)).FirstOrDefault(c => c != null);

    // The game server's client and the file server, on this machine; the PC log-in dialog under the UI.
    static GameObject ClientScene(GameObject game, GameObject ui)
    {
        GameObject client = Root("ClientManager", "CWClientManager", "CWWebManager", "CWUserManager");
        var cm = client.GetComponent<CWClientManager>();
        cm.m_szServerIP = new[] { "127.0.0.1" };
        cm.m_nPort = new[] { 9000 };
        cm.m_szGameServerIP = "127.0.0.1";
        cm.m_nGamePort = 9000;
        cm.m_nVersionAPK = 1;
        cm.m_gHero = game.GetComponent<CWGame>().m_gHero;
        cm.m_gIDPassDlg = Child(ui, "IDPassDlg", false, "CWLogindlg");
        var web = client.GetComponent<CWWebManager>();
        string files = new Uri(System.IO.Path.Combine(DataDir, "fileserver")).AbsoluteUri;
        System.IO.Directory.CreateDirectory(System.IO.Path.Combine(DataDir, "fileserver"));
        web.m_szHttURL = files;
        web.m_szUploadURL = files;
        return client;
    }

    // The title: a name field and the lobby, whose start button shows once the client is connected.
    static void TitleScene()
    {
        GameObject game = Game_(CWGame.APPMODE.STELLERCRAFT, false);
        Hero(game.GetComponent<CWGame>(), "CWShipManager");
        GameObject ui = Root("UI Root");
        Child(ui, "NameInput", true, "UIInput", "NameInput");
        Child(ui, "Lobby", true, "CWLobby");
        ClientScene(game, ui);
    }

    // A template outside the scene (a prefab) with its scripts.
    static GameObject Asset(string name, params string[] scripts)
    {
        GameObject g = EngineHost.CreateAsset(name);
        AddScripts(g, scripts);
        return g;
    }

    // A root object with its scripts, inactive until the whole scene is in place.
    static GameObject Root(string name, params string[] scripts)
    {
        var g = new GameObject(name);
        g.SetActive(false);
        AddScripts(g, scripts);
        Roots.Add(g);
        return g;
    }

    static GameObject Child(GameObject parent, string name, bool active, params string[] scripts)
    {
        var g = new GameObject(name);
        g.transform.SetParent(parent.transform, false);
        g.SetActive(active);
        AddScripts(g, scripts.Where(s => s != null).ToArray());
        return g;
    }

    static void AddScripts(GameObject g, string[] scripts)
    {
        foreach (string s in scripts)
        {
            Type t = FindType(s);
            if (t == null) { Console.WriteLine("[play] no script " + s + " in this build"); continue; }
            if (g.GetComponent(t) == null) g.AddComponent(t);
        }
    }

    // Unity's serializer defaults, and a blank placeholder for each empty object reference.
    static void Fill(Component c, int depth)
    {
        for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour); t = t.BaseType)
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                bool serialized = (f.IsPublic && !f.IsNotSerialized) || f.GetCustomAttributes(typeof(SerializeField), true).Length > 0;
                if (!serialized || f.IsInitOnly || f.GetValue(c) != null && !IsDead(f.GetValue(c)))
                    continue;
                object v = Placeholder(c, f.FieldType, f.Name, depth);
                if (v != null) f.SetValue(c, v);
            }
        }
    }

    // A template that the code instantiates (a slot, a prefab) is an asset outside the scene, not a child.
    static bool IsPrefab(string name) => name.EndsWith("Slot") || name.IndexOf("Prefab", StringComparison.OrdinalIgnoreCase) >= 0 || name.Contains("Prb");

    static bool IsDead(object o) => o is UnityEngine.Object u && u == null;

    static object Placeholder(Component owner, Type type, string name, int depth)
    {
        if (type == typeof(string)) return "";
        if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
        if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
        if (type == typeof(GameObject) && IsPrefab(name)) return EngineHost.CreateAsset(name);
        if (type == typeof(GameObject)) return Child(owner.gameObject, name, true);
        if (type == typeof(Transform)) return Child(owner.gameObject, name, true).transform;
        if (typeof(Component).IsAssignableFrom(type))
        {
            if (type.IsAbstract) return null;
            // A reference to one of the project's scripts points at the scene's one (a panel, a manager);
            // an engine or NGUI widget (an input, a label) is the owner's own.
            Component existing = type.Assembly == Game ? Roots.Select(r => r.GetComponentInChildren(type, true)).FirstOrDefault(x => x != null) : null;
            if (existing != null || depth > 2) return existing;
            // A project script that a placeholder refers to stays inactive: a blank, not a running part.
            var g = Child(owner.gameObject, name, depth == 0 || type.Assembly != Game);
            Component c = g.AddComponent(type);
            Fill(c, depth + 1);
            return c;
        }
        if (typeof(UnityEngine.Object).IsAssignableFrom(type))
        {
            if (type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null) return null;
            var o = (UnityEngine.Object)Activator.CreateInstance(type);
            o.name = name;
            return o;
        }
        if (type.IsClass && type.IsSerializable && type.GetConstructor(Type.EmptyTypes) != null && !typeof(Delegate).IsAssignableFrom(type))
            return Activator.CreateInstance(type);
        return null;
    }
}
