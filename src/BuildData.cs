/*
 * Holds the editable data of one build block: its terrain cell, position, entity ID, name, color
 * and resource settings. CWMapSave fills it when a map loads and reads it back when the map is
 * applied.
 */
using UnityEngine;

public class BuildData : MonoBehaviour 
{
	public int m_nStartX; 
	public int m_nStartZ; 
	/// <summary>
	/// The index of the 32-unit terrain cell the block was read from. It is sent back unchanged
	/// when the map is applied.
	/// </summary>
	public int m_nSellX;
	public int m_nSellZ;
	public float fx;
	public float fy;
	public float fz;
	public int nID;
	public enum RESBLOCK
	{
		GOLD = 59,
			IRON_2 = 19,
			IRON_3 = 20,
			IRON_4 = 21,
			IRON_5 = 22,
			IRON_6 = 23,
			IRON_7 = 24,
			IRON_8 = 25,
			RUBY = 226,
			EMERALD = 227,
			DIAMOND = 61,
	}
	public RESBLOCK nResBlock = RESBLOCK.GOLD;
	public RESBLOCK nBonusBlock = RESBLOCK.GOLD;
	public int nResCount = 0;
	public enum COLORDATA
	{
		NONE  = 0 ,	  
			WHITE = 1   ,
			RED   = 2   ,
			BLUE  = 3   ,
			GREEN = 4   ,
			ORANGE =  5 ,
			YELLOW = 6 ,
			BLACK = 7 ,
			SKYBLUE = 8 ,
			PURPLE = 9 ,
	}
	public bool m_bTreeToResblock = false;
	public COLORDATA nBuildColor;
	public string m_szName;
	void Start()
	{
	}
	void Update()
	{
	}
}
