/*
 * Sets GameValues.g_bMujuck to true every frame, so any other value lasts at most one frame.
 */
using UnityEngine;

public class Test : MonoBehaviour
{
	void Update ()
	{
		GameValues.g_bMujuck	= true;
	} 
}
