/*
 * Builds the slot list for a shop or inventory panel. MakeInven asks the native library how many
 * entries the current m_nType has, instantiates one slot prefab per entry and gives each its index
 * and this inventory. For saved ships and ranking ships it then starts a coroutine that fills
 * thumbnails slot by slot, either captured from the loaded ship or downloaded. Loading ships for
 * thumbnails replaces the current ship, so each coroutine ends by selecting the first slot, which
 * loads that slot's ship again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CW2G;
using CWStruct;
using CyraLio;
using CWPetSkill;
using UnityEngine;

public class CWStoreInven : CWBaseInven
{
    public UILabel m_kEmptyInven;

    public CWShipStore m_kShipStore = null;

    public GameObject m_gSlot = null;
    public int m_nWidth = 0;
	public GameObject m_gCapture;
	/// <summary>
	/// Selects the first child slot, in child order, that is not marked deleted, and does nothing
	/// if every slot is deleted.
	/// </summary>
	public void SelectFirst()
	{
		Transform tChild=this.transform;
		for (int i = 0; i < tChild.childCount; i++)
		{
			Transform tSlot=tChild.GetChild(i);
			CWShipSlot cs = tSlot.GetComponent<CWShipSlot>();
			if(cs != null)
			{
				if(!cs.m_bDelete)
				{
					cs.SelectClick();					
					return;
				}	
			}
		}
	}
    /// <summary>
    /// For each saved slot, loads MySlot-&lt;slot&gt;.pck into the global ship manager and waits
    /// while m_bLoading is set. It then moves the ship to the capture layer and snapshots it
    /// through the SaveTexture on m_gCapture.
    /// </summary>
    private IEnumerator MakeMyShipIconFile()
    {
		SaveTexture csSave=m_gCapture.GetComponent<SaveTexture>();
		if(csSave!=null)	
		{
			csSave.Begin();
		}
		CWShipSlot csfirst=null;
        
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform tChild = transform.GetChild(i);

            if (tChild == null)
                continue;
            CWShipSlot cs = tChild.GetComponent<CWShipSlot>();
            if (cs != null)
            {
				if(csfirst==null)	csfirst=cs;
                Debug.Log("  load start!");

				string szpath = String.Format("{0}/MySlot-{1}.pck" , Application.persistentDataPath , cs.m_nSlot);
				if(!CWGame.m_ShipManager.LoadExShipFile(szpath))
				{
					// When a slot file fails to load, slot 0 clears m_bLoading and saves the
					// current ship natively, and slot 1 loads the starter ship. Later slots
					// capture whatever ship is already loaded.
					if(cs.m_nSlot==0)
                    {
                        
                        CWGame.m_ShipManager.m_bLoading = false;
                        CBSaveShip();
                    }
					else if(cs.m_nSlot==1)
					{
						CWGame.m_ShipManager.LoadGamefile("starter_part1.pck");
					}
				}
				else
				{
					while (CWGame.m_ShipManager.m_bLoading)
						yield return null;
				}

				// Waits one frame after loading before setting the capture layer and taking the
				// image.
				yield return null;
				CWGame.m_ShipManager.SetCaptureLayer();
				cs.SetTextue(csSave.CaptureImage());
            }
	        yield return null;
            
        }
        
		// Capturing leaves the last slot's ship loaded; selecting the first slot loads its ship
		// again and highlights it.
		if(csfirst!=null)	csfirst.SelectClick();
    }

    /// <summary>
    /// For ranking ships, waits until each slot's native data gives a nonzero id, then downloads
    /// &lt;id&gt;_Shipdata.pck and &lt;id&gt;_Img.jpg in turn. The image is shown at 64x64, or the
    /// Icons/defaultship resource is used if it cannot be loaded.
    /// </summary>
    private IEnumerator MakeIconFile()
    {
        CWShipSlot csfirst = null;
        for (int i = 0; i < transform.childCount;i++)
        {
            Transform tChild = transform.GetChild(i);

            if (tChild == null)
                continue;
            CWShipSlot cs = tChild.GetComponent<CWShipSlot>();
            if (cs != null)
            {
				if(csfirst==null)	csfirst=cs;
                Debug.Log("  load start!");

                while (cs.GetItemID() == 0)
                    yield return null;

                int nID = cs.GetItemID();
                Debug.Log(nID+" GetID !");

                string szpath = cs.GetRankingFile();
                Debug.Log(" load file "+ szpath);

                // The same name GetRankingFile builds, for example 42_Shipdata.pck, so
                // RankingShipLoad can find the downloaded data.
                string szFile = string.Format("{0}_Shipdata{1}",nID,".pck");
                yield return StartCoroutine(CWSingleton<CWWebManager>.GetInstance.DownLoadFuc_Cor(szFile));
                Debug.Log(" load success file " + szFile);

                szFile = string.Format("{0}_Img.jpg", nID);
                yield return StartCoroutine(CWSingleton<CWWebManager>.GetInstance.DownLoadFuc_Cor(szFile));
                Debug.Log(" load success file " + szFile);

                Texture2D kTex = CWLib.LoadImage(szFile,64,64);
                if (kTex == null)
                {
                    kTex = Resources.Load<Texture2D>("Icons/defaultship");
                }
                cs.SetTextue(kTex);

            }
            yield return null;
        }

		if(csfirst!=null)	csfirst.SelectClick();
    }

    [System.Runtime.InteropServices.DllImport("CWExport")]
    static extern void CBSaveShip();

    [System.Runtime.InteropServices.DllImport("CWExport")]
    static extern int CBGetStoreCount();

    [System.Runtime.InteropServices.DllImport("CWExport")]
    static extern int CBGetMyShipCount();

    [System.Runtime.InteropServices.DllImport("CWExport")]
    static extern int CBGetRankingCount();

    [System.Runtime.InteropServices.DllImport("CWExport")]
    static extern int CBGetStoreEquipCount(int nType);

    [System.Runtime.InteropServices.DllImport("CWExport")]
    static extern int CBGetMaxInvenCount();
    
    [System.Runtime.InteropServices.DllImport("CWExport")]
    static extern int CBGetEnergyEquipCount();
	[System.Runtime.InteropServices.DllImport("CWExport")]
	static extern int CBGetEditEquipCount();

    [System.Runtime.InteropServices.DllImport("CWExport")]
    static extern void CBEquipInvenSort();

    /// <summary>
    /// Sorts the native equipment inventory and calls Close before rebuilding. The count source
    /// depends on m_nType, and any unlisted type uses the maximum inventory size.
    /// </summary>
    protected override void MakeInven()
    {
        CBEquipInvenSort();

        Close();
        int nCount = 0;
        if (m_nType == STORETYPE.SHIP)
        {
            nCount = CBGetStoreCount();
            // With GameValues.g_bGiveAirflag set, the store lists exactly 11 ships whatever the
            // native count is.
            if (GameValues.g_bGiveAirflag)
                nCount = 11;
        }
        else if (m_nType == STORETYPE.MYSHIP)
        {
            nCount = CBGetMyShipCount();
        }
        else if (m_nType == STORETYPE.SHIPRANKING)
        {
            nCount = CBGetRankingCount();
        }
        else if (m_nType == STORETYPE.STOREEQUIP)
        {
            nCount = CBGetStoreEquipCount(CWStoreItemInfo.g_nType);
        }
        else if (m_nType == STORETYPE.ENERGYINVEN)
        {
            nCount = CBGetEnergyEquipCount();
        }
		else if (m_nType == STORETYPE.EDITINVEN)
		{
            nCount = CBGetEditEquipCount();
        }
        else
        {
            nCount = CBGetMaxInvenCount();
        }

        // The empty-inventory label is shown only when the count is 0.
        if(nCount==0)
        {
            if (m_kEmptyInven != null)
                m_kEmptyInven.gameObject.SetActive(true);
        }
        else
        {
            if (m_kEmptyInven != null)
                m_kEmptyInven.gameObject.SetActive(false);
        }
        for (int i = 0; i < nCount; i++)
        {
            GameObject go = Instantiate(m_gSlot) as GameObject;
            go.name = "ESlot-" + i.ToString();
            go.transform.parent = this.gameObject.transform;
            // Slots lie in one row at x = m_nWidth * i; with a width of 120, slot 3 sits at x 360.
            go.transform.localPosition = new Vector3(m_nWidth * i, 0f, 0f);
            go.transform.localScale = new Vector3(1f,1f,1f);

            // Ship types get CWShipSlot wiring and all other types get CWEquipStoreItem wiring; a
            // prefab without the expected component is left unwired.
            if (m_nType == STORETYPE.SHIP || m_nType == STORETYPE.MYSHIP||m_nType == STORETYPE.SHIPRANKING)
            {
                CWShipSlot cs = go.GetComponent<CWShipSlot>();
                if (cs != null)
                {
                    cs.m_nSlot = i;
                    cs.m_StoreInven = this;
                }
            }
            else
            {
                CWEquipStoreItem cs = go.GetComponent<CWEquipStoreItem>();
                if (cs != null)
                {
                    cs.m_nSlot = i;
                    cs.m_StoreInven = this;
                }
            }
        }
        // Thumbnail coroutines run only for ranking and saved-ship lists, after all slots exist.
        if (m_nType == STORETYPE.SHIPRANKING)
        {
            StartCoroutine("MakeIconFile");
        }
		else if(m_nType==STORETYPE.MYSHIP)
	    {
			StartCoroutine("MakeMyShipIconFile");
		}
        base.MakeInven();
    }

    protected override void Init()
    {
        CWGuidManager.g_bInvenAlarm = false;
        base.Init();
    }
}
