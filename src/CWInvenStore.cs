/*
 * Sells larger inventory sizes for in-game cash. Init calls Display, which reads the current
 * maximum depth from native code and turns it into a tier index. It greys out the tiers below that
 * index, enables only the tier at it, and dims the ones above. Each OnBuy handler stores a tier in
 * m_nSelect and opens a confirm box. OkEvent then checks the cash and logs the purchase. It sets
 * the new count and depth natively, closes the popup and refreshes the stage's inventory text.
 */
using UnityEngine;
using System.Globalization;
using System.Runtime.InteropServices;


public class CWInvenStore : CWPopupBehaviour
{
	[System.Serializable]
	public struct	INVENSTORE
	{
		public int	m_nCount;
		public int	m_nDepth;
		public int	m_nPrice;
	};
	
	public INVENSTORE[] m_kInveData;
	public UIButton[]	m_kButton;
	public UILabel[]	m_kInvenInfo;
	public UILabel[]	m_kPrice;
	public UISprite[]	m_kBack;

	/// <summary>
	/// The value -1 means no tier has been chosen, so OkEvent does nothing until an OnBuy handler
	/// has set an index.
	/// </summary>
	int m_nSelect	= -1;


	void OkEvent()
	{
		if (m_nSelect == -1)
		{
			return;
		}

		// The cash check happens before anything is logged or changed, so a failed purchase leaves
		// the inventory limits as they were.
		if (CWGame.GetCash() < m_kInveData [m_nSelect].m_nPrice)
		{
			CWGame.MessageText ("Not enough cash!");
			return;
		}

		CWGame.BuyCashLog (1, -m_kInveData [m_nSelect].m_nPrice);
		CBSetMaxInvenCount (m_kInveData [m_nSelect].m_nCount);
		CBSetMaxInvenDepth (m_kInveData [m_nSelect].m_nDepth);

		string	szText	= string.Format ("{0} X {1} |purchase", m_kInveData [m_nSelect].m_nCount, m_kInveData [m_nSelect].m_nDepth);
		CWGame.MessageText (szText, Color.yellow, 60.0f);
		gameObject.SetActive (false);

		CWStage.UpdateInvenInfoText ();
	}

	void Display()
	{
		int	nInvenCount	= CBGetMaxInvenCount ();
		int	nDepth		= CBGetMaxInvenDepth ();
		int nModeDepth	= 0;
		// Maps the native depth to a tier index, and any depth not listed falls back to 0. For
		// example, depth 128 gives 2: tiers 0 and 1 turn grey, tier 2 is the only enabled button,
		// and tiers 3 and up are dimmed and disabled.
		if (nDepth == 64)
		{
			nModeDepth	= 0;
		}
		if (nDepth == 96)
		{
			nModeDepth	= 1;
		}
		if (nDepth == 128)
		{
			nModeDepth	= 2;
		}
		if (nDepth == 256)
		{
			nModeDepth	= 3;
		}
		if (nDepth == 512)
		{
			nModeDepth	= 4;
		}
		if (nDepth == 1024)
		{
			nModeDepth	= 5;
		}

		// The loop is bounded by m_kInveData only, so m_kButton, m_kInvenInfo, m_kPrice and
		// m_kBack need at least as many entries.
		for (int i=0; i<m_kInveData.Length; i++)
		{
			m_kInvenInfo [i].text	= string.Format ("{0} X {1}", m_kInveData [i].m_nCount, m_kInveData [i].m_nDepth);
			// With "#,#" and the invariant culture, 12000 shows as "12,000", while a price of 0
			// shows as an empty string.
			m_kPrice [i].text		= m_kInveData [i].m_nPrice.ToString ("#,#", CultureInfo.InvariantCulture);
			if (i < nModeDepth)
			{
				m_kButton [i].enabled	= false;
				m_kInvenInfo [i].color	= Color.gray;
				m_kInvenInfo [i].effectStyle	= UILabel.Effect.None;
				m_kBack [i].color		= Color.gray;
			}

			if (i == nModeDepth)
			{
				m_kButton [i].enabled	= true;
				m_kBack [i].color		= new Color (0.2f, 1.0f, 1.0f, 1.0f);
			}

			if (i > nModeDepth)
			{
				m_kButton [i].enabled	= false;
				m_kBack [i].color		= new Color (0.7f, 0.7f, 0.7f, 1.0f);
			}

		}
	}

	void MessageDisplay()
	{
		string	szText	= string.Format ("Inventory size : {0} X {1}", m_kInveData [m_nSelect].m_nCount, m_kInveData [m_nSelect].m_nDepth);
		// The selected index stays in m_nSelect until OkEvent runs as the box's confirm callback.
		ShipMainUI.MessageBox (szText, OkEvent, null, m_kInveData [m_nSelect].m_nPrice, "InvenStoreBuyHelp1");
	}

	public	void	OnBuy1()
	{
		m_nSelect	= 0;
		MessageDisplay ();
	}

	public	void	OnBuy2()
	{
		m_nSelect	= 1;
		MessageDisplay ();
	}
	public	void	OnBuy3()
	{
		m_nSelect	= 2;
		MessageDisplay ();
	}

	public	void	OnBuy4()
	{
		m_nSelect	= 3;
		MessageDisplay ();
	}
	public	void	OnBuy5()
	{
		m_nSelect	= 4;
		MessageDisplay ();
	}

	/// <summary>
	/// The tier buttons are rebuilt from the native limits every time the popup initializes, before
	/// the base setup runs.
	/// </summary>
	protected override void	Init()
	{
		Display ();
		base.Init ();
	}

	[DllImport("CWExport")]
	private static extern void	CBCashBuyItemLog(int nItem, int nPrice);

	[DllImport("CWExport")]
	private static extern void	CBSetMaxInvenCount(int nCount);
	[DllImport("CWExport")]
	private static extern void	CBSetMaxInvenDepth(int nCount);

	[DllImport("CWExport")]
	private static extern int	CBGetMaxInvenCount();
	[DllImport("CWExport")]
	private static extern int	CBGetMaxInvenDepth();
}
