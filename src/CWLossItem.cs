/*
 * Shows one entity as a list row: Begin looks up its name by ID and sets the label and a matching
 * prefab texture, and OnDelete destroys the row.
 */
using UnityEngine;

public class CWLossItem : MonoBehaviour
{
    public UILabel m_kName;
    public UITexture m_kItem;

    public void Begin(int nID)
    {
        string szName = CyraLio.CWLib.GetEntityName(nID);

        m_kItem.mainTexture = CWPrefabList.GetPrefabTexture(szName);

        m_kName.text = szName;
    }

    public void OnDelete()
    {
        Destroy(this.gameObject);
    }
}
