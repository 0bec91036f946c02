/*
 * On destruction, frees the main texture, material and shared mesh of this object's components,
 * each only when its flag is set. DestroyImmediate with asset deletion allowed also removes assets
 * that other objects share.
 */
using UnityEngine;

public class CWDestroy : MonoBehaviour
{
    public bool m_bMaterial;
    public bool m_bTexture;
    public bool m_bMesh;

    void OnDestroy()
    {
        //material
        if (GetComponent<Renderer>() != null)
        {
            // The texture is destroyed before the material, because it is reached through the
            // material.
            if (m_bTexture && GetComponent<Renderer>().material.mainTexture != null)
            {
                DestroyImmediate(GetComponent<Renderer>().material.mainTexture, true);
            }
            if (m_bMaterial)
            {
                DestroyImmediate(GetComponent<Renderer>().material, true);
            }
        }
        if (GetComponent<MeshFilter>() != null && GetComponent<MeshFilter>().sharedMesh != null)
        {
            if (m_bMesh)
            {
                DestroyImmediate(GetComponent<MeshFilter>().sharedMesh, true);
            }
        }
    }

}
