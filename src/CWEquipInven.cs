/*
 * Lays out a fixed grid of equipment slots. MakeInven destroys every child except one named
 * "Close", then instantiates m_nRow × m_nCol copies of the slot prefab. The slots are placed row
 * by row, m_Width and m_Height apart, numbered from 1, and each is tagged with the list's block
 * type. Because MakeInven is overridden, both the base Init and UpdateData produce this grid.
 */
using UnityEngine;
using CyraLio;



public class CWEquipInven : CWBaseInven
{


    public GameObject m_gSlot;


    public GameObject m_gAddButton;

    public CWEnum.EMITEMEQUIPTYPE m_nBlockType;

   

    /// <summary>
    /// The defaults of 8 rows by 2 columns give 16 slots, numbered 1 to 16.
    /// </summary>
    public int m_nRow = 8;
    public int m_nCol = 2;
    public int m_Width = 64;
    public int m_Height = 64;

 

    //add button
    GameObject  AddButton(Vector3  vPos, int num, CWEquipSlot csSlot)
    {
        // Places a copy of the add-button 40 units right of and above vPos, links it to csSlot,
        // and returns it hidden so the caller decides when it shows.
        GameObject go = (GameObject)GameObject.Instantiate(m_gAddButton);

        if (go == null)
        {
            return null;
        }

        go.transform.parent =  this.transform;
        go.transform.localPosition = new Vector3( vPos.x+ 40.0F, vPos.y+  40.0F, vPos.z);
        go.transform.localScale = new Vector3(1, 1, 1);

        CWADDButton  cs =  go.GetComponent<CWADDButton>();
        if (cs != null)
        {
            cs.m_Equipslot    = csSlot;
        }

        go.SetActive(false);
        return go;
    }

    void  MakeSlot(Vector3  vPos, int num)
    {
        

        GameObject go = (GameObject)GameObject.Instantiate(m_gSlot);

        if (go == null)
        {
            return;
        }
        // The name carries the 1-based slot number.
        go.name = "EquipSlot-" + num;


        go.transform.parent = this.transform;
        go.transform.localPosition = vPos;
        go.transform.localScale = new Vector3(1, 1, 1);

        CWEquipSlot cs = go.GetComponent<CWEquipSlot>();
        if(cs!= null){
             cs.m_nBlockType    = this.m_nBlockType;
             cs.m_nSlot         = num;
        
        }

        
    }

    protected override void MakeInven()
    {


        int nMax = this.transform.childCount;
        for (int i = 0; i < nMax;i++ )
        {
            
            Transform t= this.transform.GetChild(i);
            // The child named "Close" is kept, so it survives this rebuild.
            if (t.name == "Close") continue;

            Destroy( t.gameObject);
        
        }

        int num = 1;

        for (int i = 0; i < m_nRow; ++i)
        {

            for (int j = 0; j < m_nCol; ++j)
            {

                
                // Numbering is row-major: with 64-unit cells, i=1 and j=1 gives position (64, -64,
                // 0) and slot number 4, after slots 1 and 2 on row 0 and slot 3 on row 1.
                int w = j * m_Width ;
                 
                int h = i * m_Height;
                
                Vector3 pos  = new Vector3(w, -h, 0);
                 MakeSlot(pos, num );
                 num++;

            }

        }
    }

  
}
