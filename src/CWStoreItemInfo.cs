/*
 * Runs the tab bar of the equipment store. Each SelectTypeN sets the shared static g_nType, which
 * CWStoreInven.MakeInven passes to the native library to count that category's items, then swaps
 * tab backgrounds and refreshes the inventory. SelectItem opens the info panel for a chosen item.
 */
using CWStruct;
using CyraLio;
using UnityEngine;

public class CWStoreItemInfo : CWBehaviour
{
    public GameObject m_gInfoUI;
    public CalviVoUI.STORETYPE m_nType = CalviVoUI.STORETYPE.BUY;
    public CWBaseInven m_kInven;
	
    public UIButton[] m_kButton;
    
    /// <summary>
    /// Static so that CWStoreInven.MakeInven can read the active tab; it starts on weapons.
    /// </summary>
    public static int g_nType = (int)STORETYPE.WEAPONS;
    private void UpdateInven()
    {
        for (int i = 0; i < m_kButton.Length; i++)
        {
            // The button at index i counts as active when g_nType equals i, so the array order
            // must match the numeric category values.
            if (g_nType == i)
            {
                Transform tChild = m_kButton[i].transform.Find("Background1");
                if (tChild != null)
                {
                    tChild.gameObject.SetActive(true);
                }
                Transform tChild2 = m_kButton[i].transform.Find("Background2");
                if (tChild2 != null)
                {
                    tChild2.gameObject.SetActive(false);
                }
            }
            else
            {
                Transform tChild = m_kButton[i].transform.Find("Background1");
                if (tChild != null)
                {
                    tChild.gameObject.SetActive(false);
                }
                Transform tChild2 = m_kButton[i].transform.Find("Background2");
                if (tChild2 != null)
                {
                    tChild2.gameObject.SetActive(true);
                }
            }
        }

        // Rebuilds the inventory list for the newly chosen category.
        m_kInven.UpdateData();
    }
    public void SelectType0()
    {
        g_nType = (int)STORETYPE.WEAPONS;
        UpdateInven();
    }
    public void SelectType1()
    {
        g_nType = (int)STORETYPE.EQUIP;
        UpdateInven();
    }
    public void SelectType2()
    {
        g_nType = (int)STORETYPE.MISSION;
        UpdateInven();
    }
    public void SelectType3()
    {
        g_nType = (int)STORETYPE.EXPEND;
        UpdateInven();
    }
    public void SelectType4()
    {
        g_nType = (int)STORETYPE.PET;
        UpdateInven();
    }

    // 정보창.
    public void SelectItem(int nGItmenumber, int nCount)
    {
        m_gInfoUI.SetActive(true);
        CalviVoUI cs = m_gInfoUI.GetComponent<CalviVoUI>();
        if (cs != null)
        {
            cs.SelectGItem(nGItmenumber, nCount, m_kInven);
        }
    }
    protected override void Init()
    {
        CalviVoUI cs = m_gInfoUI.GetComponent<CalviVoUI>();
        // Copies this panel's mode into the static CalviVoUI.m_nType. A buy panel shows the info UI
        // and opens on the weapons tab, and other modes hide it.
        if (cs != null)
            CalviVoUI.m_nType = m_nType;
        if (m_nType == CalviVoUI.STORETYPE.BUY)
        {
            m_gInfoUI.SetActive(true);
            SelectType0();
        }
        else
        {
            m_gInfoUI.SetActive(false);
        }
        base.Init();
    }
}
