/*
 * Holds the ship editor's shape, color and equipment prefab tables and builds block and equipment
 * GameObjects from item data returned by the native CWExport library. Awake stores the instance in
 * the static m_kThis and caches every texture under the Resources folder "blocks" by its
 * upper-case name. All static helpers read their tables through m_kThis, so they rely on Awake
 * having run first. CreateEquip looks up an item, may instantiate its equipment model through
 * CreateGameObject and, when the item names a block item, builds a colored, textured block with
 * CreateBlock and parents the model under it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using CWStruct;
using CyraLio;

public class CWMainShipEditor : CWBehaviour
{
	public enum COLORORDER
	{
		_WHITE=0,
		_RED=1,
		_BLUE=2,
		_GREEN=3,
		_GRAY=4,
		_YELLOW=5,
		_CYAN=6,
		_DARKGRAY=7,
	}
	
	public enum SHAPEORDER
	{
		_DELETEBOX=0,
		_BOX=1,
		_WEDGE=2,
		_WEDGE_2=3,
		_WEDGE_3=4,
		_WEDGE_4=5,
		_WEDGE_5=6,
		_WEDGE_6=7,

		_WEDGE2=8,
		_WEDGE2_2=9,
		_WEDGE2_3=10,
		_WEDGE2_4=11,
		_WEDGE2_5=12,
		_WEDGE2_6=13,
	}
	
	const int BLOCKINVENCOUNT = 8;
	const int EQUIPINVENCOUNT = 16;
	
	public float	m_fdeltaX = 0.8f;
	public float	m_fdeltaY = 0.6f;

	
	// Model List
	public GameData[]			m_gShapePrefab;
	public Color[]				m_Color;
	public GameData[]			m_gEquipPrefab;
	
	/// <summary>
	/// Set in Awake; every static accessor dereferences it, so they depend on an editor instance
	/// having been awakened.
	/// </summary>
	static CWMainShipEditor		m_kThis;
	List<GameObject> 			m_gList = new List<GameObject>();
	
	public static bool			m_bStartflag = false;
	
	public static int			m_SelecItem;


	/// <summary>
	/// Texture cache keyed by upper-case name; GetTexturePrefab upper-cases its argument too, so
	/// lookups ignore case, and a missing name returns null.
	/// </summary>
	static Dictionary<string,Texture>	m_kTexture = new Dictionary<string, Texture>();
	[DllImport("CWExport")]
	private static extern void CBGetGItem( int number, ref STRUCTCCWGItem gItem);
	
	[DllImport("CWExport")]
	private static extern int CBGetBlockNumberbyGItem(int nGItem);

	
	public static Texture GetTexturePrefab(string szName)
	{
		string szNames = szName.ToUpper();
		if(m_kTexture.ContainsKey(szNames))
			return m_kTexture[szNames];
		return null;
	}

	/// <summary>
	/// Shape 0 returns the bare prefab with no material. Other shapes need an image name and
	/// receive color nColor and the texture for that name, or the texture named Destroy when
	/// nRestore is 1; a texture that isn't found is passed on as null.
	/// </summary>
	static GameObject CreateBlock(int nColor, int nShape, string szImage, int nRestore)
	{

		GameObject gCreate = CreateGameObject(m_kThis.m_gShapePrefab[nShape].m_gGameObject.name);
		if(gCreate == null)
		{
			Debug.Log(m_kThis.m_gShapePrefab[nShape].m_gGameObject.name + " not found");
			return null;
		}


		if(nShape == 0)
			return gCreate;

		if(szImage == null)
		{
			GameObject.Destroy(gCreate);
			Debug.Log("Call CreateBlock - szImage is null");
			return null;
		}

		string szImageName = szImage;
		if (nRestore == 1)
		{
			szImageName = "Destroy";
		}
		Texture kTexture = GetTexturePrefab(szImageName);
		CWLib.SetMaterialChild(gCreate.transform, m_kThis.m_Color[nColor], kTexture);
		return gCreate;
	}
	
    /// <summary>
    /// True when the native lookup reports no block number for the item.
    /// </summary>
    public static bool IsEquip(int nGItemNumber)
    {
		return (CBGetBlockNumberbyGItem(nGItemNumber) == 0) ? true : false;
    }

	public static GameObject CreateEquip(int nColor, int nShape, int nGItemNumber, int nRestore, bool bOnlyEquip)
	{
		// Basic Block Create
		if(nShape == 0)
		{
			return CreateBlock(0, nShape, null, nRestore);
		}

		STRUCTCCWGItem kGItem;
		kGItem = new STRUCTCCWGItem();
		CBGetGItem(nGItemNumber,ref kGItem);


		// Only item types 1 and 10 keep the requested shape, and every other type is forced to
		// shape 1.
		if(kGItem.m_nType != 1 &&
		   kGItem.m_nType!= 10)
			nShape = 1;

		int nBlockItem = kGItem.m_nBlockitem;
		GameObject kRtn = null;
		if(kGItem.m_dwId == 0)
			return null;

		string szName = CWLib.GetEntityName(kGItem.m_dwId);
		GameObject gItem = null;
		// Only these three type values get a separate equipment model; for other types gItem stays
		// null.
		if(kGItem.m_nType == (int)CWNumber.GITEMTYPE.TUBUSTER ||kGItem.m_nType == 8 || kGItem.m_nType == (int)CWNumber.GITEMTYPE.WEAPON)
		{
           	gItem = CreateGameObject(szName);
		}

		if (gItem != null)
		{
			// 장비일경우 이미지 띄울때는 큐브 날린다.
			GameObject gCube = CWLib.FindChild(gItem, "Cube");
			if (gCube != null)
			{
				if (!bOnlyEquip)
				{
					gCube.AddComponent<MeshCollider>();
					gCube.SetActive(true);
					
				}
				else
				{
					gCube.SetActive(false);
				}
			}
		}
		
		// With a block item the result is the block carrying the equipment model, if there is one,
		// as its child. Without a block item the result is the model alone, which may be null. If
		// no image name is found for the block item, null is returned even when a model was
		// already instantiated.
		if(nBlockItem > 0)
		{
			string szImage = CWLib.GetEntityName(nBlockItem);
			if(szImage == null)
			{
				Debug.Log("Call CreateEquip -3- szImage is null " + nBlockItem.ToString() + " " + nGItemNumber.ToString());
				return null;
			}
			kRtn = CreateBlock(nColor, nShape, szImage, nRestore);
			if(kRtn != null && gItem != null)
				gItem.transform.parent = kRtn.transform;
			return kRtn;
		}
		return gItem;
	}

	public static GameObject GetShapeBox(int nShape)
	{
		return m_kThis.m_gShapePrefab[nShape].m_gGameObject;
	}

	public static Color GetColor(int num)
	{
		return m_kThis.m_Color[num];
	}

	public static int GetColorCount()
	{
		return m_kThis.m_Color.Length;
	}

	public static int GetShapeCount()
	{
		return m_kThis.m_gShapePrefab.Length;
	}
	
	protected override void Init ()
	{
		base.Init ();
	}
	
	// Use this for initialization
	void Awake() 
	{
		m_kThis = this;
		
			
		m_bStartflag = true;

		// Non-texture assets are skipped, and when two textures share an upper-case name only the
		// first one loaded is kept.
		object[] textureobj = Resources.LoadAll("blocks");
		if(textureobj.Length > 0)
		{
			for(int i=0; i < textureobj.Length; i++)
			{
				Texture tObj = textureobj[i] as Texture;
				if(tObj)
				{
					string szKey = tObj.name.ToUpper();
					if(m_kTexture.ContainsKey(szKey) == false)
					{
						m_kTexture.Add(szKey, tObj);
					}
				}
			}
		}
		

	}

	/// <summary>
	/// Searches the equipment prefabs first and then the shape prefabs, comparing names
	/// case-insensitively in the current culture. The first match is cloned and renamed to szName,
	/// and null equipment entries are logged and skipped. Returns null when neither list matches.
	/// </summary>
	public static GameObject CreateGameObject(string szName)
	{
		foreach(GameData gdata in m_kThis.m_gEquipPrefab)
		{
			if(gdata.m_gGameObject == null)
			{
				Debug.Log("delete " + szName);
			}
			else if(szName.Equals(gdata.m_gGameObject.name,System.StringComparison.CurrentCultureIgnoreCase))
			{

				GameObject gObj = GameObject.Instantiate(gdata.m_gGameObject) as GameObject;
				gObj.name = szName;
				return gObj;
			}
		}
		foreach(GameData gdata in m_kThis.m_gShapePrefab)
		{
			if(szName.Equals(gdata.m_gGameObject.name,System.StringComparison.CurrentCultureIgnoreCase))
			{
				GameObject gObj = GameObject.Instantiate(gdata.m_gGameObject) as GameObject;
				gObj.name = szName;
				return gObj;
			}
		}
		return null;
	}
}
