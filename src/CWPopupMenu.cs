/*
 * One popup window of CWPopupManager: a title, a text and one or two buttons, each with the
 * callback it runs. OnButton1 / OnButton2 are what its buttons call (the first is OK, the second
 * Cancel or the second choice); OnClose closes it without a callback. The window shows its texts
 * in labels under it.
 */
using UnityEngine;

public class CWPopupMenu : MonoBehaviour
{
    public delegate void delegateFuc();

    public UILabel m_kTitle;
    public UILabel m_kText;
    public UILabel m_kButton1;
    public UILabel m_kButton2;

    delegateFuc m_fuc1;
    delegateFuc m_fuc2;
    delegateFuc m_fucClose;

    // szButton2 null: a single button.
    public void Begin(string szTitle, string szText, string szButton1, string szButton2,
                      delegateFuc fuc1, delegateFuc fuc2, delegateFuc fucClose)
    {
        m_kTitle = SetLabel(m_kTitle, "Title", szTitle);
        m_kText = SetLabel(m_kText, "Text", szText);
        m_kButton1 = SetLabel(m_kButton1, "Button1", szButton1);
        m_kButton2 = SetLabel(m_kButton2, "Button2", szButton2);
        m_fuc1 = fuc1;
        m_fuc2 = fuc2;
        m_fucClose = fucClose;

        string szLine = "[MessageBox] ";
        if (!string.IsNullOrEmpty(szTitle))
            szLine += szTitle + ": ";
        szLine += szText;
        if (!string.IsNullOrEmpty(szButton1))
            szLine += " [" + szButton1 + "]";
        if (!string.IsNullOrEmpty(szButton2))
            szLine += " [" + szButton2 + "]";
        Debug.Log(szLine);
    }

    UILabel SetLabel(UILabel kLabel, string szName, string szText)
    {
        if (kLabel == null)
        {
            GameObject gg = new GameObject(szName);
            gg.transform.parent = transform;
            kLabel = gg.AddComponent<UILabel>();
        }
        kLabel.text = szText == null ? string.Empty : szText;
        kLabel.gameObject.SetActive(!string.IsNullOrEmpty(szText));
        return kLabel;
    }

    public void OnButton1()
    {
        Close(m_fuc1);
    }

    public void OnButton2()
    {
        Close(m_fuc2);
    }

    public void OnClose()
    {
        Close(null);
    }

    void Close(delegateFuc fuc)
    {
        delegateFuc fucClose = m_fucClose;
        m_fuc1 = null;
        m_fuc2 = null;
        m_fucClose = null;
        gameObject.SetActive(false);
        Destroy(gameObject);
        if (fuc != null)
            fuc();
        if (fucClose != null)
            fucClose();
    }
}
