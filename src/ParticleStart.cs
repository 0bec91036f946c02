/*
 * Positions, scales and plays all child particle systems when a timer starts, then detaches and
 * stops them when it ends.
 */
using UnityEngine;

public class ParticleStart : MonoBehaviour {

	private CWTimer m_ChekTime;
	public float multiplier=1f;

	public ParticleStart()
	{
	}
	public void BeginTimer(Vector3 vPos,float ftime,Transform tParent)
	{
		if (tParent!=null) {
			transform.parent=tParent;
		}
		transform.position=vPos;
		m_ChekTime = new CWTimer();
		m_ChekTime.Begin(ftime);


		ParticleSystem[] sys= this.GetComponentsInChildren<ParticleSystem> ();
		foreach (var item in sys) {

			item.startSize*=multiplier;
			item.startSpeed*=multiplier;
			// Lifetime scales by the midpoint of multiplier and 1, so a multiplier of 3 gives 2.
			item.startLifetime*=Mathf.Lerp(multiplier,1f,0.5f);

			item.Clear();
			item.Play();	
		}
	}
		

	// Update is called once per frame
	void Update () {
	  // Nothing runs until BeginTimer creates the timer.
	  if(m_ChekTime==null){
			return;
		}

		if (m_ChekTime.IsEnd()) {
			
			ParticleSystem[] sys= this.GetComponentsInChildren<ParticleSystem> ();
			foreach (var item in sys) {
				
				transform.parent=null;

				item.startSize/=multiplier;
				item.startSpeed/=multiplier;
				item.startLifetime/=Mathf.Lerp(multiplier,1f,0.5f);

				item.Stop();
			}
			// Clearing the timer makes the stop run once.
			m_ChekTime=null;
		}
	}
}
