/*
 * Sequences the tutorial pages. OnceRun stops the AI, sets the tutorial flag, loads a ship, nudges
 * the hero forward and shows the first page. Each Run checks whether the current page reports
 * closed; if so it advances, calls Begin on the next page and shows only that page. After the last
 * page, CloseTutorial restores normal play: it clears the flags, sets native tutorial state 2,
 * hides this object, moves the ship to the user's stage and loads a random starter ship. While
 * m_nSelectPage is -1, Run does nothing.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class CWTutorial : CyraLio.CWBehaviour {

	private static bool g_bAtiveflag = false;

    public CWTutoPage[] m_gTutoPage = null;

	public int m_nSelectPage = -1;

	[DllImport("CWExport")]
	private static extern void CBClearTutoInvenData();

	[DllImport("CWExport")]
	private static extern void CBCreateShipSlot();

	[DllImport("CWExport")]
	private static extern void CBGetWorldMapStart(ref int sx, ref int sz);
	
	[DllImport("CWExport")]
	private static extern void CBSetNowEnergy(int nval);

	[DllImport("CWExport")]
	private static extern void CBSetTutorial(int nState);

	[DllImport("CWExport")]
	private static extern void CBGetSavePos(ref int x, ref int z);

	[DllImport("CWExport")]
	private static extern float CBGetHPRate();

	[DllImport("CWExport")]
	private static extern void CBSetHP(float fRate);

	[DllImport("CWExport")]
	private static extern void CBDontAddResource(int nFlag);

	[DllImport("CWExport")]
	private static extern int CBGetNowEnergy(int nEntity);

	[DllImport("CWExport")]
	private static extern void CBLoadStartShip();

	[DllImport("CWExport")]
	private static extern void CBCheckMyShip();

	[DllImport("CWExport")]
	private static extern void CBSaveShip ();

	static CWTutorial m_kThis = null;


	void Awake ()
	{
		m_kThis = this;
	}

    public static bool IsActive ()
    {
        return false;
    }

	protected override void Close() {
		g_bAtiveflag = false;
		base.Close();
	}

	/// <summary>
	/// Ends the tutorial as on normal completion, then also clears the native tutorial inventory
	/// data.
	/// </summary>
	public void SkipFuction () {
		CloseTutorial();
		CBClearTutoInvenData();
	}

	public void CloseTutorial ()
	{
		GameValues.g_bTutorial = false;
		m_nSelectPage = -1;
		CWAICtrl.g_bAIStop = false;

		// Same native state 2 that page 5 sets in CWTutoPage.
		CBSetTutorial(2);

		gameObject.SetActive(false);

		GameValues.g_vCenterStage = CWSingleton<CWStageInfo>.GetInstance.GetUserGroupStage ();
		CWGame.m_ShipManager.SetPostion (GameValues.g_vCenterStage);
		CBCreateShipSlot();

	

		ShipMainUI.ShowGame(ShipMainUI.GAMETYPE.WAIT);

		CWSingleton<CWAchievement>.GetInstance.QuestShow();

		CWObjectCamera.SetFirstDist(20.0f);

		CWSingleton<CWRankerAreamanager>.GetInstance.Begin();
        ShipMainUI.gTutomapview();        


		// The 100 possible values split evenly over the remainders 0 to 3: 57 % 4 = 1, for
		// example, gives starter_part2.pck.
		int nkind = Random.Range(0, 100);
		nkind %= 4;

		string szname = string.Format("starter_part{0}.pck", nkind + 1);
		CWGame.m_ShipManager.LoadGamefile (szname);
		CWGame.m_ShipManager.Reset ();
    
	}

	private void UpdatePage ()
	{
        // Page numbers follow array order: index 4 gets m_nPage 5, which the page-specific rules
        // in CWTutoPage depend on.
        for (int i = 0; i < m_gTutoPage.Length; ++i)
        {
            m_gTutoPage[i].gameObject.SetActive(false);
            m_gTutoPage[i].m_nPage = i + 1;
        }


        if (m_nSelectPage >= 0)
        {
            m_gTutoPage[m_nSelectPage].gameObject.SetActive(true);
        }
	}

	public override void Run ()
	{
		if ( m_nSelectPage == -1 )
			return;

        if ( m_gTutoPage[m_nSelectPage].IsClose() == true ) {
			// Begin is called on the new page before UpdatePage makes it the only active one; past
			// the end, the tutorial closes.
			m_nSelectPage += 1;

			if ( m_nSelectPage >= m_gTutoPage.Length ) {
				CloseTutorial();
				return;
			}

            m_gTutoPage[m_nSelectPage].Begin();
			UpdatePage();
		}

		base.Run ();
	}

	void CloseFowardmove ()
	{
	
	}

	void ForwadMove ()
	{
		Vector3 v = CWGame.g_gHero.transform.forward;
		// Adds 0.02 to the x of the forward vector before it is assigned back, turning the hero
		// slightly.
		v.x += 0.02f;
		CWGame.g_gHero.transform.forward = v;

		CWForwardMove m = CWGame.g_gHero.AddComponent<CWForwardMove>();
		m.m_fSpeed = 33.0f;
		m.dgCloseEvent = CloseFowardmove;

		// The added mover runs at speed 33 and is destroyed after 3 seconds.
		Destroy(m, 3);
	}

	public override bool OnceRun()
	{
        ShipMainUI.ShowWarNoMove();

		CWAICtrl.g_bAIStop = true;
		GameValues.g_bTutorial = true;

        CWGame.m_ShipManager.LoadGamefile("Store10.pck");
        CWGame.m_ShipManager.Reset();
		ForwadMove();

		m_nSelectPage = 0;
		UpdatePage ();
		return base.OnceRun();
	}
}
