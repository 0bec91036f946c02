/*
 * Represents one saved-ship thumbnail in the load list. CWLoadInven creates it and sets its index,
 * add-plus flag, data and owner. UpdateData then draws its title, highlight, dead marker and a
 * 64x64 picture loaded from a per-client JPG file that a native call produces. A click forwards
 * the slot to its owning CWLoadInven.
 */
using UnityEngine;
using CyraLio;
using System.Runtime.InteropServices;


//------------------------------------------------
public class CWLoadSlot : CWBehaviour
{
	public int m_nSlot;
	public bool m_bAddPlus;
	

	public CWLoadInven m_kLoadInven;
	public UITexture m_kTexture;
	public UILabel m_kTitle;

	public GameObject m_gDeadSprite;
	public GameObject m_gAddSprite;
	public GameObject m_gSlotBody;
	public GameObject m_gSelectSprite;

	public StMyShipData m_kData;

	
	[DllImport("CWExport")]
	private static extern void CBExportImage(int nslot);

	public void UpdateData( bool bSelect )
	{
		// Index 100 takes the same localized string that CWLoadInfo shows for the add-plus slot;
		// any other index gets a numbered title, so index 3 shows Slot-3.
		if(m_nSlot == 100){
			m_kTitle.text = CWLocalization.GetString("추가");
		}
		else{
			m_kTitle.text = string.Format("Slot-{0}",m_nSlot);
		}
		
		if( bSelect ){
			m_gSelectSprite.SetActive( true );
		}
		else{
			m_gSelectSprite.SetActive( false );
		}

		// Add-plus slots show only the add sprite and return before the dead marker and the image
		// export.
		if( m_bAddPlus ){
			m_gAddSprite.SetActive( true );
			m_gSlotBody.SetActive(false);
			return;
		}

		m_gAddSprite.SetActive( false );
		m_gSlotBody.SetActive(true);

		if( m_kData.m_nDead == 1 ){
			m_gDeadSprite.SetActive(true);
		}
		else{
			m_gDeadSprite.SetActive(false);
		}

		// The native export runs first, then the image is loaded by the name
		// <clientID>_MySlot-<slot>.JPG; client 7, slot 2 gives 7_MySlot-2.JPG. If loading yields
		// no texture, the Starter prefab texture is used instead.
		CBExportImage(m_nSlot);
		int nClientID = CWGame.m_ShipManager.m_nClientID;
		string strFile =string.Format("{0}_MySlot-{1}.JPG",nClientID,m_nSlot );
		m_kTexture.mainTexture = CWLib.LoadImage(strFile, 64, 64);

		if( m_kTexture.mainTexture == null ){
			m_kTexture.mainTexture = CWPrefabList.GetPrefabTexture("Starter");  
		}
	}
	
	//------------------------------------
	protected override void Init()
	{
		base.Init();
	}
	
	
	//------------------------------------
	public void OnClick()
	{
		m_kLoadInven.OnSelect( this );
		// Raises the global button-click flag on CWGuidManager after the selection.
		CWGuidManager.g_bButtonClick = true;
	}
}//class


//------------------------------------------------
