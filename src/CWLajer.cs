/*
 * Drives a beam shot built on CWBaseShooter. OnceRun builds a quad mesh on m_Quad. Run follows the
 * dummy, aims at the target and stretches the quad toward it, and BLEND mode fades the colour in.
 * No per-frame hit test is done: DetectCheck waits m_fDetecttime, shows the explosion at the
 * target and closes. Both timers count from m_fStarttime, which OnceRun sets.
 */
using UnityEngine;

using CyraLio;
using CWStruct;

public class CWLajer : CWBaseShooter {

    public enum SHOWTYPE
    {
        NONE = 0, BLEND , INCREASE
    }
    public SHOWTYPE m_ShowType;
    public GameObject m_Quad;
    private Mesh m_kMesh;
    private Vector3[] m_vVertices;
    private float m_fStarttime;
    public float m_fLifetime = 1.0f;
    public float m_fDetecttime = 0.5f;
    public float m_fBlandtime = 0.5f;
    public Color m_Color =Color.white;
    private Vector3 m_vScale = Vector3.zero;
    /// <summary>
    /// Sets the material colour and the _TintColor property on tt and, recursively, on every
    /// descendant.
    /// </summary>
    void SetColorChild(Transform tt , Color nColor)
    {
        Renderer renderer = tt.GetComponent<Renderer>();
        if (renderer != null)
        {
            renderer.material.color = nColor;
            renderer.material.SetColor("_TintColor" , nColor);
        }

        for (int i = 0; i < tt.childCount; i++)
        { 
            Transform tChild = tt.GetChild(i);
            SetColorChild(tChild , nColor);
         }    
    }

    /// <summary>
    /// Vertices with positive z move to z = Lerp(0, length, elapsed / m_fBlandtime), with the ratio
    /// capped at 1. For example, a length of 20 with a 0.5 s blend at 0.25 s elapsed gives z = 10.
    /// A blend time of zero gives full length at once.
    /// </summary>
    void VertextPlay()
    {
        Vector3 vTaget;
        if (m_kTarget == null)
        {
            vTaget = m_vTarget;
        }
        else
        {
            vTaget = m_kTarget.position;
        }
        float length = Vector3.Distance(transform.position , vTaget);
        float fTime = Time.time - m_fStarttime;
        float fbl = 1.0f;
        if (m_fBlandtime > 0)
        {
            fbl = fTime / m_fBlandtime;
        }
        if (fbl > 1.0f)
        {
            fbl = 1.0f;
        }
        float fZ = Mathf.Lerp(0 , length , fbl);
        for (int i = 0; i < 4; i++)
        {
            if (m_vVertices[i].z > 0)
            {
                m_vVertices[i].z = fZ;
            }
        }
        m_kMesh.vertices = m_vVertices;
        MeshFilter meshFilter = m_Quad.GetComponent<MeshFilter>();
        meshFilter.sharedMesh = m_kMesh;
        transform .LookAt(vTaget);
    }
    /// <summary>
    /// Builds a 2x2 quad in the XZ plane at x and z = ±1 from two triangles. The vertex array is
    /// kept in m_vVertices so VertextPlay can edit and reassign it.
    /// </summary>
    Mesh CreatePlaneMesh()
    {
        Mesh kMesh = new Mesh();
        Vector3[] vertices = new Vector3[] { new Vector3(1 , 0, 1), new Vector3(1 , 0, -1), new Vector3(-1 ,0, 1), new Vector3(-1 , 0,-1) };
        Vector2[] uv = new Vector2[] { new Vector2(1, 1), new Vector2(1, 0), new Vector2(0, 1), new Vector2(0, 0) };
        int[] traingles = new int[] { 0, 1, 2, 2, 1, 3 };
        m_vVertices = vertices;
        kMesh.vertices = vertices;
        kMesh.uv = uv;
        kMesh.triangles = traingles;
        return kMesh;
    }
    /// <summary>
    /// Starts the beam fully transparent, records the start time and scale, and installs a newly
    /// built mesh as m_Quad's shared mesh.
    /// </summary>
    protected override void OnceRun()
    {
        m_Color.a = 0;
        m_fStarttime = Time.time;
        m_vScale = this.transform.localScale;
        m_kMesh = CreatePlaneMesh();
        MeshFilter meshFilter = m_Quad.GetComponent<MeshFilter>();
        meshFilter.sharedMesh = m_kMesh;
    }
    /// <summary>
    /// Replaces the base test and does not check m_bDataUpdate. Once m_fDetecttime has passed, the
    /// explosion appears at the target rather than at the beam.
    /// </summary>
    protected override void DetectCheck()
    {
        float fTime = Time.time - m_fStarttime;
        if (fTime > m_fDetecttime)
        {
            Vector3 vTaget;
            if (m_kTarget == null)
            {
                vTaget = m_vTarget;
            }
            else
            {
                vTaget = m_kTarget.position;
            }
            if (m_gExplore != null)
            {
                BombEffectList.Show(m_gExplore.name, vTaget);

                CWLib.PlaySound(m_BombSound, gameObject);
            }
            Close();
        }
    }
    /// <summary>
    /// Closes once m_fLifetime has passed; a target Transform is re-read every frame.
    /// </summary>
    protected override void Run()
    {
        float fTime = Time.time - m_fStarttime;
        if ( fTime >= m_fLifetime)
        {
            Close();
            return;
        }
        if (m_fBlandtime >= fTime && m_ShowType == SHOWTYPE.BLEND)
        {
            ShowBlend();
        }
        m_gActor.transform.position = m_gDummy.transform.position;
        Vector3 vTaget;
        if (m_kTarget == null)
        {
            vTaget = m_vTarget;
        }
        else
        {
            vTaget = m_kTarget.position;
        }
        m_gActor.transform.LookAt(vTaget);
        
        VertextPlay();
    }
    /// <summary>
    /// Alpha rises linearly to 0.5 at m_fBlandtime; for example, 0.25 s into a 0.5 s blend gives
    /// 0.25.
    /// </summary>
    void ShowBlend()
    {
        float fTime = Time.time - m_fStarttime;
        m_Color.a = fTime / m_fBlandtime * 0.5f;
        SetColorChild(m_gActor.transform, m_Color);
    }
}
