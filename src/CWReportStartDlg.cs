/*
 * Popup that quits the game on confirm, hides itself on cancel, and forwards auto-attack toggle
 * changes to the native library as 1 or 0.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class CWReportStartDlg : CWPopupBehaviour {

	[DllImport("CWExport", EntryPoint = "CBSetAutoAttack")]
    static extern int CBSetAutoAttack(int nmode);

    public UIToggle m_kAutoAttack;


    bool m_bflag;

    protected override void Init()
    {
        // Snapshot of the toggle so OnToggleAttack calls the native library only when the value
        // really changed.
        m_bflag = m_kAutoAttack.value;
        base.Init();
    }


    public void OnCancel()
    {
        this.gameObject.SetActive(false);

    }

    public void OnStartReport()
    {
        CWGame.Quit();
        this.gameObject.SetActive(false);
    }

    public void OnToggleRepair()
    {
    }

    public void OnToggleAttack()
    {
        if(m_bflag == m_kAutoAttack.value)
        {
            return;
        }
        m_bflag = m_kAutoAttack.value;
        if (m_kAutoAttack.value)
        {
            CBSetAutoAttack(1);
        }
        else
        {
            CBSetAutoAttack(0);
        }
    }
}
