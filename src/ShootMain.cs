/*
 * Sets up war mode once through CWBehaviour. It marks the game as playing, puts four extra cameras
 * below the main one and loads the default map through the native library. It also registers the
 * enemy and hero containers and the building callback in GameValues, then tags their children.
 * Helper methods query or carve native voxel blocks around a point, and Run only calls the empty
 * EditCamera.
 */
using UnityEngine;
using System.Runtime.InteropServices;
using CyraLio;
using CWStruct;
public class ShootMain : CWBehaviour {
    public string DefaultMapName;
    public Camera g_MainCamera;
	public Camera g_Camera1;
	public Camera g_Camera2;
	public Camera g_Camera3;
	public Camera g_Camera4;
	[DllImport("CWExport", EntryPoint = "CBBlockDelete")]
	static extern void CBBlockDelete(int x , int y , int z);
    [DllImport("CWExport", EntryPoint = "CBGetBlock")]
    static extern int CBGetBlock(int x, int y, int z);
    [DllImport("CWExport", EntryPoint = "CBMapLoad")]
    static extern int CBMapLoad([In, MarshalAs(UnmanagedType.LPStr)] string szname);


	private bool m_bEditCamera = true;
    public GameObject m_Stellar;
    public GameObject m_Enumy;
    public GameObject m_EnumyDir;
    public GameObject m_HeroDir;
    public override bool OnceRun()
    {
        GameValues.g_bGamePlaying = true;
        GameValues.g_nGamemode = GameValues.STATES.WARMODE;
        // Depth -2 is below the main camera's depth of 0, so the main camera renders last.
        g_Camera1.depth = -2;
		g_Camera2.depth = -2;
		g_Camera3.depth = -2;
		g_Camera4.depth = -2;

		g_MainCamera.depth = 0;
        CBMapLoad(DefaultMapName);
        GameValues.g_gEnemyDir = m_EnumyDir;
        GameValues.g_gHeroDir = m_HeroDir;
        GameValues.CBDetectBuilding = new GameValues.CallBack_DetectBuild(BuildingDetect);

        // The world map container is the same object as the enemy container.
        GameValues.g_WorldMapDir = m_EnumyDir;
        Transform tt = GameValues.g_gEnemyDir.transform;
        // Only direct children are tagged; deeper descendants keep their tags.
        for (int i = 0; i < tt.childCount; i++)
        {
            Transform tChild = tt.GetChild(i);
            tChild.gameObject.tag = "Enemy";
        }
        tt = GameValues.g_gHeroDir.transform;
        for (int i = 0; i < tt.childCount; i++)
        {
            Transform tChild = tt.GetChild(i);
            tChild.gameObject.tag = "Hero";
        }
        return true;
    }
    /// <summary>
    /// Reports a hit only when gg is found under the enemy container; the other arguments are not
    /// read.
    /// </summary>
    public bool BuildingDetect(GameObject gOwer , GameObject gHitter , Vector3 vPos , bool hitbuild, GameObject gg, STRUCTCCWWeapon kWeaponData)
    {
        if (CWLib.FindChildbyObject(m_EnumyDir, gg) != null)
        {
            return true;
        }
        return false;
    }

    bool IsDetectFuc(Vector3 vPos  , bool bHeroTeam , bool bdetectBlock ,CWStruct.STRUCTCCWWeapon kWeaponData)
    {
	    return false;
	}
    /// <summary>
    /// A hit needs vPos within 1.5 units of the hero position stored in GameValues.
    /// </summary>
    bool HeroDetect(Vector3 vPos, CWStruct.STRUCTCCWWeapon kWeaponData)
    {
        if (Vector3.Distance(GameValues.g_HeroPos , vPos) < 1.5f)
        {
            return true;
        }
	    
	    return false;
    }
    /// <summary>
    /// Uses half-cell offsets and no +0.5 rounding. For example, x = 4.6 samples 4.1, 4.6 and 5.1,
    /// which truncate to cells 4, 4 and 5.
    /// </summary>
    bool BlockDetect(Vector3 vPos)
    {
        for (int j = -1 ; j <= 1 ; j++)
        { 
		    for (int i = -1 ; i <= 1 ; i++)
		    {
		        for (int k = -1; k <= 1; k++)
                {
                    float fx = vPos.x + 0.5f * k;
                    float fy = vPos.y + 0.5f * i;
                    float fz = vPos.z + 0.5f * j;
                    if (CBGetBlock((int)fx, (int)fy, (int)fz) > 0)
                    {
                        return true;
                    }
                }
		    }	
	    }
	    return false;
    }

    /// <summary>
    /// Always returns true after carving; ff is not read.
    /// </summary>
    bool BombFuc(Vector3 vPos , CWStruct.STRUCTCCWWeapon kWeaponData , float ff)
    {
        UpdateBombBlock(vPos, kWeaponData);
        return true;
    }
    /// <summary>
    /// x and z span ±colrange, while y spans only ±colrange/2 by integer division, and each cell
    /// must lie within radius colrange. For example, colrange 3 gives y from -1 to 1. A block is
    /// removed from the native map only when MakeBlockBox returns a debris object.
    /// </summary>
    void UpdateBombBlock(Vector3 vPos , CWStruct.STRUCTCCWWeapon kWeaponData)
    {
	    int colrange = kWeaponData.m_nColrange;
	    for(int z = -colrange; z <= colrange; z++)
	    {
		    for (int y =- colrange/2; y <= colrange/2; y++)
		    {
			    for (int x =- colrange; x <= colrange; x++)
			    {
				    int  nColrange_power = z * z + x * x + y * y;
				    if(nColrange_power <= colrange*colrange)
				    {
                        int xx = (int)vPos.x + x;
                        int yy = (int)vPos.y + y;
                        int zz = (int)vPos.z + z;
						int nBlock = CBGetBlock( xx , yy , zz );
						if( nBlock > 0 )
						{
							if(CTBlockbomb.MakeBlockBox(xx, yy , zz , nBlock , 0 , Vector3.zero , 0) != null)
								CBBlockDelete(xx, yy, zz);
						}
				    }
			    }
		    }
	    } 
    }

    public override void Run()
    {
		EditCamera();
    }
	void EditCamera()
	{
	}
	void OnGUI()
	{
	}
}
