/*
 * Shows a marker while the native storage reports blocks. The object deactivates itself at Init
 * when the count is zero, and during the half-second polling as soon as the count drops to zero or
 * below.
 */
using UnityEngine;
using System;
using System.Runtime.InteropServices;
using Random = UnityEngine.Random;
using System.Collections;
using System.Collections.Generic;
using Hashtable = System.Collections.Hashtable;
using Debug = UnityEngine.Debug;
using Time = UnityEngine.Time;

public class CWStorageCheck : CyraLio.CWBehaviour
{
    public GameObject m_gMark;
	[DllImport("CWExport", EntryPoint = "CBGetStorageBlockCount")]
	static private extern int CBGetStorageBlockCount();
	
	protected override void Init()
    {
        base.Init();

        
        if( CBGetStorageBlockCount( ) == 0 )
        {
            // Deactivating the object also stops any polling, since Unity halts coroutines on
            // inactive objects.
            gameObject.SetActive( false );

            return;
        }

        StartCoroutine( "RunCoroutine" );
    }
 	private IEnumerator RunCoroutine()
	{
	    while( true )
		{
            RunFuction( );

            yield return new WaitForSeconds( 0.5f);
		}
    }
    void RunFuction()
    {
        int nCnt = CBGetStorageBlockCount();

        if( nCnt > 0 )
        {
            // Only activates the marker; once active, the marker is never hidden here.
            m_gMark.SetActive( true );
        }
        else
        {
            gameObject.SetActive( false );
        }
    }
}
