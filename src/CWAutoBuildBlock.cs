/*
 * Shows two buttons that act on the build the native CWExport library is editing, identified by
 * CWBuildEditMain.GetInstance.m_nBuildID. One replaces the block value m_nOldData with the chosen
 * m_nNewData and then calls LoadFuc; the other saves the build under m_szNewName.
 */
using UnityEngine;

public class CWAutoBuildBlock : MonoBehaviour {

    [System.Runtime.InteropServices.DllImport("CWExport")]
    extern static void CWBuildChangeData(int nID, int nOldBlock, int nNewBlock);

    [System.Runtime.InteropServices.DllImport("CWExport")]
    extern static void CBBuildSaveFile(int nID, [System.Runtime.InteropServices.In][System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)] string szname);
	
	public int m_nOldData = 0;
    public enum BLOCKDATA
    {
        GOLD = 59,
        IRON_2 = 19,
        IRON_3 = 20,
        IRON_4 = 21,
        IRON_5 = 22,
        IRON_6 = 23,
        IRON_7 = 24,
        IRON_8 = 25,

        RUBY = 226,

        EMERALD = 227,

        DIAMOND = 61,

        TREE = 52,
        WOODLEAF = 70
    }
	public BLOCKDATA m_nNewData;
    public string m_szNewName;

    void Start () {
	
	}

    void Update()
    {

    }

    void OnGUI()
    {
        if (GUI.Button(new Rect(120, 0, 100, 100), "ChangeBlock"))
        {
            // The enum is passed as its integer value, and LoadFuc runs only after the native
            // change has been made.
            CWBuildChangeData(CWBuildEditMain.GetInstance.m_nBuildID, m_nOldData, (int)m_nNewData);
            CWBuildEditMain.GetInstance.LoadFuc();
        }
        if (GUI.Button(new Rect(120, 100, 100, 100), "Save As"))
        {
            // A name of zero or one character skips the save.
            if (m_szNewName.Length > 1)
            {
                CBBuildSaveFile(CWBuildEditMain.GetInstance.m_nBuildID, m_szNewName);
            }
        }

    }
}
