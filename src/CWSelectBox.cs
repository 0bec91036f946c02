/*
 * Keeps the editor's current selection, made up of shape, color and item number, in static fields
 * and shows a spinning preview of it as a child of this object. SelectShape, SelectColor and
 * SelectGItem update those fields and rebuild the preview through CreateBox, which uses
 * CWMainShipEditor.CreateEquip, while the getters expose the state to other code. OnceRun must run
 * before the builders do anything, because they return early while m_kThis is null, and it seeds
 * the item from the native first-selectable item for the current ship.
 */
using UnityEngine;
using System.Runtime.InteropServices;

using CyraLio;
using CWStruct;
using CWEnum;


public class CWSelectBox : CWBehaviour
{
	static bool			m_bColorMenu = false;

	[DllImport("CWExport")]
	static extern int CBGetBlockNumberbyGItem(int nGItem);
	
	[DllImport("CWExport")]
	private static extern void CBGetGItem( int number, ref STRUCTCCWGItem gItem);

	[DllImport("CWExport")]
	private static extern int CBFirstSelectGItem(int nEnity);
	
	[DllImport("CWExport")]
	private static extern int CBGetGItemCountInInven(int nEnity, int nGItemNumber);

	
	/// <summary>
	/// Selection state shared through statics; shape 0 is the delete box, and selecting it clears
	/// the item number.
	/// </summary>
	static int						m_nShape=1;
	static int						m_nColor = 0;
	
	static int 						m_nGItemNumber=1;
	static GameObject				m_gSelectObj;

	static CWSelectBox				m_kThis;
	public GameObject				m_gEnchant;
	public CWEnchant				m_kEnchant;

	/// <summary>
	/// False only while shape 0 is selected; read through IsAddState.
	/// </summary>
	static bool					m_bAddFlag = true;
	
	public static bool IsColorMenu()
	{
		return m_bColorMenu;
	}

	public static bool IsShapeMenu()
	{
		return false;
	}
	
	public override bool OnceRun ()
	{
		m_kThis = this;

		m_nGItemNumber = CBFirstSelectGItem(CWGame.m_ShipManager.m_nShipNumber);

		CreateBox();


		CWShipEditor.UpdateUIBlockInfo();
		return true;
	}
	
	public override void Run ()
	{
		// Spins the preview about the world up axis at 10 degrees per second.
		transform.Rotate(Vector3.up,  Time.deltaTime*10.0f);
	}
	
	static bool IsBlockItem(int gItemNumber)
	{
		if (CBGetBlockNumberbyGItem(gItemNumber) > 0)
		{
			return true;
		}
		return false;
	}
	
	public static void CreateColorBox()
	{
		if(m_kThis == null)
			return;
		
		if(m_gSelectObj != null)
			Destroy(m_gSelectObj);
		
		GameObject gObj = CWMainShipEditor.CreateEquip(m_nColor, m_nShape, m_nGItemNumber, 0, false);

		if (gObj == null)
		{
			return;
		}
		// The local scale is saved before reparenting and restored afterwards, so the preview
		// keeps its prefab scale; shape 0 previews are also set to a fixed rotation.
		Vector3 vOriginalScale = gObj.transform.localScale;
		CWLib.SetParent(gObj, m_kThis.gameObject);
		if (m_nShape == 0)
		{
			gObj.transform.eulerAngles = new Vector3(0, 90, 90);
		}
		gObj.transform.localScale = vOriginalScale;
		m_gSelectObj = gObj;
	}
	
	public static void CreateBox()
	{
		if(m_kThis == null)
			return;
		
		if(m_gSelectObj != null)
			Destroy(m_gSelectObj);
	
		GameObject gObj = CWMainShipEditor.CreateEquip(m_nColor,m_nShape, m_nGItemNumber, 0, false);

		if (gObj == null)
		{
			return;
		}

		Vector3 vOriginalScale = gObj.transform.localScale;
		CWLib.SetParent(gObj, m_kThis.gameObject);
		if (m_nShape == 0)
		{
			gObj.transform.eulerAngles = new Vector3(0, 90, 90);
		}

		gObj.transform.localScale = vOriginalScale;
		m_gSelectObj = gObj;

		// CreateColorBox destroys the object just built and builds another from the same fields,
		// so m_gSelectObj ends up holding that second object.
		CreateColorBox();
	}
	


	public static void SelectShape(int nShape)
	{

		m_nShape = nShape;

		if(m_nShape == 0)
		{
			m_nGItemNumber = 0;
			m_bAddFlag = false;
		}
		else
		{
			m_bAddFlag = true;
		}
		CreateBox();

		m_kThis.m_gEnchant.SetActive(false);

	}

	/// <summary>
	/// Clears the item and its preview when the ship holds none of that item in inventory, unless
	/// the user is a super user; shape 0 is left untouched.
	/// </summary>
	public static void CheckBlock()
	{
		if(m_nShape == 0)
			return;

		int nBlockCount = CBGetGItemCountInInven(CWGame.m_ShipManager.m_nShipNumber, m_nGItemNumber);
		if(m_gSelectObj != null && GameValues.g_SuperUser == false && nBlockCount == 0)
		{
			m_nGItemNumber = 0;
			Destroy(m_gSelectObj);
			m_gSelectObj = null;
		}

	}

	public static void SelectColor(int nColor)
	{

		// Choosing a color switches to a fixed item number and enters color-menu mode, and it
		// turns a shape-0 selection back to shape 1.
		m_nGItemNumber = 56;
		m_bColorMenu = true;

		m_nColor = nColor;

		if(m_nShape == 0)
		{
			m_nShape = 1;
			m_bAddFlag = true;
		}

		CreateBox();
		
		m_kThis.m_gEnchant.SetActive(false);

	}
	
	/// <summary>
	/// For the listed item numbers this hands the item to the enchant panel, shows the panel and
	/// clears both the selection and the preview; any other item does nothing.
	/// </summary>
	public void OnEnchant()
	{
		if (m_nGItemNumber == 0)
		{
			return;
		}
		int gItem = m_nGItemNumber;
		if(gItem == 13 || gItem == 15 ||
		   gItem == 17 ||
		   gItem == 101 || gItem == 102 || gItem == 103)
		{
			m_kEnchant.m_nGItemnumber = m_nGItemNumber;
			m_kEnchant.gameObject.SetActive(true);

			if(m_gSelectObj != null)
			{
				Destroy(m_gSelectObj);
				m_gSelectObj = null;
			}
			m_nGItemNumber = 0;
		}

	}

	public static void SelectGItem(int nItem)
	{

		// Picking an item resets the color to 0 and leaves color-menu mode.
		m_nColor = 0;
		m_bColorMenu = false;

		m_nGItemNumber = nItem;

		if(m_nShape == 0)
		{
			m_nShape = 1;
			m_bAddFlag = true;
		}

		CreateBox();

		// The enchant control is shown only for the same item numbers that OnEnchant accepts.
		if(nItem == 13 || nItem == 15 || nItem == 17 ||
		   nItem == 101 || nItem == 102 || nItem == 103)
		{
			m_kThis.m_gEnchant.SetActive(true);
		}
		else
		{
			m_kThis.m_gEnchant.SetActive(false);
		}

		CWShipEditor.UpdateUIBlockInfo();

	}

	public static GameObject GetGameObject()
	{
		return m_gSelectObj;
	}

	public static int GetSelectShape()
	{
		return m_nShape;
	}

	public static int GetSelectGItemNumber()
	{
		return m_nGItemNumber;
	}
	
	public static int GetSelectColor()
	{
		return m_nColor;
	}

	public static bool IsAddState()
	{
		return m_bAddFlag;
	}
}
