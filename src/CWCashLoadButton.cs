/*
 * Disables the attached UIButton when the native cash check returns 1 and enables it otherwise,
 * each time Init runs.
 */
using UnityEngine;
using System.Runtime.InteropServices;
using CyraLio;

public class CWCashLoadButton : CWBehaviour {

    [DllImport("CWExport")]
    static extern int CBIsEmptyCash();
    
    protected override void Init()
    {
        if (CBIsEmptyCash() == 1)
        {
            GetComponent<UIButton>().isEnabled = false;
        }
        else
        {
            GetComponent<UIButton>().isEnabled = true;
        }
        
        base.Init();
    }	
}
