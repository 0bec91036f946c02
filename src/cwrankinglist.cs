/*
 * Fills a ten-row dungeon ranking once the native score list is complete. The coroutine first
 * blanks and hides every row, then checks every 0.2 s until the end flag reads 1. It then shows
 * one row every 0.2 s and highlights the row whose name matches the local user.
 */
using UnityEngine;
using System;
using System.Runtime.InteropServices;
using System.Globalization;
using System.Collections;

public class CWRankinglist : MonoBehaviour {
	[Serializable]
	public struct FIELDSTRUCT {
		public UILabel m_kRank;
		public UILabel m_kName;
		public UILabel m_kScore;
	}
	public CWRankinglist.FIELDSTRUCT[] m_FieldData;
	
	[DllImport("CWExport")]
	private static extern int CBGetDungeonRanking();
	[DllImport("CWExport")]
	private static extern int CBIsDungeonScoreEnd();	
	[DllImport("CWExport")]
	private static extern int CBGetScoreListbyScore(int num);
	[DllImport("CWExport")]
	private static extern System.IntPtr CBGetScoreListbyName(int num);
	
	void Start () {
		StartCoroutine("ScoreCoroutine");
	}
	
	/// <summary>
	/// m_FieldData needs at least ten entries, since the fill loop always writes rows 0 to 9.
	/// </summary>
	IEnumerator ScoreCoroutine () {
		int i=0;
		for(i=0; i<m_FieldData.Length; ++i) {
			m_FieldData[i].m_kName.text = string.Empty;
			m_FieldData[i].m_kName.gameObject.SetActive(false);
			m_FieldData[i].m_kRank.text = string.Empty;
			m_FieldData[i].m_kRank.gameObject.SetActive(false);
			m_FieldData[i].m_kScore.text = string.Empty;
			m_FieldData[i].m_kScore.gameObject.SetActive(false);
		}
		string szmyName = CWSingleton<CWClientManager>.GetInstance.m_szUserName;
		int rank = 0;
		while(true) {
			if(CBIsDungeonScoreEnd() == 1) {
				for(i=0; i<10; ++i) {
					m_FieldData[i].m_kRank.text = (i+1).ToString();
					int score = CBGetScoreListbyScore(i);
					if(i==0) { 
						rank = score;
					}
					// The #,# format groups thousands, so 12345 shows as 12,345, while a score of
					// 0 gives an empty string.
					m_FieldData[i].m_kScore.text = score.ToString("#,#", CultureInfo.InvariantCulture);
					string szName = Marshal.PtrToStringAnsi(CBGetScoreListbyName(i));
					m_FieldData[i].m_kName.text = szName;
					m_FieldData[i].m_kName.gameObject.SetActive(true);
					m_FieldData[i].m_kRank.gameObject.SetActive(true);
					m_FieldData[i].m_kScore.gameObject.SetActive(true);
					// The name match ignores case; every other row gets white on all three labels.
					if(szmyName.Equals(szName, StringComparison.CurrentCultureIgnoreCase)) {
						m_FieldData[i].m_kName.color = Color.yellow;
						m_FieldData[i].m_kRank.color = Color.red;
						m_FieldData[i].m_kScore.color = Color.cyan;
					} else {
						m_FieldData[i].m_kName.color = Color.white;
						m_FieldData[i].m_kRank.color = Color.white;
						m_FieldData[i].m_kScore.color = Color.white;					
					}
					yield return new WaitForSeconds(0.2f);
				}
				break;
			}
			yield return new WaitForSeconds(0.2f);
		}
	}
}
