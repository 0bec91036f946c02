/*
 * Shows a turbo button that starts the ship's turbo when boosters are held and the cooldown has
 * passed. A coroutine runs every 0.2 seconds; it drains the cooldown sprite and ends the turbo
 * after m_fLifetime, with a nonzero m_fStartTime marking the turbo as active.
 */
using UnityEngine;
using System.Collections;
using CyraLio;
using System.Runtime.InteropServices;

public class CWTurbo : CWBehaviour {
	public float m_fLifetime = 3.0f;
	public int m_nUseEnergy = 10;
	public float m_fCooltime = 5.0f;
	public float m_fCooltimeStart = 0;
	float m_fStartTime;
	public UISprite m_Sprite;
	public GameObject m_gEnergy;
	public UISprite m_gTurboSprite;
	public UILabel m_Label;
	public AudioClip m_Tubosound;
	public UILabel m_kCount;
	private Color m_kTextColor = new Color(101,91,233,255);
	[DllImport("CWExport")]
	private static extern int CBUseEnergy(int nEntity, int nEnergy);
	[DllImport("CWExport")]
	private static extern int CBGetTuboBusterCount(int nEntity);
	/// <summary>
	/// The sound plays on every click once a booster exists, before the cooldown check. While
	/// m_fCooltimeStart is still 0, dt equals the game clock, so the first activation needs
	/// Time.time above m_fCooltime.
	/// </summary>
	public void Click() {
		int nCount = CBGetTuboBusterCount(CWGame.m_ShipManager.m_nShipNumber);
		if(0 == nCount) {
			CWGame.MessageText("Turbo not found!");
			return;
		}
		CWLib.PlaySound(m_Tubosound);
		float dt = Time.time - m_fCooltimeStart;
		if(dt > m_fCooltime) {
			m_fCooltimeStart = Time.time;
			m_fStartTime = Time.time;
			m_gEnergy.SetActive(true);
			
			TweenPosition pos = m_gEnergy.GetComponent<TweenPosition>();
			if(null != pos) {
				pos.ResetToBeginning();
				pos.PlayForward();
			}
			
			m_gTurboSprite.alpha = 1.0f;
			CWGame.m_ShipManager.StartTurbo();
			nCount = CBGetTuboBusterCount(CWGame.m_ShipManager.m_nShipNumber);
			m_kCount.text = nCount.ToString();
		}
	}

	/// <summary>
	/// Empties the sprite from 1 as the cooldown runs: 2.5 s into a 5 s cooldown gives 0.5.
	/// </summary>
	void Cooltime() {
		if(0 == m_fCooltimeStart) {
			return;
		}
		
		float dt = Time.time - m_fCooltimeStart;
		m_Sprite.fillAmount = 1.0f-(dt / m_fCooltime);
	}

	protected override void Init() {
		int nCount = CBGetTuboBusterCount(CWGame.m_ShipManager.m_nShipNumber);
		if(0 == nCount) {
			CWDisable();
		} else {
			CWActive();
		}
		m_kCount.text = nCount.ToString();
		StartCoroutine("RunCoroutine");
		base.Init();
	}

	void CWDisable() {
		if(null == m_Label) {
			return;
		}
		
		m_Sprite.enabled = false;
		m_Label.color = Color.gray;
	}

	void CWActive() {
		if(null == m_Label) {
			return;
		}
		
		m_Sprite.enabled = true;
		m_Label.color = m_kTextColor;
	}

	/// <summary>
	/// Polled every 0.2 s, so with a 3 s lifetime the turbo ends between 3 and 3.2 s after it
	/// began; Run is called only while the turbo is active.
	/// </summary>
	void RunFuction() {
		Cooltime();
		if(0 == m_fStartTime) {
			return;
		}
		
		float dt = Time.time - m_fStartTime;
		if(dt > m_fLifetime) {
			m_gTurboSprite.alpha = 0.2f;
			m_fStartTime = 0.0f;
			CWGame.m_ShipManager.EndTurbo();
			return;
		}		
		Run();
	}	

	IEnumerator RunCoroutine ()
	{
		while(true) {
			RunFuction();
			yield return new WaitForSeconds(0.2f);
		}
	}	
}
