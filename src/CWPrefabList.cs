/*
 * Keeps static registries of prefab assets, pooled instance managers, icon textures and block
 * textures, and serves them through static lookups that reach the one instance stored in Awake.
 * Start first calls Create, which builds one CWInstManager per GameData under a shared pool root.
 * It then registers g_PrefabList entries and loads every Texture2D under the Resources folder
 * "Icons". Block textures are filled separately by LoadBlockImage, which asks the native library
 * which item each block index maps to. Names are matched case-insensitively, either through
 * upper-cased dictionary keys or OrdinalIgnoreCase comparisons, so lookups only work after Awake
 * and Start have run.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

using System.Runtime.InteropServices;
using System.IO;
using CyraLio;
using PlayerPrefs = CWPlayerPrefs;



public class CWPrefabList : MonoBehaviour
{
	public GameObject m_gDir;
	public GameData[] m_gInstGameData;
	public Texture2D[] g_TerrinTex;
    public GameObject[] g_PrefabList;
	private static Texture2D[] g_PrefabTextures;
    private static Texture2D[] g_PrefabBlockTextures;
	private static GameObject m_gParent;
	private static CWPrefabList m_kThis;
	/// <summary>
	/// Pool managers keyed by upper-cased prefab name; when two GameData share a name, only the
	/// first manager is added to the dictionary.
	/// </summary>
	static Dictionary<string, CWInstManager> m_gInsData = new Dictionary<string, CWInstManager>();
    /// <summary>
    /// Prefab assets from g_PrefabList keyed by upper-cased name; the first entry with a given name
    /// wins.
    /// </summary>
    static Dictionary<string, GameObject> m_kData = new Dictionary<string, GameObject>();

    static bool m_bWait = false;



	private void Awake()
	{
		m_kThis = this;
	}

	public static Texture2D GetTerrinTex(int num)
	{
		return m_kThis.g_TerrinTex[num];
	}

	/// <summary>
	/// Case-insensitive registry lookup; when the name is not registered it falls back to
	/// Resources.Load of szpath, so szpath must be a resources path and not the name.
	/// </summary>
	public static GameObject GetPrefabObject(string szName, string szpath = null)
	{
		if (szName == null)
		{
			return null;
		}
		string key = szName.ToUpper();
		if (m_kData.ContainsKey(key))
		{
			return m_kData[key];
		}
        return (GameObject)Resources.Load(szpath);

    }

    /// <summary>
    /// Valid indices are 0 to 254; an entry is null when its block has no item id, no entity name
    /// or no texture asset.
    /// </summary>
    public static Texture2D GetPrefabBlockTexture(int num)
    {
        return g_PrefabBlockTextures[num];
    }

    /// <summary>
    /// Linear case-insensitive scan over the icons loaded in Start; returns the first match or
    /// null.
    /// </summary>
    public static Texture2D GetPrefabTexture(string szName)
    {
        if (szName == null)
        {
            return null;
        }

        for (int i = 0; i < g_PrefabTextures.Length; i++)
        {
            if (szName.Equals(g_PrefabTextures[i].name, StringComparison.OrdinalIgnoreCase))
            {
                return g_PrefabTextures[i];
            }
        }
        return null;
    }

    [DllImport("CWExport", EntryPoint = "CBGetBlockItemID")]
    static extern int CBGetBlockItemID(int nBlock);

	/// <summary>
	/// Returns true and does nothing when the object is already under the pool root; otherwise it
	/// deactivates it, reparents it there, resets local scale to 1 and copies the root's layer,
	/// then returns false.
	/// </summary>
	public static bool HideObject_EX(GameObject gg)
	{
		if (gg.transform.parent == m_gParent.transform)
		{
			return true;
		}

		gg.SetActive(false);
		gg.transform.parent = m_gParent.transform;
		gg.transform.localScale = new Vector3(1f, 1f, 1f);
		CyraLio.CWLib.SetGameObjectLayer(gg, m_gParent.layer);
		return false;
	}

    /// <summary>
    /// Only deactivates; unlike HideObject_EX it leaves the parent, scale and layer as they are.
    /// </summary>
    public static void HideObject(GameObject gg)
    {
        if(gg == null)
        {
            return;
        }
        gg.SetActive(false);
    }

	/// <summary>
	/// Returns the prefab asset itself from the inspector list, not a pooled instance;
	/// GetGameObject is the pooled counterpart.
	/// </summary>
	public static GameObject GetPrefab(string szName)
	{
		if (szName == null)
		{
			return null;
		}
		foreach (GameData gameData in m_kThis.m_gInstGameData)
		{
			if(gameData.m_gGameObject == null)
			{
				continue;
			}
			if (szName.Equals(gameData.m_gGameObject.name, StringComparison.OrdinalIgnoreCase))
			{
				return gameData.m_gGameObject;
			}
		}
		return null;
	}

	/// <summary>
	/// Hands out an object from the named pool manager, or null when no pool was built for that
	/// name.
	/// </summary>
	public static GameObject GetGameObject(string szName)
	{
		if (szName == null)
		{
			return null;
		}
		string key = szName.ToUpper();
		if (m_gInsData.ContainsKey(key))
		{
			return m_gInsData[key].GetObject();
		}
		return null;
	}

	public static bool IsWait()
	{
		return m_bWait;
	}

	public static void DeleteAll()
	{
		m_kThis.ClearAll();
	}

	/// <summary>
	/// Deactivates every direct child of the pool root and keeps them parented; the index loop is
	/// sound because SetActive does not change childCount.
	/// </summary>
	private void ClearAll()
	{
		int num = 0;
		while (num < m_gParent.transform.childCount)
		{
			Transform tChild = m_gParent.transform.GetChild(num);
			if (tChild != null)
			{
				tChild.gameObject.SetActive(false);
			}
			num++;
		}
	}

	private void Create()
	{
		// Uses m_gDir as the pool root when assigned, otherwise creates a fresh root object.
		if (m_gDir == null)
		{
			m_gParent = new GameObject("GamePullData");
		}
		else
		{
			m_gParent = m_gDir;
		}
		foreach (GameData gameData in m_gInstGameData)
		{
			if(gameData.m_gGameObject == null)
			{
				continue;
			}

			CWInstManager kInstManager = new CWInstManager();
			kInstManager.Create(gameData, m_gParent);
			// Upper-casing the key lets GetGameObject match any casing of the prefab name.
			string key = gameData.m_gGameObject.name.ToUpper();
			if (!m_gInsData.ContainsKey(key))
			{
				m_gInsData.Add(key, kInstManager);
			}
		}
	}

    public static void LoadBlockImage()
    {
        if(m_kThis == null)
        {
            return;
        }
        m_kThis.SubLoadBlockImage();
    }

    private void SubLoadBlockImage()
    {
        // One slot per block index 0 to 254.
        g_PrefabBlockTextures = new Texture2D[255];
        for (int i = 0; i < 255; i++)
        {
            // The native library maps a block index to an item id; zero or negative means the
            // block has no item and its slot stays null.
            int nItemID = CBGetBlockItemID(i);
            if(nItemID <= 0)
            {
                continue;
            }

            string szName = CWLib.GetEntityName(nItemID);
            if(szName == null)
            {
                continue;
            }
            // Resources.Load returns null when the asset is missing, which leaves that slot null.
            g_PrefabBlockTextures[i] = Resources.Load<Texture2D>("blocks/" + szName);
        }

    }

    void Start()
    {
        // Create runs before the registries fill, so the pools and their root exist for any later
        // lookup.
        Create();
        foreach (GameObject gPrefab in g_PrefabList)
        {
            if (gPrefab == null)
            {
                continue;
            }
            string key = gPrefab.name.ToUpper();
            if (m_kData.ContainsKey(key))
            {
                continue;
            }
            m_kData.Add(key, gPrefab);
        }

        // LoadAll returns assets of every type, so non-textures are skipped and the array is
        // compacted with j; for example, 10 assets of which 7 are textures give a 7-entry array.
        // When the folder is empty the array is not created.
        object[] objs = Resources.LoadAll("Icons");
        if (objs.Length > 0)
        {
            int j = 0;
            g_PrefabTextures = new Texture2D[objs.Length];
            for (int i = 0; i < objs.Length; i++)
            {
                Texture2D item = objs[i] as Texture2D;
                if (item)
                {
                    g_PrefabTextures[j] = item;
                    j++;
                }
            }
            Array.Resize(ref g_PrefabTextures, j);
        }
    }
}
