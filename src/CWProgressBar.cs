/*
 * The hit-point bar over a turret or ship: its bar object (child "bar", else the first child) is
 * scaled along x to m_fRate (0 to 1).
 */
using UnityEngine;

public class CWProgressBar : MonoBehaviour
{
    public float m_fRate = 1f;
    public Transform m_tBar;

    void Update()
    {
        if (m_tBar == null)
        {
            m_tBar = transform.Find("bar");
            if (m_tBar == null && transform.childCount > 0)
                m_tBar = transform.GetChild(0);
            if (m_tBar == null)
                return;
        }
        Vector3 vScale = m_tBar.localScale;
        vScale.x = Mathf.Clamp01(m_fRate);
        m_tBar.localScale = vScale;
    }
}
