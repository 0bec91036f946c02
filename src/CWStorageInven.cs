/*
 * Builds a grid of storage slots under a container and numbers them from one, refreshes every
 * slot, and hides the window on close or after a take-all through the native export. Init calls
 * MakeInven, which clears the old children and then creates rows times columns slots; UpdateData
 * walks the container's children and asks each slot component to refresh.
 */
using UnityEngine;
using System.Runtime.InteropServices;
using CyraLio;


public class CWStorageInven : CWBehaviour
{
    public GameObject m_gSlot;      // 아이템 슬롯 프리팹
    public GameObject m_gInvenList; // 인벤토리 슬롯들이 위치하는 곳

    /// <summary>
    /// A return of zero is treated as failure and shows an error message.
    /// </summary>
    [DllImport("CWExport", EntryPoint = "CBTakeAwayStorageBlock")]
    private static extern int CBTakeAwayStorageBlock();   // 창고 물품 모두 가져가기

    public int m_Width = 64;    // 슬롯 사이의 가로간격
    public int m_Height = 64;   // 슬롯 사이의 세로간격

    int m_nRow = 4;             // 인벤토리 세로 칸 수
    int m_nCol = 6;             // 인벤토리 가로 칸 수

    ///외부에서 호출하는 함수들
    public void OnTakeAll()
    {
        if (0 == CBTakeAwayStorageBlock())
            { CWGame.MessageText("Inven Error"); }
        // Slots are refreshed even when the take-all fails, and then the window hides.
        UpdateData();

        gameObject.SetActive(false);
    }

    public void OnClose()
    {
        gameObject.SetActive(false);
    }

    public void UpdateData()
    {
        int nCount = m_gInvenList.transform.childCount;
        for (int k = 0; k < nCount; k++)
        {
            Transform child = m_gInvenList.transform.GetChild(k);
            CWStorageSlot script = child.GetComponent<CWStorageSlot>();
            if (null != script) { script.UpdateSlot(); }
        }
    }

    /////// 내부 함수들 /////// 
    void MakeSlot(Vector3 vPos, int num)
    {
        GameObject obj = Instantiate(m_gSlot);
        if (null == obj) { return; }

        // Setting the parent this way keeps the world position, so the local position and scale
        // are reset right after.
        obj.transform.parent = m_gInvenList.transform;
        obj.transform.localPosition = vPos;
        obj.transform.localScale = new Vector3(1f, 1f, 1f);

        CWStorageSlot script = obj.GetComponent<CWStorageSlot>();
        if (null != script) { script.m_nSlot = num; }
    }

    public void MakeInven()     // 인벤토리 슬롯 생성
    {
        int nCount = m_gInvenList.transform.childCount;
        for (int k = 0; k < nCount; k++)
        {
            Transform child = m_gInvenList.transform.GetChild(k);
            // Destroy takes effect at the end of the frame, so the removed children are still
            // counted until then.
            Destroy(child.gameObject);
        }

        int num = 1;
        for (int i = 0; i < m_nRow; i++)
        {
            for (int j = 0; j < m_nCol; j++)
            {
                int x = j * m_Width;
                int y = i * m_Height;
                // y is negated so that rows go downward. With 64 spacing, row 1, column 2 sits at
                // (128, -64) and is slot 9.
                Vector3 vPos = new Vector3(x, 0 - y, 0f);
                MakeSlot(vPos, num);
                num++;
            }
        }
    }

    protected override void Init()
    {
        MakeInven();
    }
}
