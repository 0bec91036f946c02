/*
 * Sets up a test battle. Awake sets the splash-start flag. On the first run it loads the ship file
 * named in the inspector and places it at (128, 30, 128). It then sets the HP load to 1.0 and the
 * energy to the native maximum for that ship, and applies the Mujuck value.
 */
using UnityEngine;
using System.Runtime.InteropServices;


public class WarTest : CyraLio.CWBehaviour
{
	bool		m_bOnce	= false;
	public		int	m_nID;

	public		bool	Mujuck =true;

	[DllImport("CWExport")]
	private static extern void	CBSetEnergy(int nEntity, int nEnergy);

	[DllImport("CWExport")]
	private static extern int	CBGetMaxEnergy(int nEntity);
	
	void	Awake()
	{
		CWGame.g_bSpashStart	= true;
	}

	protected override void Init()
	{
		base.Init ();
	}
	
	public		string		m_szShipName	= "Store10.pck";

	public	override	bool	OnceRun()
	{
		CWGame.m_ShipManager.LoadGamefile (m_szShipName);
		CWGame.m_ShipManager.SetPostion (new Vector3 (128.0f, 30.0f, 128.0f));
		CWGame.m_ShipManager.SetHPLoad (1.0f);
		// The maximum energy is read after LoadGamefile, so it uses the ship number of the ship
		// just loaded.
		int	nEnergy	= CBGetMaxEnergy (CWGame.m_ShipManager.m_nShipNumber);
		CBSetEnergy(CWGame.m_ShipManager.m_nShipNumber, nEnergy);
		CWGame.m_ShipManager.SetHPLoad (1.0f);
		GameValues.g_bMujuck	= Mujuck;
		return	base.OnceRun ();
	}

	/// <summary>
	/// Run is empty after the setup, and base.Run is never called from here.
	/// </summary>
	public	override	void	Run()
	{
	}
}
