/*
 * Hides the local hero's own body meshes for a first-person view and arms its weapon for hit
 * detection. The hero object is found by the name the native core returns. Run retries the search
 * every frame until it succeeds. After that, the static SetColler lets other code turn the
 * weapon's sphere collider on or off.
 */
using CyraLio;
using System.Runtime.InteropServices;
using UnityEngine;

public class CWHeroObject : CWBehaviour
{
    [DllImport("CWExport")]
    private static extern int CBISHeroDie();

    [DllImport("CWExport")]
    private static extern System.IntPtr CBGetHeroUserName();

    [DllImport("CWExport")]
    private static extern float CBHeroHpValues();

    [DllImport("CWExport")]
    private static extern void TestButton();

    /// <summary>
    /// Set only once HeroMeshHide has found a "WeaponCube". Until then it stays null, and SetColler
    /// does nothing.
    /// </summary>
    public static SphereCollider m_SphereCollider = null;

    public CWHeroObject()
    {
    }

	public static void SetColler(bool bflag)
	{
        if (m_SphereCollider == null)
            return;
		m_SphereCollider.enabled = bflag;
	}

    /// <summary>
    /// If the hero object isn't in the scene yet, this returns before setting m_bFindHeromesh, so
    /// Run calls it again on the next frame.
    /// </summary>
    private void HeroMeshHide()
    {
		System.IntPtr ptr = CBGetHeroUserName();
        string szName = Marshal.PtrToStringAnsi(ptr);

        GameObject gg = GameObject.Find(szName);

        if (gg == null)
            return;

        // Each part is searched for separately, and missing parts are skipped, so a model that
        // lacks some of them still works.
        string[] szParts = {"Body", "Head" ,"LeftArm_pin" ,"LeftThigh_pin" ,"RightThigh_pin"};

        for(int i = 0; i < szParts.Length; i++)
        {
            Transform tff = CWLib.Search(gg.transform, szParts[i]);
            if(tff != null)
                tff.gameObject.SetActive(false);
        }

        Transform t = CWLib.Search(gg.transform, "ArmCube");

        if(t != null)
        {
            MeshRenderer rr = t.gameObject.GetComponent<MeshRenderer>();
            if(rr != null)
                rr.gameObject.SetActive(false);
        }

        Transform tt = CWLib.Search(gg.transform, "WeaponCube");
        if(tt != null)
        {
            tt.gameObject.AddComponent<HitEvent>();

            m_SphereCollider = tt.gameObject.GetComponent<SphereCollider>();
        }
                
        m_bFindHeromesh = true;
    }

    private bool m_bFindHeromesh = false;
    private GameObject m_hpBar = null;
    
    /// <summary>
    /// Toggles the "Human(Clone)" child under the hero object. It quietly does nothing if the hero
    /// or that child isn't found.
    /// </summary>
    public static void Show(bool bflag)
    {
        System.IntPtr ptr = CBGetHeroUserName();
        string szName = Marshal.PtrToStringAnsi(ptr);

        GameObject gg = GameObject.Find(szName);

        if (gg == null)
            return;

        Transform t = CWLib.Search(gg.transform, "Human(Clone)");
        if (t != null)
            t.gameObject.SetActive(bflag);
    }

    /// <summary>
    /// Returns true without calling the base version, so CWBehaviour's Init is not run from here;
    /// only OnEnable can trigger it.
    /// </summary>
    override public bool OnceRun()
    {
        return true;
    }

    override public void Run()
    {
        if (!m_bFindHeromesh)
        {
            HeroMeshHide();
        }

    }
}
