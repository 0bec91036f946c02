/*
 * Manages a fixed-size pool of copies of one prefab, all parented under one holder object and
 * created inactive. GetObject hands out the next inactive copy in round-robin order. DestroyObject
 * returns a copy to the pool by reparenting and deactivating it. Any nested children that also
 * belong to the pool are returned with it. Create must be called before the other methods.
 */
using UnityEngine;
public class CWInstManager
{
    public string m_szName;

    public GameObject[] m_gObject;
    private GameObject m_gParent;
    private int m_nMaxCount;
    /// <summary>
    /// Index of the last slot handed out. GetObject advances it before checking, so searches start
    /// just after the previous hit.
    /// </summary>
    private int m_nCount;

    private bool FindList(GameObject gg)
    {

        // Linear scan over the pool, so only this pool's own instances count as members.
        for (int i = 0; i < m_nMaxCount; i++)
        {
            if (m_gObject[i] == gg)
                return true;
        }
        return false;
    }

    private void ChildDelete(Transform tt)
    {
        tt.parent = m_gParent.transform;
        tt.localPosition = Vector3.zero;
        tt.gameObject.SetActive(false);

        // Goes from the last child down, because reparenting a child removes it from tt and would
        // shift the indices of a forward loop.
        for (int i = tt.childCount - 1; i >= 0; i--)
        {
            Transform tc = tt.GetChild(i);

            if (FindList(tc.gameObject))
                ChildDelete(tc);
        }
    }

    /// <summary>
    /// Returns false for null or for an object this pool didn't create. Such objects are left
    /// untouched.
    /// </summary>
    public bool DestroyObject(GameObject gg)
    {

        if (gg == null)
        {
            Debug.Log("Delete " + m_szName);
            return false;
        }

        if (!FindList(gg))
            return false;

        ChildDelete(gg.transform);
        return true;
    }

    public GameObject GetObject()
    {

        // Example with 3 slots and m_nCount = 0: slots 1, 2, then 0 are checked. It returns null
        // if all three are active.
        for (int i = 0; i < m_nMaxCount; i++)
        {
            m_nCount++;
            m_nCount %= m_nMaxCount;

            if (m_gObject[m_nCount] == null)
            {
                Debug.Log(m_szName + " delete!");
                continue;
            }

            if (!m_gObject[m_nCount].activeSelf)
            {
                m_gObject[m_nCount].SetActive(true);
                return m_gObject[m_nCount];
            }
        }

        Debug.Log(m_szName + " not found!! ");
        return null;
    }


    public void Create(GameData gData, GameObject gParent)
    {
        m_szName = gData.m_gGameObject.name;
        m_gParent = gParent;
        m_nMaxCount = gData.m_nCount;
        m_gObject = new GameObject[gData.m_nCount];
        for (int i = 0; i < gData.m_nCount; i++)
        {
            if (gData.m_gGameObject == null)
                continue;

            m_gObject[i] = GameObject.Instantiate(gData.m_gGameObject);
            m_gObject[i].transform.parent = gParent.transform;
            m_gObject[i].SetActive(false);
            m_gObject[i].name = gData.m_gGameObject.name;

            // Each copy gets a DestroyCheck that holds the pool's holder object.
            DestroyCheck dc = m_gObject[i].AddComponent<DestroyCheck>();
            dc.m_gParent = m_gParent;
        }
    }
}
