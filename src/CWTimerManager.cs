/*
 * Provides timers that advance only when polled, typically once per frame. CWTimer and CWTimerFuc
 * measure Time.realtimeSinceStartup, which ignores Time.timeScale; the rest use scaled Time.time.
 * CWTimerManager holds a ring of five CWTimerEvent objects and polls each one from its Play, and
 * each event runs a delayed, repeating callback until that callback returns false. TimerLoofValue
 * keeps indexed slots that each produce a repeating sine pulse.
 */
using UnityEngine;

public class CWTimer
{
    public CWTimer()
    {
    }

    public void Begin(float fWait)
    {
        m_fWaitTime = fWait;
        m_fStartTime = Time.realtimeSinceStartup;
        m_bStartflag = true;
    }

    /// <summary>
    /// Returns true on exactly one poll after the wait passes, then false until Begin is called
    /// again.
    /// </summary>
    public bool IsEnd()
    {
        if(!m_bStartflag)
        {
            return false;
        }

        float fEnd = Time.realtimeSinceStartup;
        if(fEnd - m_fStartTime > m_fWaitTime)
        {
            m_bStartflag = false;
            return true;
        }

        return false;
    }

    private float m_fWaitTime;
    private float m_fStartTime;
    private bool m_bStartflag;
};

public class CWTimerValues
{
    public CWTimerValues()
    {
    }

    public void Begin(float fTime, int values)
    {
        m_nValues = values;
        m_fWaitTime = fTime;
        m_fStartTime = Time.time;
    }
    /// <summary>
    /// Example: Begin(2, 7) yields 7 for two seconds, then 0; before any Begin it yields 0.
    /// </summary>
    public int Result()
    {
        float fNow = Time.time;
        if (fNow - m_fStartTime < m_fWaitTime)
        {
            return m_nValues;
        }
        return 0;
    }

    private float m_fWaitTime;
    private float m_fStartTime;
    private int m_nValues;
};

public class CWTimerFuc
{
    public delegate void CallBack_TimerEvent();
    public CallBack_TimerEvent cbfuc_Event = null;

    public CWTimerFuc()
    {
    }

    public void Begin(float fTime, CallBack_TimerEvent fuc)
    {
        cbfuc_Event = fuc;
        m_fWaitTime = fTime;
        m_fStartTime = Time.realtimeSinceStartup;
        m_bStartflag = true;
    }

    /// <summary>
    /// Clears the flag before invoking, so the callback fires only once per Begin.
    /// </summary>
    public void Run()
    {
        if (!m_bStartflag)
        {
            return;
        }

        float fEnd = Time.realtimeSinceStartup;
        if (fEnd - m_fStartTime > m_fWaitTime)
        {
            m_bStartflag = false;
            if (cbfuc_Event != null)
            {
                cbfuc_Event();
            }
            return;
        }
    }

    private float m_fWaitTime;
    private float m_fStartTime;
    private bool m_bStartflag;
};

public class CWTimerEvent
{
    public delegate bool CallBack_TimerEvent();
    public CallBack_TimerEvent cbfuc_Event = null;

    private float m_fStartTime = 0;
    private float m_fLooftime = 0;
    private float m_fWaitTime = 0;
    private bool m_bOnce = false;
    private bool m_bWaitflag = false;
    /// <summary>
    /// Starts true so Play does nothing until RegTimer is called.
    /// </summary>
    private bool m_bDeleted = true;
    public CWTimerEvent()
    {
    }

    public void RegTimer(CallBack_TimerEvent fuc, float fLooftime, float fWaitTime = 0.0f)
    {
        m_bOnce = false;
        m_fWaitTime = fWaitTime;
        m_bDeleted = false;

        cbfuc_Event = fuc;
        m_fLooftime = fLooftime;
        if (m_fWaitTime > 0.0f)
        {
            m_bWaitflag = true;
        }
        else
        {
            m_bWaitflag = false;
        }
        m_fStartTime = 0.0f;
    }

    public void Close()
    {
        m_bDeleted = true;
        m_fStartTime = 0;
    }

    /// <summary>
    /// Only RegTimer clears m_bOnce, so this fires once per registration; resetting the start time
    /// makes the first loop interval count from here.
    /// </summary>
    public void OnceRun()
    {
        if (m_bOnce)
            return;
        m_bOnce = true;

        m_fStartTime = Time.time;
        if (cbfuc_Event != null)
        {
            if (!cbfuc_Event())
            {
                m_bDeleted = true;
            }
        }
    }

    /// <summary>
    /// A zero start time marks a fresh registration, and that call only records the time. Example
    /// with RegTimer(cb, 1, 2) first played at t=10: it returns true until t=12, then OnceRun fires
    /// cb and resets the start, and cb repeats whenever more than 1 second has passed.
    /// </summary>
    public bool Play()
    {
        if (m_bDeleted)
        {
            return false;
        }

        if (m_fStartTime == 0.0f)
        {
            m_fStartTime = Time.time;
            return true;
        }

        if (m_bWaitflag)
        {
            if (Time.time - m_fStartTime < m_fWaitTime )
            {
                return true;
            }
        }
        m_bWaitflag = false;

        //Once
        OnceRun();

        if (Time.time - m_fStartTime > m_fLooftime)
        {
            if (cbfuc_Event != null)
            {
                if (!cbfuc_Event())
                {
                    m_bDeleted = true;
                    return false;
                }
            }
            m_fStartTime = Time.time;
        }
        return true;
    }
};

public class CWTimerManager
{
    public CWTimerManager()
    {
    }

    public void AddTimer(CWTimerEvent.CallBack_TimerEvent fuc, float fLooftime, float fWaitTime = 0.0f)
    {
        // The slot advances before use, so adds go to slots 1 to 4, then 0, and the sixth replaces
        // the first.
        m_nCount++;
        m_nCount %= m_nMaxCount;

        m_List[m_nCount] = null;
        m_List[m_nCount] = new CWTimerEvent();
        m_List[m_nCount].RegTimer(fuc, fLooftime, fWaitTime);
    }

    /// <summary>
    /// Takes a raw slot from 0 to 4; AddTimer does not return the slot it used.
    /// </summary>
    public void DeleteTimer(int nIndex)
    {
        m_List[nIndex] = null;
    }

    public void Play()
    {
        for(int i = 0; i < m_nMaxCount; ++i)
        {
            if(m_List[i] != null)
                m_List[i].Play();
        }
    }

    private const int m_nMaxCount = 5;

    private int m_nCount = 0;
    private CWTimerEvent[] m_List = new CWTimerEvent[m_nMaxCount];
};

public class TimerLoofValue
{
    private struct TData
    {
        public float m_fStart;
        public float m_fDelay;
        public int m_nCount;
        public int m_nNowCount;
        public bool m_bflag;
    };

    TData[] m_Array;

    public TimerLoofValue(int ncnt)
    {
        m_Array = new TimerLoofValue.TData[ncnt];
    }

    public void RegFlag(int num, float fLoofTime, int ncnt = 0)
    {
        m_Array[num].m_fDelay = fLoofTime;
        m_Array[num].m_fStart = Time.time;
        m_Array[num].m_nCount = ncnt;
        m_Array[num].m_nNowCount = 0;
        m_Array[num].m_bflag = true;
    }

    /// <summary>
    /// Returns a half sine over each period; for example, delay 2 at 1 second gives sin(π/2)=1. The
    /// first call past the period counts a cycle and returns 0. A positive count stops the slot
    /// after that many cycles, while a count of 0 repeats forever.
    /// </summary>
    public float Result(int num)
    {
        if (!m_Array[num].m_bflag)
            return 0.0f;

        float r = (Time.time - m_Array[num].m_fStart);

        if (r < m_Array[num].m_fDelay)
        {
            return Mathf.Sin((r * Mathf.PI) / m_Array[num].m_fDelay);
        }

        m_Array[num].m_nNowCount++;
        if (m_Array[num].m_nCount > 0 && m_Array[num].m_nNowCount >= m_Array[num].m_nCount)
        {
            m_Array[num].m_bflag = false;
            m_Array[num].m_fStart = 0.0f;
        }
        else
        {
            m_Array[num].m_fStart = Time.time;
        }

        return 0.0f;
    }

}
