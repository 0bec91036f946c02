/*
 * Lays out a grid of CWPickSlot objects for the current ship's pick inventory and keeps them
 * refreshed. MakeInven clears the children and creates slots numbered from 1. The coroutine
 * started in Init checks every half second whether UpdateData has raised m_bUpdated and, if so,
 * asks each slot to redraw itself. Slots call UpdateData after a click, so redraws happen on the
 * next poll.
 */
using UnityEngine;
using CyraLio;
using System.Collections;
using System.Runtime.InteropServices;


//------------------------------------------------
public class CWPickInven : CWBehaviour
{
	/// <summary>
	/// Starting values only; MakeInven overwrites the row and column counts on each build.
	/// </summary>
	public int m_nRow= 8;
	public int m_nCol = 2;
	public int m_Width = 64;
	public int m_Height = 64;
	

	public GameObject m_gSlot;
	
	bool m_bUpdated;


    [DllImport("CWExport")]
    private static extern int CBPickInvenCount(int nEntity);
	
	//------------------------------------
	void MakeSlot( Vector3 vPos, int num )
	{
		GameObject gFile = (GameObject)Instantiate(m_gSlot);
		if( gFile == null )
			return;
		
		gFile.transform.parent = gameObject.transform;
		gFile.transform.localPosition = vPos;
		gFile.transform.localScale = new Vector3( 1.0f, 1.0f, 1.0f );
		
		CWPickSlot slot = gFile.GetComponent<CWPickSlot>();
		
		if( slot != null ){
			slot.m_nSlot = num;
		}
	}

	//------------------------------------
	public void MakeInven()
	{
	
	    //destroy
	    int childs = transform.childCount;
	    for(int i=0;i<childs;i++){
	        Transform child = transform.GetChild(i);
	        Destroy(child.gameObject);
	    }

	    
	    //MakeItem
	    int count = CBPickInvenCount( CWGame.m_ShipManager.m_nShipNumber );

	    // There are always five rows: three columns when the native count is 5 or less, six above
	    // that. Creation stops after count*3 slots, so a count of 2 gives 6 slots (two rows of
	    // three), 8 gives 24 (four rows of six), and 0 still creates one slot.
	    m_nRow = 5;
	    if(count <= 5 )
	        m_nCol = 3;
	    else
	        m_nCol = 6;

	    int num = 1;
	    for(int i=0;i<m_nRow;i++){
            for(int j=0;j<m_nCol;j++){
                
                int xPos = j*m_Width;
      			int yPos = i*m_Height;
                // Rows go downward, hence the negated y.
                Vector3 vPos = new Vector3(xPos,-yPos,0);
                MakeSlot( vPos, num );

                num++;
                if(num > count*3 )
                    return;
            }
        }
	}    
    
	protected override void Init()
	{
		MakeInven();
		// The coroutine loops at 0.5 s intervals for as long as it keeps running.
		StartCoroutine("RunCoroutine");
	}

	public void UpdateData()
	{
		// Only marks that a redraw is needed; the redraw happens on the next coroutine tick.
		m_bUpdated = true;
	}

	void ReLoadData()
	{
		int childs = transform.childCount;
	    for(int i=0;i<childs;i++)
		{
	        Transform child = transform.GetChild(i);
	        CWPickSlot pCWPickSlot = child.GetComponent<CWPickSlot>();
			if(pCWPickSlot != null)
				pCWPickSlot.UpdateData();
	    }
		// The flag is cleared after all slots have redrawn.
		m_bUpdated = false;
	}
	
	//------------------------------------
	//생성자 후에 한 번 호출 됨...
	public override bool OnceRun()
	{
		base.OnceRun();
		
		// OnceRun also builds the grid, as Init does.
		MakeInven();
		return true;
	}
    
	//------------------------------------
	void RunFuction()
	{
		if(m_bUpdated)
		{
			ReLoadData();
		}
	}
	
	
	
	IEnumerator RunCoroutine()
	{
		
		while(true)
		{
			RunFuction();
			
			yield return new WaitForSeconds(0.5f);
		}
	}
	
}//class
