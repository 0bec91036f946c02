/*
 * Keeps a GameObject's original name. Awake records it and OnDisable restores it, while Delete
 * moves the object 1000 units down before disabling it.
 */
using UnityEngine;

public class DestroyCheck : MonoBehaviour
{
	public	string		m_szName;
	public	GameObject	m_gParent;


	public	void	Delete()
	{
		transform.position	= new Vector3 (0.0f, -1000.0f, 0.0f);
		transform.gameObject.SetActive (false);
	}

	void Awake()
	{
		m_szName	= name;
	}

	// Use this for initialization
	void Start ()
	{
	}

	void OnEnable()
	{
	}

	void OnDisable()
	{
		name	= m_szName;
	}

	void OnDestroy ()
	{
	}
}
