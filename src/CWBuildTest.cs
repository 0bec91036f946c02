/*
 * Draws one on-screen "click" button. Each press asks native code to load a test building at
 * startX and startZ, using the name, turret and level from the inspector.
 */
using UnityEngine;
using CyraLio;
using System.Runtime.InteropServices;


public class CWBuildTest : CWBehaviour
{
	public	float	startX;
	public	float	startZ;
	public  string	m_szBuildName;
	public	string	m_szTurret;

	[DllImport("CWExport")]
	private static extern void	CBTestLoadBuilding(float x, float z, [ In, MarshalAs ( UnmanagedType.LPStr ) ] string szName, [ In, MarshalAs ( UnmanagedType.LPStr ) ] string szTurret, [ In, MarshalAs (UnmanagedType.LPStr ) ] string szParent, int nLevel);

	public	int	m_nLevel	= 1;


	public	override	bool	OnceRun()
	{
		return	base.OnceRun ();
	}


	void OnGUI()
	{
		if (GUI.Button(new Rect (0.0f, 0.0f, 100.0f, 100.0f), "click"))
		{
			// The parent is passed as this GameObject's name string, so renaming the object
			// changes what the native loader receives.
			CBTestLoadBuilding (startX, startZ, m_szBuildName, m_szTurret, this.gameObject.name, m_nLevel);

		}
	}

}
