/*
 * The tip dialog that CWPopupManager.TutorialDlg opens; m_bClose tells waiting code that it was closed.
 */
public static class CWTipdlg
{
    public static bool m_bClose = true;
}
