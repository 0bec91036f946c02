/*
 * Represents one tutorial page. A CLICK page closes when it is clicked or dragged; a CONDITION
 * page closes when Run sees a ship-manager count reach its threshold. Closing hides the page's
 * texture and label, swaps colliders, enables a fade tween and starts a timer. When the timer
 * ends, IsClose returns true; CWTutorial polls it to move on and also numbers the pages through
 * m_nPage.
 */
using UnityEngine;
using CyraLio;
using System.Runtime.InteropServices;

public class CWTutoPage : CWBehaviour {

	public enum TYPE {
		CLICK 		= 0,
		CONDITION 	= 1
	};

    public TYPE m_Type;

	public float m_fLifetime = 2.0f;

    public int m_nPage;

    /// <summary>
    /// Becomes true only when the close timer ends, not when OnClose runs.
    /// </summary>
    bool m_bClosed;

    CWTimer m_kTimer;

    public BoxCollider m_kBoxCollier;

	[DllImport("CWExport")]
	private static extern void CBSetTutorial(int nState);

	public bool IsClose ()
	{
		return m_bClosed;
	}

    public void Begin()
    {
        // Pages 5 and 6 pull the camera to distance 8; every page after 6 resets it.
        if (m_nPage == 5 || m_nPage == 6)
        {
            CWObjectCamera.SetFirstDist(8);
        }

        if (m_nPage > 6)
        {
            CWObjectCamera.CameraReset ();
        }
    }

    void CheckCondition ()
    {
        if ( m_Type != TYPE.CONDITION ) {
            return;
        }


        // Pages 8, 10, 12 and 14 close once at least one engine, weapon, pick or buster is placed;
        // page 16 needs six blocks.
        if (m_nPage == 8) {
            int nChk = CWGame.m_ShipManager.GetEngineNowCount();
            if ( nChk > 0 )
                OnClose();
        }

		if (m_nPage == 10) {
			int nChk = CWGame.m_ShipManager.GetWeaponNowCount();
			if ( nChk > 0 )
				OnClose();
		}

		if (m_nPage == 12) {
			int nChk = CWGame.m_ShipManager.GetPickNowCount();
			if ( nChk > 0 )
				OnClose();
		}

		if (m_nPage == 14) {
			int nChk = CWGame.m_ShipManager.GetBusterNowCount();
			if ( nChk > 0 )
				OnClose();
		}

		if (m_nPage == 16) {
			int nChk = CWGame.m_ShipManager.GetBlockNowCount();
			if ( nChk >= 6 )
				OnClose();
		}
    }

	public override void Run () {
        // Once a timer exists, Run only waits for it and skips both CheckCondition and base.Run,
        // so OnClose cannot fire a second time.
        if (m_kTimer != null)
        {
            if (m_kTimer.IsEnd() == true)
            {
                m_bClosed = true;
            }
            return;
		}
		else {
			CheckCondition();
		}

		base.Run();
	}

    void OnClose ()
    {
        // A new timer runs for m_fLifetime, 2 s by default, before the page reports closed.
        m_kTimer = new CWTimer();
        m_kTimer.Begin(m_fLifetime);

        GameObject g = CWLib.FindChild(gameObject, "Texture");
        GameObject g1 = CWLib.FindChild(gameObject, "Label");

        if (g)
        {
            g.SetActive(false);
        }

        if (g1)
        {
            g1.SetActive(false);
        }

        // Turns on the separate collider and turns off this page's own collider, so the page no
        // longer takes clicks.
        if (m_kBoxCollier)
        {
            m_kBoxCollier.enabled = true;
        }

        BoxCollider t = gameObject.GetComponent<BoxCollider>();

        if (t)
        {
            t.enabled = false;
        }
		
        TweenAlpha mTween = gameObject.GetComponentInChildren<TweenAlpha>();
        if (mTween != null)
        {
            mTween.enabled = true;
        }


		// Closing page 18 also saves the ship editor's state.
		if ( m_nPage == 18 )
			CWShipEditor.Static_SaveOut();
    }

    void EventFuction ()
    {
        // A non-null timer means the page is already closing, so a repeated click or drag does
        // nothing.
        if (m_Type != TYPE.CLICK || m_kTimer != null)
            return;

        OnClose();

        // Page actions run after OnClose. Page 5 loads the tutorial ship, opens the editor and
        // sets native tutorial state 2; pages 7 to 15 each select a fixed item.
        if ( m_nPage == 5 ) {
			CWGame.m_ShipManager.LoadGamefile ("NewTutorial");
			ShipMainUI.ShowEdit_NoMove_Static();
			CBSetTutorial(2);
		}

		if ( m_nPage == 7 ) {
			CWSelectBox.SelectGItem(18);
		}

		if ( m_nPage == 9 ) {
			CWSelectBox.SelectGItem(13);
		}

		if ( m_nPage == 11 ) {
			CWSelectBox.SelectGItem(19);
		}

		if ( m_nPage == 13 ) {
			CWSelectBox.SelectGItem(21);
		}


		if ( m_nPage == 15 ) {
			CWSelectBox.SelectGItem(34);
		}


        
    }
    
    void OnDrag(Vector2 delta)
    {
        EventFuction();
    }

    void OnClick()
    {
        EventFuction();
    }

    protected override void Init()
    {
        base.Init();
    }
}
