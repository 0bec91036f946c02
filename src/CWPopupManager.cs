/*
 * Opens the popup windows (CWPopupMenu): message boxes with OK, OK/Cancel boxes, two-choice boxes
 * and the tip dialog of the tutorial. Texts are localisation keys. Each window stays open under
 * this object until one of its buttons closes it; the newest one is on top (Top).
 */
using UnityEngine;

public class CWPopupManager : CWSingleton<CWPopupManager>
{
    public enum POPUPTYPE
    {
        MESSAGEBOX_OKCANCEL,
        POPLIST_2_BOX,
    }

    // A window prefab carrying a CWPopupMenu; without one a bare window is made.
    public GameObject m_gPopupPrefab;

    // The newest open window, or null.
    public CWPopupMenu Top
    {
        get
        {
            for (int i = transform.childCount - 1; i >= 0; i--)
            {
                CWPopupMenu kMenu = transform.GetChild(i).GetComponent<CWPopupMenu>();
                if (kMenu != null && kMenu.gameObject.activeSelf)
                    return kMenu;
            }
            return null;
        }
    }

    CWPopupMenu Open(string szName)
    {
        GameObject gg;
        if (m_gPopupPrefab != null)
            gg = (GameObject)Instantiate(m_gPopupPrefab);
        else
            gg = new GameObject();
        gg.name = szName;
        gg.transform.parent = transform;
        gg.transform.localPosition = Vector3.zero;
        gg.SetActive(true);
        CWPopupMenu kMenu = gg.GetComponent<CWPopupMenu>();
        if (kMenu == null)
            kMenu = gg.AddComponent<CWPopupMenu>();
        return kMenu;
    }

    static string Text(string szKey)
    {
        return szKey == null ? null : CWLocalization.GetString(szKey);
    }

    // A message with an OK button; fuc runs when it is closed.
    public void MessageBox(string szKey, CWPopupMenu.delegateFuc fuc = null)
    {
        Open("MessageBox").Begin(null, Text(szKey), Text("OK"), null, fuc, null, null);
    }

    // A question with OK and Cancel (labels default to "OK" and "Cancel").
    public void MessageBoxOK(string szTitle, string szText, string szOk, string szCancel,
                             CWPopupMenu.delegateFuc fucOk, CWPopupMenu.delegateFuc fucCancel = null)
    {
        Open("MessageBoxOK").Begin(Text(szTitle), Text(szText), Text(szOk == null ? "OK" : szOk),
                                   Text(szCancel == null ? "Cancel" : szCancel), fucOk, fucCancel, null);
    }

    // MESSAGEBOX_OKCANCEL: as MessageBoxOK; POPLIST_2_BOX: two choices (fuc1, fuc2), closed by either.
    public void Begin(POPUPTYPE nType, string szTitle, string szText, string szButton1, string szButton2,
                      CWPopupMenu.delegateFuc fuc1, CWPopupMenu.delegateFuc fuc2, object kData)
    {
        if (nType == POPUPTYPE.MESSAGEBOX_OKCANCEL)
        {
            MessageBoxOK(szTitle, szText, szButton1, szButton2, fuc1, fuc2);
            return;
        }
        Open("PopList").Begin(Text(szTitle), Text(szText), Text(szButton1), Text(szButton2), fuc1, fuc2, null);
    }

    // The tutorial's tip dialog; CWTipdlg.m_bClose turns true when it is closed.
    public void TutorialDlg(string szKey, object kData)
    {
        CWTipdlg.m_bClose = false;
        Open("Tipdlg").Begin(null, Text(szKey), Text("OK"), null, null, null, TipClose);
    }

    static void TipClose()
    {
        CWTipdlg.m_bClose = true;
    }
}
