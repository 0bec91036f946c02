/*
 * Eases an object's rotation toward a target rotation on each Run. InitAngle resets both the
 * rotation and the target and enables the easing; SetAngle adds degrees about Z to the target.
 */
using UnityEngine;
using System;
using Random = UnityEngine.Random;
using System.Collections;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using Hashtable = System.Collections.Hashtable;
using Debug = UnityEngine.Debug;
using Transform = UnityEngine.Transform;
using Time = UnityEngine.Time;
public class CWShootUIAngle : CyraLio.CWBehaviour
{
    public  float fSpeed = 1.0f;

    private Quaternion  m_qRot = new Quaternion();
    bool                bflag;
    void AngleRun()
    {
        // Each frame closes a fraction deltaTime × fSpeed of the remaining gap; at 60 fps with
        // speed 1, that is about 1/60.
        transform.rotation = Quaternion.Lerp(transform.rotation, m_qRot, Time.deltaTime * fSpeed);
    }
    
    public void InitAngle()
    {
        transform.rotation = new Quaternion();
        m_qRot = transform.rotation;

        bflag = true;
    }

    public void SetAngle( int nEulurAngle )
    {
        // Offsets accumulate, so two calls of 30 leave the target 60 degrees further round.
        m_qRot.eulerAngles += new Vector3(0,0,nEulurAngle);
    }

    protected override void Init()
    {
        base.Init();
    }

    public override void Run()
    {
        // Nothing rotates until InitAngle has been called.
        if( bflag == false ) return;

        AngleRun();

        base.Run();
    }
}
