/*
 * A number label that counts to the value it is given: SetNumber runs the shown number from its
 * last value to the new one over fDelay seconds. With m_nMax above 0 it shows "value/max".
 */
using System.Globalization;
using UnityEngine;

public class CWAniText : MonoBehaviour
{
    public UILabel m_kLabel;
    public int m_nMax;

    float m_fFrom;
    int m_nTarget;
    float m_fStart;
    float m_fDelay;

    public void SetNumber(int nNumber, float fDelay)
    {
        if (nNumber == m_nTarget)
            return;
        m_fFrom = Current();
        m_nTarget = nNumber;
        m_fStart = Time.time;
        m_fDelay = fDelay;
    }

    float Current()
    {
        if (m_fDelay <= 0f || Time.time >= m_fStart + m_fDelay)
            return m_nTarget;
        return Mathf.Lerp(m_fFrom, m_nTarget, (Time.time - m_fStart) / m_fDelay);
    }

    void Update()
    {
        if (m_kLabel == null)
            m_kLabel = GetComponent<UILabel>();
        if (m_kLabel == null)
            return;
        string szNumber = ((int)Current()).ToString("#,0", CultureInfo.InvariantCulture);
        if (m_nMax > 0)
            szNumber = string.Format("{0}/{1}", szNumber, m_nMax.ToString("#,0", CultureInfo.InvariantCulture));
        m_kLabel.text = szNumber;
    }
}
