using UnityEngine;
using System.Runtime.InteropServices;

public class WorldTest : MonoBehaviour
{
    [DllImport("CWExport")]
    private static extern void CBLoadWorldMap();
    [DllImport("CWExport")]
    private static extern void CBWorldampSave();

    void OnDestroy()
    {
		Debug.Log("CBWorldampSave() -- Destory!!!!!");
        CBWorldampSave();
    }
    // Use this for initialization
    void Start()
    {
		CBLoadWorldMap ();
    }

    // Update is called once per frame
    void Update()
    {

    }
}
