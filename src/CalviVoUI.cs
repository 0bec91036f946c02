/*
 * Item detail popup for a store that runs in one of three modes: sell, buy or charge. SelectGItem
 * loads an item record from the native CWExport library into m_kGItem and calls Display, which
 * fills the shared labels and then picks one of five info panels by item type. The +/- buttons
 * change a quantity for each mode, and a timer that Run plays repeats the change while the button
 * is held. The action buttons then call native sell, buy or energy functions once per unit and
 * adjust the local count. The static m_nType, set through ChangeType, decides which button group
 * Init shows and which price is read.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using UnityEngine;


public class CalviVoUI : CWPopupBehaviour
{
    /// <summary>
    /// Mode of the popup: Init shows the matching button group, and GItemInfo_Base reads the buy
    /// price only in BUY and the sell price otherwise.
    /// </summary>
    public enum STORETYPE
    {
        SELL = 0,
        BUY = 1,
        CHARGE = 2,
    }

    /// <summary>
    /// Next free slot in m_BuyLists and m_BuyListText. Init resets it to 0 and the buy handlers
    /// keep it at or below the last index, so once the list is full each new purchase rewrites the
    /// last slot.
    /// </summary>
    private int m_nBuyListIndex = 0;
    public UITexture[] m_BuyLists;
    public UILabel[] m_BuyListText;

    /// <summary>
    /// Item number passed to the native calls; it is set through SelectGItem before any action
    /// runs.
    /// </summary>
    public int m_nGItemnumber = 0;
    /// <summary>
    /// Quantity of the item shown in m_kCount. SelectGItem sets it from the caller, and each buy,
    /// sell or charge then adjusts it locally instead of reading it again.
    /// </summary>
    private int m_nCount = 0;

    public CWEnchant m_kEnchant;
    public GameObject m_gEnchantbtt;

    public UILabel m_kTitle;
    public UITexture m_kTexture;

    public UILabel m_kCount;
    public UILabel m_kChgInfo;
    public UILabel m_kSellInfo;
    public UILabel m_kBuyInfo;
    public UILabel m_kPrice;
    public UILabel m_kCashPrice;

    public GameObject[] m_InfoUI;

    public GameObject m_gCharge;
    public GameObject m_gBuy;
    public GameObject m_gSell;

    /// <summary>
    /// Inventory view refreshed after a charge or sale; the sell paths skip the refresh when it is
    /// null.
    /// </summary>
    private CWBaseInven m_kInven;
    /// <summary>
    /// One shared hold-to-repeat timer. A *_Down handler replaces it, the matching *_UP handler
    /// clears it, and Run plays it while it is set, so only the most recently pressed button
    /// repeats.
    /// </summary>
    private CWTimerEvent m_kTimerEvent;

    /// <summary>
    /// Item record filled by CBGetGItem; all prices, types and labels are read from this copy.
    /// </summary>
    private CWStruct.STRUCTCCWGItem m_kGItem;

    /// <summary>
    /// Quantities chosen with the +/- buttons for charge, sell and buy. SelectGItem zeroes all
    /// three, and each action zeroes its own after it runs.
    /// </summary>
    private int m_nChgCount = 0;
    private int m_nSellCount = 0;
    private int m_nBuyCount = 0;

    public UILabel m_kInfoText;

    public UILabel m_kHP;
    public UILabel m_kLevel;

    public UILabel m_kAttack;
    public UILabel m_kRange;
    public UILabel m_kCooltime;
    public UILabel m_kUseEnergy;

    public UILabel m_kGetEnergy;

    /// <summary>
    /// Static so ChangeType can set the mode before this popup has run Awake; every instance shares
    /// it.
    /// </summary>
    public static STORETYPE m_nType = 0;

	public GameObject m_gFreshItem;

    public UIButton m_kBuyButton;

    /// <summary>
    /// The int-returning checks here (CBIsGItemType, CBPossibleGetItem, CBIsBuy) are compared with
    /// 0 or 1 by the callers below.
    /// </summary>
    [DllImport("CWExport")]
    private static extern int CBIsGItemType(int nGnumber, int nType);

    [DllImport("CWExport")]
    private static extern int CBPossibleGetItem(int nGItemNumber, int nCount);

    [DllImport("CWExport")]
    private static extern int CBGetLevel();

    [DllImport("CWExport")]
    private static extern int CBGetGold();

    [DllImport("CWExport")]
    private static extern int CBEnergyAddBlock(int nEntity, int nGItemNumber);

    [DllImport("CWExport")]
    private static extern void CBGoldAddBlockbySell(int nEntity, int nGItemNumber);

    [DllImport("CWExport")]
    private static extern void CBBuyGItem_Cash(int nEntity,int nGItemNumber);

    [DllImport("CWExport")]
    private static extern void CBBuyGItem(int nEntity, int nGItemNumber);

    [DllImport("CWExport")]
    private static extern void CBGetGItem(int number, ref CWStruct.STRUCTCCWGItem gItem);

    [DllImport("CWExport")]
    private static extern int CBIsBuy(int nGItemNumber);

    [DllImport("CWExport")]
    private static extern void CBGetWeaponData(int nID, ref CWStruct.STRUCTCCWWeapon kData);

    [DllImport("CWExport")]
    private static extern int CBGetNowEnergy(int nEntity);

    [DllImport("CWExport")]
    private static extern int CBGetMaxEnergy(int nEntity);

    /// <summary>
    /// Set in Awake to the latest instance, so the static ChangeType can run Init again on the live
    /// popup.
    /// </summary>
    static CalviVoUI m_kThis = null;
    void Awake()
    {
        m_kThis = this;
    }

    public void OnCloseWindow()
    {
        this.gameObject.SetActive(false);
        ShipMainUI.ShowWait_NoMove_Static();
    }

    /// <summary>
    /// Stores the mode and, when a popup instance exists, runs Init again so its button groups
    /// match. Without an instance the mode is only kept for the next Init.
    /// </summary>
    public static void ChangeType(STORETYPE Type)
    {
        m_nType = Type;
        if (m_kThis != null)
        {
            m_kThis.Init();
        }
    }
    
    /// <summary>
    /// Fills the price, cash price, HP and description labels shared by every item type. The
    /// type-specific GItemInfo_ method runs after this one and may overwrite m_kInfoText.
    /// </summary>
    private void GItemInfo_Base(bool hpflag)
    {
        int nPrice = m_kGItem.m_nPrice_sell;
        if (m_nType == STORETYPE.BUY)
        {
            nPrice = m_kGItem.m_nPrice;
        }

		// 가격이 0이면 구매버튼 비활성화
		string szPriceText = "";
		// A price of 0 or less disables the buy button and shows '-'. With a positive price the
		// Disabled state is cleared before Normal is set, so the button becomes usable again after
		// an earlier item had disabled it.
		if (nPrice > 0)
		{
			// Invariant culture with '#,#' gives comma grouping, e.g. 1234567 becomes '1,234,567'.
			szPriceText = nPrice.ToString("#,#", CultureInfo.InvariantCulture);
			m_kBuyButton.enabled = true;
			m_kBuyButton.SetState(UIButtonColor.State.Disabled, false);
			m_kBuyButton.SetState(UIButtonColor.State.Normal, true);
		}
		else
		{
			m_kBuyButton.enabled = false;
			m_kBuyButton.SetState(UIButtonColor.State.Disabled, true);
			szPriceText = "-";
		}
        m_kPrice.text = szPriceText;

		int nCashPrice = m_kGItem.m_nCash;
        // With '#,#' a cash price of 0 formats to an empty string, so the label is blank rather
        // than '0'.
        m_kCashPrice.text = nCashPrice.ToString("#,#", CultureInfo.InvariantCulture);
		if (m_nType == STORETYPE.BUY)
		{
			//구매 불가능 하면
			if (CBIsBuy(m_nGItemnumber) == 0)
			{
				// The [ff0000] prefix is NGUI colour markup that shows the price in red while
				// still showing the amount.
				m_kPrice.text = "[ff0000]" + szPriceText;
			}
			
			m_kCashPrice.gameObject.SetActive(true);
		}
		// BUY shows the cash price and SELL hides it; CHARGE leaves the label as it was.
		if (m_nType == STORETYPE.SELL)
		{
			m_kCashPrice.gameObject.SetActive(false);
		}        

        // Display passes true only for the energy and block types, so every other item hides the
        // HP label.
        if (hpflag)
        {
            m_kHP.text=m_kGItem.m_nHp.ToString();
            m_kHP.gameObject.SetActive(true);
        }
        else
        {
            m_kHP.gameObject.SetActive(false);
        }

        // Cleared first so that a type with no case below shows no text left over from the
        // previous item.
        m_kInfoText.text = string.Empty;

        // Maps the item type to a localization key; GItemInfo_Weapon and GItemInfo_Dungeon replace
        // this text afterwards.
        switch (m_kGItem.m_nType)
        {
            case 1 :
                m_kInfoText.text = CWLocalization.GetString("This blocks to create the mothership");
                break;
            case 10 :
                m_kInfoText.text = CWLocalization.GetString("This block is Energy can be obtained");
                break;
            case 6 :
                m_kInfoText.text = CWLocalization.GetString("This block is weapon");
                break;
            case 2 :
                m_kInfoText.text = CWLocalization.GetString("It increases the number of blocks");
                break;
            case 18                :
                m_kInfoText.text = CWLocalization.GetString("Engine2Help");
                break;
            case 19                :
                m_kInfoText.text = CWLocalization.GetString("Engine3Help");
                break;
            case 11                :
                m_kInfoText.text = CWLocalization.GetString("ExEnginehelp");
                break;
            case 4             :
                m_kInfoText.text = CWLocalization.GetString("ExPickblockhelp");
                break;
            case 12            :
                m_kInfoText.text = CWLocalization.GetString("Ex2Pickblockhelp");
                break;
            case 3 :
                m_kInfoText.text = CWLocalization.GetString("Temporary Inventory");
                break;
            case 0 :
                m_kInfoText.text = CWLocalization.GetString("StopbusterHelp");
                break;
            case 8    :
                m_kInfoText.text = CWLocalization.GetString("Speed up");
                break;
            case 9  :
                m_kInfoText.text = CWLocalization.GetString("Turbo speed");
                break;
            case 7  :
                m_kInfoText.text = CWLocalization.GetString("Auto play");
                break;
            case 14  :
                m_kInfoText.text = CWLocalization.GetString("DEFENCEBLOCK");
                break;
            case 13    :
                m_kInfoText.text = CWLocalization.GetString("DUNGEONCOST");
                break;
            case 15    :
                m_kInfoText.text = CWLocalization.GetString("BOMBBLOCKHELP");
                break;
            case 16:           
                m_kInfoText.text = CWLocalization.GetString("HAIGOLINFO");
			break;
            case 17:
                m_kInfoText.text = CWLocalization.GetString("COMPASSINFO");
                break;
        } 
    }
    
    private void GItemInfo_Energy()
    {
        // Each of the five GItemInfo_ panel methods turns on exactly one of m_InfoUI[0..4] and
        // turns off the rest, so m_InfoUI needs at least five entries. This one also shows the
        // energy value.
        m_InfoUI[0].SetActive(true);
        m_InfoUI[1].SetActive(false);
        m_InfoUI[2].SetActive(false);
        m_InfoUI[3].SetActive(false);
        m_InfoUI[4].SetActive(false);

        m_kGetEnergy.text = m_kGItem.m_nEnergy.ToString();
    }
    
    private void GItemInfo_Block()
    {
        m_InfoUI[0].SetActive(false);
        m_InfoUI[1].SetActive(true);
        m_InfoUI[2].SetActive(false);
        m_InfoUI[3].SetActive(false);
        m_InfoUI[4].SetActive(false);
    }
    
    private void GItemInfo_Weapon()
    {
        m_InfoUI[0].SetActive(false);
        m_InfoUI[1].SetActive(false);
        m_InfoUI[2].SetActive(true);
        m_InfoUI[3].SetActive(false);
        m_InfoUI[4].SetActive(false);

        // Only these item numbers get the enchant button, and only in SELL mode. Display hid the
        // button just before, so every other case leaves it hidden.
        if (m_kGItem.m_nNumber == 13 || m_kGItem.m_nNumber == 15 || m_kGItem.m_nNumber == 17 ||
            m_kGItem.m_nNumber == 101 || m_kGItem.m_nNumber == 102 || m_kGItem.m_nNumber == 103)
        {
            if (m_nType == STORETYPE.SELL)    	//창고에서만!
                m_gEnchantbtt.SetActive(true);
        }
        //해당 공격력
        CWStruct.STRUCTCCWWeapon weaponinfo = new CWStruct.STRUCTCCWWeapon();
        // Stats are looked up by the item's m_nWeapon id, not by the item number.
        CBGetWeaponData(m_kGItem.m_nWeapon, ref weaponinfo);
        string stringCache = CWLocalization.GetString("attack");
        m_kAttack.text = string.Format("{0} {1}", stringCache, weaponinfo.m_nDamage);

        //먼저 사거리
        int nRange = weaponinfo.m_nColrange;
        stringCache = CWLocalization.GetString("range");
        m_kRange.text = string.Format("{0} {1}", stringCache, nRange);

        //재사용시간
        stringCache = CWLocalization.GetString("cooltime");
        m_kCooltime.text = string.Format("{0} {1}", stringCache, weaponinfo.m_fCooltime);

        //필요 에너지
        stringCache = CWLocalization.GetString("energy");
        m_kUseEnergy.text = string.Format("{0} {1}", stringCache, weaponinfo.m_nUseenergy);

        //필요 레벨
        int nLevel = CBGetLevel();
        // The required level is shown in red when it is higher than the player's level from
        // CBGetLevel, e.g. level 12 required while the player is level 9.
        if (m_kGItem.m_nLevel > nLevel)
        {
            m_kLevel.text = "[ff0000]" + m_kGItem.m_nLevel;
        }
        else
        {
            m_kLevel.text = m_kGItem.m_nLevel.ToString();
        }

        // Replaces the description set in GItemInfo_Base with one of two weapon texts, chosen by
        // weapon kind.
        if (weaponinfo.m_nType == (int)CWStruct.WEAPON_TYPE.WEAPON1)  //normal
        {
            m_kInfoText.text = CWLocalization.GetString("This block is weapon-1");
        }
        else
        {
            m_kInfoText.text = CWLocalization.GetString("This block is weapon-2");
        }
    }
    
    private void GItemInfo_Etc()
    {
        m_InfoUI[0].SetActive(false);
        m_InfoUI[1].SetActive(false);
        m_InfoUI[2].SetActive(false);
        m_InfoUI[3].SetActive(true);
        m_InfoUI[4].SetActive(false);
    }

    private void GItemInfo_Dungeon(bool bflag)
    {
        m_InfoUI[0].SetActive(false);
        m_InfoUI[1].SetActive(false);
        m_InfoUI[2].SetActive(false);
        m_InfoUI[3].SetActive(false);
        m_InfoUI[4].SetActive(true);

        // bflag picks the key: Display passes true for type 16 and false for type 13.
        string stringCache = "dungeondinfo";
        if (bflag)
        {
            stringCache = "HaigolDungeon";
        }

        m_kInfoText.text = CWLocalization.GetString(stringCache);
    }
    
    /// <summary>
    /// Rebuilds the whole popup from m_kGItem. It sets the title and icon by entity name, then runs
    /// GItemInfo_Base and one panel method chosen by type: 10 energy, 1 block, 6 weapon, 13 and 16
    /// dungeon, and any other type the generic panel. Last it sets the fresh-item marker and the
    /// buy texts.
    /// </summary>
    private void Display()
    {
        m_kCount.text = m_nCount.ToString();
        m_kTitle.text = CyraLio.CWLib.GetEntityName(m_kGItem.m_nTitle);
        string stringCache = CyraLio.CWLib.GetEntityName(m_kGItem.m_nMappingitem);

        m_kTexture.mainTexture = CWPrefabList.GetPrefabTexture(stringCache);

        // Hidden before the type branch, so that only GItemInfo_Weapon can turn it back on.
        m_gEnchantbtt.SetActive(false);

        //에너지
        if (m_kGItem.m_nType == 10)
        {
            GItemInfo_Base(true);
            GItemInfo_Energy();
        }
        else if (m_kGItem.m_nType == 1)
        {
            GItemInfo_Base(true);
            GItemInfo_Block();
        }
        else if (m_kGItem.m_nType == 6)
        {
            GItemInfo_Base(false);
            GItemInfo_Weapon();
        }
        else if (m_kGItem.m_nType == 13)
        {
            GItemInfo_Base(false);
            GItemInfo_Dungeon(false);
        }
        else  if (m_kGItem.m_nType == 16)
        {
            GItemInfo_Base(false);
            GItemInfo_Dungeon(true);
        }
        else
        {
            GItemInfo_Base(false);
            GItemInfo_Etc();
        }

        // The fresh-item marker follows CWStoreItemInfo.g_nType only in BUY mode; in other modes
        // it stays as Init left it, hidden.
        if(m_nType == STORETYPE.BUY)
        {
            if( CWStoreItemInfo.g_nType == 4)
            {
                m_gFreshItem.SetActive(true);
            }
            else
            {
                m_gFreshItem.SetActive(false);
            }
        }

        // With the buy count zeroed by SelectGItem, this refreshes m_kCount and clears m_kBuyInfo.
        UpdateBuyText();
    }

    /// <summary>
    /// Entry point for showing an item. It stores the number, count and inventory, loads the
    /// record, clears every chosen quantity and info text, and then calls Display. The action
    /// buttons rely on this having run.
    /// </summary>
    public void SelectGItem(int nGItmenumber, int nCount, CWBaseInven kInven)
    {
        m_nGItemnumber = nGItmenumber;
        m_nCount = nCount;
        m_kInven = kInven;

        CBGetGItem(m_nGItemnumber, ref m_kGItem);

        m_nBuyCount = 0;
        m_nSellCount = 0;
        m_nChgCount = 0;

        m_kChgInfo.text = string.Empty;
        m_kSellInfo.text = string.Empty;
        m_kBuyInfo.text = string.Empty;

        Display();
    }

    /// <summary>
    /// Spends the item on the ship's energy. It returns at once when energy is already full;
    /// otherwise it calls CBEnergyAddBlock once per held unit until a call returns a positive
    /// value, then closes the popup.
    /// </summary>
    public void ChangeAll()
    {
        int nNow = CBGetNowEnergy(CWGame.m_ShipManager.m_nShipNumber);
        int nMax = CBGetMaxEnergy(CWGame.m_ShipManager.m_nShipNumber);
        if (nNow == nMax)
        {
            return;
        }

        int nCheck = 0;
        for (nCheck = 0; nCheck < m_nCount; ++nCheck)
        {
            if(CBEnergyAddBlock(CWGame.m_ShipManager.m_nShipNumber, m_nGItemnumber) > 0)
            {
                break;
            }
        }

        m_nChgCount = 0;

        // Only the iterations before the positive return are subtracted. With 5 held and the third
        // call (nCheck 2) returning positive, m_nCount becomes 3; if no call returns positive, all
        // 5 are removed.
        m_nCount = m_nCount - nCheck;

        UpdateChgText();
        m_kInven.UpdateData();

        this.gameObject.SetActive(false);

        CWAchievement.UpdateQuest(CWAchievement.TYPE.CHARGE_ENERGY);
    }

    /// <summary>
    /// Charges only the chosen quantity. It does nothing when nothing is chosen or energy is full,
    /// and unlike ChangeAll it keeps the popup open.
    /// </summary>
    public void ChargeClick()
    {
        if (m_nChgCount == 0)
        {
            return;
        }

        int nNow = CBGetNowEnergy(CWGame.m_ShipManager.m_nShipNumber);
        int nMax = CBGetMaxEnergy(CWGame.m_ShipManager.m_nShipNumber);
        if (nNow == nMax)
        {
            return;
        }
	
        int nCheck = 0;
        // m_nCount drops before each call, including the one that returns positive, while
        // m_nChgCount drops only by completed iterations. Choosing 3 with the second call positive
        // lowers m_nCount by 2 and leaves m_nChgCount at 2.
        for (nCheck = 0; nCheck < m_nChgCount; ++nCheck)
        {
            m_nCount--;
            if(CBEnergyAddBlock(CWGame.m_ShipManager.m_nShipNumber, m_nGItemnumber) > 0)
            {
                break;
            }
        }

        m_nChgCount -= nCheck;
        UpdateChgText();

        m_kInven.UpdateData();

		CWAchievement.UpdateQuest(CWAchievement.TYPE.CHARGE_ENERGY);
    }

    /// <summary>
    /// Sells every held unit for gold and closes the popup.
    /// </summary>
    public void SellAll()
    {
        // At player level 5 or below, an item that CBIsGItemType matches to any of types 3, 2, 8,
        // 9 or 6 is refused with a message, and nothing is sold.
        if (CWGame.GetLevel() <= 5)
        {
            if (CBIsGItemType(m_nGItemnumber, 3) == 1
                || CBIsGItemType(m_nGItemnumber, 2) == 1
                || CBIsGItemType(m_nGItemnumber, 8) == 1
				|| CBIsGItemType(m_nGItemnumber, 9) == 1
				|| CBIsGItemType(m_nGItemnumber, 6) == 1
			)
            {
                CWPopupManager.GetInstance.MessageBox("chobodontsell");
                return;
            }
        }
        // The count is copied so the loop runs exactly as many times as there were units when the
        // call began.
        int nCount = m_nCount;
        for (int nCheck = 0; nCheck < nCount; ++nCheck)
        {
            CBGoldAddBlockbySell(CWGame.m_ShipManager.m_nShipNumber, m_nGItemnumber);
        }

        m_nCount = 0;
        m_nSellCount = 0;
        UpdateSellText();
        //ShipInven의 Update Data를 호출해 섞여있는거 채워주기.
        if (m_kInven != null)
        {
            m_kInven.UpdateData();
        }
        
        this.gameObject.SetActive(false);

        if (m_nGItemnumber == 38)
        {
            CWAchievement.UpdateQuest(CWAchievement.TYPE.BUY_GOLD);
        }
    }

    /// <summary>
    /// Sells the chosen quantity, or one unit when none is chosen; it does nothing when no units
    /// are held.
    /// </summary>
    public void SellClick()
    {
        if (m_nCount == 0)
        {
            return;
        }

        if (m_nSellCount == 0)
        {
            m_nSellCount = 1;
        }
        
        for (int nCheck = 0; nCheck < m_nSellCount; ++nCheck)
        {
            CBGoldAddBlockbySell(CWGame.m_ShipManager.m_nShipNumber, m_nGItemnumber);
            m_nCount--;
            if (m_nCount <= 0)
            {
                m_nCount = 0;
            }
        }

        if (m_nGItemnumber == 38)
        {
            CWAchievement.UpdateQuest(CWAchievement.TYPE.BUY_GOLD);
        }

        m_nSellCount = 0;
        UpdateSellText();

        //ShipInven의 Update Data를 호출해 섞여있는거 채워주기.
        if (m_kInven != null)
        {
            m_kInven.UpdateData();
        }
    }

    /// <summary>
    /// Buys with cash. It checks, in order, the unbuyable flag, inventory room through
    /// CBPossibleGetItem, the player's level and the cash balance, and returns with a message when
    /// any of the last three fails. On success it logs the spend, grants one unit per call, records
    /// the purchase in the buy list and updates quests.
    /// </summary>
    public void BuyCashClick()
    {
        // With nothing chosen a click buys one unit. This default is set before the checks, so it
        // stays in place if a check fails.
        if (m_nBuyCount == 0)
        {
            m_nBuyCount = 1;
        }

        if (m_kGItem.m_nDontbuy == 1) //살수없는 아이템
        {
            return;
        }

        //구매가능한지 체크
        if (CBPossibleGetItem(m_kGItem.m_nNumber, m_nBuyCount) == 0)
        {
            ShipMainUI.MessageBox("Inven Error");
            return;
        }

        int nLevel = CBGetLevel();
        if (m_kGItem.m_nLevel > nLevel)
        {
            ShipMainUI.MessageBox("level is not enough!");
            return;
        }

        //캐시 체크
        int nMoney = m_nBuyCount * m_kGItem.m_nCash;
        if (CWGame.GetCash() < nMoney)
        {
            ShipMainUI.MessageBox("Money is not enough!");
            return;
        }

        //구입
        CWGame.BuyCashLog(m_kGItem.m_dwId, -nMoney);
        for (int nCheck = 0; nCheck < m_nBuyCount; ++nCheck)
        {
            CBBuyGItem_Cash(CWGame.m_ShipManager.m_nShipNumber, m_nGItemnumber);
            m_nCount++;
        }

        //구입목록에 추가
        m_BuyLists[m_nBuyListIndex].gameObject.SetActive(true);
        m_BuyLists[m_nBuyListIndex].mainTexture = m_kTexture.mainTexture;
        m_BuyListText[m_nBuyListIndex].text = m_nBuyCount.ToString();
        m_nBuyListIndex++;

        // Clamped to the last slot: with 4 slots, the fifth and every later purchase reuse slot 3.
        if (m_nBuyListIndex >= m_BuyLists.Length)
        {
            m_nBuyListIndex = m_BuyLists.Length - 1;
        }
        m_nBuyCount = 0;
        UpdateBuyText();

        // The message is built from the title here and shown after the quest updates.
        string stringCache = string.Format("{0}/BuyItem", m_kTitle.text);

        if (m_nGItemnumber == 14 || m_nGItemnumber == 12)
        {
            CWAchievement.UpdateQuest(CWAchievement.TYPE.BUY_BLOCKWEAPON);
        }
        if (m_nGItemnumber == 4 ||
            m_nGItemnumber == 5 ||
            m_nGItemnumber == 6 ||
            m_nGItemnumber == 7 ||
            m_nGItemnumber == 8 ||
            m_nGItemnumber == 9 ||
            m_nGItemnumber == 10 ||
            m_nGItemnumber == 11)
        {
            CWAchievement.UpdateQuest(CWAchievement.TYPE.BUY_IRON);
        }
        if (m_nGItemnumber == 14 || m_nGItemnumber == 12)
        {
            CWAchievement.UpdateQuest(CWAchievement.TYPE.BUY_BLOCKWEAPON);
        }

        CWGame.MessageText(stringCache, Color.yellow);

    }

    /// <summary>
    /// Gold purchase with the same order of checks as BuyCashClick, plus an early return when the
    /// gold price is zero. Its message appears right after the units are granted, before the buy
    /// list updates.
    /// </summary>
    public void BuyClick()
    {
        if (m_kGItem.m_nPrice == 0)
        {
            return;
        }

        if (m_nBuyCount == 0)
        {
            m_nBuyCount = 1;
        }

        if (m_kGItem.m_nDontbuy == 1) //살수없는 아이템
        {
            return;
        }

        //구매가능한지 체크
        if (CBPossibleGetItem(m_kGItem.m_nNumber, m_nBuyCount) == 0)
        {
            ShipMainUI.MessageBox("Inven Error");
            return;
        }

        //레벨 체크
        int nLevel = CBGetLevel();
        if (m_kGItem.m_nLevel > nLevel)
        {
            ShipMainUI.MessageBox("level is not enough!");
            return;
        }

        //골드 체크
        int nMoney = m_nBuyCount * m_kGItem.m_nPrice;
        if (CBGetGold() < nMoney)
        {
            ShipMainUI.MessageBox("Money is not enough!");
            return;
        }

        //구입
        for (int nCheck = 0; nCheck < m_nBuyCount; ++nCheck)
        {
            CBBuyGItem(CWGame.m_ShipManager.m_nShipNumber, m_nGItemnumber);
            m_nCount++;
        }
        {
            string stringCache = string.Format("{0}/BuyItem", m_kTitle.text);
            CWGame.MessageText(stringCache, Color.yellow);
        }
        //구입목록에 추가
        m_BuyLists[m_nBuyListIndex].gameObject.SetActive(true);
        m_BuyLists[m_nBuyListIndex].mainTexture = m_kTexture.mainTexture;
        m_BuyListText[m_nBuyListIndex].text = m_nBuyCount.ToString();
        m_nBuyListIndex++;

        if (m_nBuyListIndex >= m_BuyLists.Length)
        {
            m_nBuyListIndex = m_BuyLists.Length - 1;
        }

        m_nBuyCount = 0;
        UpdateBuyText();

        if (m_nGItemnumber == 4 ||
            m_nGItemnumber == 5 ||
            m_nGItemnumber == 6 ||
            m_nGItemnumber == 7 ||
            m_nGItemnumber == 8 ||
            m_nGItemnumber == 9 ||
            m_nGItemnumber == 10 ||
            m_nGItemnumber == 11)
        {
            CWAchievement.UpdateQuest(CWAchievement.TYPE.BUY_IRON);
        }
        if (m_nGItemnumber == 14 || m_nGItemnumber == 12)
        {
            CWAchievement.UpdateQuest(CWAchievement.TYPE.BUY_BLOCKWEAPON);
        }
    }

    /// <summary>
    /// Shows the remaining count and, when a charge amount is chosen, '$ amount/total' priced with
    /// m_nPrice, e.g. 2 chosen at 300 gives '$ 2/600'.
    /// </summary>
    private void UpdateChgText()
    {
        m_kCount.text = m_nCount.ToString();

        if (m_nChgCount == 0)
        {
            m_kChgInfo.text = string.Empty;
            return;
        }
        int nValue = m_nChgCount * m_kGItem.m_nPrice;
        m_kChgInfo.text = "$ " + m_nChgCount.ToString() + "/" + nValue.ToString("#,#", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Works like UpdateChgText but for selling, using the sell price and spaced slashes: 3 at 120
    /// gives '$ 3 / 360'.
    /// </summary>
    private void UpdateSellText()
    {
        m_kCount.text = m_nCount.ToString();

        if (m_nSellCount == 0)
        {
            m_kSellInfo.text = string.Empty;
            return;
        }
        int nValue = m_nSellCount * m_kGItem.m_nPrice_sell;
        m_kSellInfo.text = "$ " + m_nSellCount.ToString() + " / " + nValue.ToString("#,#", CultureInfo.InvariantCulture);
    }
    /// <summary>
    /// For buying it also overwrites m_kPrice and m_kCashPrice with the totals, e.g. 3 units at 100
    /// gold and 5 cash show 300 and 15. With nothing chosen, those two labels keep their last
    /// values.
    /// </summary>
    private void UpdateBuyText()
    {
        m_kCount.text = m_nCount.ToString();

        if (m_nBuyCount == 0)
        {
            m_kBuyInfo.text = string.Empty;
            return;
        }
        int nValue = m_nBuyCount * m_kGItem.m_nPrice;
        int nValue2 = m_nBuyCount * m_kGItem.m_nCash;
        m_kBuyInfo.text = "$ " + m_nBuyCount.ToString() + "/" + nValue.ToString("#,#", CultureInfo.InvariantCulture);
        m_kPrice.text = nValue.ToString("#,#", CultureInfo.InvariantCulture);
        m_kCashPrice.text = nValue2.ToString("#,#", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Step callbacks for the hold timer; each one returns true in every case. Increments stop at
    /// the held count, so m_nChgCount never goes above m_nCount.
    /// </summary>
    private bool ChgPlus()
    {
        if (m_nChgCount + 1 > m_nCount)
        {
            return true;
        }

        m_nChgCount++;
        UpdateChgText();

        return true;
    }

    /// <summary>
    /// Decrements stop at 0, and the label is refreshed even when nothing changed.
    /// </summary>
    private bool ChgMinus()
    {
        m_nChgCount--;
        if (m_nChgCount <= 0)
        {
            m_nChgCount = 0;
        }

        UpdateChgText();

        return true;
    }

    private bool SelPlus()
    {
        if (m_nSellCount + 1 > m_nCount)
        {
            return true;
        }

        m_nSellCount++;
        UpdateSellText();

        return true;
    }

    private bool SelMinus()
    {
        m_nSellCount--;
        if (m_nSellCount <= 0)
        {
            m_nSellCount = 0;
        }

        UpdateSellText();

        return true;
    }

    /// <summary>
    /// Unlike the sell and charge steps this one has no upper bound; BuyClick and BuyCashClick
    /// check inventory room and money for the total.
    /// </summary>
    private bool BuyPlus()
    {
        m_nBuyCount++;
        UpdateBuyText();

        return true;
    }

    private bool BuyMinus()
    {
        m_nBuyCount--;
        if (m_nBuyCount <= 0)
        {
            m_nBuyCount = 0;
        }

        UpdateBuyText();

        return true;
    }

    public void ChgPlus_UP()
    {
        m_kTimerEvent = null;
    }

    /// <summary>
    /// Pressing starts a new timer for this step with 0.2, replacing any other running one. The
    /// matching _UP handler sets the field to null, so Run stops playing it.
    /// </summary>
    public void ChgPlus_Down()
    {
        m_kTimerEvent = new CWTimerEvent();
        m_kTimerEvent.RegTimer(ChgPlus, 0.2f);
    }

    public void ChgMinus_UP()
    {
        m_kTimerEvent = null;
    }

    public void ChgMinus_Down()
    {
        m_kTimerEvent = new CWTimerEvent();
        m_kTimerEvent.RegTimer(ChgMinus, 0.2f);
    }

    public void SellPlus_UP()
    {
        m_kTimerEvent = null;
    }

    public void SellPlus_Down()
    {
        m_kTimerEvent = new CWTimerEvent();
        m_kTimerEvent.RegTimer(SelPlus, 0.2f);
    }

    public void SellMinus_UP()
    {
        m_kTimerEvent = null;
    }

    public void SellMinus_Down()
    {
        m_kTimerEvent = new CWTimerEvent();
        m_kTimerEvent.RegTimer(SelMinus, 0.2f);
    }

    public void BuyPlus_UP()
    {
        m_kTimerEvent = null;
    }

    public void BuyPlus_Down()
    {
        m_kTimerEvent = new CWTimerEvent();
        m_kTimerEvent.RegTimer(BuyPlus, 0.2f);
    }

    public void BuyMinus_UP()
    {
        m_kTimerEvent = null;
    }

    public void BuyMinus_Down()
    {
        m_kTimerEvent = new CWTimerEvent();
        m_kTimerEvent.RegTimer(BuyMinus, 0.2f);
    }

    protected override void Close()
    {
        base.Close();
    }

    /// <summary>
    /// Resets for the current mode. It hides the fresh-item marker and every buy-list slot,
    /// restarts the slot index, shows only the button group for m_nType and hides the count in BUY
    /// mode, then runs the base Init.
    /// </summary>
    protected override void Init()
    {
		m_gFreshItem.SetActive(false);
        m_nBuyListIndex = 0;
        foreach (UITexture k in m_BuyLists)
        {
            k.gameObject.SetActive(false);
        }
        if (m_nType == STORETYPE.SELL)
        {
            m_gBuy.SetActive(false);
            m_gCharge.SetActive(false);
            m_gSell.SetActive(true);
            m_kCount.gameObject.SetActive(true);
        }
        else if (m_nType == STORETYPE.BUY)
        {
            m_gBuy.SetActive(true);
            m_gSell.SetActive(false);
            m_gCharge.SetActive(false);
            m_kCount.gameObject.SetActive(false);
        }
        else if (m_nType == STORETYPE.CHARGE)
        {
            m_gCharge.SetActive(true);
            m_gSell.SetActive(false);
            m_gBuy.SetActive(false);
            m_kCount.gameObject.SetActive(true);
        }

        base.Init();
    }

    public override bool OnceRun()
    {
        return base.OnceRun();
    }

    public override void Run()
    {
        // Plays the hold-to-repeat step on each Run while a +/- button is held, before the base
        // Run.
        if (m_kTimerEvent != null)
        {
            m_kTimerEvent.Play();
        }

        base.Run();
    }

    /// <summary>
    /// Passes the item number to the enchant window, opens it and hides this popup.
    /// </summary>
    public void OnEnchant()
    {
        m_kEnchant.m_nGItemnumber = m_kGItem.m_nNumber;
        m_kEnchant.gameObject.SetActive(true);
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Sets the dungeon kind from the item type, 13 to 1 and 16 to 2, and leaves it unchanged for
    /// other types. It then hides this popup and opens the dungeon popup.
    /// </summary>
    public void OnInDungeon()
    {
        if (m_kGItem.m_nType == 13)
        {
            GameValues.g_nDungeonType = 1;
        }
        else if (m_kGItem.m_nType == 16)
        {
            GameValues.g_nDungeonType = 2;
        }

        this.gameObject.SetActive(false);
        ShipMainUI.StaticShowDungeonPopup(true);
    }
}
