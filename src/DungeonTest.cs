/*
 * Holds one name string for the inspector, and its Start does nothing.
 */
using UnityEngine;

public class DungeonTest : MonoBehaviour
{
	public	string		m_szName;

	// Use this for initialization
	void Start ()
	{
	}
}
