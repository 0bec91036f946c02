/*
 * Test stand for shots. Update holds the object 3 units above the terrain at its start x and z and
 * turns it toward g_tTarget. Other methods offer hit and explosion callbacks, and Shoot is empty.
 */
using UnityEngine;
using CyraLio;
using CWStruct;
public class TestShooter : MonoBehaviour {
    public GameObject g_gShoot;
    public Transform g_tTarget;
    public GameObject g_Dummy;
    public GameObject m_gExplore;
    public GameValues.DETECTTYPE m_nDetectType;
    public CWStruct.STRUCTCCWWeapon m_kWeaponData = new CWStruct.STRUCTCCWWeapon();
    private Vector3 m_vPos = Vector3.zero;
    /// <summary>
    /// Spawns the explosion prefab at vPos and destroys it after one second.
    /// </summary>
    public void BombFuc(Vector3 vPos)
    {
        if (m_gExplore == null) return;
        GameObject gg = Instantiate<GameObject>(m_gExplore);
        if (gg != null)
        {
            gg.transform.position = vPos;
            Destroy(gg , 1.0f);
        }
    }
    public bool BuildingDetect(GameObject gg)
    {
        return false;
    }

    /// <summary>
    /// Any target below y = 0 counts as hit; otherwise vPos must be within 0.5 units of the target.
    /// </summary>
    public bool IsDetect(Vector3 vPos)
    {
        if (g_tTarget == null) return false;
        Vector3 vEtarget = g_tTarget.transform.position;
        if (vEtarget.y < 0) return true;
        float fDist = Vector3.Distance(vPos , vEtarget);
        if (fDist < 0.5f)
        {
            return true;
        }
        return false;
    }
	void Start () {
        m_vPos = transform.position;
	}
	
	// Update is called once per frame
	void Update () {
        // Terrain height is sampled again every frame, so the object follows the ground under its
        // fixed x and z.
        m_vPos.y = CWLib.GetHeight(m_vPos) + 3;
        transform.LookAt(g_tTarget);
        transform.position = m_vPos;
	}
	public void Shoot( bool bHero)
	{
	}
}
