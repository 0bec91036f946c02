/*
 * Flips its GameObject between active and inactive on each call.
 */
using UnityEngine;

public class ActiveStateToggler : MonoBehaviour
{
	public ActiveStateToggler()
	{}
			
	public void ToggleActive()
	{
		gameObject.SetActive(!gameObject.activeSelf);
	}
}
