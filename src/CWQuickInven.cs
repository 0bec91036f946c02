/*
 * Keeps five quick-slot numbers and counts from the native plugin in static arrays that CWSlot
 * reads. They are filled once at start and refilled whenever the plugin reports a change.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class CWQuickInven : CyraLio.CWBehaviour
{
	[DllImport("CWExport")]
	static extern int CBQuickInven(ref int[] nData, ref int[] nCount) ;

	[DllImport("CWExport")]
	static extern int CBIsQuickSlotChanged() ;

	public static int[] g_nQuickData = new int[5];
	public static int[] g_nQuickCount = new int[5];

	public override bool OnceRun()
	{
		CBQuickInven(ref g_nQuickData, ref g_nQuickCount);

		return true;
	}

	public override void Run()
	{
		if (CBIsQuickSlotChanged() > 0)
		{
            CBQuickInven(ref g_nQuickData, ref g_nQuickCount);
        }
	}

}
