/*
 * Dialog for changing the player's name for cash. Init closes it with a message when cash is below
 * GameValues.g_nNameChangeCash. SubmitText checks the length, sends the name to the native library
 * and starts RunCoroutine, which polls for the reply.
 */
using UnityEngine;
using System.Collections;
using System.Runtime.InteropServices;
using CyraLio;

public class CWIDCahnge : CWBehaviour
{
    public UIInput m_kInput;

    [DllImport("CWExport", EntryPoint = "CBAskNewID")]
    static extern void CBAskNewID([In,MarshalAs(UnmanagedType.LPStr)] string  szID );

    [DllImport("CWExport", EntryPoint = "CBResultNewID")]
    static extern int  CBResultNewID();

    protected override void Init()
    {
        if (CWGame.GetCash() < GameValues.g_nNameChangeCash)
        {
            CWSingleton<CWPopupManager>.GetInstance.MessageBox("Not enough cash!",new CWPopupMenu.delegateFuc(Closefuc));
        }
        base.Init();
    }
    void Closefuc()
    {
        gameObject.SetActive(false);
    }
    void Closefuc2()
    {
        gameObject.SetActive(true);
    }
    /// <summary>
    /// Polls every 0.5 s with no time limit: 1 updates the shown name, reports success and logs the
    /// cash spent; 2 reports a name error and reopens the dialog; 0 keeps waiting; any other value
    /// ends the poll silently.
    /// </summary>
    IEnumerator RunCoroutine()
    {
        int nRet = 0;
        do
        {
            yield return new WaitForSeconds(0.5f);
            nRet = CBResultNewID();
            if (nRet == 1)
            {
                gameObject.SetActive(false);
                CWClientManager.GetInstance.m_kszUserName.text = m_kInput.value;
                CWSingleton<CWPopupManager>.GetInstance.MessageBox("Success ChangeID", new CWPopupMenu.delegateFuc(Closefuc));
               CWGame.BuyCashLog(6, -GameValues.g_nNameChangeCash);
            }
            else if (nRet == 2)
            {
                gameObject.SetActive(false);
                CWSingleton<CWPopupManager>.GetInstance.MessageBox("NameError2", new CWPopupMenu.delegateFuc(Closefuc2));
            }

        } while (nRet == 0);


        yield return null;

    }
    public void SubmitText()
    {
        // Accepts 4 to 23 characters; on failure the dialog is hidden and reopened when the
        // message closes.
        if (m_kInput.value.Length < 4 || m_kInput.value.Length >= 24)
        {
            gameObject.SetActive(false);
            CWSingleton<CWPopupManager>.GetInstance.MessageBox("NameError1", new CWPopupMenu.delegateFuc(Closefuc2));
            return;
        }

        CBAskNewID( m_kInput.value );
        StartCoroutine("RunCoroutine");
    }

}
