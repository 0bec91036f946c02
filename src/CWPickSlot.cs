/*
 * Shows one cell of the pick inventory. CreateEquip finds the Texture child and asks the native
 * side which item, and how many, sit in slot m_nSlot. It then fills the icon, count label,
 * capacity background and button state, and marks the cell empty when nothing is there. A click
 * adds that item to the equip inventory natively and asks the parent CWPickInven to refresh, which
 * later redraws every slot through UpdateData. AddCount and DelCount change the shown count
 * directly, and DelCount empties the cell once the count reaches zero.
 */
using UnityEngine;
using CyraLio;
using System.Runtime.InteropServices;


//------------------------------------------------
public class CWPickSlot : CWBehaviour
{
	private GameObject m_gSpriteImage;
	public int m_nSlot;
	public UILabel m_Text;

	
	public CWStruct.STRUCTCCWGItem m_gItem = new CWStruct.STRUCTCCWGItem();
	/// <summary>
	/// Item id cached by CreateIcon and passed on by SlotClick. It keeps its last value when the
	/// slot turns empty.
	/// </summary>
	public int m_nGItemNumber = 0;

	public bool m_bEmpty = true;
	

	public UITexture m_bkImage;
	public UITexture m_bkImage2;
	public UITexture m_bkImage3;
	
	//EnergyTouch
	bool m_bEnergyflag = false;
	
    CWPickInven m_csCWPickInven;


	[DllImport("CWExport")]
	private static extern int CBGetInvenSlotMaxCount(int nSlot);

	[DllImport("CWExport")]
	private static extern int CBAddEquipInvenFromPickblock(int nGItemNumber);

	[DllImport("CWExport")]
	private static extern void CBGetGItem( int nGItemnumber, ref CWStruct.STRUCTCCWGItem gItem );

	[DllImport("CWExport")]
	private static extern void CBGetPickingGItem(int nSlot,ref int nGameID, ref int nCount );
	
	public void AddCount()
	{
		// The label text holds the count. Only a result above 0 is written back; otherwise the
		// label is blanked.
		int nIndex = CWLib.ConvertInt( m_Text.text );
		nIndex++;
		if( nIndex > 0 ){
			m_Text.text = nIndex.ToString();
		}
		else{
			m_Text.text = string.Empty;
		}
	}
	public void DelCount()
	{
		int nIndex = CWLib.ConvertInt( m_Text.text );
		nIndex --;
		if( nIndex > 0 ){
			m_Text.text = nIndex.ToString();
		}
		else{
			m_Text.text = string.Empty;
		}

		// Reaching zero hides the Background child, disables the button and marks the slot empty.
		// The Background child must exist.
		if( nIndex <= 0 ){
			Transform tChild = transform.Find( "Background" );
			tChild.gameObject.SetActive( false );
			m_Text.text = string.Empty;
			UIButton kBtn = GetComponent<UIButton>();
			kBtn.enabled = false;
			m_bEmpty = true;
		}
	}
	
	// Set Picking Image
	bool CreateIcon(Transform tChild)
	{	
		// Delete Image
		if( m_gSpriteImage != null ){
			Destroy(m_gSpriteImage);
		}
		
		int nGameID=0;
        int nMaxSlotCount = CBGetInvenSlotMaxCount(m_nSlot);
        
        // The native slot capacity picks the background: 64 shows the second image, 128 the third,
        // and any other value the first.
        if( nMaxSlotCount == 64 ){
            m_bkImage.gameObject.SetActive(false);
        	m_bkImage2.gameObject.SetActive(true);
        	m_bkImage3.gameObject.SetActive(false);
        }
        else if( nMaxSlotCount == 128 ){
            m_bkImage.gameObject.SetActive(false);
        	m_bkImage2.gameObject.SetActive(false);
        	m_bkImage3.gameObject.SetActive(true);
        }
        else{
            m_bkImage.gameObject.SetActive(true);
            m_bkImage2.gameObject.SetActive(false);
            m_bkImage3.gameObject.SetActive(false);
        }
        
        int nSlotCount=0;
	    CBGetPickingGItem( m_nSlot, ref nGameID,ref nSlotCount);
		// A game id of 0 means nothing is picked in this slot, so the icon is left unset and
		// CreateEquip treats the slot as empty.
		if( nGameID == 0 )
		    return false;

		CBGetGItem( nGameID, ref m_gItem);
		m_nGItemNumber = nGameID;

		// The icon texture is looked up by the entity name of the item's mapping item.
		string name = CWLib.GetEntityName(m_gItem.m_nMappingitem);

		UITexture kUITexture = tChild.GetComponent<UITexture>();
		if( kUITexture == null )
			return false;
		
		kUITexture.mainTexture = CWPrefabList.GetPrefabTexture(name);

		
        Transform tLabel = transform.Find( "Label" );

		// A full slot, whose count equals its capacity (64 of 64, say), shows the count in red,
		// and a partial slot uses a cyan colour. A zero count dims the icon to half grey at half
		// alpha.
		if(  nSlotCount >= 1 )
		{		
		    if(nSlotCount == nMaxSlotCount){
		        m_Text.color = Color.red;
		    }
		    else{
				m_Text.color = new Color(34/255f,233/255f,242/255f);
		    }
		    m_Text.text = nSlotCount.ToString();
		}
		else{// 소유안함.
			kUITexture.color     = new Color(0.5f,0.5f,0.5f,0.5f);
			m_Text.text = nSlotCount.ToString();
		}

		return true;
	}


	//------------------------------------
	//생성자 후에 한 번 호출 됨...
	public override bool OnceRun()
	{
		base.OnceRun();
		CreateEquip();

	    // The parent inventory is cached here for SlotClick, after CreateEquip has drawn the slot.
	    m_csCWPickInven = gameObject.GetComponentInParent<CWPickInven>();
		return true;
	}
    
	//------------------------------------
	public void CreateEquip()
	{   
		// Without a Texture child nothing changes, including the button and the empty flag.
		Transform tChild = transform.Find( "Texture" );
	
		if( tChild == null )
			return;

		tChild.gameObject.SetActive(true);
		if( CreateIcon(tChild) == false )
		{	
			tChild.gameObject.SetActive(false);	
            
            m_Text.text = string.Empty;
			UIButton kBtn = GetComponent<UIButton>();
			kBtn.enabled = false;
			m_bEmpty = true;
		}
		else{
			GetComponent<UIButton>().enabled = true;
			m_bEmpty = false;
				
		}
	}

	public void SlotClick()
	{
		// The refresh is only requested; the cells redraw on the inventory's next half-second
		// poll.
		CBAddEquipInvenFromPickblock( m_nGItemNumber );
		m_csCWPickInven.UpdateData();
	}

	public void UpdateData()
	{
		CreateEquip();
	}
    
}//class


//------------------------------------------------
