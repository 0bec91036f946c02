/*
 * On a message line: hides its object once the time set with SetTimer has passed, then calls the
 * given function. The timing is a CWTimerFuc.
 */
using UnityEngine;

public class CWHideTimer : MonoBehaviour
{
    public delegate void delegateFuc();

    CWTimerFuc m_kTimer = new CWTimerFuc();
    delegateFuc m_fuc;

    public void SetTimer(float fTime, delegateFuc fuc)
    {
        m_fuc = fuc;
        m_kTimer.Begin(fTime, Hide);
    }

    void Hide()
    {
        gameObject.SetActive(false);
        if (m_fuc != null)
            m_fuc();
    }

    void Update()
    {
        m_kTimer.Run();
    }
}
