/*
 * Drives a two-level tab menu: each top entry has two child buttons, bt1 and bt2, and each index
 * owns one second-level panel. Selecting index n shows bt1 on entry n, bt2 on the others, and only
 * panel n. Init clears the menu first, which shows bt1 on every entry and hides every panel.
 */
using UnityEngine;
using CyraLio;

public class CWEditmenu : CWBehaviour {
	public GameObject[] m_gMenuList;	
	public GameObject[] m_gSecendMenu;	
	/// <summary>
	/// An index outside both arrays, such as -1, leaves every entry on bt2 and every panel hidden.
	/// </summary>
	void Display(int nSelect) {
		for(int i=0; i<m_gMenuList.Length; ++i) {
			GameObject op1 = CWLib.FindChild(m_gMenuList[i], "bt1");
			GameObject op2 = CWLib.FindChild(m_gMenuList[i], "bt2");
			if(nSelect == i) {
				op1.SetActive(true);
				op2.SetActive(false);
			} else {
				op1.SetActive(false);
				op2.SetActive(true);			
			}
		}

		for(int i=0; i<m_gSecendMenu.Length; ++i) {
			if(i == nSelect) {
				m_gSecendMenu[i].SetActive(true);
			} else {
				m_gSecendMenu[i].SetActive(false);
			}
		}
	}
	
	public void OnFirst1() {
		Display(0);
	}

	public void OnFirst2() {
		Display(1);
	}
	
	public void OnFirst3() {
		Display(2);
	}
	
	public void OnFirst4() {
		Display(3);
	}
	
	public void OnClear() {
		for(int i=0; i<m_gMenuList.Length; ++i) {
			GameObject op1 = CWLib.FindChild(m_gMenuList[i], "bt1");
			GameObject op2 = CWLib.FindChild(m_gMenuList[i], "bt2");
			op1.SetActive(true);
			op2.SetActive(false);
		}

		for(int i=0; i<m_gSecendMenu.Length; ++i) {
			m_gSecendMenu[i].SetActive(false);
		}
	}

	protected override void Init ()
	{
		OnClear();
		base.Init ();
	}	
}
