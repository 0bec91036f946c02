/*
 * Holds a speed value for the inspector, and its Start and Update are empty.
 */
using UnityEngine;

public class KeyMove : MonoBehaviour
{
	
	public	float m_fSpeed		= 5.0f;

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
}
