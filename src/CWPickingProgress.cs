/*
 * Each frame sets the UISlider on this object to picked blocks over the maximum for entity
 * m_nNumber, e.g. 3 of 12 gives 0.25.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class CWPickingProgress : MonoBehaviour {
	public int m_nNumber;

	[DllImport("CWExport")]
	private static extern int CBGetPickMaxCount(int nEntity);
	[DllImport("CWExport")]
	private static extern int CBGetPickingBlockCount(int number);

	UISlider m_Slider;
	// Use this for initialization
	void Start () {
		m_Slider = GetComponent<UISlider>();
	}
	
	// Update is called once per frame
	void Update () {
		// A zero maximum gives an empty slider instead of a division by zero.
		if(CBGetPickMaxCount(m_nNumber)==0)
		{
			m_Slider.value = 0;
			return;
		}
		m_Slider.value = (float)CBGetPickingBlockCount(m_nNumber)/(float)CBGetPickMaxCount(m_nNumber);
	}
}
