/*
 * Sends the text in an input field to the native chat through one of two channels, after stripping
 * NGUI symbol markup. Empty results are only logged; on success the field is cleared and
 * deselected.
 */
using UnityEngine;
using System.Runtime.InteropServices;
using CyraLio;
using CWEnum;

public class CWChatt : MonoBehaviour 
{
    public UIInput m_kInput;

    [DllImport("CWExport")]
    static extern void CBChatt([MarshalAs(UnmanagedType.LPStr)]string szstr, int nType);	    

	public void OnServerSendChatt()
    {
        string szText = NGUIText.StripSymbols(m_kInput.value);

        if (!string.IsNullOrEmpty(szText))
        {
            CBChatt(szText, (int)BCType.NOTICE_CHANEL);
            m_kInput.value = string.Empty;
            m_kInput.isSelected = false;
        }
        else Debug.Log("OnSendChatt FAIL");
    }

	public void OnSendChatt()
    {
        Debug.Log("OnSendChatt");
        string szText = NGUIText.StripSymbols(m_kInput.value);

        if (!string.IsNullOrEmpty(szText))
        {
            Debug.Log("OnSendChatt OK " + szText);
            string szUserName = CWClientManager.GetInstance.m_szUserName;
            // At most four characters of the user name prefix the message; e.g. "PlayerOne" and
            // "hi" become "Play:hi".
            string szName = szUserName.Length > 4 ? szUserName.Substring(0, 4) : szUserName;
            string szNewStr = string.Format("{0}:{1}" , szName , szText);
			CBChatt(szNewStr, (int)BCType.ADMIN_CHANEL);
            m_kInput.value = string.Empty;
            m_kInput.isSelected = false;
        }
        else Debug.Log("OnSendChatt FAIL");

    }

	// Use this for initialization
	void Start () 
    {
        // Keeps the input label to a single line.
        m_kInput.label.maxLineCount = 1;
	}
	
	// Update is called once per frame
	void Update () 
    {	   
	}
}
