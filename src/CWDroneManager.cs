/*
 * Hands out drones: a copy of the prefab of the drone type (a plain drone object when there is no
 * prefab), carrying a CWDrone with the record of its type. Clear removes every drone handed out.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using CWStruct;

public class CWDroneManager : MonoBehaviour
{
    [DllImport("CWExport")]
    static extern void CBGetWeaponData(int nID, ref STRUCTCCWWeapon kData);

    public GameObject[] m_gPrefab;

    static CWDroneManager m_kThis;
    static List<GameObject> m_kDrones = new List<GameObject>();

    void Awake()
    {
        m_kThis = this;
    }

    public static void Clear()
    {
        foreach (GameObject gg in m_kDrones)
        {
            if (gg != null)
                Destroy(gg);
        }
        m_kDrones.Clear();
    }

    public static GameObject GetNewDrone(int nType, int nLevel, Vector3 vPos)
    {
        GameObject gDrone;
        if (m_kThis != null && m_kThis.m_gPrefab != null && nType >= 0 && nType < m_kThis.m_gPrefab.Length && m_kThis.m_gPrefab[nType] != null)
        {
            gDrone = (GameObject)Instantiate(m_kThis.m_gPrefab[nType]);
        }
        else
        {
            gDrone = new GameObject("Drone");
        }
        gDrone.name = string.Format("Drone{0}_{1}", nType, nLevel);
        gDrone.transform.position = vPos;

        CWDrone kDrone = gDrone.GetComponent<CWDrone>();
        if (kDrone == null)
            kDrone = gDrone.AddComponent<CWDrone>();
        if (nType > 0)
            CBGetWeaponData(nType, ref kDrone.m_kDroneData);

        m_kDrones.RemoveAll(g => g == null);
        m_kDrones.Add(gDrone);
        return gDrone;
    }
}
