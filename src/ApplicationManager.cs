/*
 * Exposes application quit as a public method for UI callers.
 */
using UnityEngine;

public class ApplicationManager : MonoBehaviour
{
	public ApplicationManager()
	{}
	
	public void Quit()
	{
		Application.Quit();
	}
}
