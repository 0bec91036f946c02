/*
 * Keeps the phone's system bars (the Android navigation bar) hidden: DisableNavUI asks for the
 * full-screen mode once, Run keeps asking while it is wanted. A desktop player has no system bars,
 * so there it does nothing.
 */
using UnityEngine;

public class DisableSystemUI
{
    bool m_bHide;

    public void DisableNavUI()
    {
        m_bHide = true;
        Run();
    }

    public void Run()
    {
        if (!m_bHide || Application.platform != RuntimePlatform.Android)
            return;
        Screen.fullScreen = true;
    }
}
