/*
 * Loads, buys and saves the player's registered ships through native calls. AddUserShip takes the
 * price returned for the named ship and stops if it exceeds the current cash. Otherwise it logs
 * the spend as a negative amount and then saves.
 */
using UnityEngine;
using CyraLio;
using CWGameProtocol;
using System.Runtime.InteropServices;

public class CWUserShipStore {
	[DllImport("CWExport")]
	private static extern int CBRegMyShipLoad();
	[DllImport("CWExport")]
	private static extern int CBRegMyShipSave();
	[DllImport("CWExport")]
	private static extern int CBRegShipStore([In, MarshalAs(UnmanagedType.LPStr)] string szName);
	[DllImport("CWExport")]
	private static extern void CBShipRegStoreUpdate([In, MarshalAs(UnmanagedType.LPStr)] string szName);
	public static void LoadRegShipStore() {
		CBRegMyShipLoad();
	}
	public static void AddUserShip(string szname) {
		int nCash = CBRegShipStore(szname);
		if(nCash > CWGame.GetCash()) {
			return;
		}
		// buy log
		CWGame.BuyCashLog((int)SYMBOLCALL.BUY_SHIP, -nCash);
		
		CBRegMyShipSave();
	}
}
