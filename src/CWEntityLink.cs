/*
 * Mirrors one entity from the native CWExport library onto this GameObject. OnceRun asks the
 * library for the entity's type, can build a mesh and texture from native buffers, and sets the
 * starting local transform. Run then pulls position, rotation, scale or UV offset each frame
 * according to that type, and attaches the object to a parent found by the szUser and szParent
 * names. m_nType, set by OnceRun, picks every later branch, so Run does no per-type work until
 * OnceRun has started the entity.
 */
using System.Linq;
using UnityEngine;
using System;
using System.Runtime.InteropServices;
using CyraLio;

public class CWEntityLink : CWBehaviour {
    /// <summary>
    /// Native entity handle. Zero means no entity, and both OnceRun and Run return at once.
    /// </summary>
    public int m_nCWEntity;

    /// <summary>
    /// Reused buffers that native calls fill by reference each frame.
    /// </summary>
    Quaternion m_vRotate;
    Vector3 m_vPos;
    /// <summary>
    /// _texOffset is filled by CBUpdateUV. _material is captured in OnceRun only for
    /// texture-animation entities and is used by Run.
    /// </summary>
    Vector2 _texOffset;
    Material _material;

    /// <summary>
    /// Type codes returned by CBStartEntity, numbered 0 through 7.
    /// </summary>
    enum ENITYTYPE
    {
        UNITYTYPE_NONE = 0,
        UNITYTYPE_TEXTUREANI,
        UNITYTYPE_HERO,
        UNITYTYPE_USER,
        UNITYTYPE_CAMERA = 4,
        UNITYTYPE_BLOCKENTITY,
        UNITYTYPE_DROPITEM,
        UNITYTYPE_HELPER,
    }
    /// <summary>
    /// Holds the CBStartEntity result and stays 0 until OnceRun runs.
    /// </summary>
    int m_nType = 0;

    #region dll import

    [DllImport("CWExport", EntryPoint = "CBScaleEntity")]
    static extern void CBScaleEntity(int nEntity, ref Vector3 vPos);

    [DllImport("CWExport", EntryPoint = "CBUpdateUV")]
    static extern void CBUpdateUV(int nEntity, ref Vector2 vUV);    

    [DllImport("CWExport")]
    static extern System.IntPtr CBGetTexture(int nEntity);

    [DllImport("CWExport", EntryPoint = "CBUpdateRotEntity")]
    static extern void CBUpdateRotEntity(int nEntity, ref Quaternion vRotate);

    [DllImport("CWExport", EntryPoint = "CBPositionEntity")]
    static extern void CBPositionEntity(int nEntity, ref Vector3 vPos);

    [DllImport("CWExport", EntryPoint = "CBRotateEntity")]
    static extern void CBRotateEntity(int nEntity, ref Vector3 vRot);    

    [DllImport("CWExport", EntryPoint = "CBStartEntity")]
    static extern int CBStartEntity(int nEntity);

    [DllImport("CWExport", EntryPoint = "GetCWVertexCount")]
    static extern int GetCWVertexCount(int nEntity);

    [DllImport("CWExport", EntryPoint = "GetCWIndexCount")]
    static extern int GetCWIndexCount(int nEntity);

    [DllImport("CWExport", EntryPoint = "GetCWVertexBuffer")]
    static extern void GetCWVertexBuffer(int nEntity, ref Vector3[] v);

    [DllImport("CWExport", EntryPoint = "GetCWIndexBuffer")]
    static extern void GetCWIndexBuffer(int nEntity, ref int[] p);

    [DllImport("CWExport", EntryPoint = "GetCWUVBuffer")]
    static extern void GetCWUVBuffer(int nEntity, ref Vector2[] v);

    #endregion

    /// <summary>
    /// Reads the counts, allocates managed arrays of those sizes, has the library fill them, then
    /// replaces the mesh contents.
    /// </summary>
    void MakeMesh()
    {
        int nVertex = GetCWVertexCount(m_nCWEntity);
        int nIndex = GetCWIndexCount(m_nCWEntity);
        if (nVertex==0)
        {            
            return;
        }
        // Counts above 65535 fall outside 16-bit index range, so the mesh is left unchanged.
        if (nVertex>65535)
        {
            return;
        }

        Vector3[] v;
        Vector2[] uv;
        int[] p;
        
        // MeshFilter.mesh returns this object's own mesh instance, so edits don't touch a shared
        // asset.
        Mesh mesh = GetComponent<MeshFilter>().mesh;
        if (mesh == null)
        {            
            return;
        }
        v = new Vector3[nVertex];
        uv = new Vector2[nVertex];
        p = new int[nIndex];
        
        GetCWVertexBuffer(m_nCWEntity, ref v);
        GetCWIndexBuffer(m_nCWEntity, ref p);
        GetCWUVBuffer(m_nCWEntity, ref uv);

        // Clearing first stops the old triangles from being checked against the new, possibly
        // shorter, vertex array.
        mesh.Clear();
        mesh.vertices = v;
        // Triangles come after vertices because Unity checks each index against the current vertex
        // count.
        mesh.triangles = p;
        mesh.uv = uv;
        // The library supplies no normals, so they are computed from the new triangles.
        mesh.RecalculateNormals();
        Debug.Log("CWEntityLink- MakeMesh() -end");
    }

    /// <summary>
    /// Returns at once after a parent has been fixed. Otherwise Run calls it every frame, so the
    /// name lookups repeat until they succeed.
    /// </summary>
    void FindParent()
    {
        if (m_bFindParent == true)
        {
            return;
        }

        // Names of length 0 or 1 count as not set. For example, "" or "x" in szUser selects this
        // branch.
        if (System.Linq.Enumerable.Count<char>(szUser) <= 1)
        {
            GameObject o2 = GameObject.Find(szParent);
            if (o2)
            {
                transform.parent = o2.transform;
                m_bFindParent = true;
                transform.localPosition = new Vector3(0, 0, 0);
                transform.localRotation = Quaternion.identity;
            }
        }
        else if (System.Linq.Enumerable.Count<char>(szParent) <= 1)
        {
            GameObject o = GameObject.Find(szUser);
            if (o)
            {
                // This branch leaves m_bFindParent false, so the lookup repeats on each Run.
                transform.parent = o.transform;
            }
        }
        else
        {
            Transform tr = null;
            GameObject o1 = GameObject.Find(szUser);
            if (o1)
            {
                // Searches beneath the user object for the node named szParent.
                tr=CyraLio.CWLib.Search(o1.transform, szParent);
            }

            if (tr != null)
            {
                transform.parent = tr;
                m_bFindParent = true;

                // One vector is reused for position, Euler rotation and scale. Each native call
                // overwrites it before it is assigned.
                Vector3 vpos = new Vector3(0, 0, 0);
                CBPositionEntity(m_nCWEntity, ref vpos);
                transform.localPosition = vpos;

                CBRotateEntity(m_nCWEntity, ref vpos);
                transform.localEulerAngles = vpos;

                CBScaleEntity(m_nCWEntity, ref vpos);
                transform.localScale = vpos;
            }
            else
            {                
            }
        }
    }
    /// <summary>
    /// Use this for initialization
    /// </summary>
    public override bool OnceRun()
    {
        // Without a handle it reports success and starts nothing.
        if (m_nCWEntity==0)
        {
            return true;
        }

        // A type of NONE returns false before any parenting, mesh or transform work.
        m_nType = CBStartEntity(m_nCWEntity);
        if (m_nType==(int)ENITYTYPE.UNITYTYPE_NONE)
        {            
            return false;
        }

        // The special parent "temp" puts the object under a shared "UserDir" object, created on
        // first use. Marking the parent as found stops FindParent from moving it later.
        if (szParent == "temp")
        {
            if (GameValues.g_UserTempObject == null)
            {
                GameValues.g_UserTempObject = new GameObject("UserDir");
            }
            transform.parent = GameValues.g_UserTempObject.transform;
            m_bFindParent = true;                        
        }
        
        if (m_bEmptyflag == false)
        {
            MakeMesh();

            System.IntPtr v = CBGetTexture(m_nCWEntity);            
            
            string szTexture;
            // PtrToStringAnsi returns null for a zero pointer, so the null check below covers
            // entities with no texture.
            szTexture = Marshal.PtrToStringAnsi(v);
                        
            if (m_nType==(int)ENITYTYPE.UNITYTYPE_TEXTUREANI)
            {
                // Only texture-animation entities keep the material, for the UV updates in Run.
                _material = GetComponent<Renderer>().material;
            }
            Debug.Log("CWEntityLink- Texture = " + szTexture);
            if (szTexture != null)
            {
                // Resources.Load returns null when no asset has that name.
                GetComponent<Renderer>().material.mainTexture = Resources.Load<Texture2D>(szTexture);
                // A shader set on the field wins, and a found shader is cached there for later
                // calls.
                if (shader1 == null)
                {
                    shader1 = Shader.Find("Unlit/Transparent Cutout");
                }
                if (shader1 != null)
                {
                    GetComponent<Renderer>().material.shader = shader1;
                }
            }
            
        }

        // Helpers get no starting transform from the library.
        if (m_nType == (int)ENITYTYPE.UNITYTYPE_HELPER)
        {
            return true;
        }

        // Starting local position, Euler rotation and scale come from the library.
        Vector3 vpos2 = new Vector3(0, 0, 0);
        CBPositionEntity(m_nCWEntity, ref vpos2);
        transform.localPosition = vpos2;

        CBRotateEntity(m_nCWEntity, ref vpos2);
        transform.localEulerAngles = vpos2;

        CBScaleEntity(m_nCWEntity, ref vpos2);
        transform.localScale = vpos2;

        return true;
    }


    public override void Run()
    {      
        if (m_nCWEntity == 0)
        {
            return;
        }

        if (m_bStopUpdate)
        {
            return;
        }

        // for camera
        if (m_nType == (int)ENITYTYPE.UNITYTYPE_CAMERA)
        {
            // Cameras copy world position and rotation and return before FindParent, so they are
            // never reparented.
            CBPositionEntity(m_nCWEntity, ref m_vPos);
            transform.position = m_vPos;

            CBUpdateRotEntity(m_nCWEntity, ref m_vRotate);
            transform.rotation = m_vRotate;
            return;
        }
        
        // Runs for every non-camera type, helpers included.
        FindParent();

        if (m_nType == (int)ENITYTYPE.UNITYTYPE_HELPER)
        {
            return;
        }

        // Locate        
        if (m_nType==(int)ENITYTYPE.UNITYTYPE_HERO)
        {            
            // Heroes and users take world position and rotation in the same way.
            CBPositionEntity(m_nCWEntity, ref m_vPos);
            transform.position = m_vPos;

            CBUpdateRotEntity(m_nCWEntity, ref m_vRotate);
            transform.rotation = m_vRotate;

            return;
        }

        //  Player
        if (m_nType == (int)ENITYTYPE.UNITYTYPE_USER)
        {            
            CBPositionEntity(m_nCWEntity, ref m_vPos);
            transform.position = m_vPos;

            CBUpdateRotEntity(m_nCWEntity, ref m_vRotate);            
            transform.rotation = m_vRotate;
                        
            return;
        }

        if (m_nType == (int)ENITYTYPE.UNITYTYPE_BLOCKENTITY)
        {
            CBPositionEntity(m_nCWEntity, ref m_vPos);
            // Block entities follow position only, so rotation and scale keep the values set in
            // OnceRun.
            transform.position = new Vector3(m_vPos.x, m_vPos.y, m_vPos.z);
            return;
        }

        // Drop Item 
        if (m_nType == (int)ENITYTYPE.UNITYTYPE_DROPITEM)
        {
            CBPositionEntity(m_nCWEntity, ref m_vPos);
            transform.position = new Vector3(m_vPos.x, m_vPos.y, m_vPos.z);

            // m_vPos is reused for scale once the position has been applied.
            CBScaleEntity(m_nCWEntity, ref m_vPos);
            transform.localScale = m_vPos;

            // SetEulerRotation takes radians, so the yaw grows 0.5 rad per second, about one full
            // turn every 12.6 seconds.
            m_fyaw += Time.deltaTime * 0.5f;
            m_vRotate.SetEulerRotation(0.0f, m_fyaw, 0.0f);
            transform.rotation = m_vRotate;
                        
            return;
        }

        // UV Animation
        if (m_nType == (int)ENITYTYPE.UNITYTYPE_TEXTUREANI)
        {
            // Relies on _material from OnceRun, which is set only when m_bEmptyflag was false.
            CBUpdateUV(m_nCWEntity, ref _texOffset);
            _material.SetTextureOffset("_MainTex", _texOffset);
            return;
        }        
    }

    /// <summary>
    /// Set to true by FindParent or by the "temp" branch, after which parenting is never redone.
    /// </summary>
    private bool m_bFindParent = false;
    public string szUser;
    public string szParent;
    /// <summary>
    /// When true, OnceRun skips the mesh and texture setup.
    /// </summary>
    public bool m_bEmptyflag = false;    
    public Shader shader1;
    /// <summary>
    /// When true, all per-frame syncing stops.
    /// </summary>
    public bool m_bStopUpdate = false;
    /// <summary>
    /// Accumulated drop-item yaw, in radians.
    /// </summary>
    private float m_fyaw;
}
