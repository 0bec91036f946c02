using UnityEngine;

public class CWLossItem : MonoBehaviour
{
    public UILabel m_kName;
    public UITexture m_kItem;

    public void Begin(int nID)
    {
        string stringCache = CyraLio.CWLib.GetEntityName(nID);

        m_kItem.mainTexture = CWPrefabList.GetPrefabTexture(stringCache);

        m_kName.text = stringCache;
    }

    public void OnDelete()
    {
        Destroy(this.gameObject);
    }
}
