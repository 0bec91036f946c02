/*
 * On init, records this popup's GameObject as ShipMainUI.g_gSelectObject, then runs the base
 * setup.
 */
using UnityEngine;
using CyraLio;

public class CWPopupBehaviour : CWBehaviour 
{
	protected override void Init()
	{
		ShipMainUI.g_gSelectObject = gameObject;
		base.Init();
	}
}
