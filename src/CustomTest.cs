/*
 * Holds a seed and two amplitude values for the inspector, plus an enum of five test entries, and
 * its Start and Update do nothing.
 */
using UnityEngine;

public class CustomTest : MonoBehaviour
{
	public enum	PLANETS
	{
		_TEST1,
		_TEST2,
		_TEST3,
		_TEST4,
		_TEST5
	};
	
	public	int		Seed = 1000;
	public	float	Amp = 0.5f;
	public	float	WaterAmp = 0.5f;


	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
