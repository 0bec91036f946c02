/*
 * Shows one store or inventory cell, filled from native CWExport queries. UpdateSlot picks the
 * query by the owning list's kind: store-equip reads the catalogue category held in
 * CWStoreItemInfo.g_nType, and the energy, edit and ordinary kinds read their own inventories. It
 * then fills count, price, coin icon, texture and title. SelectClick moves the highlight through
 * the shared g_csSelectSlot and hands the item number and shown count to the parent
 * CWStoreItemInfo. Init refreshes the cell, then finds that parent, then auto-selects slot 0 in
 * store-equip lists.
 */
using System;
using System.Runtime.InteropServices;
using System.Globalization;
using UnityEngine;
using CyraLio;


public class CWEquipStoreItem : CyraLio.CWBehaviour
{

    public int m_nSlot;

    public UILabel m_kCount;
    public UILabel m_kPrice;

    public UILabel m_kTitle;
    public UITexture m_kTexture;

    public UISprite m_kBkSprite;
    public UISprite m_kCoinImage;

    /// <summary>
    /// The one highlighted cell across all instances, so only one keeps the highlight colour at a
    /// time.
    /// </summary>
    public static CWEquipStoreItem g_csSelectSlot;

    [DllImport("CWExport", EntryPoint = "CBGetGItemTypeName")]
    private static extern System.IntPtr CBGetGItemTypeName(int nType, int nSlot);

    [DllImport("CWExport", EntryPoint = "CBGetMaxInvenDepth")]
    private static extern int CBGetMaxInvenDepth();

    [DllImport("CWExport", EntryPoint = "CBGetGold")]
    private static extern int CBGetGold();

    [DllImport("CWExport", EntryPoint = "CBGetStoreDataByNumber")]
    private static extern void CBGetStoreDataByNumber(int nType, int num, ref CWStruct.STRUCTCCWGItem nData);

    [DllImport("CWExport", EntryPoint = "CBGetInvenDataByNumber")]
    private static extern void CBGetInvenDataByNumber(int num, ref CWStruct.STRUCTCCWGItem nData, ref int nCount);

    [DllImport("CWExport", EntryPoint = "CBGetEnergyInvenDataByNumber")]
    private static extern void CBGetEnergyInvenDataByNumber(int num, ref CWStruct.STRUCTCCWGItem nData, ref int nCount);

    [DllImport("CWExport", EntryPoint = "CBGetEditInvenDataByNumber")]
    private static extern void CBGetEditInvenDataByNumber(int num, ref CWStruct.STRUCTCCWGItem nData, ref int nCount);
 
    

    /// <summary>
    /// The native calls fill this record in place by reference; m_nNumber of 0 marks an empty cell.
    /// </summary>
    public CWStruct.STRUCTCCWGItem m_kGItem = new CWStruct.STRUCTCCWGItem();


    public CWStoreInven  m_StoreInven;

    /// <summary>
    /// Set in Init only after UpdateSlot; if no parent CWStoreItemInfo exists it stays null and
    /// selecting only changes colours.
    /// </summary>
    CWStoreItemInfo m_StoreItemInfo = null;

   public void  SelectClick()
    {

        // Energy-list cells and empty cells ignore clicks and leave the previous selection
        // highlighted.
        if (m_StoreInven.m_nType == CWBaseInven.STORETYPE.ENERGYINVEN)
         {
             return;
         }

        if (m_kGItem.m_nNumber == 0)
        {
            return;
        }


       if(g_csSelectSlot != null){
           // The old selection goes back to translucent white first; if it is this same cell, it
           // is re-highlighted below.
           g_csSelectSlot.m_kBkSprite.color = new Color(1.0F, 1.0F, 1.0F, 0.6F);
       }

       if (m_StoreInven.m_nType == CWBaseInven.STORETYPE.EDITINVEN)
       {
           // Edit lists also hand the item number to CWSelectBox.
           CWSelectBox.SelectGItem( m_kGItem.m_nNumber);
       }
       g_csSelectSlot = this;
      string  str= CWLib.GetEntityName(m_kGItem.m_nTitle);

       g_csSelectSlot.m_kBkSprite.color = new Color(0.0745098F, 0.5882353F, 0.6901961F, 0.6F);
       // The count is parsed back from the label, so it matches what UpdateSlot displayed rather
       // than a fresh native read.
       int nCount = CWLib.ConvertInt(m_kCount.text);
       if (m_StoreItemInfo != null)
       {
         m_StoreItemInfo.SelectItem(  m_kGItem.m_nNumber, nCount);
       }

    
    }
	

    public void  UpdateSlot()
    {

        // Store-equip cells read catalogue data and hide the count label; the other kinds also
        // receive a stack count from native code.
        if (m_StoreInven.m_nType == CWBaseInven.STORETYPE.STOREEQUIP )
        {
            CBGetStoreDataByNumber(CWStoreItemInfo.g_nType, m_nSlot, ref m_kGItem);
      
            if (m_kCount != null)
            {

                m_kCount.gameObject.SetActive(false);
            }
            
        }
        else
        {
             m_kCount.gameObject.SetActive(true);
             int nCount = 0;
            if (m_StoreInven.m_nType == CWBaseInven.STORETYPE.ENERGYINVEN)
            {
                CBGetEnergyInvenDataByNumber(m_nSlot, ref m_kGItem, ref nCount);
            }
            else if (m_StoreInven.m_nType == CWBaseInven.STORETYPE.EDITINVEN)
            {
                CBGetEditInvenDataByNumber(m_nSlot, ref m_kGItem, ref nCount);
            }
            else
            {
                CBGetInvenDataByNumber(m_nSlot, ref m_kGItem, ref nCount);
            }

            if (m_kCount != null)
            {
               
                // A count of 0 shows blank. A count at or above the native maximum depth shows
                // red, and below it shows cyan. For example, if the maximum were 10, a count of 10
                // would be red and 4 would be cyan.
                if (nCount == 0)
                {
                    m_kCount.text = string.Empty;
                }
                else
                {
                    
                    
                    if (nCount >= CBGetMaxInvenDepth())
                    {
                        m_kCount.color = Color.red;
                        m_kCount.text = nCount.ToString();
                        
                    }
                    else
                    {
                        m_kCount.color = new Color32(34, 233, 242, 255);
                        m_kCount.text = nCount.ToString();

                    }
                }
            }
        }

        // An empty record clears the text and texture, greys the background and stops before any
        // lookups.
        if (m_kGItem.m_nNumber == 0)
        {
             m_kTitle.text = string.Empty;
           m_kPrice.text = string.Empty;
           m_kBkSprite.color = new Color(0.3F, 0.3F, 0.3F, 0.6F);
            m_kTexture.mainTexture = null;
            return;
        }


       string  strPre = CWLib.GetEntityName(m_kGItem.m_nTitle);
       string  strMap = CWLib.GetEntityName(m_kGItem.m_nMappingitem);
        
        // The icon comes from the mapping item's entity name, not from the title.
        m_kTexture.mainTexture = CWPrefabList.GetPrefabTexture(strMap);

        // A positive gold price wins; otherwise the cash price is shown. The "#,#" format turns
        // 12500 into "12,500" but turns 0 into an empty string.
        if (m_kGItem.m_nPrice > 0)
        {
            string str = m_kGItem.m_nPrice.ToString("#,#", CultureInfo.InvariantCulture);
            m_kPrice.text = str;
            if (m_StoreInven.m_nType == CWBaseInven.STORETYPE.STOREEQUIP )
            {
                if (m_kGItem.m_nPrice > CBGetGold())
                {
                    // The NGUI colour tag paints the price red when it exceeds the player's gold;
                    // only store-equip lists check affordability.
                    m_kPrice.text = "[ff0000]" + str;
                }
            }
            m_kCoinImage.spriteName = "goldicon";
            
        }
        else
        {
            string str = m_kGItem.m_nCash.ToString("#,#", CultureInfo.InvariantCulture);
            m_kPrice.text = str;
            if (m_StoreInven.m_nType == CWBaseInven.STORETYPE.STOREEQUIP )
            {
                if (m_kGItem.m_nCash > CWGame.GetCash() )
                {
                    m_kPrice.text = "[ff0000]" + str;
                }
            }

            m_kCoinImage.spriteName = "cash1";
        }

        if (m_StoreInven.m_nType == CWBaseInven.STORETYPE.STOREEQUIP)
        {
            // Store titles are the native type name, read as an ANSI string and then localized;
            // inventory cells show the level instead, e.g. "Lv.3".
            IntPtr push_str = CBGetGItemTypeName(CWStoreItemInfo.g_nType, m_nSlot );
            String Name = Marshal.PtrToStringAnsi(push_str);
            m_kTitle.text = CWLocalization.GetString( Name);
        }
        else{
            m_kTitle.text = "Lv." + m_kGItem.m_nLevel;
        }
    }

    protected override void Init()
    {

        UpdateSlot();
        m_StoreItemInfo = GetComponentInParent<CWStoreItemInfo>();
        // This overrides the grey that UpdateSlot gives empty cells. The parent lookup above must
        // come before the slot-0 auto-select, so that SelectClick can reach CWStoreItemInfo.
        m_kBkSprite.color = new Color(1.0F, 1.0F, 1.0F, 0.6F);
        if (m_StoreInven.m_nType == CWBaseInven.STORETYPE.STOREEQUIP)
        {
        if( m_nSlot == 0){
            this.SelectClick();
        }
        }
        
        base.Init();
    }
}
