/*
 * Switches the map the player flies over: the streamed world (the scene's CWMapManager), a
 * dungeon, or the practice map of the tutorial. A dungeon or practice map is a CWDungeon made from
 * m_gDungeonPrefab; it comes fWait seconds after the world is hidden. ShowHideWorld hides the
 * loaded map (the ship store shows its own view).
 */
using System.Collections;
using UnityEngine;

public class CWWorldmanager : CWSingleton<CWWorldmanager>
{
    const int WATERTYPES = 16;

    // A CWDungeon with its water and terrain prefabs.
    public GameObject m_gDungeonPrefab;

    CWMapManager m_kWorld;
    GameObject m_gMap;

    CWMapManager GetWorld()
    {
        if (m_kWorld == null)
        {
            Object[] list = FindObjectsOfType(typeof(CWMapManager));
            if (list.Length > 0)
                m_kWorld = (CWMapManager)list[0];
        }
        return m_kWorld;
    }

    void CloseMap()
    {
        StopAllCoroutines();
        // the turrets of the map that closes go with it (the next map's come from its buildings)
        CWTurretManager.Clear();
        if (m_gMap == null)
            return;
        CWDungeon kDungeon = m_gMap.GetComponent<CWDungeon>();
        if (kDungeon != null)
            kDungeon.DeleteALL();
        Destroy(m_gMap);
        m_gMap = null;
    }

    // Leaves any dungeon or practice map and (re)starts the world.
    public void LoadWorld()
    {
        CloseMap();
        CWMapManager kWorld = GetWorld();
        if (kWorld == null)
        {
            Debug.LogWarning("CWWorldmanager: no world map in the scene");
            return;
        }
        GameObject gWorld = kWorld.gameObject;
        if (gWorld.activeSelf)
        {
            kWorld.DeleteALL();
            gWorld.SetActive(false);
        }
        gWorld.SetActive(true);
        ShowHideWorld(true);
    }

    public void LoadDungeon(string szName, int nMapWidth, float fWait)
    {
        LoadMap(szName, true, fWait);
    }

    public void LoadTutoMap(string szName, int nMapWidth, float fWait)
    {
        LoadMap(szName, false, fWait);
    }

    void LoadMap(string szName, bool bDungeonUI, float fWait)
    {
        CloseMap();
        CWMapManager kWorld = GetWorld();
        if (kWorld != null)
        {
            kWorld.DeleteALL();
            kWorld.gameObject.SetActive(false);
        }
        StartCoroutine(LoadMapCoroutine(szName, bDungeonUI, fWait));
    }

    IEnumerator LoadMapCoroutine(string szName, bool bDungeonUI, float fWait)
    {
        if (fWait > 0f)
            yield return new WaitForSeconds(fWait);
        // the map's turrets are counted anew as they are made (CWBlockBuild), as the world's are
        GameValues.g_nEnemyCount = 0;

        GameObject gMap;
        if (m_gDungeonPrefab != null)
            gMap = (GameObject)Instantiate(m_gDungeonPrefab);
        else
            gMap = new GameObject();
        gMap.name = szName;
        gMap.transform.position = Vector3.zero;
        gMap.SetActive(true);

        CWDungeon kDungeon = gMap.GetComponent<CWDungeon>();
        if (kDungeon == null)
            kDungeon = gMap.AddComponent<CWDungeon>();
        if (kDungeon.m_gTerrain == null)
        {
            // A bare terrain tile: the native meshes go into its MeshFilter.
            kDungeon.m_gTerrain = new GameObject("Terrain");
            kDungeon.m_gTerrain.AddComponent<MeshFilter>();
            kDungeon.m_gTerrain.AddComponent<MeshRenderer>();
            kDungeon.m_gTerrain.transform.parent = transform;
            kDungeon.m_gTerrain.SetActive(false);
        }
        if (kDungeon.m_gWaterPrab == null || kDungeon.m_gWaterPrab.Length == 0)
        {
            GameObject gWater = new GameObject("Water");
            gWater.transform.parent = transform;
            gWater.SetActive(false);
            // one bare water for every water type
            kDungeon.m_gWaterPrab = new GameObject[WATERTYPES];
            for (int i = 0; i < WATERTYPES; i++)
                kDungeon.m_gWaterPrab[i] = gWater;
        }
        kDungeon.m_szName = szName;
        kDungeon.m_bDungeonUI = bDungeonUI;
        m_gMap = gMap;
    }

    public void ShowHideWorld(bool bShow)
    {
        Transform tMap = null;
        if (m_gMap != null)
            tMap = m_gMap.transform;
        else if (GetWorld() != null)
            tMap = m_kWorld.transform;
        if (tMap == null)
            return;
        for (int i = 0; i < tMap.childCount; i++)
        {
            tMap.GetChild(i).gameObject.SetActive(bShow);
        }
    }
}
