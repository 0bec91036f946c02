/*
 * Lets the native CWExport library drive the Unity scene through managed callbacks. The callbacks
 * spawn Resources prefabs, build turret models, rebuild meshes from native buffers, hide or
 * destroy objects and forward log text. RegDelegateFuc builds each delegate, keeps it in a static
 * field, turns it into a function pointer and hands that pointer to the matching CB* export. It
 * must run before native code calls any callback. Mesh callbacks read vertex, index, UV, transform
 * and texture data back from native code by entity number. LoadModelSub attaches a model under a
 * turret whose CWBlockBuild fields LoadBuildModel fills.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

public class CWDelegateReg : MonoBehaviour
{
    /// <summary>
    /// Each delegate type fixes the signature native code uses when it calls back; string
    /// parameters are marshaled as ANSI C strings that flow into managed code only.
    /// </summary>
    public delegate void CallBack_BoxPos(int num, float x, float z);
    public delegate void CallBack_OnHeroHit();

    public delegate void CallBack_Print([MarshalAs(UnmanagedType.LPStr), In] string strParam);

    public delegate int CallBack_Loadprefab(
        [MarshalAs(UnmanagedType.LPStr), In] string strParam,
        [MarshalAs(UnmanagedType.LPStr), In] string strUser,
        [MarshalAs(UnmanagedType.LPStr), In] string strParent,
        int nEntity);
    public delegate int CallBack_Loadprefabbypos(
        [MarshalAs(UnmanagedType.LPStr), In] string strParam,
        float x,
        float y,
        float z);

    public delegate int CallBack_LoadParticleprefabFuc(
        [MarshalAs(UnmanagedType.LPStr), In] string strParam,
        [MarshalAs(UnmanagedType.LPStr), In] string szParent,
        [MarshalAs(UnmanagedType.LPStr), In] string szDummy,
        float x,
        float y,
        float z,
        float flifesec);

    public delegate void CallBack_CreateGameObject(
        [MarshalAs(UnmanagedType.LPStr), In] string strParam,
        [MarshalAs(UnmanagedType.LPStr), In] string strUser,
        [MarshalAs(UnmanagedType.LPStr), In] string strParent,
        int nEntity,
        int bEmtpyFlag);

    public delegate void CallBack_DeleteGameObject([MarshalAs(UnmanagedType.LPStr), In] string strParam);

    public delegate int CallBack_UpdateMesh(
        [MarshalAs(UnmanagedType.LPStr), In] string strParent,
        [MarshalAs(UnmanagedType.LPStr), In] string szName,
        int nEntity);
    public delegate int CallBack_DeleteMesh(
        [MarshalAs(UnmanagedType.LPStr), In] string strParent,
        [MarshalAs(UnmanagedType.LPStr), In] string szAttachName);

    public delegate int CallBack_LoadBuildModel(int nStartX, int nStartZ, int n32x, int n32z, Vector3 vPos, Quaternion vRot,
        [MarshalAs(UnmanagedType.LPStr), In] string strName,
        [MarshalAs(UnmanagedType.LPStr), In] string strParent,
        int nBuildNumber, int nMeshRender,
        [MarshalAs(UnmanagedType.LPStr), In] string szTurret, float fRotate, int nLevel, int nBuildID);

    public delegate int CallBack_LoadModel(Vector3 vPos, Quaternion vRot,
        [MarshalAs(UnmanagedType.LPStr), In] string strName,
        [MarshalAs(UnmanagedType.LPStr), In] string strParent);

    public delegate void CallBack_DeleteModel([MarshalAs(UnmanagedType.LPStr), In] string strfile);

    public delegate void CallBack_DeleteTurret([MarshalAs(UnmanagedType.LPStr), In] string strfile);

    /// <summary>
    /// Function pointers made from the delegates in RegDelegateFuc; each one is passed to a single
    /// CB* export.
    /// </summary>
    static IntPtr cbfucPtr1;
    static IntPtr cbfucPtr_Loadprefab;
    static IntPtr cbfucPtr_loadprefabbypos;
    static IntPtr cbfucPtr_LoadParticleprefabFuc;
    static IntPtr cbfucPtr_CreateGameObject;
    static IntPtr cbfucPtr_DeleteGameObject;
    static IntPtr cbfucPtr_UpdateMesh;
    static IntPtr cbfucPtr_DeleteMesh;
    static IntPtr cbfucPtrmodel;
    static IntPtr cbfucPtrdelmodel;
    static IntPtr cbfucPtrBuildmodel;
    static IntPtr cbfucPtrDeleteTurret;

//--------------------------------------------run dll
    [DllImport("CWExport")]
    static extern int CBGetWeaponListData(int nKey, ref CWStruct.STRUCTCCWWeapon kData, int nSlot, ref int nCapacityCount);

    /// <summary>
    /// Each of these registration exports takes one callback pointer, supplied by RegDelegateFuc.
    /// </summary>
    [DllImport("CWExport")]
    static extern void CBDeleteTurretPtr(System.IntPtr pCallBack);

    [DllImport("CWExport")]
    static extern void CBDebugMsg(System.IntPtr pCallBack);

    [DllImport("CWExport")]
    static extern void CBLoadMap(System.IntPtr pCallBack);

    [DllImport("CWExport")]
    static extern void CBDeleteModelPtr(IntPtr pCallBack);

    [DllImport("CWExport")]
    static extern void CBLoadBuildModelPtr(IntPtr pCallBack);

    [DllImport("CWExport")]
    static extern void CBLoadModelPtr(IntPtr pCallBack);

    [DllImport("CWExport")]
    static extern void CBLoadprefab(System.IntPtr pCallBack);

    [DllImport("CWExport")]
    static extern void CBLoadprefabbypos(System.IntPtr pCallBack);

    [DllImport("CWExport")]
    static extern void CBLoadParticleprefab(System.IntPtr pCallBack);

    [DllImport("CWExport")]
    static extern void CBCreateGameObject(System.IntPtr pCallBack);

    [DllImport("CWExport")]
    static extern void CBDeleteGameObject(System.IntPtr pCallBack);

    [DllImport("CWExport")]
    static extern void CBUpdateObjectMesh(System.IntPtr pCallBack);

    [DllImport("CWExport")]
    static extern void CBDeleteObjectMesh(System.IntPtr pCallBack);


    /// <summary>
    /// Mesh queries keyed by native entity number; UpdateMesh reads the counts first and sizes the
    /// arrays that the buffer calls then fill.
    /// </summary>
    [DllImport("CWExport")]
    static extern int GetCWVertexCount(int nEntity);

    [DllImport("CWExport")]
    static extern int GetCWIndexCount(int nEntity);

    [DllImport("CWExport")]
    static extern void GetCWVertexBuffer(int nEntity, ref Vector3[] v);

    [DllImport("CWExport")]
    static extern void GetCWIndexBuffer(int nEntity, ref int[] p);

    [DllImport("CWExport")]
    static extern void GetCWUVBuffer(int nEntity, ref Vector2[] v);


    [DllImport("CWExport")]
    static extern void CBRotateEntity(int nEntity, ref Vector3 vRot);


    /// <summary>
    /// Returns a pointer to an ANSI string, which UpdateMesh reads with PtrToStringAnsi and uses as
    /// a Resources texture path.
    /// </summary>
    [DllImport("CWExport", EntryPoint = "CBGetTexture")]
    private static extern IntPtr CBGetTexture(int nEntity);

    [DllImport("CWExport")]
    static extern void CBPositionEntity(int nEntity, ref Vector3 vPos);

    [DllImport("CWExport")]
    static extern void CBSendLog([In, MarshalAs(UnmanagedType.LPStr)] string szstr);
//-------------------------------------------------------------------------

    static int LoadprefabFucbyPos([MarshalAs(UnmanagedType.LPStr), In] string strfile, float x, float y, float z)
    {
        // Loads a prefab by Resources path and returns 0 if no asset exists; otherwise it places a
        // copy at world position (x, y, z) and returns 1.
        UnityEngine.Object obj = Resources.Load(strfile);
        GameObject ob = (GameObject)obj;
        if (obj == null)
        {
            return 0;
        }
        UnityEngine.Object copy = UnityEngine.Object.Instantiate(obj);
        GameObject gg = (GameObject)copy;
        if (copy == null)
        {
            return 0;
        }

        gg.transform.position = new Vector3(x, y, z);
        return 1;
    }

    static int LoadprefabFuc([MarshalAs(UnmanagedType.LPStr), In] string strParam,
                             [MarshalAs(UnmanagedType.LPStr), In] string strUser,
                             [MarshalAs(UnmanagedType.LPStr), In] string strParent, int nEntity)
    {
        return 1;
    }

    static void DeleteTurret([MarshalAs(UnmanagedType.LPStr), In] string strParam)
    {
        // Looks up an active object by name and hides it through CWPrefabList instead of
        // destroying it; an unknown name does nothing.
        GameObject gg = GameObject.Find(strParam);
        if (gg != null)
        {
            CWPrefabList.HideObject(gg);
        }
    }


    static void PrintFuc([MarshalAs(UnmanagedType.LPStr), In] string strParam)
    {
        // Native debug messages arrive here after CBDebugMsg registration; null text is skipped.
        if (strParam != null)
        {
            Debug.Log(strParam);
        }
    }


    static int LoadParticleprefabFuc(
          [MarshalAs(UnmanagedType.LPStr), In] string strParam,
          [MarshalAs(UnmanagedType.LPStr), In] string szParent,
          [MarshalAs(UnmanagedType.LPStr), In] string szDummy,
          float x,
          float y,
          float z,
          float flifesec)
    {
        return 1;
    }

    static void CreateGameObject(
        [MarshalAs(UnmanagedType.LPStr), In] string strParam,
        [MarshalAs(UnmanagedType.LPStr), In] string strUser,
        [MarshalAs(UnmanagedType.LPStr), In] string strParent,
        int nEntity,
        int bEmptyflag)
    {
    }

    static void DeleteGameObject([MarshalAs(UnmanagedType.LPStr), In] string strParam)
    {
        // GameObject.Find sees only active objects, and Destroy takes effect at the end of the
        // current frame.
        GameObject gg = GameObject.Find(strParam);
        UnityEngine.Object.Destroy(gg);
    }

    static int UpdateMeshdelegate(
        [MarshalAs(UnmanagedType.LPStr), In] string strParent,
        [MarshalAs(UnmanagedType.LPStr), In] string szName,
        int nEntity)
    {
        // With an empty szName the parent itself gets the native mesh. Otherwise the named
        // descendant found by CWLib.Search gets it. Returns 1 after an update and 0 when the
        // parent or the child is missing; e.g. ("A", "", 5) rebuilds A from entity 5.
        GameObject gg = GameObject.Find(strParent);
        if (gg != null)
        {
            if (szName.Length < 1)
            {
                UpdateMesh(gg, nEntity);
                return 1;
            }

            //찾아서 업데이트 한다.  
            Transform objTrans = CyraLio.CWLib.Search(gg.transform, szName);
            if (objTrans != null)
            {
                UpdateMesh(objTrans.gameObject, nEntity);
                return 1;
            }

        }
        return 0;
    }

    static int DeleteMeshdelegate(
         [MarshalAs(UnmanagedType.LPStr), In] string strParent,
         [MarshalAs(UnmanagedType.LPStr), In] string szAttachName)
    {
        // Removes a mesh from view by disabling the named child's Renderer; the object and its
        // mesh stay in the scene, and 1 or 0 reports whether the child was found.
        GameObject gg = GameObject.Find(strParent);
        if (gg != null)
        {
            Transform objTrans = CyraLio.CWLib.Search(gg.transform, szAttachName);
            if (objTrans != null)
            {
                objTrans.gameObject.GetComponent<Renderer>().enabled = false;
                return 1;
            }

        }
        return 0;
    }

    static int LoadBuildModel(int nStartX, int nStartZ, int n32x, int n32z, Vector3 vPos, Quaternion vRot,
                                [MarshalAs(UnmanagedType.LPStr), In] string strName,
                                [MarshalAs(UnmanagedType.LPStr), In] string strParent,
                                int nBuildNumber, int nMeshRender,
                                [MarshalAs(UnmanagedType.LPStr), In] string szTurret, float fRotate, int nLevel, int nBuildID)
    {
        String szNum = nBuildNumber.ToString();
        // CWTurretManager creates the turret from name, build number and pose; a null result
        // reports 0 to native code.
        GameObject obj = CWTurretManager.CreateTurret(strName, nBuildNumber, vPos, vRot);
        if (obj == null)
        {
            return 0;
        }

        // All native parameters are copied onto CWBlockBuild before StartFuc so StartFuc sees
        // them. An object without the component still returns 1.
        CWBlockBuild build = obj.GetComponent<CWBlockBuild>();
        if (build != null)
        {
            build.m_nBuildID = nBuildID;
            build.m_nBuildNumber = nBuildNumber;
            build.m_szTurret = szTurret;
            build.m_fRotateSpeed = fRotate;
            build.m_nLevel = nLevel;
            build.m_nStartX = nStartX;
            build.m_nStartZ = nStartZ;
            build.m_nSellX = n32x;
            build.m_nSellZ = n32z;
            build.m_szName = strName;
            // Any nonzero nMeshRender turns mesh rendering on, e.g. 2 gives true.
            if (nMeshRender == 0)
            {
                build.m_bRenderMesh = false;
            }
            else
            {
                build.m_bRenderMesh = true;
            }
            build.StartFuc();
        }
        return 1;
    }


    static int LoadModel(Vector3 vPos, Quaternion vRot,
                       [MarshalAs(UnmanagedType.LPStr), In] string strName, [MarshalAs(UnmanagedType.LPStr), In] string strParent)
    {
        // Forwards to LoadModelSub, which managed code can also call directly.
        return LoadModelSub(vPos, vRot, strName, strParent);
    }


    static void DeleteModel([MarshalAs(UnmanagedType.LPStr), In] string strName)
    {
    }
    //----------------------------------------------------------

    static void UpdateMesh(GameObject gg, int nEntity)
    {
        Vector3[] vertices;
        Vector2[] newUVs;
        int[] triangles;
        // Counts come first because they size the arrays the native buffers are copied into.
        int nVertexCount = GetCWVertexCount(nEntity);
        int nIndexCount = GetCWIndexCount(nEntity);

        // Zero vertices leaves the object untouched, including its transform.
        if (nVertexCount == 0)
        {
            return;
        }

        // Unity's default 16-bit index format addresses at most 65535 vertices, so 65536 or more
        // returns with nothing changed.
        if (nVertexCount > 65535)// 큰 일남 
        {
            return;
        }

        // Scale is reset to 1, then rotation and position are taken from the native entity through
        // ref parameters.
        gg.transform.localScale = new Vector3(1f, 1f, 1f);

        Vector3 vRot;
        vRot = new Vector3();
        CBRotateEntity(nEntity, ref vRot);
        gg.transform.localEulerAngles = vRot;

        Vector3 vPos = vRot;
        CBPositionEntity(nEntity, ref vPos);
        gg.transform.localPosition = vPos;

        // The mesh property gives this object its own mesh instance, so editing it does not touch
        // the shared asset.
        Mesh meshptr = gg.GetComponent<MeshFilter>().mesh;
        if (meshptr == null)
        {
            return;
        }

        // Arrays are allocated to the queried sizes before native code fills them; the index count
        // may differ from the vertex count.
        vertices = new Vector3[nVertexCount];
        newUVs = new Vector2[nVertexCount];
        triangles = new int[nIndexCount];

        GetCWVertexBuffer(nEntity, ref vertices);
        GetCWIndexBuffer(nEntity, ref triangles);
        GetCWUVBuffer(nEntity, ref newUVs);

        // Clearing first stops Unity from checking the new vertex array against the old triangle
        // indices.
        meshptr.Clear();
        meshptr.vertices = vertices;
        meshptr.triangles = triangles;
        meshptr.uv = newUVs;
        // Normals are recomputed from the new geometry because native code supplies none.
        meshptr.RecalculateNormals();

        //  (1) 텍스쳐의 경우 항상 지정해 주는 개념이 되며 

        System.IntPtr nstr = CBGetTexture(nEntity);
        // The native texture name becomes a Resources path; an unknown path gives a null texture,
        // which is still assigned.
        string strr = Marshal.PtrToStringAnsi(nstr);

        Texture tt;

        tt = Resources.Load<Texture2D>(strr);
        // Accessing material gives the renderer its own material instance, so the texture change
        // affects only this object.
        gg.GetComponent<Renderer>().material.mainTexture = tt;
        gg.GetComponent<Renderer>().enabled = true;

        // The shader is swapped only when Unity can find it; otherwise the material keeps its
        // current shader.
        Shader shader = Shader.Find("Unlit/Transparent Cutout");

        if (shader != null)
        {
            gg.GetComponent<Renderer>().material.shader = shader;
        }
    }

    /// <summary>
    /// Needs a non-null parent name and a turret registered under it that has CWBlockBuild. It
    /// instantiates the prefab named strName as a child of that turret and starts its AI with the
    /// rotate speed, turret name and level that LoadBuildModel stored. Returns 1 once the model is
    /// attached, even if it has no CWTurret component.
    /// </summary>
    public static int LoadModelSub(Vector3 vPos, Quaternion vRot,
                                string strName, string szParent)
    {
        GameObject gg = null;
        if (szParent == null)
        {
            return 0;
        }

        GameObject turretObj = CWTurretManager.GetTurret(szParent);
        if (turretObj != null)
        {
            CWBlockBuild build = turretObj.GetComponent<CWBlockBuild>();
            if (build != null)
            {
                GameObject modelobj = CWTurretManager.GetPrefab(strName);
                if (modelobj == null)
                {
                    Debug.Log(strName + " not found!");
                    return 0;
                }

                GameObject makeObject = UnityEngine.Object.Instantiate(modelobj);
                // The parent is set before localPosition and localRotation so that vPos and vRot
                // apply relative to the turret.
                makeObject.transform.parent = turretObj.transform;
                makeObject.transform.localPosition = vPos;
                makeObject.transform.localRotation = vRot;

                build.SetAI(build.m_fRotateSpeed, build.m_bBackDir);

                CWTurret tt = makeObject.GetComponent<CWTurret>();
                if (tt != null)
                {
                    tt.Begin(build, build.m_szTurret, build.m_fRotateSpeed, build.m_nLevel, build.m_bBackDir);

                }
                return 1;
            }


        }

        return 0;
    }

    /// <summary>
    /// Each delegate is stored in a static field before its pointer is taken. The garbage collector
    /// does not track pointers held by native code, so an unreferenced delegate could be collected
    /// while native code still calls it.
    /// </summary>
    public static void RegDelegateFuc()
    {
        cbfuc1 = new CallBack_Print(PrintFuc);
        cbfucPtr1 = Marshal.GetFunctionPointerForDelegate(cbfuc1);

        //---------------------
        cbfuc_loadprefabbypos = new CallBack_Loadprefabbypos(LoadprefabFucbyPos);
        cbfucPtr_loadprefabbypos = Marshal.GetFunctionPointerForDelegate(cbfuc_loadprefabbypos);

        //----------------

        cbfuc2 = new CallBack_Loadprefab(LoadprefabFuc);
        cbfucPtr_Loadprefab = Marshal.GetFunctionPointerForDelegate(cbfuc2);

        cbfuc3 = new CallBack_LoadParticleprefabFuc(LoadParticleprefabFuc);
        cbfucPtr_LoadParticleprefabFuc = Marshal.GetFunctionPointerForDelegate(cbfuc3);

        cbfuc4 = new CallBack_CreateGameObject(CreateGameObject);
        cbfucPtr_CreateGameObject = Marshal.GetFunctionPointerForDelegate(cbfuc4);

        cbfuc5 = new CallBack_DeleteGameObject(DeleteGameObject);
        cbfucPtr_DeleteGameObject = Marshal.GetFunctionPointerForDelegate(cbfuc5);

        cbfuc6 = new CallBack_UpdateMesh(UpdateMeshdelegate);
        cbfucPtr_UpdateMesh = Marshal.GetFunctionPointerForDelegate(cbfuc6);

        cbfuc7 = new CallBack_DeleteMesh(DeleteMeshdelegate);
        cbfucPtr_DeleteMesh = Marshal.GetFunctionPointerForDelegate(cbfuc7);

        cbfuc_loadmodel = new CallBack_LoadModel(LoadModel);
        cbfucPtrmodel = Marshal.GetFunctionPointerForDelegate(cbfuc_loadmodel);

        cbfuc_loadBuildmodel = new CallBack_LoadBuildModel(LoadBuildModel);
        cbfucPtrBuildmodel = Marshal.GetFunctionPointerForDelegate(cbfuc_loadBuildmodel);

        cbfuc_delmodel = new CallBack_DeleteModel(DeleteModel);
        cbfucPtrdelmodel = Marshal.GetFunctionPointerForDelegate(cbfuc_delmodel);

        cbfuc_DeleteTurret = new CallBack_DeleteTurret(DeleteTurret);
        cbfucPtrDeleteTurret = Marshal.GetFunctionPointerForDelegate(cbfuc_DeleteTurret);

        //---------------------------
        CBDeleteTurretPtr(cbfucPtrDeleteTurret);

        // Pointers are handed to the native registration exports only after every delegate and
        // pointer above exists.
        CBDeleteModelPtr(cbfucPtrdelmodel);
        CBLoadModelPtr(cbfucPtrmodel);
        CBLoadBuildModelPtr(cbfucPtrBuildmodel);
        CBDebugMsg(cbfucPtr1);

        CBLoadprefab(cbfucPtr_Loadprefab);
        CBLoadprefabbypos(cbfucPtr_loadprefabbypos);
        CBLoadParticleprefab(cbfucPtr_LoadParticleprefabFuc);
        CBCreateGameObject(cbfucPtr_CreateGameObject);
        CBDeleteGameObject(cbfucPtr_DeleteGameObject);
        CBUpdateObjectMesh(cbfucPtr_UpdateMesh);
        CBDeleteObjectMesh(cbfucPtr_DeleteMesh);
    }



    /// <summary>
    /// These static fields keep the delegates reachable for as long as the native library may call
    /// back through their pointers.
    /// </summary>
    static CallBack_Loadprefabbypos cbfuc_loadprefabbypos;
    static CallBack_Print cbfuc1;
    static CallBack_Loadprefab cbfuc2;
    static CallBack_LoadParticleprefabFuc cbfuc3;
    static CallBack_CreateGameObject cbfuc4;
    static CallBack_DeleteGameObject cbfuc5;
    static CallBack_UpdateMesh cbfuc6;
    static CallBack_DeleteMesh cbfuc7;
    static CallBack_LoadBuildModel cbfuc_loadBuildmodel;
    static CallBack_LoadModel cbfuc_loadmodel;
    static CallBack_DeleteModel cbfuc_delmodel;
    static CallBack_DeleteTurret cbfuc_DeleteTurret;
}
