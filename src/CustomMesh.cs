/*
 * Mirrors the native custom-mesh list as child objects and writes it back. OnceRun replaces the
 * children with one prefab instance per native entry, loaded from Resources under custommesh/, and
 * records each entry's key by name. The Save button calls RegMesh, which registers every child
 * mesh with the native side under that key and then saves the list. Children are matched to keys
 * only by name, so a child whose name is unknown is registered with key 0.
 */
using UnityEngine;
using CyraLio;

using System;
using System.Collections.Generic;

public class CustomMesh : CWBehaviour
{
    [System.Runtime.InteropServices.DllImport("CWExport")]
    extern static int CBCustomMeshCount();

    [System.Runtime.InteropServices.DllImport("CWExport")]
    extern static int CBCustomMeshKey(int num);

    [System.Runtime.InteropServices.DllImport("CWExport")]
    extern static IntPtr CBCustomMeshName(int num);

    [System.Runtime.InteropServices.DllImport("CWExport")]
    extern static IntPtr CBCustomMeshPrefab(int num);

    [System.Runtime.InteropServices.DllImport("CWExport")]
    extern static void CBClearCustomMesh();

    [System.Runtime.InteropServices.DllImport("CWExport")]
    extern static void CBRegCustomMesh(int nKey, int vcnt, int ncnt, Vector3[] pVec, Vector2[] pUV, int[] pkIndex, [System.Runtime.InteropServices.In][System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)] string szName);

    [System.Runtime.InteropServices.DllImport("CWExport")]
    extern static void CBSaveCustomMesh();

    /// <summary>
    /// Maps a child name to its native key; OnceRun fills it and RegMesh reads it.
    /// </summary>
    private Dictionary<string, int> m_CustomMeshdata = new Dictionary<string, int>();
    
    private void GetMesh(Mesh kMesh)
    {
        
    }

    /// <summary>
    /// The native list is cleared first, so afterwards it holds just the children that carry a
    /// mesh; children without a mesh are skipped.
    /// </summary>
    private void RegMesh()
    {
        CBClearCustomMesh();
        int childCount = transform.childCount;

        for (int i = 0; i < childCount; i++)
        {
            int key = 0;
            Transform t = transform.GetChild(i);
            Mesh km = t.gameObject.GetComponent<MeshFilter>().sharedMesh;
            string szName = t.name;
            if (km != null)
            {
                int vcnt = km.vertices.Length;
                int ncnt = km.triangles.Length;
                if (m_CustomMeshdata.ContainsKey(szName))
                {
                    key = m_CustomMeshdata[szName];
                }
                CBRegCustomMesh(key, vcnt, ncnt, km.vertices, km.uv, km.triangles, szName);
            }
        }
        CBSaveCustomMesh();
    }


    public override bool OnceRun()
    {
        Transform tf = this.transform;

        for (int i = 0; i < tf.childCount; i++)
        {
            Transform t = tf.GetChild(i);
            // Destroy takes effect at the end of the frame, so the old children are still present
            // while the new ones are added.
            Destroy(t.gameObject);
        }

        int nCount = CBCustomMeshCount();

        for (int i = 0; i < nCount; i++)
        {
            int key = CBCustomMeshKey(i);
            System.IntPtr pName = CBCustomMeshName(i);
            string szName = System.Runtime.InteropServices.Marshal.PtrToStringAnsi(pName);
            pName = CBCustomMeshPrefab(i);
            string szPrefab = System.Runtime.InteropServices.Marshal.PtrToStringAnsi(pName);
            GameObject g;
            string szpath = "custommesh/";
            szpath += szPrefab;
            g = (GameObject)Resources.Load(szpath);
            if (g == null)
            {
                Debug.Log("prefab File not found!! " + szpath);
                // A missing prefab skips the entry, leaving it without a child or a recorded key.
                continue;
            }
            GameObject gg = (GameObject)Instantiate(g);
            if (gg == null) 
            {
                Debug.Log("Instantiate Fail!" + szpath);
                continue; 
            }
            gg.transform.parent = this.transform;
            gg.name = szName;
            // Add throws ArgumentException if the name is already present.
            m_CustomMeshdata.Add(szName, key);
        }
       
        return true;
    }

    void OnGUI()
    {
        if (GUI.Button(new Rect(0, 0, 100, 100), "Save"))
        {
            RegMesh();
        }
    }

}
