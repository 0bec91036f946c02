/*
 * Deactivates its GameObject once the hero is farther away than a threshold, but never within the
 * first second after Init.
 */
using UnityEngine;
using CyraLio;

public class CheckHeroDist : CWBehaviour 
{

	public float m_fDist = 512 * 512;
	public float m_fFirstDist = 0;
	float m_fStartTime = 0;

	protected override void Init()
	{
		// If the object starts beyond the threshold, the threshold is raised above the starting
		// distance. For example, a first distance of 300000 is more than 262144, so the threshold
		// becomes 300000 + 4096 = 304096.
		m_fFirstDist = CWGame.GetHeroDist(gameObject);
		if (m_fDist < m_fFirstDist)
		{
			m_fDist = m_fFirstDist + 64*64;
		}

		m_fStartTime = Time.time;

		base.Init();
	}

	public override void Run()
	{
		float fdist = CWGame.GetHeroDist(gameObject);
		if (fdist > m_fDist)
		{
			// One-second grace period measured from Init.
			if (Time.time - m_fStartTime < 1)
			{
				return;
			}
			gameObject.SetActive(false);

			Debug.Log("gameObject.SetActive(false); " + gameObject.name);
		}


		base.Run();

	}

}
