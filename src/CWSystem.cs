/*
 * At its single run, passes the shared static system-info struct by reference to the native
 * CBSetSystemInfo, then reports success.
 */
using UnityEngine;
using CyraLio;
using System.Runtime.InteropServices;

public class CWSystem : CWBehaviour
{
    public static CWStruct.STRUCTCCWSystem g_kSystemInfo = new CWStruct.STRUCTCCWSystem();

    [DllImport( "CWExport", EntryPoint = "CBSetSystemInfo" )]
    static extern void CBSetSystemInfo( ref CWStruct.STRUCTCCWSystem psysInfo );
    public override bool OnceRun()
    {
        CBSetSystemInfo( ref g_kSystemInfo );
        return true;
    }
}
