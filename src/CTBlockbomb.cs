/*
 * Keeps a pool of up to 50 block-explosion objects and hands them out in rotation through a static
 * entry point. OnceRun fills the pool only once GameValues.g_MapTempObject exists, and each object
 * is made from the "BlockBoomBox" prefab and parented under that object. Awake stores the instance
 * that MakeBlockBox forwards to. Each request moves the next pooled object to the block's integer
 * coordinates and restarts its CCWBlockBoom with a fixed 3-second value.
 */
using UnityEngine;
using CyraLio;

public class CTBlockbomb : CWBehaviour {
    private const int m_nMaxCount = 50;
    private GameObject[] m_Array = new GameObject[m_nMaxCount];
    private int m_nCount = 0;
    public static CTBlockbomb m_kThis;

    private void Clear() {
        m_nCount = 0;
    }

    private void LoadBlockBomb() {
        for (int i = 0; i < m_nMaxCount; i++) {
            // The prefab is looked up again for every slot, and a failed lookup leaves that slot
            // null.
            GameObject prefab = CWPrefabList.GetPrefabObject("BlockBoomBox", null);
            if (prefab == null)
                continue;
            m_Array[i] = Instantiate(prefab) as GameObject;
            if (m_Array[i] != null) {
                m_Array[i].transform.parent = GameValues.g_MapTempObject.transform;
            }
        }
    }

    private GameObject SubMakeBlockBox(int x, int y, int z, int nBlock, int nRes, Vector3 vHitDir, float fPower) {
        int index = m_nCount;

        if (m_Array[index] == null)
            return null;
        m_Array[index].transform.position = new Vector3(x, y, z);
        CCWBlockBoom hit = m_Array[index].GetComponent<CCWBlockBoom>();
        if (hit != null) {
            bool bflag = false;
            // Only an nRes of exactly 1 turns the flag on; any other value passes false.
            if (nRes == 1)
                bflag = true;
            hit.Begin(nBlock, 3.0f, fPower, bflag, vHitDir);
        }
        // The index wraps around, so the 51st call reuses the first object even if its effect is
        // still playing: (49 + 1) % 50 = 0.
        m_nCount = (m_nCount + 1) % m_nMaxCount;

        return m_Array[index];
    }

    public static GameObject MakeBlockBox(int x, int y, int z, int nBlock, int nRes, Vector3 vHitDir, float fPower) {
        if (m_kThis == null)
            return null;
        return m_kThis.SubMakeBlockBox(x, y, z, nBlock, nRes, vHitDir, fPower);
    }

    void Awake() {
        m_kThis = this;
    }

    public override bool OnceRun() {
        if (GameValues.g_MapTempObject == null)
            return false;
        LoadBlockBomb();
        return base.OnceRun();
    }
}
