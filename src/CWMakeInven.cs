/*
 * Lays out a maxRows by maxColumns grid of slot copies from the template, row by row, with the
 * template itself staying in place as slot 0. Each copy is offset by slot size plus gap and
 * numbered in order: in the default 4 by 4 grid, slot 5 sits 74 right and 74 down from the
 * template.
 */
using UnityEngine;
using CyraLio;
using UnityEngine.UI;
using System.Runtime.InteropServices;

public class CWMakeInven : CWBehaviour
{
	public GameObject template;

	public int maxRows = 4;
	public int maxColumns = 4;
	public int SlotSizeX = 64;
	public int SlotSizeY = 64;
	public int gap = 10;

	[DllImport("CWExport")]
	static extern int CBIsHeroDB() ;

	public override bool HeroOnceRun()
	{
		if (template != null)
		{
			Vector3 vPos = template.transform.localPosition;
			int nCount = 0;
			for (int i = 0 ; i < maxRows ; i++)
			{
				for (int k = 0 ; k < maxColumns ; k++)
				{
					if (nCount > 0)
					{
						GameObject go = CWLib.AddChild(this.gameObject, template);
						Transform tr = go.transform;
						tr.localPosition = new Vector3(vPos.x + (SlotSizeX + gap) * k,
						vPos.y - (SlotSizeY + gap) * i, 0);
						CWSlot cwS = go.GetComponent<CWSlot>();
						if (cwS)
						{
							cwS.SlotNumber = nCount;
						}
					}
					nCount++;
				}
			}
		}
		return true;
	}
}
