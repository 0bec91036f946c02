/*
 * Polls the native pick-block counters every half second from a coroutine started in Init and
 * reflects them on a fill slider and a mark icon. The mark shows only while something is held,
 * picks one of two sprites by the picking state, and runs its position tween only while the box is
 * full.
 */
using UnityEngine;
using System.Collections;
using CyraLio;
using System.Runtime.InteropServices;

public class CWPickblockMark : CWBehaviour {
	public UISprite m_Sprite1;
	public UISprite m_Sprite2;
	public UISlider m_Slider;
	public GameObject m_gMark;
	bool m_bflag = false;

	[DllImport("CWExport")]
	private static extern int CBGetPickingBlockState();
	[DllImport("CWExport")]
	private static extern int CBGetNowPickBlock();
	[DllImport("CWExport")]
	private static extern int CBGetMaxPickBlock();
	
	protected override void Init()
	{
		m_bflag = false;
		base.Init();
		// Started by name, so renaming RunCoroutine would stop the polling without an error at
		// compile time.
		StartCoroutine("RunCoroutine");
	}

	IEnumerator RunCoroutine()
	{
		while(true)
		{
			RunFuction();
			yield return new WaitForSeconds(0.5f);
		}
	}
	
	void RunFuction()
	{
		int nPickingCount = CBGetNowPickBlock();
		int nPickingMax = CBGetMaxPickBlock();
		float fValue = (float)nPickingCount / (float)nPickingMax;
		if(m_Slider != null)
			m_Slider.value = fValue;
		if(nPickingCount == nPickingMax)
		{
			// m_bflag shows the full-box message once each time the count reaches the maximum;
			// dropping below it rearms the message.
			if(m_bflag == false)
				ShipMainUI.MessageShow("box is full", Color.yellow);
			m_bflag = true;
		}
		else
			m_bflag = false;

		if(nPickingCount > 0)
		{
			m_gMark.SetActive(true);
			if(CBGetPickingBlockState()==2)
			{
				m_Sprite1.gameObject.SetActive(true);
				m_Sprite2.gameObject.SetActive(false);
			}
			else
			{
				m_Sprite1.gameObject.SetActive(false);
				m_Sprite2.gameObject.SetActive(true);
			}
			TweenPosition kTween = m_gMark.GetComponent<TweenPosition>();
			if(m_bflag == true)
			{
				if(kTween != null)
					kTween.enabled = true;
			}
			else
			{
				if(kTween != null)
					kTween.enabled = false;
			}
		}
		else
			m_gMark.SetActive(false);
	}
}
