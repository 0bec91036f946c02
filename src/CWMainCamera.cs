/*
 * Publishes the attached camera as g_Main and GameValues.g_MainCamera on Start and on every
 * enable. Each frame it stores the camera position, lowered by 0.5, as GameValues.g_HeroPos.
 */
using UnityEngine;
using CyraLio;

public class CWMainCamera : MonoBehaviour
{
	public static Camera g_Main = null;
	/// <summary>
	/// Leaves vPos unchanged while no camera has registered.
	/// </summary>
	public static void GetPos(ref Vector3 vPos)
	{
		if (g_Main == null)
		{
			return;
		}
		vPos = g_Main.transform.position;
	}

	// Use this for initialization
	void Start ()
	{
		g_Main = this.GetComponent<Camera>();
        GameValues.g_MainCamera = g_Main;
	}

	void OnEnable()
	{
        g_Main = this.GetComponent<Camera>();
        GameValues.g_MainCamera = g_Main;
    }

	// Update is called once per frame
	void Update ()
	{
        GameValues.g_HeroPos = this.transform.position;
        GameValues.g_HeroPos.y = this.transform.position.y - 0.5f;
    }

}
