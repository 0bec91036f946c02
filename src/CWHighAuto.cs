/*
 * Toggle button for GameValues.g_bHighAutoMove. CWActive and CWDisable set the flag together with
 * the background and label colour, and Init makes the visuals match the flag.
 */
using UnityEngine;

public class CWHighAuto : CyraLio.CWBehaviour {

	public UISprite m_BkImage;
	public UILabel m_Label;

	bool m_bActive = false;

	Color m_kTextColor = new Color32(101,91,233,255);

	public void ActiveAuto()
	{
		CWActive();
		m_bActive = GameValues.g_bHighAutoMove;
	}

	public void CWClick()
	{
		if(GameValues.g_bHighAutoMove == false)
		{
			CWActive();
		}
		else 
		{
			CWDisable();
		}

		m_bActive = GameValues.g_bHighAutoMove;
	}

	void CWDisable()
	{
		GameValues.g_bHighAutoMove = false;
		m_BkImage.enabled = false;
		m_Label.color = Color.gray;
	}


	void CWActive()
	{	 
		GameValues.g_bHighAutoMove = true;
		m_BkImage.enabled = true;
		m_Label.color = m_kTextColor;
	}

	/// <summary>
	/// Changes only the visuals and leaves the flag as it is.
	/// </summary>
	void CWClose()
	{	
		m_BkImage.enabled = false;
		m_Label.color = Color.gray;
	}

	protected override void Close()
	{
		base.Close();
	}

	protected override void Init()
	{ 
		if(GameValues.g_bHighAutoMove)
		{
			CWActive();
		}
		else 
		{
			CWDisable();
		}
		
		base.Init(); 	

	} 
}
