/*
 * On its first run, sets the game-playing and war-state flags to true, then defers to the base
 * OnceRun.
 */
using UnityEngine;
using CyraLio;

public class TurretTest : CWBehaviour
{
	public	override bool OnceRun()
	{
		GameValues.g_bGamePlaying = true;
		GameValues.g_bWarState	= true;
		return	base.OnceRun ();
	}
	
}
