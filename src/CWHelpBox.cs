/*
 * Help popup that Begin shows and fills with a title and a record line. It then shows either the
 * HP panel with two numbers (bType true) or a subtitle label (bType false), hiding the other one.
 */
using System.Globalization;
using UnityEngine;

public class CWHelpBox : CWPopupBehaviour
{
	//--------------------------------------------------------------------------
	public UILabel m_kTitle;
	public UILabel m_kRecord;
	public UILabel m_kSubRecord;
	public GameObject m_gGameObject;

	public GameObject m_gHPObject;
	public UILabel m_kHP1;
	public UILabel m_kHP2;

	//--------------------------------------------------------------------------
	public void Begin(bool bType, string szTitle, string szRecord, string szSub, int nHp1 = 0, int nHp2 = 0)
	{
		gameObject.SetActive(true);
		m_kTitle.text = szTitle;
		m_kRecord.text = szRecord;
		if (bType)
		{
			m_gHPObject.SetActive(true);
			m_kSubRecord.gameObject.SetActive(false);
	
			// "#,0" with the invariant culture groups thousands with commas, so 12345 becomes
			// "12,345" and 0 stays "0".
			m_kHP1.text = nHp1.ToString("#,0", CultureInfo.InvariantCulture);
			m_kHP2.text = nHp2.ToString("#,0", CultureInfo.InvariantCulture);
		}
		else
		{
			m_gHPObject.SetActive(false);
			m_kSubRecord.gameObject.SetActive(true);
			m_kSubRecord.text = szSub;
		}
		m_gGameObject.SetActive(true);
		
	}
}
