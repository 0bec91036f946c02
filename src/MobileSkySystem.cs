/*
 * The day and night sky: time runs from 0 to 1 over one day (0.5 is noon) while it is not stopped.
 */
using UnityEngine;

public class MobileSkySystem : CWSingleton<MobileSkySystem>
{
    // Seconds of one day.
    public float m_fDayTime = 600f;
    public float time = 0.5f;

    bool m_bStop = true;

    public void SetTimer(float fTime)
    {
        time = Mathf.Repeat(fTime, 1f);
    }

    public void StopTime(bool bStop)
    {
        m_bStop = bStop;
    }

    void Update()
    {
        if (m_bStop || m_fDayTime <= 0f)
            return;
        time = Mathf.Repeat(time + Time.deltaTime / m_fDayTime, 1f);
    }
}
