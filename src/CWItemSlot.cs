/*
 * Shows a simpler store cell that always reads the catalogue entry for CWStoreItemInfo.g_nType at
 * its slot. It shows the level, a gold price that turns red when above current gold, and a texture
 * named after the item id. A shared g_csSelectSlot keeps one cell highlighted, and Init refreshes
 * the cell and then auto-selects slot 0.
 */
using System.Runtime.InteropServices;
using System.Globalization;
using UnityEngine;

using CyraLio;


public class CWItemSlot : CyraLio.CWBehaviour
{

  public int m_nSlot;
  public UILabel m_kPrice;

  public UILabel m_kTitle;
  public UITexture m_kTexture;

  public UISprite m_kBkSprite;


  public static CWItemSlot g_csSelectSlot;




  [DllImport("CWExport", EntryPoint = "CBGetGold")]
  private static extern int CBGetGold();

  [DllImport("CWExport", EntryPoint = "CBGetStoreDataByNumber")]
  private static extern void CBGetStoreDataByNumber(int nType, int num, ref CWStruct.STRUCTCCWGItem nData);

  public CWStruct.STRUCTCCWGItem m_kGItem = new CWStruct.STRUCTCCWGItem();


  public void  SelectClick()
  {
      // The previous cell returns to translucent white before this one takes the highlight colour.
      if (g_csSelectSlot != null)
      {
          g_csSelectSlot.m_kBkSprite.color = new Color(1.0F, 1.0F, 1.0F, 0.6F);
      }

      g_csSelectSlot = this;
      g_csSelectSlot.m_kBkSprite.color = new Color(0.0745098F, 0.5882353F, 0.6901961F, 0.6F);
  }

  public void UpdateSlot()
  {

      CBGetStoreDataByNumber(CWStoreItemInfo.g_nType, m_nSlot, ref m_kGItem);
      // With "#,#", a price of 1500 shows as "1,500" and 0 shows as empty text.
      string str = m_kGItem.m_nPrice.ToString("#,#", CultureInfo.InvariantCulture);
      
      string strPre = CWLib.GetEntityName(m_kGItem.m_nTitle);
      
      // The texture name comes from the item id here, whereas CWEquipStoreItem uses the mapping
      // item.
      string strMap = CWLib.GetEntityName(m_kGItem.m_dwId);

      m_kTexture.mainTexture = CWPrefabList.GetPrefabTexture(strMap);

      m_kTitle.text =   "Lv." + m_kGItem.m_nLevel;
      if (m_kGItem.m_nPrice > CWItemSlot.CBGetGold())
      {
          m_kPrice.text ="[ff0000]"+ str;
      }
      else
      {
          m_kPrice.text =str;
      }
   
  }

  protected override void Init()
  {

    this.UpdateSlot();
   m_kBkSprite.color = new Color(1.0F, 1.0F, 1.0F, 0.6F);
    // Slot 0 selects itself, so a fresh list opens with its first cell highlighted.
    if( m_nSlot == 0){
      this.SelectClick();
    }
      base.Init();
  }
}
