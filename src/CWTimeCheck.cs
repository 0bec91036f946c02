/*
 * Shows a countdown built from the GameValues.g_GameTime setting plus 6, minus the seconds elapsed
 * since OnceRun recorded the start time, reduced by 1 before display. In its last 30 seconds the
 * label turns red and gets a pulsing alpha tween.
 */
using UnityEngine;
using System;

using Random = UnityEngine.Random;
using System.Collections;
using Hashtable = System.Collections.Hashtable;
using Debug = UnityEngine.Debug;
using Transform = UnityEngine.Transform;
using Time = UnityEngine.Time;
using Component = UnityEngine.Component;

public class CWTimeCheck : CyraLio.CWBehaviour
{
    private   DateTime   m_StartTime ;
    public  TweenAlpha  m_kTimeTweenAlpha;
    public UILabel       m_kLabelTime;

    public  override bool OnceRun()
	{
		m_StartTime = DateTime.Now;

        return base.OnceRun();
    }
    public override void Run()
    {
        SetTime();

        base.Run();
    }
   
    void SetTime()
    {
        DateTime dt = DateTime.Now;

        TimeSpan kTime  =  dt - m_StartTime;

        // For example, with g_GameTime 120 and 0 seconds elapsed this is 126. The decrement below
        // makes it 125, which splits into 2 and 5 and shows "02:05".
        int nTime = GameValues.g_GameTime + 6 - (int)kTime.TotalSeconds;

        // At exactly 0 the label keeps its previous text for that frame.
        if(  nTime == 0 )   return;

        nTime--;

        string  szText = String.Empty;
        int nHour = 0;
        int nMinute = 0;
        int nSecont = 0;

        if (nTime > 59)
        {
            nHour = nTime / 60;

            nTime -= nHour * 60;

            if (nHour > 0)
            {
                szText += nHour.ToString("00") + ":";
            }
        }

        // A negative remainder appends nothing, and because nHour and nSecont both stay 0 it takes
        // the red branch with an empty label.
        if (nTime > -1)
        {
            nSecont = nTime;
            szText += nSecont.ToString("00");
        }
        
        // This branch applies with no leading part and 30 or fewer seconds left. The tween is
        // added once and then reused while it stays referenced.
        if (nHour < 1 && nSecont < 31)
        {
            if (m_kTimeTweenAlpha == null)
            {
                m_kTimeTweenAlpha = m_kLabelTime.gameObject.AddComponent<TweenAlpha>();
                m_kTimeTweenAlpha.from = 1.0f;
                m_kTimeTweenAlpha.to = 0.0f;
                m_kTimeTweenAlpha.style = UITweener.Style.PingPong;
                m_kTimeTweenAlpha.duration = 0.5f;
            }
            m_kLabelTime.text = "[FF0000]" +  szText;
        }
        else
        {
            if (m_kTimeTweenAlpha != null)
            {
                m_kTimeTweenAlpha = null;
            }
            m_kLabelTime.text = szText;
        }
    }
}
