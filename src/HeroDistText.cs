/*
 * Each Run shows the hero distance on a TextMesh and copies the main camera's rotation so the text
 * faces the same way.
 */
using UnityEngine;

public class HeroDistText : CyraLio.CWBehaviour
{
	
	private	TextMesh m_kTextMesh;

	protected override void	Init()
	{
		m_kTextMesh	= GetComponent <TextMesh>();
		base.Init();
	}

	public	override void	Run()
	{
		float	fDist	= CWGame.GetHeroDist (gameObject);

		// Takes the square root, so GetHeroDist's value is read as squared: 25 displays as 5.
		fDist	= Mathf.Sqrt (fDist);
		m_kTextMesh.text	= fDist.ToString ();

		Camera	gCamera	= CWMainCamera.g_Main;
		transform.eulerAngles	= gCamera.transform.eulerAngles;
		base.Run ();
	}

}
