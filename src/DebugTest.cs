/*
 * Shows an IMGUI debug panel with a column of eight buttons and an FPS label. The first seven
 * buttons toggle the active state of assigned scene objects, and the eighth flips the static
 * g_StopCWBehaviour flag. The nested FPSCounter is driven by this component's Start and Update and
 * supplies the FPS text.
 */
using UnityEngine;
using System;

public class DebugTest : MonoBehaviour
{

	/// <summary>
	/// This flag is static, so every DebugTest shares one value; in this code only OnTest8 changes
	/// it.
	/// </summary>
	public static bool g_StopCWBehaviour	= false;


	//	FPS Start

	public class FPSCounter
	{
		/// <summary>
		/// Frames are counted over half-second windows and the rate is count divided by 0.5, so 30
		/// frames in one window reports 60 FPS.
		/// </summary>
		const float fpsMeasurePeriod = 0.5f;
		private int m_FpsAccumulator = 0;
		private float m_FpsNextPeriod = 0;
		private int m_CurrentFps;
		const string display = "{0} FPS";
		public	string	m_szFPS;


		public void Start()
		{
			// Start must run before the first Update. Otherwise m_FpsNextPeriod stays 0 and the
			// very first frame closes a window.
			m_FpsNextPeriod = Time.realtimeSinceStartup + fpsMeasurePeriod;
		}

		public void Update()
		{
			// measure average frames per second
			m_FpsAccumulator++;
			if (Time.realtimeSinceStartup > m_FpsNextPeriod)
			{
				m_CurrentFps = (int)(m_FpsAccumulator/fpsMeasurePeriod);
				m_FpsAccumulator = 0;
				// The window end moves by a fixed step instead of restarting from the current
				// time. After a 2-second stall, each following frame closes a window with one
				// frame and reports 2 FPS until the counter catches up.
				m_FpsNextPeriod += fpsMeasurePeriod;
				m_szFPS	= String.Format (display, m_CurrentFps);
			}
		}
	}

	FPSCounter m_FPS	= new FPSCounter();

	void OnGUI()
	{
		int	nx	= 0;
		int	ny	= 0;
		int	nSize	= 80;

		// m_szFPS is null until the first window closes, so for about half a second the label
		// shows nothing after "FPS :".
		string	szLabel	= String.Format("FPS :  {0}", m_FPS.m_szFPS);
		GUI.Label (new Rect (800.0f, 100.0f, 300.0f, 80.0f), szLabel);

		// The buttons stack in 80-pixel rows from the top-left corner: test1 sits at y 0 and test8
		// at y 560.
		if (GUI.Button (new Rect (nx, ny, 100, nSize),"test1"))
		{
			OnTest1(); 
		}
		ny	+= nSize;
		if (GUI.Button (new Rect (nx, ny, 100, nSize),"test2"))
		{
			OnTest2(); 
		}
		ny	+= nSize;
		if (GUI.Button (new Rect (nx, ny, 100, nSize),"test3"))
		{
			OnTest3(); 
		}ny	+= nSize;
		if (GUI.Button (new Rect (nx, ny, 100, nSize),"test4"))
		{
			OnTest4(); 
		}
		ny	+= nSize;
		if (GUI.Button (new Rect (nx, ny, 100, nSize),"test5"))
		{
			OnTest5(); 
		}
		ny	+= nSize;
		if (GUI.Button (new Rect (nx, ny, 100, nSize),"test6"))
		{
			OnTest6(); 
		}
		ny	+= nSize;
		if (GUI.Button (new Rect (nx, ny, 100, nSize),"test7"))
		{
			OnTest7(); 
		}
		ny	+= nSize;
		if (GUI.Button (new Rect (nx, ny, 100, nSize),"test8"))
		{
			OnTest8(); 
		}

	}

	public		GameObject	m_WorldMap;
	public		GameObject	m_UI;
	public		GameObject	m_ShipHero;
	public		GameObject	m_Transform;
	public		GameObject	m_MainCamera;
	public		GameObject	m_DataPull;
	public		GameObject	m_gLight;


	/// <summary>
	/// Each toggle reads activeSelf and needs its inspector reference set; an unset one throws when
	/// its button is clicked.
	/// </summary>
	void OnTest1()
	{
		if (m_WorldMap.activeSelf == true)
		{
			m_WorldMap.SetActive (false);
		} else
		{
			m_WorldMap.SetActive (true);
		}
	}
	void OnTest2()
	{
		if (m_UI.activeSelf == true)
		{
			m_UI.SetActive (false);
		} else
		{
			m_UI.SetActive (true);
		}
	}
	void OnTest3()
	{
		if (m_ShipHero.activeSelf == true)
		{
			m_ShipHero.SetActive (false);
		} else
		{
			m_ShipHero.SetActive (true);
		}
	}
	void OnTest4()
	{
		if (m_Transform.activeSelf == true)
		{
			
			m_Transform.SetActive (false);
		} else
		{
			m_Transform.SetActive (true);
		}
	}
	void OnTest5()
	{
		if (m_MainCamera.activeSelf == true)
		{
			m_MainCamera.SetActive (false);
		} else
		{
			m_MainCamera.SetActive (true);
		}
	}
	void OnTest6()
	{
		if (m_DataPull.activeSelf == true)
		{
			
			m_DataPull.SetActive (false);
		} else
		{
			m_DataPull.SetActive (true);
		}
	}
	void OnTest7()
	{
		if (m_gLight.activeSelf == true)
		{
			m_gLight.SetActive (false);
		} else
		{
			m_gLight.SetActive (true);
		}
	}
	void OnTest8()
	{
		g_StopCWBehaviour = !g_StopCWBehaviour;
	}



	void Start ( )
	{
		m_FPS.Start();
	}

	void Update ( )
	{
		m_FPS.Update();
	}

}
