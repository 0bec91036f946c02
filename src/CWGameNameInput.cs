/*
 * Handles character-name entry. OnSendName strips NGUI symbols, rejects short names, hides the
 * button and sends the name to the native layer. A coroutine then polls for the answer: 0 means
 * pending, 1 means accepted, so the name is handed to CWClientManager and the panel closes, and 2
 * means rejected, so an error shows and the button returns. m_bSendflag blocks a second send while
 * one is pending.
 */
using UnityEngine;
using System.Collections;
using System.Runtime.InteropServices;

public class CWGameNameInput : MonoBehaviour {
    public UIInput m_kInput;
    private bool m_bSendflag = false;
    private string m_szName;
    public GameObject m_gButton;
    public UILabel m_gKMessage;

    [DllImport("CWExport")]
    private static extern int CBCheckServer();
    [DllImport("CWExport")]
    private static extern int CBIsNameOkOK();
    [DllImport("CWExport")]
    private static extern void CBSendCharName(
        [MarshalAs(UnmanagedType.LPStr), In] string szstr);

    private void CloseFuction() {
        CWClientManager.GetInstance.SetUserName(m_szName);
        m_kInput.value = string.Empty;
        m_kInput.isSelected = false;
        gameObject.SetActive(false);
    }

    public void OnSendName() {
        if (m_bSendflag)
            return;
        string szname = NGUIText.StripSymbols(m_kInput.value);
        if (string.IsNullOrEmpty(szname) == false) {
            // Example: "abc" shows NameError1, while "abcd" is sent. An empty result after
            // stripping does nothing.
            if(szname.Length <= 3)
            {
                m_gKMessage.text = CWLocalization.GetString("NameError1");
                return;
            }
            m_bSendflag = true;
            m_gButton.SetActive(false);
            m_szName = szname;
            CBSendCharName(szname);
            StartCoroutine("RunCoroutine");
        }
    }

    void closefuc() {
        gameObject.SetActive(false);
        ShipMainUI.ReGameStart();
    }

    IEnumerator RunCoroutine() {
        // tcnt counts polls. Each pending poll waits 0.5 + 1.0 seconds, so the name is resent on
        // the sixth poll, after about 9 seconds.
        int tcnt = 0;
        bool bflag = true;
        while (bflag) {
            tcnt++;
            int nRet = CBIsNameOkOK();
            if (nRet == 0) {
                yield return new WaitForSeconds(0.5f);
            } else {
                bflag = false;
                if (nRet == 1)	// 사용 가능한 이름
                {
                    CloseFuction();      // 종료
                }
                if (nRet == 2)	// 부적합 이름
                {

                    m_gKMessage.text = CWLocalization.GetString("NameError2");

                    m_bSendflag = false;
                    m_gButton.SetActive(true);
                }
            }

            // After a final answer the loop still waits a second and checks the server once before
            // it exits.
            yield return new WaitForSeconds(1.0f);
            if (tcnt > 5) {
                tcnt = 0;
                CBSendCharName(m_szName);
            }
            int nState = CBCheckServer();
            // A server state of 0 shows a ConnectFail box, whose callback hides the panel and
            // calls ShipMainUI.ReGameStart.
            if (nState == 0) {
                CWPopupManager.GetInstance.MessageBox("ConnectFail", closefuc);
            }
        }
    }

    // Use this for initialization
    void Start () {
        // Plays the edit background music when the panel first starts.
        CWBgmManager.GetInstance.PlayEdit();
    }
	
	// Update is called once per frame
	void Update () {
	
	}
}
