/*
 * Keeps a per-day play count in a three-line file: the yyyyMMdd date, the count, and the ticks of
 * the day it was written. Start reloads the count when the date matches today, else resets it,
 * clears World through CWLib.DelDir if the saved day is two or more days old, and rewrites the
 * file; AddData bumps and saves the count.
 */
using UnityEngine;
using System;
using CommonDefine;
using CWCom;
using CyraLio;

public class CWDayCount : CWSingleton<CWDayCount>
{
    private int m_nCount;
    private int m_nMaxCount = 5;

    private string m_szToday;
    void GameReadInfo()
    {
        string szPath = Application.persistentDataPath;
        szPath += "/dddd2";
        // With no file, nothing is written here; the count stays 0 until AddData saves it.
        if (System.IO.File.Exists(szPath) == false) return;

        System.IO.StreamReader file = new System.IO.StreamReader(szPath);
        string readStr;
        readStr = file.ReadLine();
        if (readStr == m_szToday)
        {
            readStr = file.ReadLine();
            m_nCount = CWLib.ConvertInt(readStr);
        }
        else
        {
            file.ReadLine();
            m_nCount = 0;
        }
        readStr = file.ReadLine();
        if(readStr != null)
        {
            long l = CWLib.ConvertLong(readStr);
            DateTime ICurrentTime = new DateTime(l);
            TimeSpan ts = DateTime.Today - ICurrentTime;
            // Saved day the 3rd and today the 5th gives ts.Days of 2, so the world data is
            // cleared; a one-day gap keeps it.
            if(ts.Days >= 2)
            {
                CWLib.DelDir("World");
            }
        }
        file.Close();

        GameWrite();
    }
    void GameWrite()
    {
        string szPath = Application.persistentDataPath;
        szPath += "/dddd2";
        using (System.IO.StreamWriter file = new System.IO.StreamWriter(szPath))
        {
            file.WriteLine(m_szToday);
            file.WriteLine(m_nCount.ToString());
            DateTime ICurrentTime = DateTime.Today;
            file.WriteLine(ICurrentTime.Ticks.ToString());
            file.Close();
        }
    }
    public bool AddData()
    {
        CWCom.CommonDefine.LEVEL_GROUP l = CWGame.GetlevelGroup();
        if ((int)l <= 1)
        {
            m_nMaxCount = 1000;
        }
        else
        {
            m_nMaxCount = 10;
        }
        
        m_nCount++;
        GameWrite();
        return true;
    }
	// Use this for initialization
	void Start () {
        // m_szToday must be set before GameReadInfo compares it with the saved date.
        m_szToday = DateTime.Now.ToString("yyyyMMdd");
        GameReadInfo();
	}
	
	// Update is called once per frame
	void Update () {
	}
}
