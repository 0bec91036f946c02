/*
 * Shows one row of the buyer list. Start reads the row at index m_nSlot from the native library
 * into the price, ids and accept state, then loads the buyer's picture. Clicking highlights the
 * row, unhighlights the list's previous selection and shows that user's ship. Accepting credits
 * the price as cash, tells the native side and saves.
 */
using UnityEngine;
using System.Collections;
using System.Runtime.InteropServices;
using CyraLio;

public class CWBuyUserSlot : MonoBehaviour 
{
    public int m_nSlot = 0;
	public UITexture m_kTexture;
	public UILabel   m_kTitle;
	public UILabel m_kPrice;
	public UISprite m_kBackground;
	public UISprite m_kAcceptmark;
	public UILabel m_kAcceptText;
    public UILabel m_kType;
    public UISprite m_kBSprite;     

    int m_nPrice = 0;
    int m_nBuyID = 0;
    public int m_nUserID = 0;
    bool m_bAccept = false;
    public CWBuyUserList m_kRankinglist = null;      

    [DllImport("CWExport")]
    static extern void CBSaveMainData();
    [DllImport("CWExport")]
    static extern void CBBuyUserAccpt(int nID);
  
    [DllImport("CWExport")]
    static extern int CBGetBuyUserList(int num, ref int nBuyID, ref int nUserID, ref int nPrice, ref int nRental, ref int nAccept);

    [DllImport("CWExport")]
    static extern System.IntPtr CBGetBuyUsername(int num);  

    void OnEnable()
    {
        
    }

    string GetName(int num)
    {
        System.IntPtr ptr_str = CBGetBuyUsername(num);
        // The native string is read as ANSI text.
        return Marshal.PtrToStringAnsi(ptr_str);
    }

	public void NormalView()
	{
		m_kBackground.color = Color.white;
	}

	public void SelectView()
	{
		// Selected rows are tinted cyan; NormalView restores white.
		m_kBackground.color = new Color( 90f / 255f, 244f / 255f,244f / 255f );
	}



	public void OnAccept()
    {
       
        // m_bAccept limits the payout to once per row, and rows already accepted load with it set.
        if (m_bAccept) return;

        m_bAccept = true;
			m_kAcceptmark.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
			m_kAcceptText.text = CWLocalization.GetString("Confirm");
        // The row's price goes to UpdateCash before the native acceptance call and the save.
        CWGame.UpdateCash( m_nPrice);

        CBBuyUserAccpt(m_nBuyID);
        
		string szText = CWLocalization.GetString ("TakeGems");
		szText = string.Format(szText, m_nPrice );
       CWGame.MessageBox(szText , Color.yellow, 0.0f);
        
        CBSaveMainData();       
    }
    
    public void OnClick()
    {
        if (m_kRankinglist == null) return;
        if (m_kRankinglist.m_kSelect != null) m_kRankinglist.m_kSelect.NormalView();
        m_kRankinglist.m_kSelect = this;   
			SelectView();


        if ((m_kRankinglist != null) && (m_kRankinglist.m_kSelect == this) && (CWShipInfo.GetInstance != null))
        {
            CWShipInfo.GetInstance.SelectShip(m_nUserID);
        }
    }

    void Start()
    {
        int nRental = 0;
        int nAccept = 0;

           m_kTitle.text = GetName(m_nSlot);

        // A zero result leaves the row with default values and no picture load; the title is
        // already set by then.
        if (CBGetBuyUserList(m_nSlot, ref m_nBuyID, ref m_nUserID, ref m_nPrice, ref nRental, ref nAccept) == 0)
        {
            Debug.Log("Fail!");
            return;
        }

        StartCoroutine("RunCoroutine");
        

        m_kPrice.text = m_nPrice.ToString();
		// Zero means not yet claimed, so a cyan mark offers the claim; otherwise a white mark
		// shows it confirmed.
		if (nAccept == 0)
		{
			m_bAccept = false;
			m_kAcceptmark.color = new Color(0.0f, 1.0f, 1.0f, 1.0f);
			m_kAcceptText.text = CWLocalization.GetString("Receive Gem");
		}
		else
		{
			m_bAccept = true;
			m_kAcceptmark.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
			m_kAcceptText.text = CWLocalization.GetString("Confirm");
		}

		if (nRental == 1) m_kType.text = CWLocalization.GetString("Rental");
		else m_kType.text = CWLocalization.GetString("구매");

     

    }
    
    IEnumerator RunCoroutine()
    {
        // The picture file name is the user id plus "_Img.jpg", e.g. user 42 gives 42_Img.jpg.
        string szFile = string.Format("{0}_Img.jpg", m_nUserID);
        yield return StartCoroutine(CWWebManager.GetInstance.DownLoadFuc_Cor(szFile));


        Texture2D tex = CWLib.LoadImage(szFile, 64, 64);
        if (tex == null)
        {
            // A bundled default icon is used when loading the downloaded file gives null.
            tex = Resources.Load<Texture2D>("Icons/defaultship");
        }
        m_kTexture.mainTexture = tex;


        yield return null;
    }
}
