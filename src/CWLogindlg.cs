/*
 * Login dialog that sends an ID and password to the native library and polls for the reply.
 * SubmitText checks both lengths, sends the login and restarts RunCoroutine, and a failed or
 * timed-out login is reported through a popup.
 */
using UnityEngine;
using System.Collections;
using System.Runtime.InteropServices;
using CyraLio;

public class CWLogindlg : CWBehaviour 
{
    public UIInput m_kInput;  //ID
    public UIInput m_kInput2;//password
    [DllImport("CWExport", EntryPoint="CBPclogin" ) ]
    static extern void CBPclogin([In, MarshalAs(UnmanagedType.LPStr)] string szID, [In, MarshalAs(UnmanagedType.LPStr)] string szPass);

    [DllImport("CWExport", EntryPoint="CBResultPclogin" ) ]
    static extern int CBResultPclogin();
    protected override void Init()
    {
        base.Init();
    }
    public void CloseGame()
    {
        CWGame.Quit();
    }

    void Closefuc()
    {
        gameObject.SetActive(false);
    }
    void Closefuc2()
    {
        gameObject.SetActive(true);
    }
    void reconnetfuc()
    {
        CWSingleton<CWClientManager>.GetInstance.Begin();
    }
    /// <summary>
    /// Waits 0.5 s before each check. After 10 checks with no reply, the 11th wait, about 5.5 s in,
    /// ends the poll with a choice to reconnect or quit. Reply 1 stores the user name and closes; 2
    /// reopens the dialog after an error message.
    /// </summary>
    IEnumerator RunCoroutine()
    {
        int nCount = 0;
        int nRet = 0;
        do
        {
            yield return new WaitForSeconds(0.5f);
            nCount++;
            if (nCount > 10)//5초대기
            {
                gameObject.SetActive(false);
                CWSingleton<CWPopupManager>.GetInstance.MessageBoxOK("ConnectFailTitle", "ConnectFail", "reconnectbtt", "closegamebtt", new CWPopupMenu.delegateFuc(reconnetfuc), new CWPopupMenu.delegateFuc(CloseGame));
                break;
            }
            nRet = CBResultPclogin();
            if (nRet == 1)
            {
                GameValues.g_szUserName = m_kInput.value;
                gameObject.SetActive(false);
            }
            else if (nRet == 2)
            {
                gameObject.SetActive(false);
                CWSingleton<CWPopupManager>.GetInstance.MessageBox("Fail Pclogin", new CWPopupMenu.delegateFuc(Closefuc2));
            }

        } while (nRet == 0);


        yield return null;

    }
    public void SubmitText()
    {
        // Both fields must be 4 to 14 characters long.
        if (m_kInput.value.Length < 4 || m_kInput.value.Length > 14 || m_kInput2.value.Length < 4 || m_kInput2.value.Length > 14)
        {
            gameObject.SetActive(false);
            CWSingleton<CWPopupManager>.GetInstance.MessageBox("PcloginError1", new CWPopupMenu.delegateFuc(Closefuc2));
            return;
        }

        CBPclogin(m_kInput.value, m_kInput2.value);
        // Stopping earlier polls keeps a repeated submit from running two polls and two timeouts
        // at once.
        StopAllCoroutines();
        StartCoroutine("RunCoroutine");
    }
}
