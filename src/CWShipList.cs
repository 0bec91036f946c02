/*
 * A CWBehaviour subclass whose Init and OnceRun only call straight through to the base
 * implementations, adding no behaviour of its own.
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

public class CWShipList : CyraLio.CWBehaviour
{
    #region FUNCTION

    protected override void Init()
    {
        base.Init();
    }

    public override bool OnceRun()
    {
        return base.OnceRun();
    }

    #endregion
}
