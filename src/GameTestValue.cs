/*
 * Test component that sets native and game values from Inspector fields. Awake sends the no-load
 * option to the native side. OnceRun loads a named ship file, then sets star, gold and diamond
 * counts and the cash. While Mujuk is on, each Run sets the global flag and resets the ship's
 * energy to 3000.
 */
using UnityEngine;
using System.Runtime.InteropServices;
using CyraLio;

public class GameTestValue : CWBehaviour 
{
	[DllImport("CWExport")]
	static extern void CBGlobalOption(int nDongFileload);
	[DllImport("CWExport")]
	static extern void CBSetGameValue(int nStarCount, int nGold, int nDiamond);
	
	[DllImport("CWExport")]
	static extern void CBSetEnergy(int nEntity, int nEnergy);
	[DllImport("CWExport")]
	static extern void CBSetSystemInfo(ref CWStruct.STRUCTCCWSystem psysInfo);
	[DllImport("CWExport")]
	static extern void CBGetSystemInfo(CWStruct.STRUCTCCWSystem kInfo);

	public string m_szShipName = null;

	public int nStarCount;
	public int nGoldCount;
	public int nDiaCount;

	public bool Mujuk = false;

	public bool GameDontLoad = false;
	
	public bool apply = false;

	void Awake()
	{
		int nValue = 0;
		if (GameDontLoad)
		{
			nValue = 1;
		}
		CBGlobalOption(nValue);
	}


	public override bool OnceRun()
	{
		// The ship file is loaded only when the name has more than one character.
		if (m_szShipName != null && m_szShipName.Length>1)
		{
			CWGame.m_ShipManager.LoadFileforTool(m_szShipName);
		}
		CBSetGameValue(nStarCount, nGoldCount, nDiaCount);
		CWGame.SetCash(nDiaCount);

		return true;
	}



	public override void Run()
	{
		// Energy is reset on every Run, not once.
		if (Mujuk)
		{
			GameValues.g_bMujuck = true;
			CBSetEnergy(CWGame.m_ShipManager.m_nShipNumber, 3000);
		}
		
		base.Run();
	}


}
