/*
 * Prepares a regular map scene. It reuses or creates MapDir, creates new WorldMapDir and UserDir
 * objects, makes this object the center map, and loads szMapName through CWGame.MapLoad.
 */
using CyraLio;
using UnityEngine;

public class MapLoad : CWBehaviour
{
    public string szMapName;

    public override bool OnceRun()
    {
		if(GameValues.g_MapTempObject == null)
		{
        	GameValues.g_MapTempObject = new GameObject("MapDir");
		}
      GameValues.g_WorldMapDir = new GameObject("WorldMapDir");
      GameValues.g_UserTempObject = new GameObject("UserDir");
      GameValues.g_gCenterMap = base.gameObject;

        CWGame.MapLoad(szMapName);
        return true;
    }
}
