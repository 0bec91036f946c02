/*
 * The player's friends, as the native friend list gives them (ids and names); it asks for the list
 * when it starts and every REFRESHTIME seconds after. GetFriend hands out the friends in turn for
 * calling one in.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;

public class CWFriendManager : CWSingleton<CWFriendManager>
{
    [DllImport("CWExport")]
    static extern void CBAskFriendlist();
    [DllImport("CWExport")]
    static extern int CBGetFriendList_OK();
    [DllImport("CWExport")]
    static extern int CBGetFriendList_Count();
    [DllImport("CWExport")]
    static extern int CBGetFriendList(int num, ref int nUserID, ref int nLevel, ref int nScore, ref int nOnline);
    [DllImport("CWExport")]
    static extern IntPtr CBGetFriendName(int num);

    const float REFRESHTIME = 10f;

    public struct FRIEND
    {
        public int m_nUserID;
        public string m_szName;
        public int m_nCountry; // not given by the friend list: 0
    }

    public List<FRIEND> m_kFriends = new List<FRIEND>();
    int m_nNext;

    void Start()
    {
        StartCoroutine(LoadCoroutine());
    }

    IEnumerator LoadCoroutine()
    {
        while (true)
        {
            CBAskFriendlist();
            while (CBGetFriendList_OK() == 0)
                yield return null;
            m_kFriends.Clear();
            int nCount = CBGetFriendList_Count();
            for (int i = 0; i < nCount; i++)
            {
                FRIEND kFriend = new FRIEND();
                int nLevel = 0, nScore = 0, nOnline = 0;
                if (CBGetFriendList(i, ref kFriend.m_nUserID, ref nLevel, ref nScore, ref nOnline) == 0)
                    continue;
                IntPtr ptr = CBGetFriendName(i);
                kFriend.m_szName = ptr == IntPtr.Zero ? string.Empty : Marshal.PtrToStringAnsi(ptr);
                m_kFriends.Add(kFriend);
            }
            yield return new WaitForSeconds(REFRESHTIME);
        }
    }

    public bool IsFriend(int nUserID)
    {
        foreach (FRIEND kFriend in m_kFriends)
        {
            if (kFriend.m_nUserID == nUserID)
                return true;
        }
        return false;
    }

    public int GetUseCount()
    {
        return m_kFriends.Count;
    }

    // The next friend in turn: its id, name and country.
    public void GetFriend(ref int nUserID, ref string szName, ref int nCountry)
    {
        if (m_kFriends.Count == 0)
            return;
        FRIEND kFriend = m_kFriends[m_nNext % m_kFriends.Count];
        m_nNext++;
        nUserID = kFriend.m_nUserID;
        szName = kFriend.m_szName;
        nCountry = kFriend.m_nCountry;
    }
}
