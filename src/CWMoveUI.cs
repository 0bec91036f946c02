/*
 * Plays a pop-in effect. BeginMove snaps the object to its parent's origin, shows its first child
 * and restarts any TweenTransform and TweenRotation on it. From then on Update eases every child
 * toward local zero and a scale of 5, and once the timer started in Move reports its end, the
 * first child is hidden again.
 */
using UnityEngine;

public class CWMoveUI:MonoBehaviour {
	private bool m_bMoved=false;
	private Vector3 m_vStart;
	public float m_fSpeed = 4f;
	public float m_fScale = 4f;
	Vector3 m_vScale=new Vector3(5f,5f,5f);

	private CWTimer m_kTimer;

	// Use this for initialization
	void Start () 
	{
		m_vStart=transform.position;
		transform.GetChild(0).gameObject.SetActive(false);
	}

	public void BeginMove()
	{
		transform.localPosition=Vector3.zero;
		transform.GetChild(0).gameObject.SetActive(true);

		Move();
	}

	void Update () 
	{
		if(m_kTimer!=null)
		{
			if(m_kTimer.IsEnd())
				{
				DeleteFuction();
				m_kTimer=null;
			}
		}

		if(m_bMoved==false)
			return;
		
		for(int i=0;i<transform.childCount;i++)
		{
			Transform tChild=transform.GetChild(i);
		
			// Each frame covers a fraction deltaTime*speed of the remaining gap; at 60 fps with
			// speed 4 that is about 0.067, so the motion slows as it nears the target.
			tChild.localPosition=Vector3.Lerp(tChild.localPosition,Vector3.zero,Time.deltaTime*m_fSpeed);
			tChild.localScale=Vector3.Lerp(tChild.localScale,m_vScale,Time.deltaTime*m_fScale);
		}
	}

	void DeleteFuction()
	{
		transform.GetChild(0).gameObject.SetActive(false);
	}

	public void FinishedFuc()
	{

	}

	void Move()
	{
		m_bMoved=true;
		
		TweenTransform kTween=GetComponent<TweenTransform>();
		if(kTween!=null)
		{
			kTween.enabled=true;
			kTween.ResetToBeginning();
			kTween.PlayForward();
		}
		TweenRotation kRotation=GetComponent<TweenRotation>();
		
		if(kRotation!=null)
		{
			kRotation.enabled=true;
			kRotation.ResetToBeginning();
			kRotation.PlayForward();
		}
		
		FinishedFuc();
		
		m_kTimer=new CWTimer();
		m_kTimer.Begin(2.0f);
	}
}
