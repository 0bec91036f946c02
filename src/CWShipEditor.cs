/******************************************************************/
/* Include																			*/
/******************************************************************/
using System.Collections;
using System.IO;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.UI;					//UI들을 이용하려면

using CyraLio;
using CWModel;
using CWStruct;
using CWConstValues;
using GameHighLib;
/******************************************************************/
/* Source Body																	*/
/******************************************************************/
public class CWShipEditor : CWBehaviour
{
	/// <summary>
	/// Entry points in the native CWExport library. Callers read the int results as codes:
	/// CBIsGItemType and CBIsAddBlock answer 1 for yes, CBIsCashBlock answers 0 for a non-cash
	/// block, and CBCheckAddBlock answers 0 for a free cell.
	/// </summary>
	[DllImport ("CWExport")]
	private static extern void CBImportImage(int nSlot, [In, MarshalAs(UnmanagedType.LPStr)] string szName);

	[DllImport ("CWExport")]
	private static extern int CBGetSelectMyShip();

	[DllImport ("CWExport")]
	private static extern int CBIsGItemType(int nGnumber, int nType);

	[DllImport ("CWExport")]
	private static extern int CBSelectGItemInInven(int nEntity, int nRet);

	/// <summary>
	/// Init calls this with an energy of 0 on the ship being edited.
	/// </summary>
	[DllImport ("CWExport")]
	private static extern int CBUseEnergy(int nEntity, int nEnergy);

	[DllImport ("CWExport")]
	private static extern int CBCheckEquipBlock(int nEntity);

	[DllImport ("CWExport")]
	private static extern int CBCheckDeleteBlock(int nGItem);

	[DllImport ("CWExport")]
	private static extern void CBSaveCashShip();

	/// <summary>
	/// Init takes this snapshot on entry, and dontsavefuc brings it back with CBRestoreTempShip
	/// when the player leaves without saving.
	/// </summary>
	[DllImport ("CWExport")]
	private static extern void CBSaveTempShip();
	
	[DllImport ("CWExport")]
	private static extern void CBRestoreTempShip();

	/// <summary>
	/// DelData gives the item back to the inventory only when this returns 0.
	/// </summary>
	[DllImport ("CWExport")]
	private static extern int CBIsCashBlock(int nEntity, int x,int y,int z);

	[DllImport ("CWExport")]
	private static extern int CBGetBlockNumberbyGItem(int nGItem);

	/// <summary>
	/// SubAddBlock goes on only when this returns 1. Any other value becomes the message key
	/// "EquipError_&lt;n&gt;".
	/// </summary>
	[DllImport ("CWExport")]
	private static extern int CBIsAddBlock(int nEntity, int nGItemNumber);


	/// <summary>
	/// In SubAddBlock, 0 accepts the cell, 1 or 8 moves on to the next face, and any other value
	/// aborts the add.
	/// </summary>
	[DllImport ("CWExport")]
	private static extern int CBCheckAddBlock(int nEntity, int x,int y,int z,int nGItemNumber);

	/// <summary>
	/// Fills the passed struct by reference, so callers create it first and read it afterwards.
	/// </summary>
	[DllImport ("CWExport")]
	private static extern void CBGetGItem(int number, ref STRUCTCCWGItem gItem);

	[DllImport ("CWExport")]
	private static extern int CBAddEquipInven(int nEntity, int nGItemNumber);


	[DllImport ("CWExport")]
	private static extern void CBDelEquipInven(int nEntity, int nGItemNumber, int nCount);

	[DllImport ("CWExport")]
	private static extern int CBSetColorShipData(int nEntity, int x, int y,int z,int nColor);

	[DllImport ("CWExport")]
	private static extern int CBSetShapeShipData(int nEntity, int x, int y,int z, int nShape);



	public GameObject	m_gEditCameraDummy = null;	//편집 화면용

	private Vector3 m_vLook = new Vector3(0, 1, 0);

	/// <summary>
	/// The block currently being acted on. AddBlockEvent, DelBlockEvent and DeleteSelectBlock set
	/// it, and dgAddBlockFuc reads it later, when the flying box arrives.
	/// </summary>
	private CWShipManager.SHIPBLOCK	m_kSelectData = null;
		//Camera
	public Vector3 m_vCamRot;
	/// <summary>
	/// Instance reference set in Awake. The static helpers route through it.
	/// </summary>
	private static CWShipEditor		m_kThis = null;
	
	/// <summary>
	/// Distance from RunCamerapos, recomputed on every Run and passed to CWLib.CaptureImage as the
	/// capture distance.
	/// </summary>
	private float	m_fdist = 0;


	/// <summary>
	/// The object currently tinted red. SelectFuc restores it to m_kSelectColor 0.5 seconds later.
	/// </summary>
	private GameObject	m_gSelect = null;
	private Color		m_kSelectColor;
	public  CalviVoText	m_nInfoText;


	/// <summary>
	/// Maps a face index to a one-cell offset: 0 is -z, 1 is +z, 2 is +x, 3 is -x, 4 is +y and 5 is
	/// -y. SubAddBlock adds these to the touched block's grid coordinates.
	/// </summary>
	private Vector3[] g_vNormal = new Vector3[] { new Vector3(0, 0, -1), new Vector3(0, 0, 1), new Vector3(1, 0, 0), new Vector3(-1, 0, 0), new Vector3(0, 1, 0), new Vector3(0, -1, 0) };


	public	Camera		m_MainCamera;
	public	AudioClip	m_AddSound;
	public	AudioClip	m_DelSound;
	public	GameObject	m_gLookTarget;
	public	Camera		m_gCamera;

	public float	m_fWheelSpeed = 0.3f;
	/// <summary>
	/// RunCamerapos computes min + max * t with t between 0 and 1, so with these defaults the
	/// distance runs from 3 up to 33.
	/// </summary>
	public float	m_fMinDist = 3;
	public float	m_fMaxDist = 30;

	/// <summary>
	/// Holds the target cell for DelFuction, because a coroutine started by name receives no
	/// arguments.
	/// </summary>
	private Vector3	m_vDelPos = Vector3.zero;
	/// <summary>
	/// Ticked from Run, so the highlight reset only fires while Run keeps being called.
	/// </summary>
	private CWTimerFuc	m_kSelectTimer = new CWTimerFuc();

	public Color m_kRotateColor = new Color(220.0f, 255.0f, 0.0f);

	public	Light	m_kMainLight;

	private Vector3 m_vOld = Vector3.zero;
	private Vector3 m_vPrePos = Vector3.zero;

	private int		m_nNeedType = 0;
	/// <summary>
	/// Init clears this, so the first Run after entering the editor calls CWObjectCamera.InitCamera
	/// exactly once.
	/// </summary>
	private bool	m_bOnce = false;																//새로생성했는지에 대한 플래그
	private Vector3	m_vTouchVector = Vector3.zero;
	/// <summary>
	/// True while CheckTouchFuc is retrying. TouchCoroutine ignores new touches during that time.
	/// </summary>
	private	bool	m_bCorflag = false;
	/// <summary>
	/// Time.time of the last accepted touch, used for the 0.4 second debounce in TouchUpFuc.
	/// </summary>
	private float	m_fTimer = 0;
	/// <summary>
	/// False means the low camera (ship height + 5) and true the high one (+14). Each OnCameraPos
	/// method acts only when it changes the state.
	/// </summary>
	private bool	m_bCameraflag = false;

	public void OnLoad()
	{
	}

	void RunCamerapos ()
	{
		// Places the capture camera behind the ship along the main camera's forward, farther for
		// longer ships. Example: a z size of 10 gives b = 6 and t = 0.5, so a = 3 + 30 * 0.5 = 18.
		// A size of 16 or more clamps t to 1, giving a = 33.
		float fdist = 12.0f;
		float a = 0.0f;
		float b = 0.0f;
		float fmin = m_fMinDist;
		float fmax = m_fMaxDist;

		b = CWGame.m_ShipManager.GetSize().z - 4;
		// Ships of z size 4 or less use b = 1, so t = 1/12 and a is about 5.5.
		if (b <= 0)
		{
			b = 1;
		}

		float t = b/fdist;

		if (t < 0.0f)
		{
			t = 0.0f;
		} 

		if (t > 1.0f)
		{
			t = 1.0f;
		}

		a = fmin + (fmax * t);

		GameObject	g = CWGame.m_ShipManager.gameObject;
		m_fdist = a;
		// Copies the rotation so the capture camera views the ship from the same angle as the main
		// camera.
		m_gCamera.gameObject.transform.rotation = m_MainCamera.transform.rotation;//camera rotation값을 넣어줘야 함
		m_gCamera.gameObject.transform.position = g.transform.position - m_MainCamera.transform.forward * a;

	}


	private void CaptureShip()
	{
		// Renders the ship to "<clientID>_Img.jpg" and copies it to a per-slot name; client 7 in
		// slot 2 gives "7_MySlot-2.jpg". The copy overwrites, so each capture, including the one
		// every 2 seconds from RunFuction, replaces the last.
		int nSlot = CBGetSelectMyShip();

		string szName = string.Format("{0}_Img.jpg", CWGame.m_ShipManager.m_nClientID);
		string szNewName = string.Format("{0}_MySlot-{1}.jpg", CWGame.m_ShipManager.m_nClientID, nSlot);

		CWLib.CaptureImage(64, m_gCamera, CWGame.m_ShipManager.gameObject, m_fdist, szName);

		// The copy reads from persistentDataPath, so it relies on CaptureImage having written
		// szName there.
		string	kimagefilename = string.Format("{0}/{1}" , Application.persistentDataPath, szName);
		string	kimagerenamename = string.Format("{0}/{1}" , Application.persistentDataPath, szNewName);

		File.Copy(kimagefilename, kimagerenamename, true);

		// The native side receives only the file name, not the full path.
		CBImportImage(nSlot, szNewName);
	}




	void OutFuction ()
	{
		// Shared exit path: refreshes the ship UI, returns to the stage view and zeroes both the
		// transform rotation and the body rotation.
		CWStage.g_bMoveShow = false;
		ShipMainUI.UpdateShipUI();
		ShipMainUI.ShowStageFromEdit();

		CWGame.m_ShipManager.transform.eulerAngles = Vector3.zero;
		CWGame.m_ShipManager.RotateBody(0.0f);
	}

	void OnOkEvent ()
	{
		// Popup OK path: capture the thumbnail, save, then leave.
		CaptureShip();

		CWGame.m_ShipManager.Save();

		OutFuction();
	}

	void dontsavefuc ()
	{
		//저장시키지 말고 그냥 감
		CBRestoreTempShip();
		// Leaving without saving: the native data is rolled back to the snapshot taken in Init,
		// and the manager reloads from it.
		CWGame.m_ShipManager.Load();


		OutFuction();
	}

	//밖으로 나갑니다.
	public void CancelFuction()
	{
		// Asks about saving only when the ship has changed. Otherwise it leaves at once.
		if (CWGame.m_ShipManager.m_bUpdated)
		{
			// The popup's OK calls OnOkEvent and its cancel calls dontsavefuc.
			CWSingleton<CWPopupManager>.GetInstance.Begin(CWPopupManager.POPUPTYPE.MESSAGEBOX_OKCANCEL, "SaveTitle1", "SaveTitle2", null, null, OnOkEvent, dontsavefuc, null);
		}
		else
		{
			OutFuction();
		}
	}

	void OnCashSave ()
	{
		CBSaveCashShip();
	}

	public void CashSave ()
	{
		CBSaveCashShip();
		CWGame.MessageText("CashSave", Color.yellow, 60);
	}


	//저장후에 밖으로 나간다.
	public void SaveOut_Store ()
	{
		// Same sequence as SaveOut, except that it leaves to the store view and does not set
		// m_bUpdated before Save.
		CWGame.MessageText("SaveComplete", Color.yellow, 60.0f);

		CaptureShip();

		CWGame.m_ShipManager.Save();

		CWStage.g_bMoveShow = false;
		ShipMainUI.UpdateShipUI();
		ShipMainUI.ShowStoreFromEdit();

		CWGame.m_ShipManager.transform.eulerAngles = Vector3.zero;
		CWGame.m_ShipManager.RotateBody(0.0f);

	}

	public void ShowLoadShip()
	{
		// Saves and leaves the editor first, then opens the ship loading screen.
		SaveOut();

		ShipMainUI.Static_ShowLoadShip();
	}

	public static void Static_SaveOut()
	{
		// Saves from static callers without leaving the editor. It needs Awake to have set
		// m_kThis.
		m_kThis.CaptureShip();

		// Marks the ship as changed before Save, as SaveOut also does.
		CWGame.m_ShipManager.m_bUpdated = true;
		CWGame.m_ShipManager.Save();
	}



	//저장후에 밖으로 나간다.
	public void SaveOut ()
	{
		CWGame.MessageText("SaveComplete", Color.yellow, 60.0f);

		CaptureShip();

		CWGame.m_ShipManager.m_bUpdated = true;
		CWGame.m_ShipManager.Save();

		OutFuction();


	}

	void ReUpdateSlot(Transform tChild)
	{
		// Depth-first walk over every descendant of tChild, refreshing each CWEquipSlot it finds.
		for (int i = 0; i < tChild.childCount; i++)
		{
			Transform t = tChild.GetChild(i);
			CWEquipSlot	kw = t.gameObject.GetComponent<CWEquipSlot>();
			if (kw != null)
			{
				kw.UpdateData();
			}
			ReUpdateSlot(t);
		}
	}

	void UpdateSlot()
	{
		ShipMainUI.InvenUpdate();
	}


	void TouchCoroutine(Vector3 vPos)
	{
		// Only one retry run at a time; while it runs, the new position is dropped rather than
		// queued.
		if (m_bCorflag)
		{
			return;
		}
		m_vTouchVector = vPos;
		StartCoroutine("CheckTouchFuc");
	}

	private IEnumerator CheckTouchFuc()
	{
		m_bCorflag = true;
		// Tries the raycast on up to three consecutive frames and stops at the first hit.
		for (int i = 0; i < 3; ++i)
		{
			if (CheckTouch(m_vTouchVector) == true) break;
			yield return null;
		}
		m_bCorflag = false;
		yield return null;
	}

	protected bool CheckTouch (Vector3 vPos)
	{
		vPos.x = vPos.x + 0.02f;

		RaycastHit	kHit;
		// Casts from the main camera through the screen point with a 32-unit range. A miss returns
		// false without touching the ship.
		Ray ray = m_MainCamera.ScreenPointToRay(vPos);
		

		if (!Physics.Raycast(ray, out kHit, 32))
		{
			Debug.Log("Raycast error!!! " + vPos.ToString() + " " + ray.direction.ToString());
			return false; // you didn't hit anything
		}

		// triangleIndex is the mesh triangle that was hit. Unity gives -1 when the collider is not
		// a MeshCollider, and FindFace returns -1 for that.
		OnTouch(kHit.point, kHit.collider.gameObject, kHit.triangleIndex);

		return true;
	}

	private bool IsCompareObject(GameObject gg, GameObject gg2)
	{
		// True when gg2 is gg itself or any descendant, found by recursion through the children.
		if (gg == gg2)
		{
			return true;
		}

		for (int i = 0; i < gg.transform.childCount; i++)
		{
			Transform t = gg.transform.GetChild(i);

			if (IsCompareObject(t.gameObject, gg2))
			{
				return true;
			}
		}
		return false;
	}

	private void DelBlock(CWShipManager.SHIPBLOCK sData)
	{
		//장착비용 환불
		UpdateUIBlockCount();

		// Returns the item to the inventory, stores the cell and deletes through the DelFuction
		// coroutine.
		AddEquipInven(sData.m_nGItemNumber);

		m_vDelPos.x = sData.x;
		m_vDelPos.y = sData.y;
		m_vDelPos.z = sData.z;

		StartCoroutine("DelFuction");
	}

	void dgAddBlockFuc()
	{
		// Runs when the flying copy of the select box arrives. Adds the block stored in
		// m_kSelectData with bUndo set, then rebuilds the select box.
		AddBlock(m_kSelectData.x, m_kSelectData.y, m_kSelectData.z, m_kSelectData.m_nGItemNumber, m_kSelectData.m_nColor, m_kSelectData.m_nShape, true);
		CWSelectBox.CreateBox();
	}

	void dgDelBlockFuc()
	{
		DelBlock(m_kSelectData);
	}

	Vector3 CalPos(int x, int y, int z)
	{
		// Grid to world: half-unit cells centred on cell (16, 4, 16). Example: (18, 4, 16) gives
		// (1, 0, 0).
		Vector3 g = Vector3.zero;
		g.x = (x - 16.0f) * 0.5f;
		g.y = (y - 4.0f) * 0.5f;
		g.z = (z - 16.0f) * 0.5f;

		return g;
	}
	

	private void AddBlockEvent(CWShipManager.SHIPBLOCK sData, GameObject gMoveTarget)
	{
		// Clones the select box and flies it from its position to the touched block at speed 10.
		// The block is added only from dgAddBlockFuc, set as the close event, so a touch that
		// replaces m_kSelectData before arrival changes what gets added.
		m_kSelectData = sData;

		GameObject g = CWMainShipEditor.CreateGameObject(CWSelectBox.GetGameObject().name);

		if (g == null)
		{
			Debug.Log(CWSelectBox.GetGameObject().name + " not found");
			return;
		}
		g.transform.position = CWSelectBox.GetGameObject().transform.position;

		CWSimpleMove cMove = g.AddComponent<CWSimpleMove>();

		cMove.m_gTargetPosition = gMoveTarget.transform.position;
		cMove.m_gActor = g;

		cMove.dgCloseEvent = dgAddBlockFuc;

		cMove.m_fSpeed = 10.0f;
		cMove.m_bDeleteGameObject = true;

		cMove.m_fCheckDist = 2.0f;
	}

	void DelBlockEvent(CWShipManager.SHIPBLOCK sData)
	{
		m_kSelectData = sData;

		DelBlock(m_kSelectData);
	}

	void AddEquipInven(int nGItemNumber)
	{
		// Puts one item back into the edited ship's inventory and refreshes the inventory UI.
		CBAddEquipInven(CWGame.m_ShipManager.m_nShipNumber, nGItemNumber);
		UpdateSlot();
	}


	void DelEquipInven(int nGItemNumber)
	{
		// Super users place blocks without using up inventory.
		if (GameValues.g_SuperUser )
		{
			return;
		}

		CBDelEquipInven(CWGame.m_ShipManager.m_nShipNumber, nGItemNumber, 1);

		UpdateSlot();
	}



	private void DeleteSelectBlock (GameObject gTarget)
	{
		// Non-super users are stopped when the native check returns 1 or 2. Any other result lets
		// the delete go ahead with the delete sound.
		m_kSelectData = CWGame.m_ShipManager.FindBlock(gTarget);
		
		if (m_kSelectData == null)
		{
			Debug.Log("Not Found Error!!");
			return;
		}
		


		if (!GameValues.g_SuperUser)
		{
			int nRet = CBCheckDeleteBlock(m_kSelectData.m_nGItemNumber);
			if (nRet == 1)
			{
				CWGame.MessageText("DeleteError2");

				return;
			}
			else if (nRet == 2)
			{
				CWGame.MessageText("Can not be deleted");
				return;
			}
		}


		DelBlockEvent(m_kSelectData);
		CWLib.PlaySound(m_DelSound, null);
	}


	private int CalShape(int nFace, int nType)
	{
		//0:전 1:후 2:좌 3:우 4:상 5:하 쪽에 설치할 경우
		if (nType == 2)
		{
			if (nFace == 0)
			{
				return 2;
			}
			else if (nFace == 1)
			{
				return 3;
			}
			else if (nFace == 2)
			{
				return 4;
			}
			else if (nFace == 3)
			{
				return 5;
			}
			else if (nFace == 4)
			{
				return 6;
			}
			else if (nFace == 5)
			{
				return 7;
			}
		}
		else if (nType == 8)
		{
			if (nFace == 0)
			{
				return 8;
			}
			else if (nFace == 1)
			{
				return 9;
			}
			else if (nFace == 2)
			{
				return 10;
			}
			else if (nFace == 3)
			{
				return 11;
			}
			else if (nFace == 4)
			{
				return 12;
			}
			else if (nFace == 5)
			{
				return 13;
			}
		}
		
		return nType;
	}


	public static void DelData(int x, int y, int z, int nGItemNumber, bool bUndo = false)
	{
		// Refunds the item only for non-cash blocks, then deletes the block with the caller's undo
		// flag and rechecks the select box.
		if (CBIsCashBlock(CWGame.m_ShipManager.m_nShipNumber, x, y, z) == 0)
		{
			m_kThis.UpdateUIBlockCount();
			m_kThis.AddEquipInven(nGItemNumber);
		}

		CWGame.m_ShipManager.DelData(x, y, z, bUndo);
		CWSelectBox.CheckBlock();
	}

	public static void AddBlock(int x, int y, int z, int nGItemNumber, int nColor, int nShape, bool bUndo = false)
	{
		// Adds the block, reports the quest that matches the item type, updates the block count
		// and uses up one inventory item.
		CWGame.m_ShipManager.AddData(x, y, z, nGItemNumber, nColor, nShape, bUndo);

		// Checked in order, and the first matching type wins, so an item matching several types
		// counts only once.
		if (CBIsGItemType(nGItemNumber, (int)CWNumber.GITEMTYPE.WEAPON) == 1)
		{
			CWAchievement.UpdateQuest(CWAchievement.TYPE.EQUIP_WEAPON);
		}
		else if (CBIsGItemType(nGItemNumber, 8) == 1)
		{
			CWAchievement.UpdateQuest(CWAchievement.TYPE.EQUIP_SPEEDBLOCK);
		}
		else if (CBIsGItemType(nGItemNumber, (int)CWNumber.GITEMTYPE.PICKING) == 1)
		{
			CWAchievement.UpdateQuest(CWAchievement.TYPE.EQUIP_PICKING);
		}
		else if (CBIsGItemType(nGItemNumber, 4) == 1)
		{
			CWAchievement.UpdateQuest(CWAchievement.TYPE.EQUIP_PICKING);
		}
		else if (CBIsGItemType(nGItemNumber, 12) == 1)
		{
			CWAchievement.UpdateQuest(CWAchievement.TYPE.EQUIP_PICKING);
		}
		else if (CBIsGItemType(nGItemNumber, (int)CWNumber.GITEMTYPE.ENGIN) == 1)
		{
			CWAchievement.UpdateQuest(CWAchievement.TYPE.EQUIP_ENGINE);
		}
		else if (CBIsGItemType(nGItemNumber, 18) == 1)
		{
			CWAchievement.UpdateQuest(CWAchievement.TYPE.EQUIP_ENGINE);
			CWAchievement.UpdateQuest(CWAchievement.TYPE.UPGRADE_ENGINE);
		}
		else if (CBIsGItemType(nGItemNumber, 19) == 1)
		{
			CWAchievement.UpdateQuest(CWAchievement.TYPE.EQUIP_ENGINE);
			CWAchievement.UpdateQuest(CWAchievement.TYPE.UPGRADE_ENGINE);
		}
		else if (CBIsGItemType(nGItemNumber, 11) == 1)
		{
			CWAchievement.UpdateQuest(CWAchievement.TYPE.EQUIP_ENGINE);
			CWAchievement.UpdateQuest(CWAchievement.TYPE.UPGRADE_ENGINE);
		}


		m_kThis.UpdateUIBlockCount();

		m_kThis.DelEquipInven(nGItemNumber);





		CWSelectBox.CheckBlock();
		
	}



	void SelectFuc ()
	{
		// Timer callback that ends the 0.5 second red highlight.
		if (m_gSelect != null)
		{
			CWLib.SetColorChild(m_gSelect.transform, m_kSelectColor);
		}

		m_gSelect = null;
	}

	int SubAddBlock (GameObject gTarget, int nIndex, CWShipManager.SHIPBLOCK sblock)
	{
		// Returns 0 on a refusal or error, 2 when no usable face or free cell is found, and 1 once
		// the add animation has started.
		if (sblock == null)
		{
			Debug.LogError("null!!");
			return 0;
		}

		int x = 0;
		int y = 0;
		int z = 0;

		m_kSelectColor = CWMainShipEditor.GetColor(sblock.m_nColor);
		

		//지정한 위치에서 현재 선택된 타입에 해당하는 타입을 설치합니다.

		int nSelect = CWSelectBox.GetSelectGItemNumber();

		if (nSelect == 0)
		{
			CWGame.MessageText("Please select block!");
			return 0;
		}

		if (!GameValues.g_SuperUser)
		{
			int nRet = CBIsAddBlock(CWGame.m_ShipManager.m_nShipNumber, nSelect);

			if (nRet != 1)
			{
				string sz = string.Format("EquipError_{0}", nRet);

				CWGame.MessageText(sz);


				if (nRet == 2)
				{
					CWGame.MessageText("NeedEngineHelp", Color.yellow, 60.0f);
				}
				return 0;
			}

		}


		STRUCTCCWGItem	kWork = new STRUCTCCWGItem();
		CBGetGItem(sblock.m_nGItemNumber, ref kWork);


		STRUCTCCWGItem kSelectWork = new STRUCTCCWGItem();
		CBGetGItem(nSelect, ref kSelectWork);


		bool bShow = false;
		// Selected items that map to a block number use the shape-based face table in FindFace.
		// Other items use the touched block's face type.
		if (CBGetBlockNumberbyGItem(nSelect) > 0)
		{
			bShow = true;
		}
		// The face is read from the hit triangle together with the touched block's face type and
		// shape.
		int nface = FindFace(bShow, kWork.m_nUsefacetype, sblock.m_nShape, nIndex);


		if (nface >= 0)
		{
			bool bResult = false;
			//face 방향으로 비어져 있는지 체크합니다.
			for (int i = 0; i < 6; i++)
			{
				// Tries all six faces, starting at the one that was hit and wrapping around;
				// starting at face 4 tries 4, 5, 0, 1, 2, 3. IsUseFace returns true for every
				// input.
				int nnface = nface + i;
				nnface = nnface % 6;

				if (IsUseFace(kSelectWork.m_nUsefacetype, nnface))
				{
					x = sblock.x + (int)g_vNormal[nnface].x;
					y = sblock.y + (int)g_vNormal[nnface].y;
					z = sblock.z + (int)g_vNormal[nnface].z;

					int nRet = CBCheckAddBlock(CWGame.m_ShipManager.m_nShipNumber, x, y, z, nSelect);
					if (nRet == 0)
					{
						bResult = true;
						nface = nnface;
						break;
					}
					else if (nRet == 1 || nRet == 8)
					{
						continue;
					}
					else
					{
						CWGame.MessageText("Fail!_" + nRet.ToString());
						return 0;
					}
				}
			}
			if (bResult == false)
			{
				CWGame.MessageText("Fail!_1");
				return 2;
			}


			// The new cell must lie within 0..30 on x and z and 0..15 on y.
			if (x > 30 || y > 15 || z > 30 || x < 0 || y < 0 || z < 0)
			{
				CWGame.MessageText("Fail!_1");

				return 0;
			}

			int nColor = CWSelectBox.GetSelectColor();
			int nShape = CWSelectBox.GetSelectShape();
			
			// Directional shapes are oriented to the face actually used, which may differ from the
			// face that was touched.
			nShape = CalShape(nface, nShape);

			AddBlockEvent(new CWShipManager.SHIPBLOCK(x, y, z, nSelect, nColor, nShape), gTarget);
			CWLib.PlaySound(m_AddSound, null);
		}
		else
		{
			CWGame.MessageText("Fail!_1");

			//nface를 찾지 못함
			return 2;
		}

		return 1;
	}

	
	void AddSelectBlock (GameObject gTarget, int nIndex)
	{
		// Restores the previous highlight first, so only one object is red at a time.
		if (m_gSelect != null)
		{
			CWLib.SetColorChild(m_gSelect.transform, m_kSelectColor);
		}
		m_gSelect = gTarget;
		CWLib.SetColorChild(m_gSelect.transform, Color.red);
		m_kSelectTimer.Begin(0.5f, SelectFuc);


		CWShipManager.SHIPBLOCK sblock = CWGame.m_ShipManager.FindBlock(gTarget);
		
		if (sblock == null)
		{
			Debug.Log("Not Found Error!!");
			return;
		}

		// In the colour menu only item types 1 and 10 are recoloured. Anything else is ignored.
		if (CWSelectBox.IsColorMenu())
		{
			//색을 선택했을때
			if (CBIsGItemType(sblock.m_nGItemNumber,1) == 1 || CBIsGItemType(sblock.m_nGItemNumber, 10) == 1)
			{
				sblock.m_nColor = CWSelectBox.GetSelectColor();
				m_kSelectColor = CWMainShipEditor.GetColor(sblock.m_nColor);


				// The colour is applied by the name of the hit object's parent, then written to
				// the native data, and the manager refreshes.
				Transform tParent = m_gSelect.transform.parent;
				CWGame.m_ShipManager.SetBlockColor(tParent.name, m_kSelectColor);
				
				CBSetColorShipData(CWGame.m_ShipManager.m_nShipNumber, sblock.x, sblock.y, sblock.z, sblock.m_nColor);

				CWGame.m_ShipManager.UpdateBlock();
			}
		}
		else
		{
			//block을 추가합니다.
			SubAddBlock(gTarget, nIndex, sblock);
		}
	}

	bool IsUseFace (int nUsefacetype, int nFace)
	{
		return true;
	}

	int FindFace (bool bBlockItem, int nUsefacetype, int nShape, int nIndex)
	{
		// Maps a hit triangle index to a face index for g_vNormal, or returns -1. Each cube side
		// has two triangles: 0-1 gives 1, 2-3 gives 4, 4-5 gives 0, 6-7 gives 5, 8-9 gives 3 and
		// 10-11 gives 2. Face types 2 to 5 drop some sides; type 3 allows only face 5.
		if (bBlockItem == false)
		{
			if (nUsefacetype == 1)
			{
				if (nIndex == 4 || nIndex == 5) return 0; //어디에 생성할 것인가?
				if (nIndex == 0 || nIndex == 1) return 1; //어디에 생성할 것인가?
				if (nIndex == 10 || nIndex == 11) return 2; //어디에 생성할 것인가?
				if (nIndex == 8 || nIndex == 9) return 3; //어디에 생성할 것인가?
				if (nIndex == 2 || nIndex == 3) return 4; //어디에 생성할 것인가?
				if (nIndex == 6 || nIndex == 7) return 5; //어디에 생성할 것인가?
			}
			else if (nUsefacetype == 2)
			{
				if (nIndex == 0 || nIndex == 1) return 1; //어디에 생성할 것인가?
				if (nIndex == 10 || nIndex == 11) return 2; //어디에 생성할 것인가?
				if (nIndex == 8 || nIndex == 9) return 3; //어디에 생성할 것인가?
				if (nIndex == 2 || nIndex == 3) return 4; //어디에 생성할 것인가?
				if (nIndex == 6 || nIndex == 7) return 5; //어디에 생성할 것인가?
			}
			else if (nUsefacetype == 3)
			{
				if (nIndex == 6 || nIndex == 7) return 5; //어디에 생성할 것인가?
			}
			else if (nUsefacetype == 4)
			{
				if (nIndex == 4 || nIndex == 5) return 0; //어디에 생성할 것인가?
				if (nIndex == 0 || nIndex == 1) return 1; //어디에 생성할 것인가?
				if (nIndex == 10 || nIndex == 11) return 2; //어디에 생성할 것인가?
				if (nIndex == 8 || nIndex == 9) return 3; //어디에 생성할 것인가?
				if (nIndex == 2 || nIndex == 3) return 4; //어디에 생성할 것인가?
			}
			else if (nUsefacetype == 5)
			{
				if (nIndex == 4 || nIndex == 5) return 0; //어디에 생성할 것인가?
				if (nIndex == 10 || nIndex == 11) return 2; //어디에 생성할 것인가?
				if (nIndex == 8 || nIndex == 9) return 3; //어디에 생성할 것인가?
				if (nIndex == 2 || nIndex == 3) return 4; //어디에 생성할 것인가?
				if (nIndex == 6 || nIndex == 7) return 5; //어디에 생성할 것인가?
			}

			return -1;
		}
		else
		{
			//아닐 경우에는..
			//nIndex로 찾는 것이 아니라 nShape로 찾는다.
			if(nShape == 1)
			{
				if (nIndex == 4 || nIndex == 5) return 0; //어디에 생성할 것인가?
				if (nIndex == 0 || nIndex == 1) return 1; //어디에 생성할 것인가?
				if (nIndex == 10 || nIndex == 11) return 2; //어디에 생성할 것인가?
				if (nIndex == 8 || nIndex == 9) return 3; //어디에 생성할 것인가?
				if (nIndex == 2 || nIndex == 3) return 4; //어디에 생성할 것인가?
				if (nIndex == 6 || nIndex == 7) return 5; //어디에 생성할 것인가?
			}
			else if (nShape == 2)
			{
				if (nIndex == 3) return 2;
				if (nIndex == 1) return 1;
				if (nIndex == 2) return 3;
				if (nIndex == 7) return 5;
			}
			else if (nShape == 3)
			{
				if (nIndex == 3) return 3;
				if (nIndex == 2) return 2;
				if (nIndex == 1) return 0;
				if (nIndex == 7) return 5;

			}
			else if (nShape == 4)
			{
				if (nIndex == 2) return 0;
				if (nIndex == 1) return 3;
				if (nIndex == 3) return 1;
				if (nIndex == 7) return 5;
			}
			else if (nShape == 5)
			{
				if (nIndex == 2) return 1;
				if (nIndex == 3) return 0;
				if (nIndex == 1) return 2;
				if (nIndex == 6) return 5;
			}
			else if (nShape == 6)
			{
				if (nIndex == 2) return 3;
				if (nIndex == 0) return 1;
				if (nIndex == 3) return 2;
				if (nIndex == 6) return 5;
			}
			else if (nShape == 7)
			{
				if (nIndex == 3) return 3;
				if (nIndex == 2) return 2;
				if (nIndex == 7) return 1;
				if (nIndex == 6) return 4;
			}
			else if (nShape == 8)
			{
				if (nIndex == 3) return 3;
				if (nIndex == 2) return 2;
				if (nIndex == 7) return 1;
				if (nIndex == 6) return 4;
			}
			else if (nShape == 9)
			{
				if (nIndex == 3) return 2;
				if (nIndex == 2) return 3;
				if (nIndex == 6) return 4;
				if (nIndex == 0) return 0;
			}
			else if (nShape == 10)
			{
				if (nIndex == 2) return 1;
				if (nIndex == 7) return 4;
				if (nIndex == 3) return 0;
				if (nIndex == 0) return 3;
			}
			else if (nShape == 11)
			{
				if (nIndex == 2) return 0;
				if (nIndex == 7) return 4;
				if (nIndex == 3) return 1;
				if (nIndex == 0) return 2;
			}
			else if (nShape == 12)
			{
				if (nIndex == 2) return 2;
				if (nIndex == 3) return 3;
				if (nIndex == 1) return 0;
				if (nIndex == 7) return 5;
			}
			else if (nShape == 13)
			{
				if (nIndex == 3) return 2;
				if (nIndex == 2) return 3;
				if (nIndex == 0) return 0;
				if (nIndex == 7) return 4;
			}

			return -1;
		}
	}



	#region With Parent
	protected void OnTouch(Vector3 vPos, GameObject gHit, int nIndex)
	{
		// Sends the touch to adding or deleting, depending on the select box state.
		if (CWSelectBox.IsAddState())
		{
			AddSelectBlock(gHit, nIndex);
		}
		else
		{
			DeleteSelectBlock(gHit);
		}
	}
	

	public static void SetTouchGameObjectStatic (GameObject gg)
	{
		// Static access needs Awake to have set m_kThis.
		m_kThis.SetTouchGameObject(gg);
	}
	

	public void SetTouchGameObject (GameObject gg)
	{
		// Converts the object to a screen position, then goes through the same debounced touch
		// path as the editor camera.
		Vector3 vPos = CWMath.ConvertMousePos(gg);
		Debug.Log("pos " + vPos.ToString());
		TouchUpFuc(vPos);
	}



	public void TouchUpFuc(Vector3 vPos)
	{
		// Drops touches less than 0.4 seconds after the last accepted one: 10.0 is accepted, 10.3
		// dropped, 10.5 accepted. Only accepted touches update m_fTimer.
		float fcurtime = Time.time;

		if (fcurtime - m_fTimer < 0.4f)
		{
			Debug.Log("fast skip!!");
			return;
		}

		m_fTimer = fcurtime;

		Debug.Log("CheckTouch!!");
		CheckTouch(vPos);
	}


	public static void UpdateUIBlockInfo ()
	{
		// Safe to call when no editor instance exists.
		if (m_kThis != null)
		{
			m_kThis.UpdateUIBlockCount();
		}
	}

	void UpdateUIBlockCount ()
	{
		m_nInfoText.UpdateUIBlockCount(true);
	}

	// Operation
	void Awake()
	{
		// DelData, AddBlock, Static_SaveOut and SetTouchGameObjectStatic use this without a null
		// check.
		m_kThis = this;
	}

	public override bool OnceRun()
	{
		if(base.OnceRun() == false)
		{
			return false;
		}
		return true;
	}


	public override void Run()
	{
		// Initializes the camera on the first Run after Init, then ticks the highlight timer and
		// repositions the capture camera every frame.
		if (m_bOnce == false)
		{
			m_bOnce = true;

			CWObjectCamera.InitCamera();
		}

		m_kSelectTimer.Run();
		RunCamerapos();
	}



	public void RotateUP()
	{
		CWGame.m_ShipManager.RotateBody(0);
	}

	public void RotateSide()
	{
		CWGame.m_ShipManager.RotateBody(90.0f);
	}
	public void RotateSide2()
	{
		CWGame.m_ShipManager.RotateBody(-90.0f);
	}
	public void RotateBack()
	{
		CWGame.m_ShipManager.RotateBody(-180.0f);
	}
	public void RotateReset()
	{
		CWGame.m_ShipManager.RotateBody(0);
	}

	//기본형식을 가지고 있음
	protected override void Init()
	{
		// Without a hero the editor setup is skipped. Otherwise it disables the hero collider,
		// snapshots the ship, lifts it to y 1000, registers the touch handler and starts the 2
		// second capture loop.
		base.Init();

		//여기서 특별히 하는 작업이 있습니다.
		if (CWGame.g_gHero == null)
		{
			return;
		}

		BoxCollider g = CWGame.g_gHero.GetComponent<BoxCollider>();
		if (g != null)
		{
			g.enabled = false;
		}

		// The snapshot must come before any edits so that dontsavefuc can roll back to it.
		CBSaveTempShip();
		CBUseEnergy(CWGame.m_ShipManager.m_nShipNumber, 0);

		CWGame.m_ShipManager.transform.rotation = new Quaternion(0, 0, 0, 0);


		Vector3 kpos = CWGame.m_ShipManager.transform.position;
		kpos.y = 1000.0f;
		CWGame.m_ShipManager.transform.position = kpos;

		if (CWSingleton<CWChattWindow>.GetInstance != null)
		{
			CWSingleton<CWChattWindow>.GetInstance.ShowEdit();
		}

		CWObjectCamera.ChangeEditFuction(TouchUpFuc);

		CWSingleton<CWBgmManager>.GetInstance.PlayEdit();

		StartCoroutine("RunFuction");
		m_bOnce = false;

		CWGame.SetNowState(CWGame.NOWSTATE.TYPE_EDIT);
	}

	protected override void Close()
	{
		// Without a hero nothing is undone. Otherwise it moves the ship to y 30, resets the camera
		// and re-enables the hero collider.
		base.Close();

		//일단 정리되면 원래대로
		if (CWGame.g_gHero == null)
		{
			return;
		}

		Vector3	kpos = CWGame.m_ShipManager.transform.position;
		kpos.y = 30.0f;
		CWGame.m_ShipManager.transform.position = kpos;

		CWObjectCamera.CameraReset();


		BoxCollider g = CWGame.g_gHero.GetComponent<BoxCollider>();
		if (g != null)
		{
			g.enabled = true;
		}
	}


	public void DeleteBlock()
	{
		CWSelectBox.SelectShape(0);
	}
	#endregion 

	private IEnumerator DelFuction()
	{
		// Deletes at m_vDelPos with bUndo set, then calls the same delete again on the next frame.
		CWGame.m_ShipManager.DelData((int)m_vDelPos.x, (int)m_vDelPos.y, (int)m_vDelPos.z, true);
	
		yield return null;

		CWGame.m_ShipManager.DelData((int)m_vDelPos.x, (int)m_vDelPos.y, (int)m_vDelPos.z, true);
	}

	private IEnumerator RunFuction()
	{
		// Only recaptures the thumbnail every 2 seconds; the ship data is not saved here.
		while (true)
		{
			//2초에 한번씩 저장합니다
			yield return new WaitForSeconds(2);
			CaptureShip();
		}
	}



	public void OnCameraPos()
	{
		// Switches to the low view, ship height + 5, only when the high view is active.
		if (m_bCameraflag == false)
		{
			return;
		}
		m_bCameraflag = false;
		
		float fHeight = CWGame.m_ShipManager.transform.position.y;

		CWObjectCamera.CameraHeight(fHeight + 5);
	}

	public void OnCameraPos2()
	{
		// Switches to the high view, ship height + 14, only when the low view is active.
		if (m_bCameraflag == true)
		{
			return;
		}
		m_bCameraflag = true;

		float fHeight = CWGame.m_ShipManager.transform.position.y;

		CWObjectCamera.CameraHeight(fHeight + 14);
	}
}


/******************************************************************/
/* End of File																	*/
/******************************************************************/
