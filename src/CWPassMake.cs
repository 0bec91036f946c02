/*
 * Dialog for setting a new password. SubmitText checks the first field and that the second repeats
 * it, sends only the first to the native library and starts RunCoroutine to poll for the reply.
 */
using UnityEngine;
using System.Collections;
using System.Runtime.InteropServices;
using CyraLio;

public class CWPassMake : CWBehaviour
{
    public UIInput m_kInput;  //ID
    public UIInput m_kInput2;//password
        

    [DllImport("CWExport", EntryPoint = "CBAskNewPass")]
    static extern void  CBAskNewPass([In,MarshalAs(UnmanagedType.LPStr)] string  szID );

    [DllImport("CWExport", EntryPoint = "CBResultNewPass")]
    static extern int  CBResultNewPass();
    protected override void Init()
    {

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
    /// Polls every 0.5 s with no time limit: 1 reports success and closes, 2 shows an error and
    /// reopens the dialog when it closes, 0 keeps waiting.
    /// </summary>
    IEnumerator RunCoroutine()
    {
        int nRet = 0;
        do
        {
            yield return new WaitForSeconds(0.5f);
            nRet = CBResultNewPass();
            if (nRet == 1)
            {
                gameObject.SetActive(false);
                CWSingleton<CWPopupManager>.GetInstance.MessageBox("Success ChangePass", new CWPopupMenu.delegateFuc(Closefuc));
            }
            else if (nRet == 2)
            {
                gameObject.SetActive(false);
                CWSingleton<CWPopupManager>.GetInstance.MessageBox("PassError1", new CWPopupMenu.delegateFuc(Closefuc2));
            }

        } while (nRet == 0);


        yield return null;

    }
    public void SubmitText()
    {
        // Length 4 to 14 is checked on the first field only; the equality check below covers the
        // second. Each failure hides the dialog until its message closes.
        if (m_kInput.value.Length < 4 || m_kInput.value.Length > 14 )
        {
            gameObject.SetActive(false);
            CWSingleton<CWPopupManager>.GetInstance.MessageBox("PasswordError1", new CWPopupMenu.delegateFuc(Closefuc2));
            return;
        }
        if (m_kInput.value != m_kInput2.value)
        {
            gameObject.SetActive(false);
            CWSingleton<CWPopupManager>.GetInstance.MessageBox("PasswordError2", new CWPopupMenu.delegateFuc(Closefuc2));
            return;
        }
        CBAskNewPass(m_kInput.value);
        StartCoroutine("RunCoroutine");
    }
}
