/*
 * The rankers of the world: Begin reads the ranking (names and scores of the ranked players, best
 * first) from the native library.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;
using CWStruct;

public class CWRankerAreamanager : CWSingleton<CWRankerAreamanager>
{
    [DllImport("CWExport")]
    static extern int CBGetRankingCount();

    [DllImport("CWExport")]
    static extern IntPtr CBGetRankingDataByNumber(int num, ref STRUCTCCWShipItem nData, ref int nScore);

    public List<string> m_kNames = new List<string>();
    public List<int> m_kScores = new List<int>();

    public void Begin()
    {
        m_kNames.Clear();
        m_kScores.Clear();
        int nCount = CBGetRankingCount();
        for (int i = 0; i < nCount; i++)
        {
            STRUCTCCWShipItem kItem = new STRUCTCCWShipItem();
            int nScore = 0;
            IntPtr ptr = CBGetRankingDataByNumber(i, ref kItem, ref nScore);
            m_kNames.Add(ptr == IntPtr.Zero ? string.Empty : Marshal.PtrToStringAnsi(ptr));
            m_kScores.Add(nScore);
        }
    }
}
