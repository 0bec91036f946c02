/*
 * Presses a child button automatically after m_fTime seconds. Init starts the timer, and each Run
 * in which it reports its end executes the first onClick delegate of the first UIButton found
 * among the children.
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

public class CWTimeButton : CyraLio.CWBehaviour
{
    public  float       m_fTime       = 2.0f;

    private CWTimer     m_Timer       = new CWTimer( );

    protected override void Init()
    {
        m_Timer.Begin( m_fTime );

        base.Init();
    }
    
    public override void Run()
    {
        if( m_Timer.IsEnd() )
        {
            // The button is searched for on every Run in which the timer has ended, not cached.
            UIButton btt = this.GetComponentInChildren<UIButton>();

            if( btt != null )
            {
                EventDelegate t = btt.onClick[0];

                if( t != null )
                {
                    t.Execute();
                }
            }
        }

        base.Run();
    }
}
