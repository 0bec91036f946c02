/*
 * Counts down the rented ship's remaining time in BATTLE and WAR games and shows it on m_kText.
 * Init and Reset read the remaining time from native code and note the start time; Run recomputes
 * from those two values and writes the result back. Close ends the rental by reloading the saved
 * selection, carrying HP over, saving and clearing the rental.
 */
using UnityEngine;
using CyraLio;
using System.Runtime.InteropServices;

public class CWRentalTimr : CWBehaviour 
{
	float m_fStarttimer;
	float m_fRestTime;

	public UILabel m_kText;
	
	[DllImport("CWExport")]
	private static extern void CBSetClearRental();
	[DllImport("CWExport")]
	private static extern void CBSelectFileLoad();
	[DllImport("CWExport")]
	private static extern float CBGetRentalRestTime();
	[DllImport("CWExport")]
	private static extern void CBSetRentalRestTime(float fTime);
	[DllImport("CWExport")]
	private static extern float CBGetHPRate();
	[DllImport("CWExport")]
	private static extern void CBSaveShip();
	
	public void Reset()
	{
		// m_fRestTime stays fixed between resets, so elapsed time is always measured from this
		// start and never subtracted twice.
		m_fRestTime = CBGetRentalRestTime();	
		m_fStarttimer=Time.time;
	}

	protected override void Init()
	{
		m_fRestTime = CBGetRentalRestTime();	

		m_fStarttimer=Time.time;

		base.Init();
	}

	protected override void Close()
	{
		EndTask();
		base.Close();
	}

	void EndTask()
	{
		CWGame.MessageBox("Rental time has ended.", Color.yellow, 0);
		
		CBSelectFileLoad();
		float fRate=CBGetHPRate();
		CWGame.m_ShipManager.SetHPLoad(fRate);
		CBSaveShip();
		
		gameObject.SetActive(false);
		CBSetClearRental();
		m_kText.color = Color.white;
	}

	public override void Run()
	{
		if(CWSingleton<CWPvpManager>.GetInstance.IsPVPMap())
		{
			m_kText.text = string.Empty;
			return;
		}

		if(ShipMainUI.GetGameType()==ShipMainUI.GAMETYPE.BATTLE || ShipMainUI.GetGameType()==ShipMainUI.GAMETYPE.WAR)
		{
			// Zero remaining time means nothing is tracked, so the countdown and base.Run are
			// skipped.
			if(m_fRestTime==0)
			{
				return;
			}

			float flapseTime=Time.time-m_fStarttimer;
			float fResttime=m_fRestTime-flapseTime;

			CBSetRentalRestTime(fResttime);

			// For example 125.7 seconds gives 2 minutes 5 seconds, shown as 02:05 in white; under
			// a minute it reads like 45 sec in red.
			int nMin=(int)(fResttime/60f);
			int nSec=(int)(fResttime%60);
			
			if(flapseTime <=0.0f)
				return;

			if(nMin<=0)
			{
				m_kText.text=string.Format("{0} sec",nSec.ToString("00.##"));
				m_kText.color = Color.red;
			}
			else 
			{
				m_kText.text=string.Format("{0}:{1}",nMin.ToString("00.##"),nSec.ToString("00.##"));
				m_kText.color = Color.white;
			}
		}
		else
		{
			m_kText.text=string.Empty;
		}

		base.Run();
	}
}
