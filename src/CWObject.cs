/*
 * Base scene object carrying a client id and an optional progress bar that shows health. GetHP and
 * GetMaxHP default to 0 and 1 so that subclasses can supply real values. HitDamage pushes the
 * object with a short CWHitMove when a hitter is given. It then sets the bar to HP over max HP,
 * never below 0.1 while HP is positive, and to 0 once HP reaches zero or less.
 */
using UnityEngine;
using CyraLio;

public class CWObject : CWBehaviour
{
	public int m_nClientID;
	public CWProgressBar m_csProgressBar;
	
	//---------------------------------------------------------------------------------------
	public virtual int GetHP()
	{
		return 0;
	}
	//---------------------------------------------------------------------------------------
	public virtual int GetMaxHP()
	{
		return 1;
	}
	//---------------------------------------------------------------------------------------
	public virtual void HitDamage(GameObject gOwner, GameObject gHitter, Vector3 vPos, int nDamage, int nRange)
	{

		if (gHitter != null)
		{
			// The CWHitMove component is reused if present, otherwise added once and kept for
			// later hits.
			CWHitMove csHitMove = GetComponent<CWHitMove>();

			if (csHitMove == null)
			{
				csHitMove = gameObject.AddComponent<CWHitMove>();
			}
	
			csHitMove.m_fLifeTime = 0.0315f;
			csHitMove.m_fPower = 1.3f;
			// Moves the object along the reverse of the hitter's forward direction.
			csHitMove.HitBegin(-gHitter.transform.forward, false);
		}

		if (m_csProgressBar == null)
		{
			// Finds the bar lazily in case Init found none.
			m_csProgressBar = GetComponentInChildren<CWProgressBar>();
		}

		// The positive max HP check prevents division by zero.
		if (m_csProgressBar != null && GetMaxHP() > 0)
		{
			// For example 5 HP of 100 gives 0.05, raised to 0.1 so the bar stays visible; 0 HP
			// then sets it to 0.
			m_csProgressBar.m_fRate = (float)GetHP() / (float)GetMaxHP();
			if (m_csProgressBar.m_fRate < 0.1f)
			{
				m_csProgressBar.m_fRate = 0.1f;
			}

			if (GetHP() <= 0)
			{
				m_csProgressBar.m_fRate = 0.0f;
			}
		}
	
	}
	//---------------------------------------------------------------------------------------
	protected override void Init()
	{
		m_csProgressBar = GetComponentInChildren<CWProgressBar>();
		
		if(m_csProgressBar != null)
		{		
			m_csProgressBar.m_fRate = 1.0f;
		}
		base.Init();
		
	}
	
}
