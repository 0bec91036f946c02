/*
 * Shows one weapon slot of the ship as an icon with a level label, placed on a circle by slot
 * index. Clicking it selects that weapon and turns the parent CWShootUIAngle by the angle between
 * the old and new slots. OnceRun skips the layout until the ship manager reports that it is
 * loaded.
 */
using UnityEngine;
using CyraLio;
using CWGameProtocol;
using System.Runtime.InteropServices;

public class CWWeaponSlot : CWBehaviour {

	public UILabel m_Text;
	public UITexture m_kTexture;
	public int m_nSlot;
	int m_nGItemNumber;

	[DllImport("CWExport")]
	private static extern void CBGetWeaponData(int nID, ref CWStruct.STRUCTCCWWeapon kData);
	[DllImport("CWExport")]
	private static extern void CBGetGItem(int number, ref CWStruct.STRUCTCCWGItem gItem);
	public CWStruct.STRUCTCCWGItem m_gItem = new CWStruct.STRUCTCCWGItem();
	public float m_fDist = 1.0f;

	/// <summary>
	/// The angle is the slot difference times 360 divided by the weapon count, using integer
	/// division: 4 weapons with slot 1 selected and this slot 3 give 2*90 = 180, and 7 weapons give
	/// 51 per step.
	/// </summary>
	int CalAngle(int nSelect, int nMySlot) {
		int dt = nMySlot - nSelect;
		int nCount = CWGame.m_ShipManager.GetWeaponCount();
		if(0 == nCount) {
			return 0;
		}
		int nAngle = 360 / nCount;
		return dt * nAngle;
	}

	public override void Run ()
	{
		base.Run ();
	}

	public void OnChangeWeapon() {
		Debug.Log("OnChangeWeapon() slot ="+m_nSlot);
		// The previous selection is read before SelectWeapon, so the angle is relative to it;
		// picking the slot already selected gives 0 and only resets the slots.
		int nSelect = CWGame.m_ShipManager.GetSelectSlot();
		CWGame.m_ShipManager.SelectWeapon(m_nSlot);
		int nAngle = CalAngle(nSelect, m_nSlot);
		if(0 == nAngle) {
			CWGame.m_ShipManager.InitWeaponSlot();
			Debug.Log("OnChangeWeapon() bug ");
			return;
		}
		Debug.Log("OnChangeWeapon() nAngle =" + nAngle);
		CWShootUIAngle shootAngle = transform.parent.gameObject.GetComponent<CWShootUIAngle>();
		if(null != shootAngle) {
			shootAngle.SetAngle(nAngle);
		}
	}
		
	public void UpdateData() {
		if(false == CreateEquip()) {
			gameObject.SetActive(false);
			return;
		}
		gameObject.SetActive(true);
		
		int nCount = CWGame.m_ShipManager.GetWeaponCount();
		if(0 == nCount) {
			return;
		}
		
		// Slot 2 of 4 sits at 180 degrees; the axis's x and z become the local x and y, scaled by
		// m_fDist.
		int nAngle = 360 / nCount;
		int nNewAngle = m_nSlot * nAngle;
		Vector3 axis = CWMath.CalYaw(nNewAngle, Vector3.forward);
		transform.localPosition =  new Vector3(axis.x*m_fDist, axis.z*m_fDist, 0);
	}

	protected override void Init ()
	{
		if(false == CWGame.m_ShipManager.IsLoad()) {
			return;
		}
	}

	public override bool OnceRun ()
	{
		if(false == CWGame.m_ShipManager.IsLoad()) {
			return false;
		}
		UpdateData();
		return base.OnceRun ();
	}

	bool CreateIcon() {
		int nGItemNumber = CWGame.m_ShipManager.GetGItemNumberbySlot(m_nSlot);
		if(nGItemNumber <= 0) {
			return false;
		}
		
		CBGetGItem(nGItemNumber, ref m_gItem);
		m_nGItemNumber = nGItemNumber;
		
		CWStruct.STRUCTCCWWeapon kData = new CWStruct.STRUCTCCWWeapon();
		CBGetWeaponData(m_gItem.m_nWeapon, ref kData);
		
		string szName = CWLib.GetEntityName(m_gItem.m_dwId);
		m_kTexture.mainTexture = Resources.Load<Texture2D>("Icons/" + szName);
		
		m_Text.text = string.Empty;
		// Only these eight exact names get a level label; every other weapon leaves it empty.
		if(szName == "Weapon_A-1" || szName == "Weapon_B-1") m_Text.text = "Lv 1";
		if(szName == "Weapon_A-2" || szName == "Weapon_B-2") m_Text.text = "Lv 2";
		if(szName == "Weapon_A-3" || szName == "Weapon_B-3") m_Text.text = "Lv 3";
		if(szName == "Weapon_A-4" || szName == "Weapon_B-4") m_Text.text = "Lv 4";		

		return true;
	}

	public bool CreateEquip() {
		if(CreateIcon() == false) {
			m_Text.text = string.Empty;
			m_kTexture.mainTexture = Resources.Load<Texture2D>("Icons/empty");
			return false;
		}
		return true;
	}
}
