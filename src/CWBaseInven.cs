/*
 * Builds and rebuilds one scrollable inventory list. Init captures the parent's local position,
 * registers the list with ShipMainUI unless it is the energy list, and then fills it through the
 * overridable MakeInven. UpdateData rebuilds by having Close destroy every child and then calling
 * MakeInven again. ChangeInven lets only sell and charge lists switch kind, and keeps CalviVoUI's
 * mode in step with the new kind. FindSlot looks up a child slot by item id.
 */
using UnityEngine;
using CyraLio;

public class CWBaseInven : CyraLio.CWBehaviour
{
    public enum STORETYPE
    {
        SHIP,
        STOREEQUIP,
        INVEN,
        EDITINVEN,
        ENERGYINVEN,
        MYSHIP,
        SHIPRANKING,
    };

    /// <summary>
    /// The list kind; ChangeInven refuses to switch the fixed kinds.
    /// </summary>
    public STORETYPE m_nType;

    Vector3 m_vPos;

    protected override void Init()
    {
        m_vPos = this.transform.parent.transform.localPosition;
        // the energy window's own list stays beside ShipMainUI's inventory list, which charging switches
        if (m_nType != STORETYPE.ENERGYINVEN)
            ShipMainUI.SetInven(this);
        MakeInven();
        base.Init();
    }

    protected override void  Close()
    {

        // Unity's Destroy takes effect at the end of the frame, so the child count and indices
        // stay valid during this loop.
        int nsize = transform.childCount;

        for (int i = 0; i < nsize; ++i)
        {

            GameObject go = this.transform.GetChild( i ).gameObject;
            Destroy( go );

        }

        base.Close();
    }

    /// <summary>
    /// Edit, store-equip, ship, my-ship and ranking lists return without change, so only INVEN and
    /// ENERGYINVEN lists switch. For example, an INVEN list asked for ENERGYINVEN scrolls back to
    /// 0, rebuilds, and puts CalviVoUI in CHARGE mode.
    /// </summary>
    public virtual void  ChangeInven( STORETYPE  nType) {
        
        if (m_nType == STORETYPE.EDITINVEN)
        {
            return;
        }

        if (m_nType == STORETYPE.STOREEQUIP || m_nType == STORETYPE.SHIP || m_nType == STORETYPE.MYSHIP || m_nType == STORETYPE.SHIPRANKING)
        {
            return;
        }

        UIScrollBar scrol = GetComponentInParent<UIScrollBar>();
        if (scrol != null)
        {
            scrol.value = 0;
        }

        // The kind is set before rebuilding so that the rebuild sees the new kind.
        m_nType = nType;
        UpdateData();

        if( nType == STORETYPE.INVEN ){
            CalviVoUI.ChangeType( CalviVoUI.STORETYPE.SELL );
        }

        if (nType == STORETYPE.ENERGYINVEN)
        {
            CalviVoUI.ChangeType(CalviVoUI.STORETYPE.CHARGE);
        }
       
    }

    public virtual void UpdateData()
    {
        Close();
        MakeInven();
    }


    /// <summary>
    /// An id of 0 returns null at once; otherwise the first child whose CWEquipStoreItem carries
    /// this id wins, and children without that component are skipped.
    /// </summary>
    public GameObject FindSlot(int nGItemID)
    {
        if (nGItemID == 0) return null;
        for (int i = 0; i < transform.childCount ; ++i)
        { 
            GameObject go =  this.transform.GetChild(i).gameObject;
            CWEquipStoreItem  cs = go.GetComponent<CWEquipStoreItem>();
            if (cs != null)
            {
                if (cs.m_kGItem.m_dwId == nGItemID)
                {
                    return go;
                }
            }

        
        }
        
        return null;
    }

    void SetScrollbar()
    {
        UIScrollBar scrol = gameObject.GetComponentInParent<UIScrollBar>();
        if (scrol)
        {
            scrol.value = 0;
        }
    }

    /// <summary>
    /// The base version only refreshes the enclosing scroll view; subclasses override it to create
    /// their slots.
    /// </summary>
    protected virtual void MakeInven()
    {
        
        UIScrollView  grid = gameObject.GetComponentInParent<UIScrollView>();
        if (grid)
        {
            grid.UpdatePosition();
        }
    }
}
