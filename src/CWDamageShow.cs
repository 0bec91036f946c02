/*
 * Pops up a damage number over a world position and animates it upward, fading and growing through
 * the label's tween components.
 */
using UnityEngine;
using CyraLio;

public class CWDamageShow : CWBehaviour 
{
	UILabel m_kLabel;  
	
	
	public void Begin(Vector3 vTargetPos, int nDamage, Color kColor)
    {
		m_kLabel = GetComponent<UILabel>();
		Vector3 viewportPos = CWMainCamera.g_Main.WorldToScreenPoint(vTargetPos);
		Vector3 statusUIPos = viewportPos;
		statusUIPos.z = 0.0f;
		// Screen pixels are shifted so the screen centre is the origin, then halved; e.g. x 1440
		// on a 1920-wide screen gives 480, then 240.
		statusUIPos.x -= Screen.width/2;
		statusUIPos.x = statusUIPos.x / 2.0f;

		statusUIPos.y -= Screen.height/2;
		statusUIPos.y = statusUIPos.y / 2.0f;

		gameObject.SetActive(true);
		m_kLabel.text = nDamage.ToString();
		m_kLabel.color = kColor;
		transform.localPosition = statusUIPos;

		TweenPosition kPos = GetComponent<TweenPosition>();
		if(kPos != null)
		{
			kPos.enabled = true;
			kPos.from = transform.localPosition;
			// The number rises 100 units from where it appeared.
			kPos.to = transform.localPosition; kPos.to.y += 100.0f;

			kPos.ResetToBeginning();
			kPos.PlayForward();
		}

		TweenAlpha kAlhpa = GetComponent<TweenAlpha>();
		if( kAlhpa != null)
		{
			kAlhpa.enabled = true;
			kAlhpa.ResetToBeginning();
			kAlhpa.PlayForward();
			// Fades from opaque to clear while scaling from 1 to 4.
			kAlhpa.from = 1.0f;
			kAlhpa.to = 0.0f;
		}
		TweenScale kScale = GetComponent<TweenScale>();
		if(kScale != null)
		{
			kScale.enabled = true;
			kScale.ResetToBeginning();
			kScale.PlayForward();
			kScale.from = new Vector3( 1.0f , 1.0f , 1.0f );
			kScale.to = new Vector3( 4.0f , 4.0f , 4.0f );
		}
    }
	
}
