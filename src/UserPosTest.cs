/*
 * Each Run writes the local ship's position to the first label. It then writes each user's name
 * and position from the user manager to the labels that follow.
 */
using UnityEngine;
using System.Collections.Generic;
using CyraLio;

public class UserPosTest : CWBehaviour
{
	public	UILabel[]	m_kLabel;

	protected override void	Init()
	{
		base.Init ();
	}

	public	override void	Run()
	{
		int	i	= 1;
		m_kLabel [0].text	= string.Format ("my- {0}", CWGame.m_ShipManager.transform.position.ToString());
		foreach (KeyValuePair<int, CWClientUser> item in CWSingleton<CWUserManager>.GetInstance.m_mkUser)
		{
			m_kLabel [i].text	= string.Format ("{0}- {1}", item.Value.m_szUserName, item.Value.transform.position.ToString());
			i++;
			// Stops once the labels run out. This early return also skips base.Run, so the base
			// only runs when every user fits.
			if (i >= m_kLabel.Length)
			{
				return;
			}
		}
		base.Run ();
	}

}
