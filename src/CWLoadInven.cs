/*
 * Builds and rebuilds the row of saved-ship slots. UpdateData destroys every child that holds a
 * CWLoadSlot, asks the native side how many ships exist, and instantiates one prefab per ship,
 * laid out left to right. It then moves the separate plus-slot transform to the next free
 * position. MakeSlot fills each slot from native ship data and preselects the one the native side
 * reports as current, which goes through OnSelect to refresh CWLoadInfo. A static reference set in
 * Awake backs FindPlusSlot.
 */
using UnityEngine;
using CyraLio;
using System.Runtime.InteropServices;
using System.Collections.Generic;


//------------------------------------------------
public class CWLoadInven : CWBehaviour
{
	public int m_nWidth;
	/// <summary>
	/// Slot x positions are m_nStartX + index * m_nWidth. With a width of 120, slot 2 sits at -245
	/// + 240 = -5.
	/// </summary>
	public int m_nStartX = -245;

	public GameObject m_gPrefab;
	public CWLoadInfo m_kLoadInfo;

	/// <summary>
	/// Set in Awake and used by FindPlusSlot, so that call needs an instance to have awoken first;
	/// it refers to the most recently awoken instance.
	/// </summary>
	static CWLoadInven m_kThis;

	public Transform m_tPlusslot;
	private CWLoadSlot m_gSelect;



	[DllImport("CWExport")]
	private static extern int CBGetMyShipCount();

	[DllImport("CWExport")]
	private static extern int CBGetSelectMyShip();

	[DllImport("CWExport")]
	private static extern void CBMyShipCheck();

	[DllImport("CWExport")]
	private static extern void CBGetMyShipData(int nSlot,ref StMyShipData kArray);


	//--------------------
	public static GameObject FindPlusSlot()
	{
		return m_kThis.FindSubPlusSlot();
	}

	/// <summary>
	/// Returns the first child whose CWLoadSlot is flagged add-plus, or null if none is. It expects
	/// every child to carry a CWLoadSlot.
	/// </summary>
	GameObject FindSubPlusSlot()
	{
		for(int i=0;i< transform.childCount;i++)
		{
			Transform child = transform.GetChild(i);
			if(child != null)
			{
				CWLoadSlot kCWLoadSlot = child.GetComponent<CWLoadSlot>();
				if(kCWLoadSlot.m_bAddPlus == true)
				{
					return child.gameObject;
				}
			}
		}
		return null;
	}
	
	//-
	void Awake()
	{
		m_kThis = this;	
	}	

	//---------------------------
	
	public void OnSelect( CWLoadSlot gSlot )
	{
		// Clears the previous slot's highlight before highlighting the new one, so at most one
		// slot shows the select sprite.
		if(m_gSelect != null)//before
		{
			m_gSelect.UpdateData(false);
		}
		m_gSelect = gSlot;
		m_gSelect.UpdateData(true);
		m_kLoadInfo.UpdateData( m_gSelect );
	}
	
	
	//------------------------------------
	void MakeSlot( Vector3 vPos, int num,bool bAddflag )
	{

		// Read once per slot. The slot whose index equals this value becomes the selection and
		// fills the info panel.
		int nSelect = CBGetSelectMyShip();
		GameObject gFile = (GameObject)Instantiate(m_gPrefab);
		if( gFile == null )
			return;
		
		gFile.transform.parent = gameObject.transform;
		gFile.transform.localPosition = vPos;
		gFile.transform.localScale = new Vector3( 1.0f, 1.0f, 1.0f );
		
		CWLoadSlot slot = gFile.GetComponent<CWLoadSlot>();
		
		if( slot != null ){
			slot.m_bAddPlus = bAddflag;
			slot.m_nSlot = num;
			slot.m_kLoadInven = this;
			StMyShipData kData;
			kData = new StMyShipData();
			// Add-plus slots keep a default StMyShipData; real slots copy theirs from the native
			// side by index.
			if(bAddflag == false)
			{
				CBGetMyShipData(num,ref kData);
				slot.m_kData = kData;
			}
			if( nSelect == num )
				OnSelect(slot);
			else
				slot.UpdateData(false);
		}
	}
	
	//------------------------------------
	public void UpdateData()
	{
		List<GameObject> lstSlot = new List<GameObject>();
		
		for(int i=0;i< transform.childCount;i++){
			Transform child = transform.GetChild(i);
			if(child != null){
				//goes all the objects inside the child transform
				CWLoadSlot kCWLoadSlot = child.GetComponent<CWLoadSlot>();
				if(kCWLoadSlot != null){
					lstSlot.Add(child.gameObject);
				}
			}
		}
		
		// Children are gathered first and destroyed afterwards, so the index loop above is not
		// disturbed. Unity's Destroy takes effect at the end of the frame.
		foreach( GameObject go in lstSlot){
			Destroy(go);
		}
		
		lstSlot.Clear();
		
		int nSlotcount = CBGetMyShipCount();
		
		int nRow =0;
		int nCol =0;
		// Slot indices run from 0 to count-1, and each one doubles as the native slot number. With
		// 3 ships, the plus slot lands at column 3.
		for(int i=0;i<nSlotcount;i++)
		{
			nRow = i;
			MakeSlot(new Vector3( m_nStartX+nCol*m_nWidth, 0, 0 ),nRow,false);
			nCol++;
		}
		
		m_tPlusslot.localPosition = new Vector3( m_nStartX+nCol*m_nWidth, 0, 0 );
	}
	
	
	//------------------------------------
	protected override void Init()
	{
		// The native ship check runs before the first build.
		CBMyShipCheck();
		UpdateData();
		base.Init();
	}
	
}//class


//------------------------------------------------
