/*
 * Hit box that hands every hit to the ship manager, bypassing CWObject's knockback and
 * progress-bar handling.
 */
using UnityEngine;
using CyraLio;

public class CWHeroDetectBox : CWObject
{
	//---------------------------------------------------------------------------------------
	public override void HitDamage(GameObject gOwner, GameObject gHitter, Vector3 vPos, int nDamage, int nRange)
	{
		CWGame.m_ShipManager.HitDamage(gOwner, gHitter, vPos,nDamage, nRange);

	}
}
