/*
 * Pins the hero at (0, 30, 0) in the one-time run and again on every Run, then hands off to the
 * CWBehaviour base.
 */
using UnityEngine;
using System.Runtime.InteropServices;
using CyraLio;

public class CWShipListSave : CWBehaviour {
    [DllImport("CWExport", EntryPoint = "CBChangeShipDown")]
	static extern void CBChangeShipDown(System.Int32 nEnity, System.Int32 nType);
    [DllImport("CWExport", EntryPoint = "CBGetBlockListDir")]
    static extern System.IntPtr CBGetBlockListDir();

    private string m_szFileName = "NoName";
    public CWShipListSave()
    {
    }
    public override bool OnceRun()
    {
        CWGame.g_gHero.transform.position = new Vector3(0, 30, 0);
        return base.OnceRun();
    }
    public override void Run()
    {
        CWGame.g_gHero.transform.position = new Vector3(0, 30, 0);
        base.Run();
    }
}
