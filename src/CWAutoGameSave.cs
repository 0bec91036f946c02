/*
 * Calls the native CBBlockMapSave every m_fLoofTime seconds (10 by default) from a coroutine
 * started in Start, and skips the save while CWGame.g_bGameStart is false.
 */
using UnityEngine;
using System.Collections;
using System.Runtime.InteropServices;

public class CWAutoGameSave : MonoBehaviour {
    public float m_fLoofTime = 10.0f;

    [DllImport("CWExport")]
    private static extern void CBBlockMapSave();

    void Start () {
        StartCoroutine("RunCoroutine");
	}

    private IEnumerator RunCoroutine() {
        while (true) {
            if (CWGame.g_bGameStart) {
                CBBlockMapSave();
            }
            yield return new WaitForSeconds(m_fLoofTime);
        }
    }
}
