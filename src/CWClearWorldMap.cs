/*
 * At Init, reads the native save position and lists the files in Application.persistentDataPath.
 * When there are at least 100 files, a coroutine goes through them one at a time. It deletes each
 * file whose name starts with "X_Z" coordinates lying at least m_nRadius from the save position.
 */
using UnityEngine;
using System.Collections;
using System;
using System.IO;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using CyraLio;

public class CWClearWorldMap : CWBehaviour {
    public int m_nRadius = 2000;
    DirectoryInfo m_directinfo;
    FileInfo[] m_files;
    private int m_nStartX;
    private int m_nStartZ;

    [DllImport("CWExport")]
    private static extern void CBGetSavePos(ref int x, ref int z);

    private void deleteDirs() {
        if (m_files != null) {
            for (int i = 0; i < m_files.Length; i++) {
                if (m_files[i] != null) {
                    Debug.Log("파일 삭제:" + m_files[i].FullName + "__over");
                    m_files[i].Delete();
                    m_files[i] = null;
                }
            }
        }
    }

    bool CheckDeleteFile(string szfilename) {
        // The name is split on underscores, and the first two parts are read as X and Z. Names
        // with no underscore are kept.
        string[] sztemp = szfilename.Split('_');
        if (sztemp.Length < 2)
            return false;
        int nPosX = CWLib.ConvertInt(sztemp[0]);
        int nPosZ = CWLib.ConvertInt(sztemp[1]);
        // 세이브위치에 거리체크
        if (nPosX == 0 || nPosZ == 0)
            return false;
        // Squared distances are compared, which avoids a square root. Example: save at (100,100)
        // and file "2200_100_a" gives 2100² = 4,410,000, which is at least 2000² = 4,000,000, so
        // the file is deleted.
        int nRadius = (nPosX - m_nStartX) * (nPosX - m_nStartX) + (nPosZ - m_nStartZ) * (nPosZ - m_nStartZ);
        if (nRadius >= m_nRadius * m_nRadius)
            return true;
        return false;
    }


    private IEnumerator ClearWorld() {
        if (m_files != null) {
            for (int i = 0; i < m_files.Length; i++) {
                if (m_files[i] != null && CheckDeleteFile(m_files[i].Name) == true) {
                    Debug.Log("World File delete! =" + m_files[i].FullName);
                    m_files[i].Delete();
                    m_files[i] = null;
                }
                // The 10-second wait comes after every file, deleted or not, so 100 files take
                // over 16 minutes to go through.
                yield return new WaitForSeconds(10.0f);
            }
        }
    }

    protected override void Init() {
        CBGetSavePos(ref m_nStartX, ref m_nStartZ);
        m_directinfo = new DirectoryInfo(Application.persistentDataPath);
        m_files = m_directinfo.GetFiles();

        if (m_files == null)
            return;
        // With fewer than 100 files, Init returns before starting the coroutine or calling
        // base.Init.
        if (m_files.Length < 100)
            return;

        StartCoroutine("ClearWorld");
        base.Init();
    }
}
