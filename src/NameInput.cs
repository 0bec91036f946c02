/*
 * InputString copies the NGUI input text into the global user name, and GameStart loads scene
 * index 1. Start sets g_bflag and caches the UIInput.
 */
using UnityEngine;
using CyraLio;

public class NameInput : MonoBehaviour
{
	private	UIInput	m_kInput;

	public	static	bool	g_bflag	= false;
	// Use this for initialization
	void Start ()
	{
		g_bflag	= true;
		m_kInput	= GetComponent<UIInput>();
	}
	
	public	void	InputString()
	{
		GameValues.g_szUserName	= m_kInput.value;
	}

	public	void	GameStart()
	{
		Application.LoadLevel (1);
	}
}
