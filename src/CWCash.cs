/*
 * Shows the prices of five purchase packs in won, yen or dollars depending on the CWLocalization
 * language, then forwards each pack's button to the matching CashManager purchase call. Label
 * index 0 to 4 lines up with Buy_1 to Buy_5.
 */
using UnityEngine;
using CWCom;
using CommonDefine;
using CyraLio;

public class CWCash : CWPopupBehaviour {

	/// <summary>
	/// Needs at least five labels; Init writes indexes 0 to 4 and throws if fewer are assigned.
	/// </summary>
	public UILabel[] m_kMoneyList;

    protected override void Init()
    {
        if (CWLocalization.m_nLanguage == SystemLanguage.Korean)
        {
            m_kMoneyList[0].text = "1,100원";
            m_kMoneyList[1].text = "5,500원";
            m_kMoneyList[2].text = "11,000원";
            m_kMoneyList[3].text = "22,000원";
            m_kMoneyList[4].text = "55,000원";
        }
        else if (CWLocalization.m_nLanguage == SystemLanguage.Japanese)
        {
            m_kMoneyList[0].text = "￥110";
            m_kMoneyList[1].text = "￥540";
            m_kMoneyList[2].text = "￥1,080";
            m_kMoneyList[3].text = "￥2,140";
            m_kMoneyList[4].text = "￥5,400";
        }
        else
        {
            m_kMoneyList[0].text = "$1";
            m_kMoneyList[1].text = "$5";
            m_kMoneyList[2].text = "$10";
            m_kMoneyList[3].text = "$19";
            m_kMoneyList[4].text = "$49";
        }
		// Labels are filled before the base popup setup runs.
		base.Init ();
	}

	public void Buy_1()
	{
        CashManager.Instance.Buy1100();
	}

	public void Buy_2()
	{
        CashManager.Instance.Buy5500();
	}


    public void Buy_3()
	{
        CashManager.Instance.Buy11000();
	}

    public void Buy_4()
	{
        CashManager.Instance.Buy22000();
	}

    public void Buy_5()
    {
        CashManager.Instance.Buy55000();
    }
}
