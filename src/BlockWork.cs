/*
 * Static edit hooks. EndAction1 runs the native block action and EndAction2 deletes the selected
 * blocks natively, both only while CWGame.m_bEditallow is set. The begin hooks do nothing.
 */
using CW2G;
using CyraLio;
using UnityEngine;

public class BlockWork : MonoBehaviour
{
    [System.Runtime.InteropServices.DllImport("CWExport")]
    static extern void CBAction();
    
    [System.Runtime.InteropServices.DllImport("CWExport")]
    static extern void CBBlockSelectDelete();
    
    void Start()
    {
    }

    void Update()
    {
    	
    }

    public static void BeginAction1()
    {

    } 
    public static void BeginAction2()
    {

    }

        
    public static void EndAction1()
    {
        if (CWGame.m_bEditallow)
        {
            CBAction();
        }
    }
        
    public static void EndAction2()
    {
        if (CWGame.m_bEditallow)
        {
            CBBlockSelectDelete();
        }
    }

}
