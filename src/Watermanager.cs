/*
 * Keeps one water plane centered on the 256-unit grid cell under the camera, at a height taken
 * from the native engine. The plane is scaled to 768 units, three cells across, so it also covers
 * the neighboring cells. Start places it from the hero position, and Update moves it only when the
 * camera crosses into another cell.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class Watermanager : MonoBehaviour {

    [DllImport("CWExport", CallingConvention = CallingConvention.Cdecl)]
    static extern void CBGetHeroPos(ref Vector3 vPos);

    [DllImport("CWExport", CallingConvention = CallingConvention.Cdecl)]
    static extern float CBWaterHeight();

    // 바닥에 깔릴 물 오브젝트
    public GameObject g_gWater;

    Vector3 vPos = new Vector3();
    const int g_nSize = 256;
    int m_nX;
    int m_nZ;

    void MakeWater()
    {
        float x, z;
        float height = CBWaterHeight(); //높이 높이 

        // Example: cell index 2 gives a center at 2*256+128 = 640.
        x = (m_nX * g_nSize) + (g_nSize/2);
        z = (m_nZ * g_nSize) + (g_nSize/2);

        Vector3 vPos = new Vector3(x, height, z);
        g_gWater.transform.position = vPos;
    }

    // Use this for initialization
    void Start () {

        Debug.Log("Watermanager start!");

        CBGetHeroPos(ref vPos);

        m_nX = (int)vPos.x / g_nSize;
        m_nZ = (int)vPos.z / g_nSize;


        g_gWater.transform.localScale = new Vector3(768f, 1f, 768f);

        MakeWater();
    }

    bool CheckArea(Vector3 vPos)
    {
        int x = (int)vPos.x / g_nSize;
        int z = (int)vPos.z / g_nSize;

        if (m_nX != x || m_nZ != z)
            return true;

        return false;
    }

    // Update is called once per frame
    void Update()
    {

        CWMainCamera.GetPos(ref vPos); 

        if(CheckArea(vPos))
        {
            m_nX = (int)vPos.x / g_nSize;
            m_nZ = (int)vPos.z / g_nSize;

            MakeWater();
        }

    }
}
