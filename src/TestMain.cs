/*
 * Sets GameValues.g_bMujuck to true once, when the scene starts.
 */
using UnityEngine;
using CyraLio;

public class TestMain : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		GameValues.g_bMujuck	= true;
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
