// The editor's part of the game scene: the ship editor's block shapes, colours and equipment models,
// its selected-block box, edit inventory, equipment lists and enchant window, and the upgrade result box.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
    static partial void WireEditor()
    {
        var editor = Find<CWMainShipEditor>();
        // The block shapes in CWMainShipEditor.SHAPEORDER, each a model whose "Cube" takes the touches.
        if (editor.m_gShapePrefab == null || editor.m_gShapePrefab.Length == 0)
            editor.m_gShapePrefab = System.Enum.GetNames(typeof(CWMainShipEditor.SHAPEORDER))
                .Select(n => new GameData { m_gGameObject = Model("Shape" + n), m_nCount = 1 }).ToArray();
        // The colours in CWMainShipEditor.COLORORDER.
        if (editor.m_Color == null || editor.m_Color.Length == 0)
            editor.m_Color = new[] { Color.white, Color.red, Color.blue, Color.green, new Color(0.7f, 0.7f, 0.7f), Color.yellow, Color.cyan, new Color(0.5f, 0.5f, 0.5f) };
        // The models of the equipment items (weapons, boosters), named as the items are.
        var equip = new List<GameData>(editor.m_gEquipPrefab ?? new GameData[0]);
        var names = new List<string> { "Booster", "Turbo" };
        foreach (string w in new[] { "Cannon", "Laser", "Missile" })
            names.AddRange(new[] { w, w + "_D", w + "_E", w + "_R" });
        foreach (string n in names)
            if (!equip.Any(d => d.m_gGameObject != null && d.m_gGameObject.name == n))
                equip.Add(new GameData { m_gGameObject = Model(n), m_nCount = 1 });
        editor.m_gEquipPrefab = equip.ToArray();
        // The icons of the items that the editor, the upgrade and the enchant window show.
        names.AddRange(new[] { "ShipMain", "Stone1", "Stone2", "ColorBlock", "Engine", "EngineRed", "EngineBlue", "PickBlock", "Diamond", "Emerald", "Ruby" });
        names.AddRange(Enumerable.Range(1, 8).Select(i => "Iron" + i));
        foreach (string n in names)
            Resources.HostRegister("Icons/" + n, new Texture2D(64, 64) { name = n });

        GameObject edit = Main.m_gPanelList[(int)ShipMainUI.GAMETYPE.EDIT];
        // The selected block turning on its stand, with the enchant button and window of a weapon.
        var select = Child(edit, "SelectBox", true, "CWSelectBox").GetComponent<CWSelectBox>();
        select.m_gEnchant = Child(edit, "EnchantButton", false);
        select.m_kEnchant = Child(UiRoot, "Enchant", false, "CWEnchant").GetComponent<CWEnchant>();
        // The edit inventory: a slot for each item the inventory holds; a click picks it.
        var inven = StoreList(edit, "EditInven", CWBaseInven.STORETYPE.EDITINVEN);
        inven.m_nWidth = 70;
        // The equipment held, a list for each type (opened beside the blocks): weapons, boosters, turbos.
        EquipList(edit, "Weapons", 6);
        EquipList(edit, "Boosters", 8);
        EquipList(edit, "Turbos", 9);
        // The upgrade's result box: blocks changed, and the HP before and after (a block upgrade's only).
        Main.m_gHelpBox = Child(UiRoot, "UpgradeBox", false, "CWHelpBox").GetComponent<CWHelpBox>();
        Main.m_gHelpBox.m_gHPObject = Child(Main.m_gHelpBox.gameObject, "HP", true);
        Main.m_gHelpBox.m_kHP1 = StoreLabel(Main.m_gHelpBox.m_gHPObject, "m_kHP1");
        Main.m_gHelpBox.m_kHP2 = StoreLabel(Main.m_gHelpBox.m_gHPObject, "m_kHP2");
    }

    // A list of the items of one type held (CWEquipInven): a slot for each (a click picks it); the energy
    // blocks' list is open in its window, and each slot's add button burns the block for energy.
    static void EquipList(GameObject parent, string name, int type)
    {
        bool energy = type == (int)CWEnum.EMITEMEQUIPTYPE.ENERGYBLOCK;
        var list = Child(parent, name, energy, "CWEquipInven").GetComponent<CWEquipInven>();
        list.m_nBlockType = (CWEnum.EMITEMEQUIPTYPE)type;
        list.m_nType = energy ? CWBaseInven.STORETYPE.ENERGYINVEN : CWBaseInven.STORETYPE.EDITINVEN;
        GameObject slot = Asset("EquipSlot", "UIButton", "CWEquipSlot");
        var s = slot.GetComponent<CWEquipSlot>();
        Child(slot, "Texture", true, "UITexture");
        Child(slot, "Background", true, "UISprite");
        s.m_Text = Child(slot, "Count", true, "UILabel").GetComponent<UILabel>();
        s.m_gStar = Child(slot, "Star", false);
        if (energy)
        {
            s.m_gAddButton = Child(slot, "AddButton", false, "CWADDButton");
            s.m_gAddButton.GetComponent<CWADDButton>().m_Equipslot = s;
        }
        list.m_gSlot = slot;
    }

    // A model outside the scene (a prefab) with its "Cube", the part that the editor's touches hit.
    static GameObject Model(string name)
    {
        GameObject g = EngineHost.CreateAsset(name);
        GameObject cube = new GameObject("Cube", typeof(MeshFilter), typeof(MeshRenderer), typeof(BoxCollider));
        cube.transform.SetParent(g.transform, false);
        return g;
    }
}
