/*
 * Handles one inventory button whose behaviour depends on InvenType. Once ItemManager is ready,
 * HeroOnceRun fills it. Quick slots copy their number from CWQuickInven's shared array; tool and
 * custom slots look up a number and show its name and texture; object slots show a native object
 * name. Afterwards Run watches only quick slots, and OnClick sends the selection to the native
 * plugin or spawns the named object.
 */
using UnityEngine;
using CyraLio;
using UnityEngine.UI;
using System.Runtime.InteropServices;

public class CWSlot : CWBehaviour
{
    [DllImport("CWExport")]
    static extern int CBIsQuickSlotChanged() ;
    [DllImport("CWExport")]
    static extern int CBQuickSlot(int nSlot, ref int nCount) ;
    [DllImport("CWExport")]
    static extern void CBSelectToolSlot(int nGmID);
    [DllImport("CWExport")]
    static extern int CBBlockItemGameID(int num);
    [DllImport("CWExport")]
    static extern void CBSelectSlot(int nSlot) ;
    [DllImport("CWExport")]
    static extern System.IntPtr CBGetEntityName(int nId);
    [DllImport("CWExport")]
    static extern System.IntPtr CBBuildShapeName(int nId);
    [DllImport("CWExport")]
    static extern System.IntPtr CBBuildObjectName(int nSlot);

    public enum TYPE { QUICKINVEN = 0, MAININVEN, TOOLINVEN, OBJECTINVEN, CUSTOMINVEN}
	public TYPE InvenType;
    public int SlotNumber; // 퀵인벤알 경우 퀵슬롯 숫자
    public Text m_Text;
    int m_nGmNumber; // 퀵슬롯 빌딩 번호

    int m_nCount = 1;

    public void OnClick ()
    {
        if (InvenType == TYPE.QUICKINVEN)
		{
			CBSelectSlot(SlotNumber);

		} else if (InvenType == TYPE.TOOLINVEN || InvenType == TYPE.CUSTOMINVEN) {
			CBSelectToolSlot(m_nGmNumber);

		} else if (InvenType == TYPE.OBJECTINVEN) {
			// "No Slot" is the text that empty object slots get, so clicking one does nothing.
			if (m_Text.text == "No Slot")
			{
				return;
			}
            // The model is always created at the fixed spot (16, 2, 16), using the slot's shown
            // name.
            CWGame.CreateModel(new Vector3(16, 2, 16), m_Text.text);

		}
	}

	void QuickSlotOnceRun()
	{
		m_nGmNumber = CWQuickInven.g_nQuickData[SlotNumber];
		UpdateImage();
	}

	/// <summary>
	/// True when the shared quick data no longer matches the number this slot last showed;
	/// SlotNumber must fall within the five entries.
	/// </summary>
	bool IsQuickSlotChanged()
	{
		if (m_nGmNumber == CWQuickInven.g_nQuickData[SlotNumber])
		{
			return false;
		}
		return true;
	}

	void ObjectSlotOnceRun()
	{
		System.IntPtr pStr = CBBuildObjectName(SlotNumber);
		m_Text.text = Marshal.PtrToStringAnsi(pStr);
		// Empty object slots are blacked out and hidden.
		if (m_Text.text == "No Slot")
		{
			RawImage ri = GetComponent<RawImage>();
			ri.color = Color.black;
			gameObject.SetActive(false);
		}
	}

	void ToolSlotOnceRun_Custom()
	{
		m_nGmNumber = ItemManager.GetGmNumber_C (SlotNumber);
		// A number of 0 means the slot holds nothing, so it is hidden.
		if (m_nGmNumber == 0)
		{
			gameObject.SetActive(false);
			return;
		}
        System.IntPtr pStr = CBBuildShapeName(m_nGmNumber);
        m_Text.text = Marshal.PtrToStringAnsi(pStr);

        RawImage ri = GetComponent<RawImage>();
		ri.texture = ItemManager.GetTexture(m_nGmNumber);
	}

	void ToolSlotOnceRun()
	{
		m_nGmNumber = ItemManager.GetGmNumber(SlotNumber);
		if (m_nGmNumber == 0)
		{
			gameObject.SetActive(false);
			return;
		}
        System.IntPtr pStr = CBBuildShapeName(m_nGmNumber);
        m_Text.text = Marshal.PtrToStringAnsi(pStr);

        RawImage ri = GetComponent<RawImage>();
		ri.texture = ItemManager.GetTexture(m_nGmNumber);
	}

	void UpdateImage()
	{
		RawImage ri = GetComponent<RawImage>();
		ri.texture = ItemManager.GetTexture(m_nGmNumber);
        // m_nCount starts at 1, so the text stays blank unless the count is raised above one.
        if (m_nCount > 1) // 여러개
		{
			m_Text.text = m_nCount.ToString();
		} else { // 한개
			m_Text.text = string.Empty;
		}
	}

	/// <summary>
	/// Returns false until ItemManager is ready; MAININVEN slots get no setup.
	/// </summary>
	public override bool HeroOnceRun()
	{
		if (ItemManager.IsReady() == false)
		{
			return false;
		}
		if (InvenType == TYPE.QUICKINVEN) // 숫자키 슬롯
		{
			QuickSlotOnceRun();
			
		} else if (InvenType == TYPE.TOOLINVEN) {
			ToolSlotOnceRun();

		} else if (InvenType == TYPE.OBJECTINVEN) {
			ObjectSlotOnceRun();

		} else if (InvenType == TYPE.CUSTOMINVEN) {
			ToolSlotOnceRun_Custom();
		}
		
		return true;
	}
	/// <summary>
	/// After setup, only quick slots refresh, and only when their shared entry changes.
	/// </summary>
	public override void Run()
	{
		if (ItemManager.IsReady() == false)
		{
			return;
		}

		if (InvenType == TYPE.QUICKINVEN) // 숫자키 슬롯
		{
			if (IsQuickSlotChanged())
			{
				QuickSlotOnceRun();
			}
			
		} 
	}

}
