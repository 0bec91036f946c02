/*
 * Guide popup whose CloseEvent hides its own GameObject.
 */
using UnityEngine;
using CyraLio;

public class CWGuide : CWBehaviour
{
	//--------------------------------------------------------------------------
	void CloseEvent()
	{
		gameObject.SetActive(false);
	}
	//--------------------------------------------------------------------------
	public void MessageBox(int number)
	{

	}
}
